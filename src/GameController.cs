/*
 * Central singleton that holds inspector references to the subsystem controllers and drives a
 * session from boot through slot choice, loading, saving, respawn and return to menu. Awake and
 * Setup prepare frame rate, logging and account identifiers. A slot chosen in the character-select
 * HUD sets gameSlot, which SlotSavePath maps to an ES2 save path; an existing slot runs Play, and
 * a missing one opens character creation, whose completion re-enters the slot handler. Play starts
 * one of seven MEC coroutines by mode and by host or client; each initialises subsystems in a
 * fixed order, creates the player, marks the state playing and raises onGameStarted. Save and
 * QuickSave write per-subsystem data, limiting shared map, world and time data to the session
 * owner, and stamp a hash that ValidateHash checks on the next Play.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Raised by CreatePlayer after the player field already points at the new instance, so
    /// handlers can read GameController.instance.player.
    /// </summary>
    public delegate void OnPlayerCreated();
    public event OnPlayerCreated onPlayerCreated;

    /// <summary>
    /// Raised at the end of each loading coroutine; the flag is true for the three Begin loaders,
    /// false for the three Client loaders, and for PVP it is whatever Play passed in.
    /// </summary>
    public delegate void OnGameStarted(bool host);
    public event OnGameStarted onGameStarted;

    /// <summary>
    /// Raised at most once per controller, on the first Play call that passes the loading guard,
    /// before any loading coroutine starts.
    /// </summary>
    public delegate void OnFirstGameStart();
    public event OnFirstGameStart onFirstGameStart;

    /// <summary>
    /// Read both by the instance getter and by Awake; when true the controller's GameObject is kept
    /// across scene loads.
    /// </summary>
    public bool dontDestoryOnLoad = false;

    /// <summary>
    /// Assigned by Awake, or lazily by the instance getter when it is read before Awake has run.
    /// </summary>
    private static GameController _instance;

    //Prefabs loaded into game
    public GameObject playerPrefab;

    //Controllers
    public MapController map;
    public PlayerController player;
    public SoundController sound;
    public CameraController camera;
    public HudController hud;
    public InventoryController inventory;
    public LanguageController lang;
    public WorldStateController world;
    public TimeController time;
    public CraftingController craft;
    public StorageController storage;
    public EquipmentController equipment;
    public HotKeyController hotkey;
    public CharacterCreator charCreator;
    public FishingController fishing;
    public LevelController level;
    public ShopController shop;
    public IAPController iap;
    public DController diamond;
    public PromoController promo;
    public QuestController quest;
    public SpinController spin;
    public StatsController stats;
    public MultiplayerController multiplayer;
    public NetworkController networkController;
    public ArenaController arenaController;
    public CraftableController craftable;
    public DungeonController dungeonController;
    public PVPArenaController pvpArenaController;

    /// <summary>
    /// MEC tag for the auto-save loop, so StartAutoSave and ReturnToMenu can kill it by tag.
    /// </summary>
    private string autoSaveTag = "autoSave";

    /// <summary>
    /// When true, Respawn wipes the slot and returns to the main menu instead of respawning; the
    /// game-over panel also receives this flag.
    /// </summary>
    public bool HARDCORE = false;

    /// <summary>
    /// Cleared by the first Play so onFirstGameStart fires only once.
    /// </summary>
    private bool firstGame = true;

    /// <summary>
    /// The parameter is an int, so only whole scales such as 0 to freeze or 1 for normal speed can
    /// be set.
    /// </summary>
    public void TimeScale(int scale)
    {
        Time.timeScale = scale;
    }

    /// <summary>
    /// IsPlaying and IsGameOver test currentState against these values.
    /// </summary>
    enum GameState
    {
        playing,
        menu,
        gameover,
        paused
    }

    /// <summary>
    /// Unity's bool conversion is false for a destroyed object as well as for null, so a stale
    /// reference also triggers a fresh FindObjectOfType lookup.
    /// </summary>
    public static GameController instance
    {
        get
        {
            if (!_instance)
            {
                _instance = GameObject.FindObjectOfType<GameController>();
                if (_instance.dontDestoryOnLoad)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The first instance runs Setup and becomes the singleton, also when a read of instance before
    /// this Awake has already found it; any later copy in a loaded scene destroys its whole
    /// GameObject, so only one controller's Start handlers get wired up.
    /// </summary>
    void Awake()
    {
        if (_instance == null || _instance == this)
        {

            // Setup runs before the singleton field is assigned; its loaded guard makes a second
            // call on the same object do nothing.
            Setup();

            //If I am the first instance, make me the Singleton
            _instance = this;
            if (dontDestoryOnLoad)
            {
                DontDestroyOnLoad(this);
            }
        }
        else
        {
            //If a Singleton already exists and you find
            //another reference in scene, destroy it!
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }

    }

    /// <summary>
    /// Guards Setup so its one-time work runs once per object.
    /// </summary>
    bool loaded = false;

    private void Setup()
    {
        if (!loaded)
        {
            loaded = true;
            // Caps rendering at 40 frames per second.
            Application.targetFrameRate = 40;

            // Unity's logger is switched off everywhere except the macOS editor; on that editor
            // the analytics logging flag is switched off instead.
            if (Application.platform != RuntimePlatform.OSXEditor)
            {
                UnityEngine.Debug.logger.logEnabled = false;
            }
            else
            {
                MyAnalytics.logging = false;
            }

            // IsPlaying stays false from here until a loading coroutine sets playing, unless the
            // multiplayer controller reports being in a room.
            currentState = GameState.menu;

            // Reads or creates the account-wide identifiers before any slot is opened.
            GeneratePlayerID();
        }
    }

    void Start()
    {
        // Start runs after every Awake in the scene, so hud and charCreator have already run their
        // own Awake when these handlers are attached.
        this.hud.ui_CharacterSelect.onSlotSelect += Hud_ui_CharacterSelect_onSlotSelect;
        this.charCreator.onCharacterCreated += CharCreator_onCharacterCreated;
    }

    /// <summary>
    /// If a session is already running, finishing character creation only unfreezes time; otherwise
    /// the slot handler runs again for gameSlot and re-checks whether that slot's save file exists.
    /// </summary>
    private void CharCreator_onCharacterCreated()
    {
        if (IsPlaying())
        {
            Time.timeScale = 1;
        }
        else
        {
            Hud_ui_CharacterSelect_onSlotSelect(gameSlot);
        }
    }

    public bool AMAZON = false;

    private int gameCount = 0;

    /// <summary>
    /// Handles a slot chosen in character select and either starts the game, aborts, or opens
    /// character creation.
    /// </summary>
    private void Hud_ui_CharacterSelect_onSlotSelect(int slot)
    {
        gameSlot = slot;

        // Picking a different slot from last time resets the world pools; previousSlot starts at
        // 0, so a first pick of slot 0 does not reset them.
        if (previousSlot != slot)
        {
            world.ResetPools();
        }

        previousSlot = slot;

        // For example, slot 1 resolves to kSavePath_2, and whether that file exists decides
        // between loading a game and creating a character.
        if (ES2.Exists(SlotSavePath))
        {
            // When this extra tagged entry is present in the slot file, a message is shown and the
            // session ends through Disconnect when online or ReturnToMenu when offline, and Play
            // is never called.
            if (ES2.Exists(instance.SlotSavePath + "&tag=lkdw"))
            {
                hud.ui_Message.Show("ERR: 999", true);
                if (multiplayer.online)
                {
                    networkController.Disconnect();
                }
                else
                {
                    ReturnToMenu();
                }
                return;
            }
            else
            {
                if (multiplayer.online)
                {

                }
                else
                {
                    Play();
                }
            }
        }
        else
        {
            // No save for this slot yet; CharCreator_onCharacterCreated calls back into this
            // handler once creation completes.
            hud.ui_CharacterCreate.Show();
        }
    }

    /// <summary>
    /// Set by Play and cleared at the end of every loading coroutine, so further Play calls during
    /// a load only play the click sound.
    /// </summary>
    bool loading = false;
    /// <summary>
    /// Filled by GeneratePlayerID from storage or by SetUID.
    /// </summary>
    [SerializeField]
    private ObscuredString uid;

    public bool validateAccount = false;

    /// <summary>
    /// Escape opens or closes the options panel, except while the game-over panel is active.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!hud.ui_Gameover.Active)
            {
                hud.ui_Options.TogglePanel();
            }
        }
    }

    public bool PaidMode
    {
        get
        {
            return false;
        }
    }

    public bool ChinaMode
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// An enum field defaults to its first member, so until Setup sets menu this reads as playing.
    /// </summary>
    GameState currentState;

    /// <summary>
    /// Being in a multiplayer room counts as playing regardless of currentState; for example, in a
    /// room after GameOver, IsPlaying() is true but IsPlaying(false) is false. Auto-save, Save,
    /// QuickSave and CharCreator_onCharacterCreated all rely on this default.
    /// </summary>
    public bool IsPlaying(bool inRoom = true)
    {
        return currentState == GameState.playing || (inRoom && multiplayer.inRoom);
    }

    public bool IsGameOver()
    {
        return currentState == GameState.gameover;
    }

    public void SetGameOverState()
    {
        currentState = GameState.gameover;
    }


    /// <summary>
    /// The state changes first, so offline IsPlaying turns false and the auto-save loop and
    /// non-forced saves stop while the game-over panel is shown.
    /// </summary>
    public void GameOver()
    {
        SetGameOverState();
        hud.ui_Gameover.Gameover(HARDCORE);
        sound.PlaySfx(Sfx.gameover);
    }

    /// <summary>
    /// Non-hardcore respawn rebuilds the session in place; hardcore deletes the slot and returns to
    /// the main menu.
    /// </summary>
    public void Respawn()
    {
        hud.ui_Status.Reset();
        hud.CloseInventory();
        if (!HARDCORE)
        {
            // This reduces to not in a room, or in a room with no other players; world, map and
            // time are reset only then, so state shared with other players is left alone.
            if (!multiplayer.inRoom || (multiplayer.inRoom && PhotonNetwork.otherPlayers.Length == 0))
            {
                world.Reset(false);
                map.Reset(true);
                time.SetTime(0, 1);
            }

            player.Respawn();
            equipment.Refresh();

            // The mode-specific map is rebuilt after the player respawns; arena and dungeon also
            // reset sound to floor 0, PVP does not.
            if (multiplayer.Arena)
            {
                map.InitArena();
                sound.Init(0, true);
            }
            else if (multiplayer.Dungeon)
            {
                map.InitDungeon();
                sound.Init(0, true);
            }
            else if (multiplayer.PVPArena)
            {
                map.InitPVPArena();
            }

            // Toggles off the game-over panel that GameOver opened, then play resumes.
            hud.ui_Gameover.TogglePanel();
            currentState = GameState.playing;

            // The FOV controller is set to day only outside a room.
            if (!multiplayer.inRoom)
            {
                FovController.Instance.Day(true);
            }
        }
        else
        {
            // currentState stays gameover here, and the slot's save file is deleted before the
            // main menu is shown.
            world.Reset(true);
            time.Reset();
            DeleteSlot(gameSlot);
            hud.ui_Gameover.Close();
            hud.ui_MainMenu.Show();
        }

    }

    public void Play()
    {
        sound.PlaySfx(Sfx.click);

        // Only the first click starts loading; later clicks while loading stay just a sound.
        if (!loading)
        {
            loading = true;

            hud.ui_Loading.Show();
            hud.ui_MainMenu.Close();
            hud.ui_Options.ShowReturnToMenuButton(true);

            validateAccount = false;

            if (firstGame)
            {
                firstGame = false;
                if (onFirstGameStart != null)
                {
                    onFirstGameStart();
                }
            }

            // Runs before any loading; a mismatch only logs an analytics event, and loading
            // continues anyway.
            ValidateHash();

            // Offline players and the room master run the Begin loaders, which build the world;
            // other clients run the Client loaders. PVP uses one coroutine for both, with a host
            // flag.
            if(!multiplayer.online || multiplayer.IsMaster)
            {
                if (multiplayer.Arena)
                {
                    Timing.RunCoroutine(_BeginLoadingArena());
                }else if (multiplayer.Dungeon)
                {
                    Timing.RunCoroutine(_BeginLoadingDungeon());
                }
                else if (multiplayer.PVPArena)
                {
                    Timing.RunCoroutine(_BeginLoadingPVPArena(true));
                }
                else
                {
                    Timing.RunCoroutine(_BeginLoading());
                }
            }
            else
            {
                if (multiplayer.Arena)
                {
                    Timing.RunCoroutine(_ClientLoadingArena());
                }
                else if (multiplayer.Dungeon)
                {
                    Timing.RunCoroutine(_ClientLoadingDungeon());
                }
                else if (multiplayer.PVPArena)
                {
                    Timing.RunCoroutine(_BeginLoadingPVPArena(false));
                }
                else
                {
                    Timing.RunCoroutine(_ClientLoading());
                }
            }
        }
    }

    /// <summary>
    /// Killing by tag before starting means a new session never leaves two auto-save loops running.
    /// </summary>
    private void StartAutoSave()
    {
        Timing.KillCoroutines(autoSaveTag);
        Timing.RunCoroutine(_AutoSave(), autoSaveTag);
    }

    /// <summary>
    /// Client loader: waits 0.1 s, does not reset or generate the world, marks map and world as not
    /// owned and initialises time with true.
    /// </summary>
    IEnumerator<float> _ClientLoading()
    {
        yield return Timing.WaitForSeconds(0.1f);
        StartAutoSave();
        inventory.Init(hud.ui_Inventory);
        map.MyWorld = false;
        world.MyWorld = false;
        hotkey.Init();
        time.Init(true);
        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        // Chunk data is loaded around the player's position after player.Init; the int casts
        // truncate toward zero, so a position of (12.7, -3.4) loads around (12, -3).
        map.LoadChunkData((int)player.MyPosition.x, (int)player.MyPosition.y, 0, true);
        equipment.Init();
        world.Init();
        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(true);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        player.SetFloor(map.CurrentFloor);

        currentState = GameState.playing;
        // The state is playing during this wait; map.CurrentFloorSet, clearing loading and hiding
        // the loading screen follow it, so Play stays locked until then.
        yield return Timing.WaitForSeconds(0.1f);

        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        validateAccount = false;

        if(onGameStarted != null)
        {
            onGameStarted(false);
        }
    }

    /// <summary>
    /// Host or offline loader: resets the world and generates the map, then initialises every other
    /// subsystem only after generation ends.
    /// </summary>
    IEnumerator<float> _BeginLoading()
    {
        StartAutoSave();
        world.Reset(false);
        map.Init();
        map.MyWorld = true;
        world.MyWorld = true;
        // Generation is polled every 0.1 s; one that takes about 0.35 s ends after roughly four
        // waits.
        while (map.GeneratingMap)
        {
            yield return Timing.WaitForSeconds(0.1f);
        }

        inventory.Init(hud.ui_Inventory);
        hotkey.Init();
        time.Init(false);
        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        equipment.Init();
        world.Init();
        // Sound starts with the current floor and the time controller's day flag, after time.Init
        // has run.
        sound.Init(map.CurrentFloor, time.dayTime);

        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(true);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();
        player.SetFloor(map.CurrentFloor);

        currentState = GameState.playing;

        // FOV is initialised from the current floor and time state, only in this loader.
        FovController.Instance.Init(map.CurrentFloor, time.CurrentTimeState);

        yield return Timing.WaitForSeconds(0.1f);

        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if(onGameStarted != null)
        {
            onGameStarted(true);
        }
    }

    /// <summary>
    /// Client arena loader: no world reset, and sound starts on floor 0 with true as its day flag.
    /// </summary>
    IEnumerator<float> _ClientLoadingArena()
    {
        yield return Timing.WaitForSeconds(0.1f);
        StartAutoSave();
        
        map.MyWorld = false;
        world.MyWorld = false;

        inventory.Init(hud.ui_Inventory);
        hotkey.Init();

        map.InitArena();
        arenaController.TurnOn();

        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);

        equipment.Init();

        sound.Init(0, true);
        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(false);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        currentState = GameState.playing;

        yield return Timing.WaitForSeconds(0.1f);
        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if (onGameStarted != null)
        {
            onGameStarted(false);
        }
    }

    /// <summary>
    /// Host arena loader: also resets the world and fills the HUD arena list, and passes
    /// time.dayTime to sound.
    /// </summary>
    IEnumerator<float> _BeginLoadingArena()
    {
        StartAutoSave();

        world.Reset(false);
        map.InitArena();
        arenaController.TurnOn();
        hud.ui_Arena.InitArenaList();
        map.MyWorld = true;
        world.MyWorld = true;

        inventory.Init(hud.ui_Inventory);
        hotkey.Init();
        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        equipment.Init();

        sound.Init(0, time.dayTime);

        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(false);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        currentState = GameState.playing;

        yield return Timing.WaitForSeconds(0.1f);

        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if (onGameStarted != null)
        {
            onGameStarted(true);
        }
    }

    /// <summary>
    /// Client dungeon loader: builds the dungeon map and turns the dungeon controller on without
    /// resetting the world.
    /// </summary>
    IEnumerator<float> _ClientLoadingDungeon()
    {
        yield return Timing.WaitForSeconds(0.1f);
        StartAutoSave();
        
        inventory.Init(hud.ui_Inventory);
        hotkey.Init();
        map.InitDungeon();
        map.MyWorld = false;
        world.MyWorld = false;

        dungeonController.TurnOn();

        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        equipment.Init();

        sound.Init(0, true);
        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(false);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        currentState = GameState.playing;

        yield return Timing.WaitForSeconds(0.1f);
        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if (onGameStarted != null)
        {
            onGameStarted(false);
        }
    }

    /// <summary>
    /// Host dungeon loader: resets the world before building the dungeon and passes time.dayTime to
    /// sound.
    /// </summary>
    IEnumerator<float> _BeginLoadingDungeon()
    {
        StartAutoSave();

        world.Reset(false);
        map.InitDungeon();

        dungeonController.TurnOn();

        map.MyWorld = true;
        world.MyWorld = true;

        inventory.Init(hud.ui_Inventory);
        hotkey.Init();
        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        equipment.Init();

        sound.Init(0, time.dayTime);

        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(false);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        currentState = GameState.playing;

        yield return Timing.WaitForSeconds(0.1f);

        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if (onGameStarted != null)
        {
            onGameStarted(true);
        }
    }

    /// <summary>
    /// In PVP no side owns the world, so MyWorld is false even for the host; onGameStarted passes
    /// the host flag on.
    /// </summary>
    IEnumerator<float> _BeginLoadingPVPArena(bool host)
    {
        // Unlike the other loaders, this one never calls sound.Init, and it resets the world for
        // clients as well as hosts.
        StartAutoSave();

        world.Reset(false);
        map.InitPVPArena();
        pvpArenaController.TurnOn();
        map.MyWorld = false;
        world.MyWorld = false;

        inventory.Init(hud.ui_Inventory);
        hotkey.Init();
        charCreator.Init();
        level.Init();
        CreatePlayer(multiplayer.online);
        player.Init(charCreator.FaceSprite, charCreator.HairSprite);
        equipment.Init();
        diamond.UpdateDiamonds();
        hud.ui_Clock.ShowDay(false);
        //UI buttons add allots to memory, force a refresh at thsi point
        GC.Collect();

        currentState = GameState.playing;

        yield return Timing.WaitForSeconds(0.1f);

        map.CurrentFloorSet();
        loading = false;
        hud.ui_Loading.Hide();

        if (onGameStarted != null)
        {
            onGameStarted(host);
        }
    }

    /// <summary>
    /// Any previous player object is destroyed before the new one is made; Unity's Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    private void CreatePlayer(bool online)
    {
        if (player != null)
        {
            Destroy(player.gameObject);
        }
        if (online)
        {
            // Photon's Instantiate loads the "PlayerController" resource at the origin in group 0
            // and replicates it to the other clients in the room; offline the inspector prefab is
            // used.
            GameObject go = PhotonNetwork.Instantiate("PlayerController", Vector2.zero, Quaternion.identity, 0);
            player = go.GetComponent<PlayerController>();
        }
        else
        {
            GameObject go = Instantiate(playerPrefab);
            player = go.GetComponent<PlayerController>();
        }

        if (onPlayerCreated != null)
        {
            onPlayerCreated();
        }
    }

    /// <summary>
    /// Slots 0, 1 and 2 map to three save paths; any other value falls back to slot 0's path in
    /// SlotSavePath, while DeleteSlot deletes nothing for it.
    /// </summary>
    public int gameSlot = 0;

    IEnumerator<float> _AutoSave()
    {
        while (true)
        {
            // Waits 300 seconds between checks, and saves only while IsPlaying is true.
            yield return Timing.WaitForSeconds(300);

            if (IsPlaying())
            {
                hud.ui_Message.Show(Translations.kAutoSave, true);
                // Waits one frame between showing the auto-save message and the save itself, which
                // also syncs to the cloud.
                yield return 0;

                Save(true);
            }
        }
    }

    public void Save(bool sync = true, bool force = false)
    {
        // force skips both the playing check and the player null check; player.Save is still
        // guarded further down.
        if (force || (IsPlaying() && player != null))
        {
            // Offline gives true, an online master that owns the world gives true, any other
            // online client gives false, and OtherMode then forces false in every case.
            bool worldAndMapSave;
            if (multiplayer.online)
            {
                if (multiplayer.IsMaster && multiplayer.MyWorld)
                {
                    worldAndMapSave = true;
                }
                else
                {
                    worldAndMapSave = false;
                }
            }
            else
            {
                worldAndMapSave = true;
            }

            if (multiplayer.OtherMode)
            {
                worldAndMapSave = false;
            }

            if (worldAndMapSave)
            {
                map.Save();
            }

            inventory.Save();
            equipment.Save();
            hotkey.Save();

            if (worldAndMapSave)
            {
                world.Save();
            }
            level.Save();

            if (player != null)
            {
                player.Save();
            }


            craftable.Save();


            if (worldAndMapSave)
            {
                time.Save();
            }

            // The hash is the last local write, just before the optional cloud upload.
            HashSave();

            if (sync)
            {
                // Quit passes false, so quitting never triggers a cloud upload.
                SaveController.instance.SaveToCloud();
            }
        }
    }

    /// <summary>
    /// Nothing is checked unless the global file holds a hash; a missing slot hash and a differing
    /// one log different events, each named with the UID appended.
    /// </summary>
    private void ValidateHash()
    {
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=vhsh"))
        {
            string game_g_Hash = ES2.Load<string>(Definitions.kSavePath_g + "&tag=vhsh");
            if (!ES2.Exists(SlotSavePath + "&tag=vhsh"))
            {
                MyAnalytics.LogEvent("HashMissing" + UID, "Backup");
            }
            else if (ES2.Load<string>(SlotSavePath + "&tag=vhsh") != game_g_Hash)
            {
                MyAnalytics.LogEvent("InvalidHash" + UID, "Backup");
            }
        }
    }

    private void HashSave()
    {
        // The hash comes from the current timestamp, not from the saved data.
        string hash = Helpers.Md5Sum("" + Helpers.GetTimeStamp());

        // Each slot file that exists gets the same hash as the global file, so a slot file brought
        // back from elsewhere keeps an older value and fails the ValidateHash comparison.
        if (ES2.Exists(Definitions.kSavePath))
        {
            ES2.Save(hash, Definitions.kSavePath + "&tag=vhsh");
        }

        if (ES2.Exists(Definitions.kSavePath_2))
        {
            ES2.Save(hash, Definitions.kSavePath_2 + "&tag=vhsh");
        }

        if (ES2.Exists(Definitions.kSavePath_3))
        {
            ES2.Save(hash, Definitions.kSavePath_3 + "&tag=vhsh");
        }

        ES2.Save(hash, Definitions.kSavePath_g + "&tag=vhsh");
    }

    /// <summary>
    /// A lighter save: map.QuickSave instead of map.Save, and no level, craftable or time data and
    /// no cloud sync; mapSave and worldSave let callers skip those parts, and force bypasses only
    /// the playing check.
    /// </summary>
    public void QuickSave(bool force = false, bool mapSave = true, bool worldSave = true)
    {
        if(IsPlaying() || force)
        {
            bool worldAndMapSave;
            if (multiplayer.online)
            {
                if (multiplayer.IsMaster && multiplayer.MyWorld)
                {
                    worldAndMapSave = true;
                }
                else
                {
                    worldAndMapSave = false;
                }
            }
            else
            {
                worldAndMapSave = true;
            }

            if (multiplayer.OtherMode)
            {
                worldAndMapSave = false;
            }

            if (worldAndMapSave)
            {
                if (mapSave)
                {
                    map.QuickSave();
                }


                if (worldSave)
                {
                    world.Save();
                }
            }

            inventory.Save();
            equipment.Save();
            hotkey.Save();

            if (player != null)
            {
                player.Save();
            }

            HashSave();
        }
    }

    /// <summary>
    /// Maps gameSlot to its save file; values outside 0 to 2 return slot 0's path.
    /// </summary>
    public string SlotSavePath
    {
        get
        {
            switch (gameSlot)
            {
                case 0:
                    return Definitions.kSavePath;
                case 1:
                    return Definitions.kSavePath_2;
                case 2:
                    return Definitions.kSavePath_3;
            }
            return Definitions.kSavePath;
        }
    }

    /// <summary>
    /// Same slot mapping as SlotSavePath, over the raw path constants.
    /// </summary>
    public string SlotSavePathRaw
    {
        get
        {
            switch (gameSlot)
            {
                case 0:
                    return Definitions.kSavePath_Raw;
                case 1:
                    return Definitions.kSavePath_Raw2;
                case 2:
                    return Definitions.kSavePath_Raw3;
            }
            return Definitions.kSavePath_Raw;
        }
    }

    /// <summary>
    /// Deletes the current slot's file; unlike DeleteSlot it leaves the world pools untouched.
    /// </summary>
    public void Delete()
    {
        ES2.Delete(SlotSavePath);
    }

    /// <summary>
    /// An unknown slot deletes nothing, but the world pools are still reset.
    /// </summary>
    public void DeleteSlot(int slot)
    {
        switch (slot)
        {
            case 0:
                ES2.Delete(Definitions.kSavePath);
                break;
            case 1:
                ES2.Delete(Definitions.kSavePath_2);
                break;
            case 2:
                ES2.Delete(Definitions.kSavePath_3);
                break;
        }

        world.ResetPools();
    }

    /// <summary>
    /// Delete world from savepath
    /// </summary>
    /// <param name="slot">Save slot</param>
    public void ResetWorld(int slot)
    {
        // For each known slot, the world entry and map content are removed and the stored
        // character is moved back to the origin; an unknown slot does nothing.
        switch (slot)
        {
            case 0:
                ES2.Delete(Definitions.kSavePath + world.Tag);
                map.ResetMapContent(Definitions.kSavePath);

                ResetCharacterStartingPos(Definitions.kSavePath + "&tag=PC");
                break;
            case 1:
                ES2.Delete(Definitions.kSavePath_2 + world.Tag);
                map.ResetMapContent(Definitions.kSavePath_2);

                ResetCharacterStartingPos(Definitions.kSavePath_2 + "&tag=PC");
                break;
            case 2:
                ES2.Delete(Definitions.kSavePath_3 + world.Tag);
                map.ResetMapContent(Definitions.kSavePath_3);

                ResetCharacterStartingPos(Definitions.kSavePath_3 + "&tag=PC");
                break;
        }
    }

    /// <summary>
    /// Does nothing when no player data is stored at the path; otherwise loads it, prepares it with
    /// Vector2.zero and writes it back to the same path.
    /// </summary>
    public void ResetCharacterStartingPos(string savePath)
    {
        if (ES2.Exists(savePath))
        {
            PlayerProperties properties = ES2.Load<PlayerProperties>(savePath);
            properties.Load(false);
            properties.PreSave(Vector2.zero);
            ES2.Save(properties, savePath);
        }
    }

    /// <summary>
    /// The state becomes gameover first and auto-save is killed before the subsystems are reset, so
    /// a save cannot run mid-reset.
    /// </summary>
    public void ReturnToMenu()
    {
        currentState = GameState.gameover;
        Timing.KillCoroutines(autoSaveTag);
        hud.Reset();
        arenaController.Reset(true);
        dungeonController.Reset(true);
        pvpArenaController.Reset(true);
        multiplayer.Reset();
        FovController.Instance.Reset();
        promo.CheckMenuAdOffer();
        // Clears the local player's Photon custom properties so none carry into the next session.
        PhotonNetwork.player.customProperties.Clear();
        hud.ui_Status.Reset();
        hud.CloseInventory();
        world.Reset(true);
        // map.Reset(false) is followed by ResetBounds to reset the map bounds.
        map.Reset(false);
        //reset map bounds only;
        map.ResetBounds();
        time.Reset();
        hud.ui_MainMenu.Show();
        hud.ui_Options.ShowReturnToMenuButton(false);
    }

    public void Quit()
    {
        // Saves without cloud sync and without force, so nothing is written unless IsPlaying is
        // true and a player exists.
        Save(false, false);

        MyAnalytics.LogClick("Quit", "Click");
        Application.Quit();
    }

    /// <summary>
    /// Logs the click on every platform but opens the store page only on Android.
    /// </summary>
    public void Rate()
    {
        MyAnalytics.LogClick("Rate", "Click");

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.talvoria.pixelsurvival3");
        }
    }
    /// <summary>
    /// Opens the store search only on Android and logs nothing.
    /// </summary>
    public void MoreGames()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://search?q=pub:Talvoria");
        }
    }

    public string UID
    {
        get
        {
            return uid;
        }
    }
    
    /// <summary>
    /// Persisting to the global file lets GeneratePlayerID restore this value on the next launch.
    /// </summary>
    public void SetUID(string uid)
    {
        this.uid = uid;
        ES2.Save(uid, Definitions.kSavePath_g + "&tag=uuui");
    }

    public string GUID
    {
        get
        {
            return gUid;
        }
    }

    /// <summary>
    /// True when no first-game timestamp was stored at startup.
    /// </summary>
    ObscuredBool newAcc;
    public bool NewAcc
    {
        get
        {
            return newAcc;
        }

    }

    [SerializeField]
    private ObscuredString gUid;
    /// <summary>
    /// Starts at 0, matching slot 0, for the change check in the slot handler.
    /// </summary>
    private ObscuredInt previousSlot = 0;

    /// <summary>
    /// The first-game timestamp and the generated ID are written once and reloaded afterwards; uid
    /// is loaded only if one was stored.
    /// </summary>
    private void GeneratePlayerID()
    {
        if (!ES2.Exists(Definitions.kSavePath_g + "&tag=firstg"))
        {
            newAcc = true;
            firstG = (int)Helpers.GetTimeStamp();
            ES2.Save((int)firstG, Definitions.kSavePath_g + "&tag=firstg");
        }
        else
        {
            newAcc = false;
            firstG = ES2.Load<int>(Definitions.kSavePath_g + "&tag=firstg");
        }

        if (ES2.Exists(Definitions.kSavePath_g + "&tag=uuui"))
        {
            uid = ES2.Load<string>(Definitions.kSavePath_g + "&tag=uuui");
        }

        if (ES2.Exists(Definitions.kSavePath_g + "&tag=gguid"))
        {
            gUid = ES2.Load<string>(Definitions.kSavePath_g + "&tag=gguid");
        }
        else
        {
            DateTime now = DateTime.Now;
            int delta = now.Year - 2000;
            // Parts are joined as plain numbers without zero padding, so field widths vary;
            // Random.Range with ints excludes the upper bound, giving 1 to 999 and 0 to 999.
            string g_uuid = "" + delta;
            g_uuid += now.Month;
            g_uuid += now.Day;
            g_uuid += now.Hour;
            g_uuid += now.Minute;
            g_uuid += UnityEngine.Random.Range(1, 1000);
            g_uuid += "_";
            g_uuid += UnityEngine.Random.Range(0, 1000);
            g_uuid += now.Second;

            gUid = g_uuid;
            ES2.Save(g_uuid, Definitions.kSavePath_g + "&tag=gguid");
        }
    }

    /// <summary>
    /// The stored first-game timestamp, cast to int before saving.
    /// </summary>
    ObscuredInt firstG;
    public double HowOldAreYou()
    {
        // Divides by 86400, the seconds in a day, so a difference of 129600 gives 1.5 days.
        return (Helpers.GetTimeStamp() - (int)firstG) / 86400d;
    }
}
