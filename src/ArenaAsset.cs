/*
 * Arena definition: its waves, the medal item and medal count, a map index, a level requirement
 * and a title. Title passes the serialized string to LanguageController.Translate on every read.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "ArenaAsset.", menuName = "Assets/ArenaAsset")]
public class ArenaAsset : ScriptableObject {
	public ArenaWave[] waves;
    [SerializeField]
    private ObscuredInt medalCount;
    public int MedalCount {
        get {
            return medalCount;
        }
    }
    public ObjectAsset medal;
    [SerializeField]
    private ObscuredInt arenaMap;
    public int ArenaMap {
        get {
            return arenaMap;
        }
    }
    [SerializeField]
    private string title;
    public string Title {
        get {
            return LanguageController.instance.Translate(title);
        }
    }
    [SerializeField]
    private ObscuredInt levelReq;
    public int LevelReq {
        get {
            return (int)levelReq;
        }
    }
}
