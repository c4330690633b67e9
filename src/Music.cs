/// <summary>
/// Music tracks; each name is the audio item name. None = 0 is "no track yet" for SoundController.
/// </summary>
public enum Music
{
	None = 0,
	DayMusic,
	NightMusic,
	CaveMusic,
	GiftMusic,
	ArenaMusic,
	DungeonMusic
}
