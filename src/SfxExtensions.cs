/*
 * The static constructor runs once and caches the names of every Sfx and Music value in int-keyed
 * dictionaries, so AsString does a lookup instead of calling Enum.GetName each time.
 */
using System.Collections.Generic;
public static class SfxExtensions
{
	private static Dictionary<int, string> sfxAsStrings;
	private static Dictionary<int, string> musicAsStrings;

	static SfxExtensions ()
	{
		sfxAsStrings = new Dictionary<int, string>();
		musicAsStrings = new Dictionary<int, string>();
		foreach(Sfx sfx in System.Enum.GetValues(typeof(Sfx)))
		{
			// Add throws on a repeated key, so two enum members sharing one value would make the
			// type initializer fail.
			sfxAsStrings.Add((int)sfx, System.Enum.GetName(typeof(Sfx), sfx));
		}

		foreach(Music music in System.Enum.GetValues(typeof(Music)))
		{
			musicAsStrings.Add((int)music, System.Enum.GetName(typeof(Music), music));
		}
	}

	public static string AsString(this Sfx sfx)
	{
		return sfxAsStrings[(int)sfx];
	}
	public static string AsString(this Music music)
	{
		return musicAsStrings[(int)music];
	}
}
