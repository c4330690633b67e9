/// <summary>
/// Tracked game statistics (leaderboards, StatsController.gameStats keys); saved by value.
/// </summary>
public enum StatsType
{
	Level = 0,
	NightsSurvived = 1
}
