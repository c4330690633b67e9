// Stand-in for Photon PUN classic (PhotonNetwork, rooms, players, options, enums): no game server; offline mode and one local room in which this client is master; its answers reach the MonoBehaviours that define PUN's callbacks on the next frame. The host's join brings another client of the game into that room (see JoinOther).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient }

public enum DisconnectCause { }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible, IsOpen, PublishUserId;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    public Hashtable customProperties { get; protected set; }
}

public class Room : RoomInfo
{
    public string[] propertiesListedInLobby;
    public bool publishUserId, visible;

    public Room(RoomOptions options)
    {
        customProperties = options.CustomRoomProperties;
        propertiesListedInLobby = options.CustomRoomPropertiesForLobby;
        publishUserId = options.PublishUserId;
        visible = options.IsVisible;
    }
}

public class PhotonPlayer
{
    public int ID;
    public string name, userId;
    public object TagObject;
    public readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(int actorID, string name)
    {
        ID = actorID;
        this.name = name;
    }

    public bool isMasterClient { get { return this == PhotonNetwork.player && PhotonNetwork.inRoom; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in propertiesToSet) customProperties[pair.Key] = changed[pair.Key] = pair.Value;
        if (PhotonNetwork.inRoom) NextFrame.Post(delegate { PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }); });
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}

public static class PhotonNetwork
{
    enum ClientState { Disconnected, Connecting, JoinedLobby, Joining, Joined, Disconnecting }

    public static AuthenticationValues AuthValues;
    public static bool offlineMode { get; set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");

    static ClientState state;
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly List<PhotonPlayer> others = new List<PhotonPlayer>();
    static int lastActor;

    static PhotonNetwork()
    {
        // A new launch (EngineLoop.Reset) starts with no connection, room or other player.
        EngineLoop.onReset += delegate
        {
            offlineMode = false;
            room = null;
            state = ClientState.Disconnected;
            player = new PhotonPlayer(-1, "");
            instantiated.Clear();
            others.Clear();
            AuthValues = null;
        };
    }

    public static bool connected { get { return offlineMode || state == ClientState.JoinedLobby || state == ClientState.Joining || state == ClientState.Joined; } }
    public static bool insideLobby { get { return state == ClientState.JoinedLobby; } }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return offlineMode || room != null; } }
    public static PhotonPlayer[] playerList { get { return room != null ? others.Prepend(player).ToArray() : new PhotonPlayer[0]; } }
    public static PhotonPlayer[] otherPlayers { get { return others.ToArray(); } }
    public static string playerName { set { player.name = value; } }

    // --- connecting: the lobby is entered on the next frame (nothing else is on the server) ---

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.Disconnected) return false;
        state = ClientState.Connecting;
        player.userId = AuthValues.UserId;
        NextFrame.Post(delegate { if (state == ClientState.Connecting) EnterLobby(); });
        return true;
    }

    public static void Disconnect()
    {
        if (state == ClientState.Disconnecting) return;
        state = ClientState.Disconnecting;
        NextFrame.Post(delegate
        {
            LeftRoomCleanup();
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>Connecting enters the lobby already; in a room there is none to join.</summary>
    public static bool JoinLobby() { return false; }

    static void EnterLobby()
    {
        state = ClientState.JoinedLobby;
        SendMonoMessage("OnJoinedLobby");
    }

    /// <summary>No other client's room is listed.</summary>
    public static RoomInfo[] GetRoomList() { return new RoomInfo[0]; }

    // --- rooms: creating one enters it on the next frame; no room exists to join at random ---

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return EnterRoom(roomOptions); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) { return EnterRoom(null); }

    static bool EnterRoom(RoomOptions options)
    {
        if (state != ClientState.JoinedLobby) return false;
        state = ClientState.Joining;
        NextFrame.Post(delegate
        {
            if (state != ClientState.Joining) return;
            if (options == null)
            {
                state = ClientState.JoinedLobby;
                SendMonoMessage("OnPhotonRandomJoinFailed");
                return;
            }
            room = new Room(options);
            state = ClientState.Joined;
            player.ID = lastActor = 1;
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    static void LeftRoomCleanup()
    {
        bool wasInRoom = room != null;
        room = null;
        player.ID = -1;
        others.Clear();
        // Leaving a room removes what was instantiated over the network.
        foreach (GameObject go in instantiated)
            if (go != null) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
        if (wasInRoom) SendMonoMessage("OnLeftRoom");
    }

    // --- network objects ---

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Spawn(prefabName, position, rotation, null, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Spawn(prefabName, position, rotation, data, 0);
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.ownerId = ownerId;
        view.instantiationData = (object[])data?.Clone();   // the caller reuses its array
        instantiated.Add(go);
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // --- another client of the game in the room (the host's join and befriend) ---

    /// <summary>Another device's client joins this room as PUN shows a joining player: in the player lists with its account id as
    /// name and user id and the properties its game sets (nickname, look, level, clan title), then its player object, made from the
    /// game's player prefab and owned by it.</summary>
    public static void JoinOther(string nickname)
    {
        if (room == null)
        {
            Console.Out.WriteLine("Photon: nobody can join, this client is in no online room");
            return;
        }
        PhotonPlayer other = new PhotonPlayer(++lastActor, nickname.ToLowerInvariant());
        other.userId = other.name;
        Hashtable p = other.customProperties;
        p["nickname"] = nickname;
        p["hair"] = p["face"] = 0;
        p["level"] = 1;
        p["title"] = "";
        others.Add(other);
        SendMonoMessage("OnPhotonPlayerConnected", other);
        Spawn("PlayerController", Vector3.zero, Quaternion.identity, null, other.ID);
    }

    /// <summary>What this client sends the other one is printed; its game does its plain part: kicked, it leaves the room; asked
    /// to be a friend, it accepts (its answer comes back on the same view).</summary>
    internal static void SendToOther(PhotonView view, string method, PhotonPlayer other, object[] args)
    {
        Console.Out.WriteLine("Photon: to " + other.name + ": " + method + "(" + string.Join(", ", args) + ")");
        if (method == "RpcKickPlayer") OtherLeaves(other);
        else if (method == "RpcRequestFriend") view.ExecuteLocally("AcceptRequestFriend", new object[] { other, other.name });
    }

    /// <summary>The host's befriend: the other client asks this one to be friends, on the view of the game's friend RPCs.</summary>
    public static void OtherRequestsFriend(string nickname, PhotonView view)
    {
        PhotonPlayer other = others.Find(o => (string)o.customProperties["nickname"] == nickname);
        if (other == null) Console.Out.WriteLine("Photon: no player " + nickname + " in the room");
        else view.ExecuteLocally("RpcRequestFriend", new object[] { other, other.name });
    }

    // A client leaving takes its network objects with it.
    static void OtherLeaves(PhotonPlayer other)
    {
        others.Remove(other);
        foreach (GameObject go in instantiated.FindAll(g => g != null && g.GetComponent<PhotonView>().ownerId == other.ID)) UnityEngine.Object.Destroy(go);
        SendMonoMessage("OnPhotonPlayerDisconnected", other);
    }

    /// <summary>Calls the PUN callback of that name on every MonoBehaviour that defines it.</summary>
    internal static void SendMonoMessage(string methodName, object arg = null)
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.CallMessage(mb, methodName, arg, true);
    }
}
