/*
 * Chooses background music from three pieces of state: whether the player is on the ground floor,
 * whether it is day, and the track currently recorded. It also routes sound effects to
 * AudioController. Start applies the saved sound and music switches, then subscribes to floor
 * changes, time-of-day changes, gift spin closing and item sound events. Each of these updates
 * groundLevel or day and calls CheckMusic, which asks for day, night or cave music. Track changes
 * go through SwitchMusic, which records the new track even while music is off, so switching music
 * back on plays the right one.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Last chosen track; MusicToggle plays it when music is switched on, so it must be kept
    /// current even while music is off.
    /// </summary>
    private Music _currentMusic;
    [SerializeField]
    private InAudioNode soundNode;
    public InMusicGroup[] musicGroups;

    private GameObject cam;
    private bool groundLevel = true;
    private bool day = true;
   
    void Start()
    {
        cam = Camera.main.gameObject;
        
        // Missing preferences default to 1, so sound and music start on.
        bool sound = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
        bool music = PlayerPrefs.GetInt("music", 1) == 1 ? true : false;

        // With no track yet, night music is recorded so MusicToggle has one to play, and
        // PlayDayMusic below then switches from it to day music at volume 0.25.
        if (_currentMusic == Music.None)
            _currentMusic = Music.NightMusic;
        
        SoundToggle(sound);
        MusicToggle(music);
        
        PlayDayMusic();

        GameController.instance.inventory.onPlaySound += new InventoryController.OnPlaySound(PlaySfx);
        GameController.instance.hud.ui_ItemInfo.onPlaySound += new UI_ItemInfo.OnPlaySound(PlaySfx);

        GameController.instance.map.onFloorChanged += new MapController.OnFloorChanged(GameController_instance_map_onFloorChanged);
        GameController.instance.time.onTimeChange += new TimeController.OnTimeChange(GameController_instance_time_onTimeChange);
        // Closing the gift spin re-runs CheckMusic, which asks for the day, night or cave track
        // again after gift music.
        GameController.instance.hud.ui_GiftSpin.onClosed += CheckMusic;
    }

    public void Init(int floor, bool morning)
    {
        // A clock loaded at dusk already counts as night for the music, as its Dusk change said.
        day = morning && GameController.instance.time.CurrentTimeState != TimeController.TimeState.Dusk;
        groundLevel = floor == 0;
        CheckMusic();
    }

    void GameController_instance_time_onTimeChange(TimeController.TimeState state)
    {
        // Morning sets day and Dusk sets night, each followed by CheckMusic. Sunset only stops
        // music on the ground floor and returns with day unchanged, so the music stays stopped
        // until a different track is requested, because PlayDayMusic does nothing while day music
        // is already recorded.
        if(state == TimeController.TimeState.Morning)
        {
            day = true;
        }
        else if(state == TimeController.TimeState.Sunset)
        {
            if (groundLevel)
                StopMusic();
            return;
        }
        else if(state == TimeController.TimeState.Dusk)
        {
            day = false;
        }
        CheckMusic();
    }

    void CheckMusic()
    {
        if (groundLevel)
        {
            if (day)
                PlayDayMusic();
            else
                PlayNightMusic();
        }
        else
        {
            PlayCaveMusic();
        }
    }

    void GameController_instance_map_onFloorChanged(Vector2 holePosition, int floor)
    {
        // Floor 0 is ground level; any other floor selects cave music.
        if (floor == 0)
            groundLevel = true;
        else
            groundLevel = false;

        CheckMusic();
    }

    public bool ToggleSound(bool log = true)
    {
        // The click plays before the mute state changes; the new state is saved, applied and
        // returned, so true means sound is now on.
        PlayClick();
        bool sound = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
        sound = !sound;
        if(log) MyAnalytics.LogClick("Turning sound " + (!sound ? "OFF" : "ON"), "Click");
        PlayerPrefs.SetInt("sound", sound ? 1 : 0);
        SoundToggle(sound);

        return sound;
    }

    public bool ToggleMusic(bool log = true)
    {
        PlayClick();
        bool music = PlayerPrefs.GetInt("music", 1) == 1 ? true : false;
        music = !music;
        if (log) MyAnalytics.LogClick("Turning music " + (!music ? "OFF" : "ON"), "Click");
        PlayerPrefs.SetInt("music", music ? 1 : 0);
        MusicToggle(music);
        return music;
    }

    public void PlaySfx(Sfx sfx)
    {
        // Sfx.none is ignored; every other value is passed on by its string name.
        if (sfx == Sfx.none)
            return;
        AudioController.Play(sfx.AsString());
    }

    public void StopSfx(Sfx sfx)
    {
        if (sfx == Sfx.none)
            return;
        AudioController.Stop(sfx.AsString());
    }

    public void PauseMusic(bool pause)
    {
        if (pause)
            AudioController.PauseMusic(0);
        else
            AudioController.UnpauseMusic(0);
    }

    public void PlayClick()
    {
        PlaySfx(Sfx.click);
    }

    /// <summary>
    /// Switching on restarts the recorded track at volume 1; switching off stops it and leaves
    /// _currentMusic as it was.
    /// </summary>
    void MusicToggle(bool on)
    {
        if (on)
            AudioController.PlayMusic(_currentMusic.AsString(), 1, 0, 0);
        else
            AudioController.StopMusic();
    }

    void SoundToggle(bool on)
    {
        AudioController.MuteSound(!on);
    }

    void PlayMusic()
    {
        AudioController.PlayMusic(_currentMusic.AsString(), 1, 0, 0);
    }

    void StopMusic()
    {
        AudioController.StopMusic();
    }

    public void PauseAndResumeCurrentMusic()
    {
        AudioController.PauseMusic(0.25f);
        AudioController.UnpauseMusic(3);
    }

    /// <summary>
    /// Skips when the same track is already playing. Otherwise the old track fades out over 1
    /// second and the new one fades in over 0.5 seconds at the given volume.
    /// </summary>
    void SwitchMusic(Music from, Music to, float volumn = 1, float fadeToVolume = 0.25f)
    {
        // A request for the track already recorded is skipped only if that track is actually
        // playing, so a stopped track can be started again.
        if (from == to && AudioController.IsPlaying(from.AsString()))
            return;

        _currentMusic = to;

        // With music switched off the track is only recorded; MusicToggle(true) plays it.
        if (PlayerPrefs.GetInt("music", 1) == 0)
            return;

        // When nothing was recorded there is nothing to pause, and the new track just starts.
        if (from != Music.None)
            AudioController.PauseMusic(1);

        AudioController.PlayMusic(to.AsString() , volumn, 0.5f, 0);
    }

    public void PlayDayMusic()
    {
        // Example: with Night recorded and music on, this calls SwitchMusic(Night, Day, 0.25),
        // which records Day and plays it at volume 0.25. With Day already recorded nothing
        // happens, and with None the track is only recorded, not played. Night uses 0.25 as well;
        // gift, cave and arena music use 1.
        if (_currentMusic != Music.None && _currentMusic != Music.DayMusic)
            SwitchMusic(_currentMusic, Music.DayMusic, 0.25f);
        else if (_currentMusic == Music.None)
            _currentMusic = Music.DayMusic;
    }

    public void PlayNightMusic()
    {
        if (_currentMusic != Music.None && _currentMusic != Music.NightMusic)
            SwitchMusic(_currentMusic, Music.NightMusic, 0.25f);
        else if (_currentMusic == Music.None)
            _currentMusic = Music.NightMusic;
    }

    public void PlayGiftMusic()
    {
        if (_currentMusic != Music.None && _currentMusic != Music.GiftMusic)
            SwitchMusic(_currentMusic, Music.GiftMusic, 1);
        else if (_currentMusic == Music.None)
            _currentMusic = Music.GiftMusic;
    }

    public void PlayCaveMusic()
    {
        if (_currentMusic != Music.None && _currentMusic != Music.CaveMusic)
            SwitchMusic(_currentMusic, Music.CaveMusic, 1);
        else if (_currentMusic == Music.None)
            _currentMusic = Music.CaveMusic;
    }

    public void PlayArenaMusic()
    {
        if (_currentMusic != Music.None && _currentMusic != Music.ArenaMusic)
            SwitchMusic(_currentMusic, Music.ArenaMusic, 1);
        else if (_currentMusic == Music.None)
            _currentMusic = Music.ArenaMusic;
    }

    /// <summary>
    /// Generic form with SwitchMusic's default volume of 1; a request for None changes nothing.
    /// </summary>
    public void PlayMusic(Music music)
    {
        if (_currentMusic != Music.None && music != Music.None && _currentMusic != music)
            SwitchMusic(_currentMusic, music);
        else if (_currentMusic == Music.None)
            _currentMusic = music;
    }
}
