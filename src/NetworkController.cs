/*
 * Wraps the PUN connection for the rest of the game. Awake starts offline so single play runs
 * locally with this client as master, and Multiplayer switches online with custom authentication;
 * once connected, OnConnectedToMaster joins the lobby. FindGame and the two room creation calls
 * store the chosen mode through SetMode, and RoomProperties turns it into room properties.
 * OnJoinedRoom copies that mode into the MultiplayerController only on the master. Lobby room
 * lists are tallied per mode by RoomsUpdated, each PUN callback is relayed through a null-checked
 * event, and any disconnect puts PUN back into offline mode.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The Photon connection. Single play runs in PUN's offline mode (so this client is the master);
/// Multiplayer() goes online to the region the player picked and joins the lobby. Rooms carry the
/// bool properties pvp, arena, dungeon and pvpArena, listed in the lobby so that open games can
/// be counted by mode. PUN's callbacks come back to the game as this class's events.
/// </summary>
public class NetworkController : Photon.PunBehaviour {

    public delegate void OnConnectedToLobbyEvent();
    public event OnConnectedToLobbyEvent onConnectedToLobby;

    /// <summary>
    /// The flag is PhotonNetwork.isMasterClient at the moment the room is joined, so listeners know
    /// whether this client owns the world.
    /// </summary>
    public delegate void OnConnectedEvent(bool master);
    public event OnConnectedEvent onConnected;

    public delegate void OnDisconnectedEvent();
    public event OnDisconnectedEvent onDisconnected;

    public delegate void OnDisconnectedFromRoomEvent();
    public event OnDisconnectedFromRoomEvent onDisconnectedFromRoom;

    public delegate void OnFailToAuthenticate(string error);
    public event OnFailToAuthenticate onFailToAuthenticate;

    public delegate void OnFailToConnect(DisconnectCause error);
    public event OnFailToConnect onFailToConnect;

    public delegate void OnFailToJoinRoom();
    public event OnFailToJoinRoom onFailToJoinRoom;

    public delegate void OnRoomsUpdated(int survival, int pvp, int arena, int dungeon, int pvpArena);
    public event OnRoomsUpdated onRoomsUpdated;

    public delegate void OnPlayerJoinedRoom(PhotonPlayer player, string nickname, string accountId);
    public event OnPlayerJoinedRoom onPlayerJoinedRoom;

    public delegate void OnPlayerLeftRoom(PhotonPlayer player);
    public event OnPlayerLeftRoom onPlayerLeftRoom;

    /// <summary>
    /// PUN's raw array is passed on unchanged; unpacking it is left to the listeners.
    /// </summary>
    public delegate void OnPlayerPropChanged(object[] playerAndUpdatedProps);
    public event OnPlayerPropChanged onPlayerPropChanged;

    /// <summary>
    /// While set, the master ignores damage requests for units (Unit.RpcTakeDamage).
    /// </summary>
    public static bool ResumeWipe = false;

    /// <summary>
    /// These strings must match in three places: the room properties, the lobby-listed keys and the
    /// Flag reads. Renaming one breaks both random matching and the per-mode counts.
    /// </summary>
    const string kPVP = "pvp", kArena = "arena", kDungeon = "dungeon", kPVPArena = "pvpArena";

    /// <summary>
    /// The same value is the matchmaking filter in JoinRandomRoom and the player cap of created
    /// rooms.
    /// </summary>
    [SerializeField]
    private byte maxPlayers = 4;

    /// <summary>
    /// The last SetMode call overwrites these, and both RoomProperties and OnJoinedRoom read them.
    /// They therefore always describe the most recent find or create request.
    /// </summary>
    private bool arena, dungeon, pvpArena;

    void Awake() {
        // Being offline from the start lets PUN calls in single play run locally without a server.
        PhotonNetwork.offlineMode = true;
    }

    public void Multiplayer() {
        // If already in the lobby, the lobby callback is replayed so listeners get fresh counts
        // and onConnectedToLobby again without reconnecting.
        if (PhotonNetwork.insideLobby) {
            OnJoinedLobby();
            return;
        }
        // If connected online but outside the lobby, only the lobby join is needed; authentication
        // is already done.
        if (!PhotonNetwork.offlineMode && PhotonNetwork.connected) {
            PhotonNetwork.JoinLobby();
            return;
        }
        // Offline mode must be left, and AuthValues set, before ConnectUsingSettings, because the
        // credentials are sent when connecting.
        PhotonNetwork.offlineMode = false;
        MultiplayerController mp = GameController.instance.multiplayer;
        // The player name is the account id, which OnPhotonPlayerConnected later passes on as
        // accountId.
        PhotonNetwork.playerName = mp.AccountID;
        AuthenticationValues auth = new AuthenticationValues(mp.AccountID);
        auth.AuthType = CustomAuthenticationType.Custom;
        auth.AddAuthParameter("aid", mp.AccountID);
        auth.AddAuthParameter("uid", GameController.instance.UID);
        PhotonNetwork.AuthValues = auth;
        // PUN keeps players apart by this version string, so only clients whose combined server
        // and build versions match see each other.
        PhotonNetwork.ConnectUsingSettings((string)Definitions.PUNServerVersion + (string)Definitions.AppBuildVersion);
    }

    public void Disconnect() {
        // Offline there is no real connection to close, so the handler is called directly; it
        // still resets offline mode and raises onDisconnected.
        if (PhotonNetwork.offlineMode) {
            OnDisconnectedFromPhoton();
        } else {
            PhotonNetwork.Disconnect();
        }
    }

    void SetMode(bool arena, bool dungeon, bool pvpArena) {
        this.arena = arena;
        this.dungeon = dungeon;
        this.pvpArena = pvpArena;
    }

    Hashtable RoomProperties() {
        Hashtable props = new Hashtable();
        // pvp can be true only for a survival room, and then only when the player chose PVP. For
        // example, an arena room always gets pvp false, whatever that choice.
        props[kPVP] = !arena && !dungeon && !pvpArena && (bool)GameController.instance.multiplayer.pvp;
        props[kArena] = arena;
        props[kDungeon] = dungeon;
        props[kPVPArena] = pvpArena;
        return props;
    }

    /// <summary>
    /// Joins a random open room of the mode: survival (with the player's PVP choice), arena,
    /// dungeon or PVP arena.
    /// </summary>
    public void FindGame(bool survival, bool arena = false, bool dungeon = false, bool pvpArena = false) {
        SetMode(arena, dungeon, pvpArena);
        // All four flags are sent as expected properties, so a room must match every one. A
        // non-PVP survival search only finds rooms whose four flags are all false. A failed search
        // raises onFailToJoinRoom.
        PhotonNetwork.JoinRandomRoom(RoomProperties(), maxPlayers);
    }

    public void CreatePrivateRoom(bool survival, bool arena = false, bool dungeon = false, bool pvpArena = false) {
        SetMode(arena, dungeon, pvpArena);
        CreateRoom(false);
    }

    public void CreatePublicRoom(bool survival, bool arena = false, bool dungeon = false, bool pvpArena = false) {
        SetMode(arena, dungeon, pvpArena);
        CreateRoom(true);
    }

    void CreateRoom(bool visible) {
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = maxPlayers;
        options.IsVisible = visible;
        options.IsOpen = true;
        // This makes each player's user id visible to the other players in the room.
        options.PublishUserId = true;
        options.CustomRoomProperties = RoomProperties();
        // Listing these keys in the lobby is what lets JoinRandomRoom filter on them and lets
        // RoomsUpdated read them from the room list.
        options.CustomRoomPropertiesForLobby = new string[] { kPVP, kArena, kDungeon, kPVPArena };
        // A null name lets the server pick a unique room name.
        PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
    }

    static bool Flag(RoomInfo room, string key) {
        // A missing key or a non-bool value counts as false.
        object v = room.customProperties[key];
        return v is bool && (bool)v;
    }

    void RoomsUpdated() {
        int survival = 0, pvp = 0, arenas = 0, dungeons = 0, pvpArenas = 0;
        // Each listed room is counted exactly once, with priority arena, then dungeon, then PVP
        // arena, then pvp. For example, a room with arena and pvp both true counts as an arena. A
        // room with no flags set counts as survival. Rooms created with IsVisible false are not in
        // the lobby list and are never counted.
        foreach (RoomInfo room in PhotonNetwork.GetRoomList()) {
            if (Flag(room, kArena)) arenas++;
            else if (Flag(room, kDungeon)) dungeons++;
            else if (Flag(room, kPVPArena)) pvpArenas++;
            else if (Flag(room, kPVP)) pvp++;
            else survival++;
        }
        if (onRoomsUpdated != null) {
            onRoomsUpdated(survival, pvp, arenas, dungeons, pvpArenas);
        }
    }

    public override void OnConnectedToMaster() {
        // The check keeps single play from trying to join a lobby.
        if (!PhotonNetwork.offlineMode) {
            PhotonNetwork.JoinLobby();
        }
    }

    public override void OnJoinedLobby() {
        RoomsUpdated();
        if (onConnectedToLobby != null) {
            onConnectedToLobby();
        }
    }

    public override void OnReceivedRoomListUpdate() {
        RoomsUpdated();
    }

    /// <summary>
    /// The host's mode flags are set here, before the game hears of the room; a client reads
    /// them from the room's properties itself.
    /// </summary>
    public override void OnJoinedRoom() {
        // A local single-play room is ignored, so onConnected is raised only for online rooms.
        if (PhotonNetwork.offlineMode) {
            return;
        }
        bool master = PhotonNetwork.isMasterClient;
        // Only the master holds the mode fields of the room it created; the other clients' fields
        // may describe a different request.
        if (master) {
            MultiplayerController mp = GameController.instance.multiplayer;
            mp.arena = arena;
            mp.dungeon = dungeon;
            mp.pvpArena = pvpArena;
        }
        if (onConnected != null) {
            onConnected(master);
        }
    }

    /// <summary>
    /// All three join and create failures collapse into one event, and PUN's code and message are
    /// dropped.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
        FailToJoin();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        FailToJoin();
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
        FailToJoin();
    }

    void FailToJoin() {
        if (onFailToJoinRoom != null) {
            onFailToJoinRoom();
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        if (onPlayerJoinedRoom != null) {
            // The nickname is null when the custom property is missing or is not a string. The
            // account id comes from the player name that Multiplayer set.
            onPlayerJoinedRoom(newPlayer, newPlayer.customProperties["nickname"] as string, newPlayer.name);
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        if (onPlayerLeftRoom != null) {
            onPlayerLeftRoom(otherPlayer);
        }
    }

    /// <summary>
    /// The world belongs to the master; when the master leaves, the room ends for everyone.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        // Any change of master disconnects this client from Photon completely, not just from the
        // room.
        Disconnect();
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        if (onPlayerPropChanged != null) {
            onPlayerPropChanged(playerAndUpdatedProps);
        }
    }

    public override void OnLeftRoom() {
        if (onDisconnectedFromRoom != null) {
            onDisconnectedFromRoom();
        }
    }

    /// <summary>
    /// Back to single play: offline mode again, then the game returns to the menu.
    /// </summary>
    public override void OnDisconnectedFromPhoton() {
        // Offline mode is restored before the event, so listeners already run in the single-play
        // state.
        PhotonNetwork.offlineMode = true;
        if (onDisconnected != null) {
            onDisconnected();
        }
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
        if (onFailToConnect != null) {
            onFailToConnect(cause);
        }
    }

    /// <summary>
    /// A connection lost after connecting is reported through the same event as a failed connect.
    /// </summary>
    public override void OnConnectionFail(DisconnectCause cause) {
        if (onFailToConnect != null) {
            onFailToConnect(cause);
        }
    }

    public override void OnCustomAuthenticationFailed(string debugMessage) {
        if (onFailToAuthenticate != null) {
            onFailToAuthenticate(debugMessage);
        }
    }
}
