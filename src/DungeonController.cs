/*
 * Runs one dungeon at a time on the host and mirrors it on clients. InitDungeon validates the
 * request, tells the other clients to enter, then enters, populates and starts a boss watcher;
 * clients only run Enter through RpcEnterDungeon. The watcher and the host's death both end the
 * run by sending RpcExitDungeon to the others. Reset clears the shared state that Enter set: the
 * current asset and instance, the bosses, the running flag and the multiplayer CurrentDungeon.
 * Every coroutine is tagged kTag so that Reset can stop the watcher.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// Dungeon runs. The host enters a portal (DungeonPortal → InitDungeon(id)); everyone in the
/// room goes into that dungeon's layout, the host fills it with rolled monsters, mini bosses,
/// bosses and treasures, and when the bosses are dead (or the host dies) all return to the waiting
/// area. Clients follow through RPCs on this object's PhotonView.
/// </summary>
public class DungeonController : MonoBehaviour {

    [SerializeField]
    private DungeonAsset[] dungeons = new DungeonAsset[0];
    [SerializeField]
    private DungeonInstanceController[] instances = new DungeonInstanceController[0];
    [SerializeField]
    private PhotonView photonView;
    [SerializeField]
    private int exitDelay = 5;

    private DungeonAsset current;
    private DungeonInstanceController currentInstance;
    private bool running;
    private List<Unit> bosses = new List<Unit>();
    const string kTag = "dungeon";

    /// <summary>
    /// Outside a dungeon this falls back to the container of map floor 0.
    /// </summary>
    public Transform CurrentMapTransform {
        get { return currentInstance != null ? currentInstance.transform : GameController.instance.map.FloorContainerTransform(0); }
    }

    public bool Running {
        get { return running; }
    }

    void Start() {
        // Each time a player object is created, its death event is hooked to PlayerDead.
        GameController.instance.onPlayerCreated += () => GameController.instance.player.onPlayerDead += PlayerDead;
    }

    /// <summary>
    /// The run ends when the host dies: the others go back to the waiting area, and the host
    /// respawns there (GameController.Respawn).
    /// </summary>
    void PlayerDead() {
        // Clients and deaths outside a run are ignored; only the host ends the run for everyone.
        if (!running || !GameController.instance.multiplayer.MasterRpc) {
            return;
        }
        if (photonView != null) {
            photonView.RPC("RpcExitDungeon", PhotonTargets.Others);
        }
        // The host only resets here rather than calling Exit, so this class does not move it to
        // the waiting area.
        Reset(false);
    }

    public void TurnOn() {
        Reset(false);
    }

    public void Reset(bool turnOff) {
        // Stopping the tagged coroutines first keeps a pending _WatchBosses from calling Exit
        // after the run has already ended.
        Timing.KillCoroutines(kTag);
        running = false;
        current = null;
        bosses.Clear();
        for (int i = 0; i < instances.Length; i++) {
            if (instances[i] != null) {
                instances[i].gameObject.SetActive(false);
            }
        }
        currentInstance = null;
        GameController.instance.multiplayer.CurrentDungeon = null;
    }

    /// <summary>
    /// Linear search that returns the first asset with a matching Id, or null.
    /// </summary>
    DungeonAsset Asset(int id) {
        for (int i = 0; i < dungeons.Length; i++) {
            if (dungeons[i] != null && dungeons[i].Id == id) {
                return dungeons[i];
            }
        }
        return null;
    }

    DungeonInstanceController Instance(int id) {
        for (int i = 0; i < instances.Length; i++) {
            if (instances[i] != null && instances[i].dungeonId == id) {
                return instances[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Host only: enters the dungeon with this id when the host's level is within its range.
    /// </summary>
    public void InitDungeon(int id) {
        GameController gc = GameController.instance;
        if (running) {
            gc.hud.ui_Message.Show(Translations.kDungeonInProgress, true);
            return;
        }
        DungeonAsset asset = Asset(id);
        if (asset == null || Instance(id) == null) {
            gc.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return;
        }
        int level = gc.level.Level;
        // Both bounds are inclusive. With MinLevel 10 and MaxLevel 20, levels 10 and 20 may enter
        // and 21 may not.
        if (level < asset.MinLevel || level > asset.MaxLevel) {
            gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kMaxLevel), asset.MinLevel, asset.MaxLevel), false);
            return;
        }
        if (gc.multiplayer.inRoom && photonView != null) {
            // The others are told before the host enters. Only the host calls Populate, so units
            // are rolled in one place.
            photonView.RPC("RpcEnterDungeon", PhotonTargets.Others, id);
        }
        Enter(id);
        Populate();
        Timing.RunCoroutine(_WatchBosses(), kTag);
    }

    [PunRPC]
    void RpcEnterDungeon(int id) {
        Enter(id);
    }

    void Enter(int id) {
        GameController gc = GameController.instance;
        current = Asset(id);
        currentInstance = Instance(id);
        running = true;
        currentInstance.gameObject.SetActive(true);
        gc.multiplayer.CurrentDungeon = currentInstance;
        // Objects from the previous area are cleared before the player is moved to the instance's
        // Entrance and the camera is recentred there.
        gc.world.ClearObjects();
        currentInstance.SetCameraBounds();
        Vector3 pos = currentInstance.Entrance;
        if (gc.player != null) {
            gc.player.MyTransform.position = pos;
        }
        gc.camera.CenterOnMe(pos);
        gc.sound.PlayMusic(current.music);
    }

    void Populate() {
        GameController gc = GameController.instance;
        // Each roll asks for as many entries as the instance has spawn points of that kind. Only
        // the bosses are kept, for the watcher.
        Spawn(new List<ObjectAsset>(current.RollUnit(currentInstance.monsterSpawns.Length)), currentInstance.monsterSpawns, null);
        Spawn(new List<ObjectAsset>(current.RollMiniBosses(currentInstance.miniBossSpawns.Length)), currentInstance.miniBossSpawns, null);
        bosses.Clear();
        Spawn(new List<ObjectAsset>(current.RollBosses(currentInstance.bossSpawns.Length)), currentInstance.bossSpawns, bosses);
        List<ObjectAsset> treasures = new List<ObjectAsset>(current.RollTreasure(currentInstance.treasureSpawns.Length));
        for (int i = 0; i < treasures.Count; i++) {
            gc.map.LootSpawn(currentInstance.treasureSpawns[i].position, treasures[i], false);
        }
    }

    void Spawn(List<ObjectAsset> units, Transform[] points, List<Unit> keep) {
        // Unit i goes to point i, and extra units or points beyond the shorter list are ignored.
        for (int i = 0; i < units.Count && i < points.Length; i++) {
            Vector3 p = points[i].position;
            Unit u = GameController.instance.map.SpawnUnit(p.x, p.y, units[i]);
            if (keep != null) {
                keep.Add(u);
            }
        }
    }

    IEnumerator<float> _WatchBosses() {
        GameController gc = GameController.instance;
        // Polls every half second. With no bosses spawned, the loop ends at once and the exit
        // countdown starts immediately.
        while (AnyBossAlive()) {
            yield return Timing.WaitForSeconds(0.5f);
        }
        gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kExitArena), exitDelay), false);
        // After the announced delay (5 seconds by default), the clients are told to exit, then the
        // host exits too.
        yield return Timing.WaitForSeconds(exitDelay);
        if (gc.multiplayer.inRoom && photonView != null) {
            photonView.RPC("RpcExitDungeon", PhotonTargets.Others);
        }
        Exit();
    }

    bool AnyBossAlive() {
        for (int i = 0; i < bosses.Count; i++) {
            // A destroyed boss reference counts as dead, as does one whose Alive is false.
            if (bosses[i] != null && bosses[i].Alive) {
                return true;
            }
        }
        return false;
    }

    [PunRPC]
    void RpcExitDungeon() {
        Exit();
    }

    void Exit() {
        GameController gc = GameController.instance;
        // Reset runs first, so the instance is hidden and CurrentDungeon is cleared before the
        // waiting area is rebuilt and the player is placed at a spawn location.
        Reset(false);
        gc.world.ClearObjects();
        gc.map.InitDungeon();
        if (gc.player != null) {
            Vector3 pos = gc.map.FindSpawnLocation(-1);
            gc.player.MyTransform.position = pos;
            gc.camera.CenterOnMe(pos);
        }
        gc.sound.Init(0, true);
    }
}
