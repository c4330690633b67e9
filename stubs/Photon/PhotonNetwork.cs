// Stand-in for Photon PUN classic (PhotonNetwork, rooms, players, options, enums): no game server; offline mode and one local room in which this client is master; callbacks go to the MonoBehaviours that define them (next frame online, at once offline, as PUN does). The host's join brings another client of the game into that room (see JoinOther).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause
{
    DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic, Exception,
    InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect, DisconnectByClientTimeout,
    InternalReceiveException, AuthenticationTicketExpired
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10 }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver,
    ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver,
    QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer,
    ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }
public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }
public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation = 4, Xbox = 5, None = byte.MaxValue }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby() { Name = string.Empty; }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string AuthGetParameters;
    public object AuthPostData;
    public string Token;
    public string UserId;

    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }

    public void AddAuthParameter(string key, string value)
    {
        string pair = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value);
        AuthGetParameters = string.IsNullOrEmpty(AuthGetParameters) ? pair : AuthGetParameters + "&" + pair;
    }

    public void SetAuthPostData(string data) { AuthPostData = data; }
}

public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
    public bool publishUserId;
    public bool cleanupCacheOnLeave = true;
    public int PlayerTtl;
    public int EmptyRoomTtl;

    public byte MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
    public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
    public bool IsOpen { get { return isOpen; } set { isOpen = value; } }
    public Hashtable CustomRoomProperties { get { return customRoomProperties; } set { customRoomProperties = value; } }
    public string[] CustomRoomPropertiesForLobby { get { return customRoomPropertiesForLobby; } set { customRoomPropertiesForLobby = value; } }
    public bool PublishUserId { get { return publishUserId; } set { publishUserId = value; } }
    public bool CleanupCacheOnLeave { get { return cleanupCacheOnLeave; } set { cleanupCacheOnLeave = value; } }
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
    public ReceiverGroup Receivers;
    public int[] TargetActors;
    public byte InterestGroup;
}

public class RoomInfo
{
    protected Hashtable customPropertiesField = new Hashtable();
    public string name { get; protected set; }
    public int playerCount { get; set; }
    public byte maxPlayers { get; set; }
    public bool open { get; set; }
    public bool visible { get; set; }
    public bool removedFromList { get; set; }
    public Hashtable customProperties { get { return customPropertiesField; } }

    public string Name { get { return name; } }
    public int PlayerCount { get { return playerCount; } }
    public byte MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
    public bool IsOpen { get { return open; } set { open = value; } }
    public bool IsVisible { get { return visible; } set { visible = value; } }
    public Hashtable CustomProperties { get { return customPropertiesField; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", playerCount, maxPlayers);
    }
}

public class Room : RoomInfo
{
    public string[] propertiesListedInLobby;
    public bool publishUserId;

    public Room(string roomName, RoomOptions options)
    {
        if (options == null) options = new RoomOptions();
        name = roomName;
        maxPlayers = options.maxPlayers;
        open = options.isOpen;
        visible = options.isVisible;
        publishUserId = options.publishUserId;
        propertiesListedInLobby = options.customRoomPropertiesForLobby;
        playerCount = 1;
        if (options.customRoomProperties != null)
            foreach (KeyValuePair<object, object> pair in options.customRoomProperties) customPropertiesField[pair.Key] = pair.Value;
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (!PhotonNetwork.Matches(customPropertiesField, expectedValues)) return;
        Hashtable changed = PhotonNetwork.Merge(customPropertiesField, propertiesToSet);
        PhotonNetwork.Callback("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    public void SetPropertiesListedInLobby(string[] propsListedInLobby) { propertiesListedInLobby = propsListedInLobby; }
}

public class PhotonPlayer
{
    public readonly bool isLocal;
    public object TagObject;
    readonly Hashtable customPropertiesField = new Hashtable();

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
    }

    public int ID { get; internal set; }
    public string name { get; set; }
    public string userId { get; internal set; }
    public Hashtable customProperties { get { return customPropertiesField; } }
    public Hashtable allProperties
    {
        get
        {
            Hashtable all = (Hashtable)customPropertiesField.Clone();
            all[(byte)255] = name;
            return all;
        }
    }
    public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
    public bool isInactive { get { return false; } }

    public string NickName { get { return name; } set { name = value; } }
    public string UserId { get { return userId; } }
    public Hashtable CustomProperties { get { return customPropertiesField; } }
    public bool IsLocal { get { return isLocal; } }
    public bool IsMasterClient { get { return isMasterClient; } }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (!PhotonNetwork.Matches(customPropertiesField, expectedValues)) return;
        Hashtable changed = PhotonNetwork.Merge(customPropertiesField, propertiesToSet);
        if (PhotonNetwork.inRoom) PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } });
    }

    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer local = PhotonNetwork.player;
        return PhotonNetwork.inRoom && local.ID == ID ? local : Array.Find(PhotonNetwork.otherPlayers, p => p.ID == ID);
    }

    public PhotonPlayer Get(int id) { return Find(id); }

    public override string ToString()
    {
        return string.IsNullOrEmpty(name) ? string.Format("#{0:00}", ID) : string.Format("#{0:00} '{1}'", ID, name);
    }
}

