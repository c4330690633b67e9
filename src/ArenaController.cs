/*
 * Runs the host's wave loop and keeps each client's arena state in step. InitArena sets current
 * and running on the host, sends the arena index by RPC, moves everyone in, and starts _Waves
 * under kTag. _Waves spawns each wave into spawned, polls until it is empty of living units, then
 * hands out rewards through GiveAll, which gives the item locally and sends its id to the others.
 * Clients never run _Waves, so they get rewards and the exit only through the host's RPCs. Reset
 * and ExitArena both clear current, running and spawned, but only Reset stops the coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// Arena runs. The host picks an arena (UI_Arena → InitArena); everyone in the room is moved into
/// the arena map, the host spawns each wave and, when a wave is cleared, every player gets the
/// wave's rewards; after the last wave the medals, then all go back to the waiting area (also when
/// the host dies). Clients follow through RPCs on this object's PhotonView.
/// </summary>
public class ArenaController : MonoBehaviour {

    /// <summary>
    /// The index is sent by RPC and looked up on each client, so every client's list must be in the
    /// same order.
    /// </summary>
    [SerializeField]
    private ArenaAssetList arenas;
    [SerializeField]
    private GameObject arenaContent;
    [SerializeField]
    private Transform mapTransform;
    [SerializeField]
    private PhotonView photonView;
    [SerializeField]
    private int waveDelay = 5;
    [SerializeField]
    private int exitDelay = 5;

    private ArenaAsset current;
    private bool running;
    private List<Unit> spawned = new List<Unit>();
    /// <summary>
    /// Tag for Timing coroutines, so Reset stops the wave loop by this tag.
    /// </summary>
    const string kTag = "arena";

    public Transform CurrentMapTransform {
        // With no map transform set, this falls back to floor container 0 of the map.
        get { return mapTransform != null ? mapTransform : GameController.instance.map.FloorContainerTransform(0); }
    }

    public bool Running {
        get { return running; }
    }

    void Start() {
        // The handler is attached each time a player is created, so every new player object
        // reports its death here.
        GameController.instance.onPlayerCreated += () => GameController.instance.player.onPlayerDead += PlayerDead;
    }

    /// <summary>
    /// The run ends when the host dies: the others go back to the waiting area, and the host
    /// respawns there (GameController.Respawn).
    /// </summary>
    void PlayerDead() {
        // Only the host of a running arena ends it on death; a client's death changes nothing
        // here.
        if (!running || !GameController.instance.multiplayer.MasterRpc) {
            return;
        }
        if (photonView != null) {
            photonView.RPC("RpcExitArena", PhotonTargets.Others);
        }
        // Stops the wave loop and clears state but does not move the host, who respawns elsewhere.
        Reset(false);
    }

    public void TurnOn() {
        Reset(false);
        if (arenaContent != null) {
            arenaContent.SetActive(true);
        }
    }

    public void Reset(bool turnOff) {
        Timing.KillCoroutines(kTag);
        running = false;
        current = null;
        spawned.Clear();
        if (turnOff && arenaContent != null) {
            arenaContent.SetActive(false);
        }
    }

    /// <summary>
    /// Host only: starts arena number index of the list.
    /// </summary>
    public void InitArena(int index) {
        GameController gc = GameController.instance;
        if (running) {
            gc.hud.ui_Message.Show(Translations.kArenaInProgress, true);
            return;
        }
        // An index outside the list is ignored with no message.
        if (arenas == null || index < 0 || index >= arenas.items.Length) {
            return;
        }
        current = arenas.items[index];
        // Set before the RPC, so a second InitArena during a run only shows the in-progress
        // message.
        running = true;
        if (gc.multiplayer.inRoom && photonView != null) {
            photonView.RPC("RpcEnterArena", PhotonTargets.Others, index);
        }
        EnterArena();
        Timing.RunCoroutine(_Waves(), kTag);
    }

    [PunRPC]
    void RpcEnterArena(int index) {
        current = arenas.items[index];
        running = true;
        EnterArena();
    }

    void EnterArena() {
        GameController gc = GameController.instance;
        gc.map.EnterArena();
        Vector3 pos = ArenaCenter();
        if (gc.player != null) {
            gc.player.MyTransform.position = pos;
        }
        gc.camera.CenterOnMe(pos);
        gc.sound.PlayMusic(Music.ArenaMusic);
    }

    Vector3 ArenaCenter() {
        var m = GameController.instance.map.arenaMap;
        // The centre is the map origin plus half the grid size on each axis.
        return m.transform.position + new Vector3(m.GridWidth / 2, m.GridHeight / 2, 0);
    }

    Vector2 RandomArenaPosition() {
        var m = GameController.instance.map.arenaMap;
        Vector3 o = m.transform.position;
        // Keeps spawns about two cells in from the edges. Max(3, …) keeps the upper bound above 2
        // on tiny grids. For a 20-wide grid the x offset lies between 2 and 18.
        float x = o.x + Random.Range(2, Mathf.Max(3, m.GridWidth - 2));
        float y = o.y + Random.Range(2, Mathf.Max(3, m.GridHeight - 2));
        return new Vector2(x, y);
    }

    IEnumerator<float> _Waves() {
        GameController gc = GameController.instance;
        for (int w = 0; w < current.waves.Length; w++) {
            ArenaWave wave = current.waves[w];
            gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kWaveIn), w + 1, waveDelay), false);
            yield return Timing.WaitForSeconds(waveDelay);
            // Cleared per wave, so AnyAlive only watches this wave's units.
            spawned.Clear();
            if (wave.units != null && wave.units.Length > 0) {
                // Picks wave.Count units at random, with repeats allowed.
                for (int i = 0; i < wave.Count; i++) {
                    UnitAsset unit = wave.units[Random.Range(0, wave.units.Length)];
                    Vector2 pos = RandomArenaPosition();
                    spawned.Add(gc.map.SpawnUnit(pos.x, pos.y, unit));
                }
            }
            // Polled every half second; a null entry counts as dead, and a wave with no units
            // passes at once.
            while (AnyAlive()) {
                yield return Timing.WaitForSeconds(0.5f);
            }
            if (wave.rewards != null && wave.rewards.Length > 0) {
                // RewardCount random draws, with repeats allowed.
                for (int i = 0; i < wave.RewardCount; i++) {
                    GiveAll(wave.rewards[Random.Range(0, wave.rewards.Length)]);
                }
            }
        }
        for (int i = 0; i < current.MedalCount; i++) {
            GiveAll(current.medal);
        }
        gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kExitArena), exitDelay), false);
        yield return Timing.WaitForSeconds(exitDelay);
        // Clients are sent out before the host leaves locally.
        if (gc.multiplayer.inRoom && photonView != null) {
            photonView.RPC("RpcExitArena", PhotonTargets.Others);
        }
        ExitArena();
    }

    bool AnyAlive() {
        for (int i = 0; i < spawned.Count; i++) {
            if (spawned[i] != null && spawned[i].Alive) {
                return true;
            }
        }
        return false;
    }

    void GiveAll(ObjectAsset item) {
        if (item == null) {
            return;
        }
        Give(item);
        if (GameController.instance.multiplayer.inRoom && photonView != null) {
            // Only the item id travels; each client resolves it through its own item asset list.
            photonView.RPC("RpcArenaReward", PhotonTargets.Others, item.id);
        }
    }

    [PunRPC]
    void RpcArenaReward(int itemId) {
        Give(GameController.instance.world.itemAssetList.Item(itemId));
    }

    void Give(ObjectAsset item) {
        GameController gc = GameController.instance;
        if (item == null) {
            return;
        }
        // AddToInventory returning -1 drops the item at the player's feet. With no player it is
        // lost, but the message still shows.
        if (gc.inventory.AddToInventory(item, 1) == -1 && gc.player != null) {
            gc.map.LootSpawn(gc.player.MyPosition, item, true);
        }
        gc.hud.ui_Message.Show(gc.lang.Translate(Translations.kLootedText).Replace("%s", item.Title), false);
    }

    [PunRPC]
    void RpcExitArena() {
        ExitArena();
    }

    void ExitArena() {
        GameController gc = GameController.instance;
        running = false;
        current = null;
        spawned.Clear();
        // Besides clearing state, this rebuilds the arena map and places the player at a spawn
        // location.
        gc.map.InitArena();
        if (gc.player != null) {
            Vector3 pos = gc.map.FindSpawnLocation(-1);
            gc.player.MyTransform.position = pos;
            gc.camera.CenterOnMe(pos);
        }
        gc.sound.Init(0, true);
    }
}
