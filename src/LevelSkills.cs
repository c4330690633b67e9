/// <summary>
/// The five skills; LevelController indexes its arrays with these values, so they stay 0..4.
/// </summary>
public enum LevelSkills
{
	Farming = 0,
	Harvesting = 1,
	Crafting = 2,
	Combat = 3,
	TreasureHunting = 4
}
