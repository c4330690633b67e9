/// <summary>
/// Item rarity; ObjectAsset.TitleColor switches on the value (0 orange .. 4 white, grey after).
/// </summary>
public enum Rarity
{
	Legendary = 0,
	Epic = 1,
	Rare = 2,
	Uncommon = 3,
	Common = 4,
	Junk = 5
}
