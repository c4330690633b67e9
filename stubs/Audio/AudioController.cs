// Stand-in for the AudioController sound API (global namespace): plays nothing; records played sounds and the current music so IsPlaying and tests can read them.
using System.Collections.Generic;

public static class AudioController
{
    public static readonly List<string> PlayedSounds = new List<string>();
    static readonly HashSet<string> sounding = new HashSet<string>();
    public static string CurrentMusic;
    public static bool MusicPaused;
    public static bool SoundMuted;

    static AudioController()
    {
        UnityEngine.EngineLoop.onReset += ClearRecord;
    }

    public static void Play(string audioID)
    {
        PlayedSounds.Add(audioID);
        sounding.Add(audioID);
    }

    public static void Stop(string audioID)
    {
        sounding.Remove(audioID);
        if (audioID == CurrentMusic) CurrentMusic = null;
    }

    public static void PlayMusic(string audioID, float volume, float delay, float startTime)
    {
        CurrentMusic = audioID;
        MusicPaused = false;
    }

    public static void StopMusic() { CurrentMusic = null; MusicPaused = false; }

    public static void PauseMusic(float fadeOut) { if (CurrentMusic != null) MusicPaused = true; }

    public static void UnpauseMusic(float fadeIn) { MusicPaused = false; }

    public static void MuteSound(bool mute) { SoundMuted = mute; }

    // Music: the current, unpaused track. A sound effect counts as playing once played until stopped.
    public static bool IsPlaying(string audioID)
    {
        if (audioID == CurrentMusic) return !MusicPaused;
        return sounding.Contains(audioID);
    }

    public static void ClearRecord()
    {
        PlayedSounds.Clear(); sounding.Clear(); CurrentMusic = null; MusicPaused = false; SoundMuted = false;
    }
}
