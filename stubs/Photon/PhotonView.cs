// Stand-in for PUN classic's PhotonView, [PunRPC], PhotonMessageInfo, PhotonStream and Photon.PunBehaviour: RPCs reach the local targets' [PunRPC] methods by reflection, and the other client of the host's join (PhotonNetwork.SendToOther).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }
public enum OwnershipOption { Fixed, Takeover, Request }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    readonly double time;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp { get { return time; } }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, time);
    }
}

public class PhotonStream
{
    readonly bool write;
    readonly List<object> data;
    int currentItem;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return data.Count; } }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to a stream that is in read mode");
            return;
        }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return data[currentItem++];
    }

    public object PeekNext()
    {
        return write ? null : data[currentItem];
    }

    public object[] ToArray() { return data.ToArray(); }
}

public class PhotonView : MonoBehaviour
{
    public int ownerId;
    public byte group;
    public int viewIdField;
    public object[] instantiationData;
    public ViewSynchronization synchronization;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;
    public List<Component> ObservedComponents;

    public int viewID { get { return viewIdField; } set { viewIdField = value; } }
    public int CreatorActorNr { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }
    public bool isSceneView { get { return CreatorActorNr == 0; } }
    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    public int OwnerActorNr { get { return ownerId; } }
    public bool isOwnerActive { get { return ownerId != 0 && PhotonPlayer.Find(ownerId) != null; } }

    /// <summary>As in PUN: owned by this client, or a scene/orphaned object while this client is master.</summary>
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
    }

    public void TransferOwnership(PhotonPlayer newOwner) { TransferOwnership(newOwner == null ? 0 : newOwner.ID); }
    public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                ExecuteLocally(methodName, parameters);
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) ExecuteLocally(methodName, parameters);
                return;
        }
        foreach (PhotonPlayer other in PhotonNetwork.otherPlayers) PhotonNetwork.SendToOther(this, methodName, other, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC " + methodName + " has no target player.");
            return;
        }
        if (targetPlayer == PhotonNetwork.player) ExecuteLocally(methodName, parameters);
        else if (PhotonPlayer.Find(targetPlayer.ID) == targetPlayer) PhotonNetwork.SendToOther(this, methodName, targetPlayer, parameters);
    }

    bool CanSend(string methodName)
    {
        if (!PhotonNetwork.connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode! (RPC " + methodName + ")");
            return false;
        }
        if (PhotonNetwork.room == null && !PhotonNetwork.offlineMode)
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        return true;
    }

    internal void ExecuteLocally(string methodName, object[] args, PhotonPlayer sender = null)
    {
        if (args == null) args = new object[0];
        PhotonMessageInfo info = new PhotonMessageInfo(sender ?? PhotonNetwork.player, PhotonNetwork.time, this);
        int called = 0;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            MethodInfo method;
            object[] callArgs = FindRpc(mb.GetType(), methodName, args, info, out method);
            if (method == null) continue;
            called++;
            try
            {
                method.Invoke(mb, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
            }
        }
        if (called == 0)
        {
            List<string> types = new List<string>();
            foreach (object a in args) types.Add(a == null ? "null" : a.GetType().Name);
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) property! Args: " + string.Join(", ", types));
        }
    }

    static object[] FindRpc(Type type, string methodName, object[] args, PhotonMessageInfo info, out MethodInfo found)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName || !Attribute.IsDefined(m, typeof(PunRPC), true)) continue;
                ParameterInfo[] ps = m.GetParameters();
                bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
                if (ps.Length != args.Length && !withInfo) continue;
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                {
                    Type p = ps[i].ParameterType;
                    fits = args[i] == null ? !p.IsValueType : p.IsInstanceOfType(args[i]);
                }
                if (!fits) continue;
                found = m;
                if (!withInfo) return args;
                object[] withMessage = new object[args.Length + 1];
                Array.Copy(args, withMessage, args.Length);
                withMessage[args.Length] = info;
                return withMessage;
            }
        }
        found = null;
        return null;
    }

    public static PhotonView Get(Component component) { return component == null ? null : component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj == null ? null : gameObj.GetComponent<PhotonView>(); }

    public static PhotonView Find(int viewID)
    {
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            if (view != null && view.viewIdField == viewID) return view;
        return null;
    }

    public override string ToString()
    {
        return string.Format("View ({0}){1} on {2}{3}", viewID, isMine ? " mine" : "", gameObject != null ? gameObject.name : "GO==null", isSceneView ? " (scene)" : "");
    }
}

namespace Photon
{
    /// <summary>PUN's base class with every callback as an overridable no-op (derives straight from UnityEngine.MonoBehaviour).</summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }

        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnUpdatedFriendList() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
        public virtual void OnOwnershipRequest(object[] viewAndPlayer) { }
        public virtual void OnLobbyStatisticsUpdate() { }
    }
}
