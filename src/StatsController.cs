/*
 * Counts player kills of tracked unit assets and, once a count passes its event's threshold, plays
 * a summon effect and sound and spawns a unit after a delay. UnitKilled keeps only player kills
 * and hands each matching track entry to TrackKill, which keeps the running count per killed asset
 * in stats. Load and Save move gameStats to and from the ES2 file as plain ints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;


public class StatsController : MonoBehaviour {
    [SerializeField] StatsEventAssetList track;

    /// <summary>
    /// Keyed by the killed asset, not by the event, so two track entries with the same kill share
    /// one counter and a single kill adds 2 to it.
    /// </summary>
    Dictionary<ObjectAsset, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> stats = new Dictionary<ObjectAsset, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>();
    Dictionary<StatsType, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> gameStats = new Dictionary<StatsType, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>();
    Dictionary<StatsType, int> saveGameStats = new Dictionary<StatsType, int>();

    string SavePath {
        get {
            return Definitions.kSavePath_g + "&tag=stats";
        }
    }

    void Load()
     {
        if (ES2.Exists(SavePath)) {
            saveGameStats = ES2.LoadDictionary<StatsType, int>(SavePath);
            
            // Add throws on a key already present, so this needs gameStats to be empty when it
            // runs.
            foreach (var stat in saveGameStats) {
                gameStats.Add(stat.Key, stat.Value);
            }
        }
    }

    void Save() {
        saveGameStats.Clear();

        foreach (var stat in gameStats) {
            saveGameStats.Add(stat.Key, (int)stat.Value);
        }
        ES2.Save(saveGameStats, SavePath);
    }

    public void UnitKilled(Vector2 pos, Objects unit, bool playerKilled) {
        if (playerKilled) {
            for (int i = 0; i < track.items.Length; i++) {
                if (track.items[i].kill == unit.asset) {
                    TrackKill(track.items[i], unit.asset, pos);
                }
            }
        }
    }

    void TrackKill(StatsEventAsset statsEvent, ObjectAsset unit, Vector2 pos) {
        if (stats.ContainsKey(unit)) {
            stats[unit]++;
        } else {
            stats[unit] = 1;
        }


        // The test is strictly greater: with Required 3 the fourth kill summons, then the count
        // restarts at 0.
        if ((int)stats[unit] > statsEvent.Required) {
            if ((int)statsEvent.summonEffect > 10000) {
                FastPoolManager.GetPool((int)statsEvent.summonEffect).FastInstantiate(pos);
            }
            GameController.instance.sound.PlaySfx(statsEvent.summonSound);
            Timing.RunCoroutine(_Summon(statsEvent.summon, statsEvent.summonDelay, pos));
            stats[unit] = 0;
        }

    }

    IEnumerator<float> _Summon(ObjectAsset unit, float wait, Vector2 pos) {

        yield return Timing.WaitForSeconds(wait);
        
        GameController.instance.map.SpawnUnit(pos.x, pos.y, unit);        
    }
}