public static class PhotonNetwork
{
    public const string versionPUN = "1.x-standin";
    public const int MAX_VIEW_IDS = 1000;

    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;

    public static string gameVersion;
    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static bool autoCleanUpPlayerObjects = true;
    public static bool isMessageQueueRunning = true;
    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static AuthenticationValues AuthValues;
    public static TypedLobby lobby = TypedLobby.Default;
    public static CloudRegionCode CloudRegion { get; private set; }

    static ClientState state = ClientState.PeerCreated;
    static bool offline;
    static Room currentRoom;
    static bool inLobby;
    static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly List<PhotonPlayer> others = new List<PhotonPlayer>();
    static int lastViewSubId, lastActor;
    static int epoch;
    static readonly Stopwatch clock = Stopwatch.StartNew();

    static PhotonNetwork()
    {
        EngineLoop.onReset += ResetStandIn;
    }

    // --- state ---

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            currentRoom = null;
            localPlayer.ID = -1;
            if (offline) SendMonoMessage("OnConnectedToMaster");
        }
    }

    public static bool connected
    {
        get
        {
            if (offline) return true;
            return state != ClientState.PeerCreated && state != ClientState.Uninitialized && state != ClientState.Disconnected
                && state != ClientState.Disconnecting && state != ClientState.ConnectingToMasterserver;
        }
    }

    public static bool connecting { get { return !offline && state == ClientState.ConnectingToMasterserver; } }
    public static bool connectedAndReady
    {
        get { return offline || state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Joined; }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (offline) return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            return state;
        }
    }

    public static ConnectionState connectionState
    {
        get
        {
            if (offline) return ConnectionState.Connected;
            switch (state)
            {
                case ClientState.PeerCreated:
                case ClientState.Uninitialized:
                case ClientState.Disconnected: return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver: return ConnectionState.Connecting;
                case ClientState.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }

    public static bool insideLobby { get { return !offline && inLobby; } }
    public static bool inRoom { get { return currentRoom != null; } }
    public static Room room { get { return currentRoom; } }
    public static PhotonPlayer player { get { return localPlayer; } }
    public static PhotonPlayer masterClient { get { return currentRoom != null ? localPlayer : null; } }
    public static bool isMasterClient { get { return offline || currentRoom != null; } }
    public static bool isNonMasterClientInRoom { get { return !isMasterClient && currentRoom != null; } }
    public static PhotonPlayer[] playerList { get { return currentRoom != null ? others.Prepend(localPlayer).ToArray() : new PhotonPlayer[0]; } }
    public static PhotonPlayer[] otherPlayers { get { return others.ToArray(); } }
    public static string playerName { get { return localPlayer.name; } set { localPlayer.name = value; } }
    public static int countOfPlayers { get { return currentRoom != null ? 1 + others.Count : 0; } }
    public static int countOfRooms { get { return currentRoom != null ? 1 : 0; } }
    public static double time { get { return clock.Elapsed.TotalSeconds; } }
    public static int ServerTimestamp { get { return (int)clock.ElapsedMilliseconds; } }
    public static int GetPing() { return 0; }

    // --- connecting ---

    public static bool ConnectUsingSettings(string gameVersion) { return Connect(gameVersion, StoredRegion()); }
    public static bool ConnectToBestCloudServer(string gameVersion) { return Connect(gameVersion, StoredRegion()); }
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) { return Connect(gameVersion, region); }
    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return Connect(gameVersion, CloudRegionCode.none); }

    static CloudRegionCode StoredRegion()
    {
        // PUN keeps the chosen region under its own PlayerPrefs key.
        CloudRegionCode region;
        return Enum.TryParse(PlayerPrefs.GetString("PUNCloudBestRegion", ""), out region) ? region : CloudRegionCode.none;
    }

    static bool Connect(string version, CloudRegionCode region)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("Connect failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        gameVersion = version;
        CloudRegion = region;
        state = ClientState.ConnectingToMasterserver;
        if (AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId)) localPlayer.userId = AuthValues.UserId;
        else if (string.IsNullOrEmpty(localPlayer.userId)) localPlayer.userId = Guid.NewGuid().ToString();
        Post(delegate
        {
            if (state != ClientState.ConnectingToMasterserver) return;
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnConnectedToPhoton");
            if (autoJoinLobby) EnterLobby();
            else SendMonoMessage("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            LeftRoomCleanup();
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected || state == ClientState.Disconnecting) return;
        state = ClientState.Disconnecting;
        Post(delegate
        {
            inLobby = false;
            LeftRoomCleanup();
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    // --- lobby ---

    public static bool JoinLobby() { return JoinLobby(null); }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (offline || currentRoom != null || (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)) return false;
        if (typedLobby != null) lobby = typedLobby;
        Post(delegate { if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) EnterLobby(); });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!inLobby) return false;
        inLobby = false;
        state = ClientState.ConnectedToMaster;
        Callback("OnLeftLobby");
        return true;
    }

    static void EnterLobby()
    {
        inLobby = true;
        state = ClientState.JoinedLobby;
        SendMonoMessage("OnJoinedLobby");
        SendMonoMessage("OnReceivedRoomListUpdate");
    }

    /// <summary>The only room this stand-in knows is the local one, and only while it exists.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return currentRoom != null && currentRoom.visible ? new RoomInfo[] { currentRoom } : new RoomInfo[0];
    }

    // --- rooms ---

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return EnterRoom("CreateRoom", roomName, roomOptions, true, true); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers) { return CreateRoom(roomName, roomOptions, typedLobby); }
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return EnterRoom("JoinOrCreateRoom", roomName, roomOptions, true, true); }
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers) { return JoinOrCreateRoom(roomName, roomOptions, typedLobby); }
    public static bool JoinRoom(string roomName) { return EnterRoom("JoinRoom", roomName, null, false, false); }
    public static bool JoinRoom(string roomName, string[] expectedUsers) { return JoinRoom(roomName); }
    public static bool JoinRandomRoom() { return EnterRoom("JoinRandomRoom", null, null, false, false); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) { return JoinRandomRoom(); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null) { return JoinRandomRoom(); }

    static bool EnterRoom(string operation, string roomName, RoomOptions options, bool create, bool created)
    {
        if (offline)
        {
            // PUN's offline mode enters its single offline room for any of these calls.
            if (currentRoom != null)
            {
                Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterRoomNow(string.IsNullOrEmpty(roomName) ? "offline room" : roomName, options, true);
            return true;
        }
        if (currentRoom != null || (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby))
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = ClientState.Joining;
        Post(delegate
        {
            if (state != ClientState.Joining) return;
            if (create)
            {
                EnterRoomNow(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, options, created);
                return;
            }
            // No other room exists anywhere: joining by name or at random finds nothing.
            state = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
            if (roomName == null) SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } });
            else SendMonoMessage("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32758, "Game does not exist" } });
        });
        return true;
    }

    static void EnterRoomNow(string roomName, RoomOptions options, bool created)
    {
        currentRoom = new Room(roomName, options);
        inLobby = false;
        if (!offline) state = ClientState.Joined;
        localPlayer.ID = lastActor = 1;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() - Not in a room.");
            return false;
        }
        if (offline)
        {
            LeftRoomCleanup();
            return true;
        }
        state = ClientState.Leaving;
        Post(delegate
        {
            if (state != ClientState.Leaving) return;
            state = ClientState.ConnectedToMaster;
            LeftRoomCleanup();
            if (autoJoinLobby) EnterLobby();
            else SendMonoMessage("OnConnectedToMaster");
        });
        return true;
    }

    static void LeftRoomCleanup()
    {
        bool wasInRoom = currentRoom != null;
        currentRoom = null;
        localPlayer.ID = -1;
        others.Clear();
        if (autoCleanUpPlayerObjects)
        {
            // Like PUN, leaving a room removes what was instantiated over the network.
            foreach (GameObject go in instantiated)
                if (go != null) UnityEngine.Object.Destroy(go);
        }
        instantiated.Clear();
        if (wasInRoom) SendMonoMessage("OnLeftRoom");
    }

    /// <summary>Kicks a player: this client is disconnected, another leaves the room.</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!connected) return false;
        if (!localPlayer.isMasterClient)
        {
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
            return false;
        }
        if (kickPlayer == null || PhotonPlayer.Find(kickPlayer.ID) != kickPlayer)
        {
            Debug.LogError("CloseConnection: No such player connected!");
            return false;
        }
        if (kickPlayer.isLocal) Disconnect();
        else OtherLeaves(kickPlayer);
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) { return masterClientPlayer == masterClient && masterClientPlayer != null; }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null) localPlayer.customProperties.Clear();
        else localPlayer.SetCustomProperties(customProperties);
    }

    // --- network objects ---

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return Spawn(prefabName, position, rotation, group, data, localPlayer.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return Spawn(prefabName, position, rotation, group, data, 0);
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        object[] copy = data == null ? null : (object[])data.Clone();
        int viewId = AllocateViewID(ownerId);

        // As PUN does, the prefab's view carries the id and data while it is cloned, so Awake can read them.
        PhotonView blueprint = prefab.GetComponent<PhotonView>();
        int oldId = 0, oldOwner = 0;
        object[] oldData = null;
        if (blueprint != null)
        {
            oldId = blueprint.viewIdField; oldOwner = blueprint.ownerId; oldData = blueprint.instantiationData;
            blueprint.viewIdField = viewId; blueprint.ownerId = ownerId; blueprint.instantiationData = copy;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
        if (blueprint != null)
        {
            blueprint.viewIdField = oldId; blueprint.ownerId = oldOwner; blueprint.instantiationData = oldData;
        }

        PhotonView view = go.GetComponent<PhotonView>();
        if (view == null) view = go.AddComponent<PhotonView>();
        view.viewIdField = viewId;
        view.ownerId = ownerId;
        view.instantiationData = copy;
        view.group = group;
        instantiated.Add(go);
        SendMessageTo(go.GetComponents<MonoBehaviour>(), "OnPhotonInstantiate", new object[] { new PhotonMessageInfo(localPlayer, time, view) });
        return go;
    }

    public static int AllocateViewID() { return AllocateViewID(localPlayer.ID); }

    static int AllocateViewID(int ownerId)
    {
        lastViewSubId = lastViewSubId % (MAX_VIEW_IDS - 1) + 1;
        return Math.Max(ownerId, 0) * MAX_VIEW_IDS + lastViewSubId;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (currentRoom == null || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        if (options == null) options = RaiseEventOptions.Default;
        bool toMe = options.Receivers != ReceiverGroup.Others || (options.TargetActors != null && Array.IndexOf(options.TargetActors, localPlayer.ID) >= 0);
        int sender = localPlayer.ID;
        if (toMe) Post(delegate { if (OnEventCall != null) OnEventCall(eventCode, eventContent, sender); });
        return true;
    }

    // --- another client of the game in the room (the host's join and befriend) ---

    /// <summary>Another device's client joins this room as PUN shows a joining player: in the player lists with its account id as
    /// name and user id and the properties its game sets (nickname, look, level, clan title), then its player object, made from the
    /// game's player prefab and owned by it.</summary>
    public static void JoinOther(string nickname)
    {
        if (currentRoom == null || offline)
        {
            Console.Out.WriteLine("Photon: nobody can join, this client is in no online room");
            return;
        }
        PhotonPlayer other = new PhotonPlayer(false, ++lastActor, nickname.ToLowerInvariant());
        other.userId = other.name;
        Hashtable p = other.customProperties;
        p["nickname"] = nickname;
        p["hair"] = p["face"] = 0;
        p["level"] = 1;
        p["title"] = "";
        others.Add(other);
        currentRoom.playerCount++;
        SendMonoMessage("OnPhotonPlayerConnected", other);
        Spawn("PlayerController", Vector3.zero, Quaternion.identity, 0, null, other.ID);
    }

    /// <summary>What this client sends the other one is printed; its game does its plain part: kicked, it leaves the room; asked
    /// to be a friend, it accepts (its answer comes back on the same view).</summary>
    internal static void SendToOther(PhotonView view, string method, PhotonPlayer other, object[] args)
    {
        Console.Out.WriteLine("Photon: to " + other.name + ": " + method + "(" + string.Join(", ", args) + ")");
        if (method == "RpcKickPlayer") OtherLeaves(other);
        else if (method == "RpcRequestFriend") view.ExecuteLocally("AcceptRequestFriend", new object[] { other, other.name }, other);
    }

    /// <summary>The host's befriend: the other client asks this one to be friends, on the view of the game's friend RPCs.</summary>
    public static void OtherRequestsFriend(string nickname, PhotonView view)
    {
        PhotonPlayer other = others.Find(o => (string)o.customProperties["nickname"] == nickname);
        if (other == null) Console.Out.WriteLine("Photon: no player " + nickname + " in the room");
        else view.ExecuteLocally("RpcRequestFriend", new object[] { other, other.name }, other);
    }

    // Like PUN, a client leaving takes its network objects with it.
    static void OtherLeaves(PhotonPlayer other)
    {
        others.Remove(other);
        currentRoom.playerCount--;
        foreach (GameObject go in instantiated.FindAll(g => g != null && g.GetComponent<PhotonView>().ownerId == other.ID)) UnityEngine.Object.Destroy(go);
        SendMonoMessage("OnPhotonPlayerDisconnected", other);
    }

    // --- test hook ---

    /// <summary>For tests: forget every connection, room and pending callback (EngineLoop.Reset() calls it too).</summary>
    public static void ResetStandIn()
    {
        epoch++;
        offline = false;
        currentRoom = null;
        inLobby = false;
        state = ClientState.PeerCreated;
        localPlayer = new PhotonPlayer(true, -1, string.Empty);
        instantiated.Clear();
        others.Clear();
        lastViewSubId = 0;
        AuthValues = null;
        OnEventCall = null;
        autoJoinLobby = true;
        lobby = TypedLobby.Default;
    }

    // --- callbacks ---

    static void Post(Action action)
    {
        int e = epoch;
        NextFrame.Post(delegate { if (e == epoch) action(); });
    }

    /// <summary>Offline PUN answers at once; online the answer comes with the next frame.</summary>
    internal static void Callback(string methodName, params object[] args)
    {
        if (offline) SendMonoMessage(methodName, args);
        else Post(delegate { SendMonoMessage(methodName, args); });
    }

    /// <summary>Calls the PUN callback of that name on every MonoBehaviour that defines it.</summary>
    internal static void SendMonoMessage(string methodName, params object[] args)
    {
        SendMessageTo(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), methodName, args);
    }

    static void SendMessageTo(MonoBehaviour[] targets, string methodName, object[] args)
    {
        if (args == null) args = new object[0];
        foreach (MonoBehaviour mb in targets)
        {
            if (mb == null) continue;
            MethodInfo method = FindCallback(mb.GetType(), methodName, args.Length);
            if (method == null) continue;
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
            }
        }
    }

    static MethodInfo FindCallback(Type type, string methodName, int argCount)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName) continue;
                int n = m.GetParameters().Length;
                if (n == argCount || n == 0) return m;
            }
        }
        return null;
    }

    // --- property helpers ---

    internal static bool Matches(Hashtable current, Hashtable expected)
    {
        if (expected == null) return true;
        foreach (KeyValuePair<object, object> pair in expected)
            if (!Equals(current[pair.Key], pair.Value)) return false;
        return true;
    }

    internal static Hashtable Merge(Hashtable target, Hashtable changes)
    {
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (pair.Value == null) target.Remove(pair.Key);
            else target[pair.Key] = pair.Value;
            changed[pair.Key] = pair.Value;
        }
        return changed;
    }
}
