/*
 * Runs an in-game clock of 24 hours, advancing one hour every HourInSeconds of play on the master
 * and moving the look through sunset, dusk, night, deep night and back. Each hour change passes
 * through HandleTick, which updates the HUD clock and calls the matching state method; those set
 * currentTimeState and turnOnFov, tell FovController and raise onTimeChange, except NightTime,
 * which raises no event. SetTime and SyncTime jump straight to an hour, and time and day are saved
 * per save slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class TimeController : MonoBehaviour {
	public delegate void OnTimeChange (TimeState state);
	public event OnTimeChange onTimeChange;

	public delegate void OnNextDay (int day);
	public event OnNextDay onNextDay;

	public delegate void OnTimeTick (int currentTime, int day);
	public event OnTimeTick onTimeTick;
	
	/// <summary>
	/// Hours run 0 to 23; reaching 24 starts a new day at 0.
	/// </summary>
	public const int kOneDay = 24;
	const int AM7 = 0;
    
	const int Sunset = 11;
    const int Dusk = 14;
    const int NightHour = 16;
    const int Deepnight = 20;
    const int Sunrise = 22;
    const int Morning = 23;

    /// <summary>
    /// Real seconds per in-game hour, counted only while playing: at 10, a full day takes 240
    /// seconds of play.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hourInSeconds = 10;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt currentTime = -1;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt day = -1;

	public bool dayTime = false;

	string SavePath {
		get {
			return GameController.instance.SlotSavePath + "&tag=tiCCT";
		}
	}

	string DaySavePath {
		get {
			return GameController.instance.SlotSavePath + "&tag=tiCD";
		}

	}

	public void Save() {
		ES2.Save((int)currentTime, SavePath);
		ES2.Save((int)day, DaySavePath);
	}

	bool Load() {
		if (ES2.Exists(SavePath)) {
			// Load
			SetTime(ES2.Load<int>(SavePath), ES2.Load<int>(DaySavePath));

			return true;
		}
		return false;
	}

	static TimeController _instance;
	public static TimeController Instance {
		get {return _instance;}
	}

	void Awake(){
		_instance = this;
	}

	/// <summary>
	/// The coroutine starts before the time is set; on a loaded save SetTime restarts it through
	/// ResetLoop, and a client takes its time from the master instead of the save.
	/// </summary>
	public void Init(bool client = false) {
		Timing.RunCoroutine(_StartTime(), "time");

		if (client) {
			GameController.instance.multiplayer.FetchTimeFromMaster();
		}else if (!Load()) {
			currentTime = 0;
			day = 1;
			DayTime ();
		}

		Begin ();
	}

	/// <summary>
	/// Stops the clock without starting it again; ResetLoop, SetTime or Init brings it back.
	/// </summary>
	public void Reset () {
		Timing.KillCoroutines ("time");
		currentTime = 0;
		day = 1;
		DayTime();
		GameController.instance.hud.ui_Clock.Reset (CurrentTime);
	}
	
	void Begin() {
		GameController.instance.hud.ui_Clock.DayText ((int)day);

		if (!(CurrentTime >= NightHour || CurrentTime < AM7))
			dayTime = true;
		else
			NightTime ();
	}

	public int Day {
		get {return (int)day;}
	}

	public int CurrentTime {
		get { return (int)currentTime; }
	}

	public void SetNightTime() {
		currentTime = NightHour;
		NightTime();
	}

	IEnumerator<float> _StartTime() {
		while(true) {
			// While not playing the loop yields every frame without waiting, so paused time does
			// not advance; only the master moves the hour.
			if(GameController.instance.IsPlaying()){
				yield return Timing.WaitForSeconds(HourInSeconds);

				if (GameController.instance.multiplayer.IsMaster) {
					currentTime++;
					HandleTick();
					
					// Going from 23 to 24, HandleTick has already called NextDay, which adds the
					// day and sets the hour to 0, so this branch is then skipped.
					if (CurrentTime >= kOneDay) {
						AddDay();
						currentTime = 0;
					}
					
					if (onTimeTick != null) {
						onTimeTick(CurrentTime, Day);
					}
				}

			}
			yield return 0f;
		}
	}
	
	/// <summary>
	/// Sets the hour but not the day field, which the day parameter shadows here; the day only goes
	/// to the clock text. HandleTick fires events only on exact boundary hours, so the state is
	/// then recomputed from the hour's range.
	/// </summary>
	public void SyncTime(int time, int day, bool firstTime = false) {
		this.currentTime = time;
		GameController.instance.hud.ui_Clock.DayText (day);

		HandleTick();

		if (firstTime) {
			if (!(CurrentTime >= NightHour || CurrentTime < AM7))
				dayTime = true;
		}
		if (CurrentTime == AM7) {
			currentTimeState = TimeState.Morning;
		}else if (CurrentTime >= kOneDay) {
			currentTimeState = TimeState.Morning;
        } else if (CurrentTime >= Deepnight) {
			currentTimeState = TimeState.DeepNight;
        } else if (CurrentTime >= NightHour) {
			currentTimeState = TimeState.NightHour;
		} else if (CurrentTime >= Dusk) {
			currentTimeState = TimeState.Dusk;
		} else if (CurrentTime >= Sunset) {
			currentTimeState = TimeState.Sunset;
        } else {
			currentTimeState = TimeState.Morning;
		}
    }

    private void HandleTick() {
        GameController.instance.hud.ui_Clock.Reset(CurrentTime);
        // Events fire on exact hours, mirrored around night: 11 and 23 sunset, 14 and 22 dusk, 16
        // night, 20 deep night, 24 a new day.
        if (CurrentTime == NightHour) {
            NightTime();
		} else if (CurrentTime >= kOneDay) {
			NextDay();
        } else if (CurrentTime == Sunset) {
            SunSet();
        } else if (CurrentTime == Dusk) { 
            Dusks();
        }else if (CurrentTime == Deepnight) {
            DeepNight();
        } else if (CurrentTime == Sunrise) {
			Dusks();
        } else if (CurrentTime == Morning) {
            SunSet();
		}
    }
	
	public void ResetLoop() {
		Timing.KillCoroutines ("time");
		Timing.RunCoroutine(_StartTime(), "time");
	}
	
	public void SetTime(int currentTime, int day) {
		this.currentTime = currentTime;
		this.day = day;
		
		GameController.instance.hud.ui_Clock.Reset (CurrentTime);
		GameController.instance.hud.ui_Clock.DayText (day);

		// Picks the state for the range the hour falls in, so a loaded hour between boundaries
		// still gets the right look; from 20 on both the night and deep-night steps run.
		if (CurrentTime == AM7) {
			DayTime ();
		} else if (CurrentTime >= kOneDay) {
			NextDay();
        } else if (CurrentTime >= Deepnight) {
            NightTime();
            DeepNight();
		} else if (CurrentTime >= NightHour) {
			NightTime ();
		} else if (CurrentTime >= Dusk) {
			Dusks ();
		} else if (CurrentTime >= Sunset) {
			SunSet ();
		} else {
			DayTime();
		}
		ResetLoop ();
	}
	
	public bool turnOnFov = false;

	public enum TimeState { 
		Morning, DeepNight, NightHour, Dusk, Sunset
	}
	TimeState currentTimeState;

    void DeepNight() {
        currentTimeState = TimeState.DeepNight;
        turnOnFov = true;

        if (onTimeChange != null) {
            onTimeChange(TimeState.DeepNight);
        }
    }

    void SunSet () {
        currentTimeState = TimeState.Sunset;
        turnOnFov = true;
        FovController.Instance.SunSet(false);
		
		if (onTimeChange != null) {
			onTimeChange(TimeState.Sunset);
		}
	}

	void Dusks () {
		currentTimeState = TimeState.Dusk;
		turnOnFov = true;
		FovController.Instance.Dusk(false);

		if (onTimeChange != null) {
			onTimeChange(TimeState.Dusk);
		}
	}

	void NightTime() {
		currentTimeState = TimeState.NightHour;
		turnOnFov = true;
		FovController.Instance.Night(false);
		dayTime = false;
	}
	
    public void CheckNightTime(bool indoor) {
    }
    
	public int HourInSeconds {
		get {
			return (int)hourInSeconds;
		}
	}

	public TimeState CurrentTimeState {
		get { return currentTimeState; }
    }
	
	void DayTime() {
		currentTimeState = TimeState.Morning;
		turnOnFov = false;
		dayTime = true;
		FovController.Instance.Day(false);
		
		if (onTimeChange != null) {
			onTimeChange(TimeState.Morning);
		}
    }

	void AddDay() {
		day++;
    }
    
    public void NextDay(bool force = false) {
        // The day is added only past hour 0 or when forced, so calling this at hour 0 resets the
        // look without skipping a day.
        if (CurrentTime > AM7 || force) {
            AddDay();
		}
        currentTime = 0;
        if (force) {
            GameController.instance.hud.ui_Clock.Reset(CurrentTime);
        }
        DayTime();

		if (onNextDay != null) {
			onNextDay(day);
		}
	}
}
