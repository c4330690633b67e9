// Stand-in for PUN classic's PhotonView, [PunRPC], PhotonMessageInfo, PhotonStream and Photon.PunBehaviour: RPCs reach the local targets' [PunRPC] methods by reflection, and the other client of the host's join (PhotonNetwork.SendToOther).
using System;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

// Nothing here serializes a view (OnPhotonSerializeView is never called), so no stream is made; the info's sender is read by an
// RPC that only the other client would send, and it sends none.
public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonStream
{
    public bool isWriting { get; }
    public void SendNext(object obj) { }
    public object ReceiveNext() { return null; }
}

public class PhotonView : MonoBehaviour
{
    public int ownerId;
    public object[] instantiationData;

    public PhotonPlayer owner { get { return Array.Find(PhotonNetwork.playerList, p => p.ID == ownerId); } }

    /// <summary>Owned by this client, or one whose owner is not in the room while this client is master.</summary>
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || owner == null && PhotonNetwork.isMasterClient; } }

    /// <summary>Not connected, nothing is sent.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.connected) return;
        if (target == PhotonTargets.All || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient) ExecuteLocally(methodName, parameters);
        if (target != PhotonTargets.MasterClient)
            foreach (PhotonPlayer other in PhotonNetwork.otherPlayers) PhotonNetwork.SendToOther(this, methodName, other, parameters);
    }

    /// <summary>Only a player in the room gets it.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.inRoom && targetPlayer == PhotonNetwork.player) ExecuteLocally(methodName, parameters);
        else if (Array.IndexOf(PhotonNetwork.otherPlayers, targetPlayer) >= 0) PhotonNetwork.SendToOther(this, methodName, targetPlayer, parameters);
    }

    internal void ExecuteLocally(string methodName, object[] args)
    {
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && Attribute.IsDefined(m, typeof(PunRPC))) EngineLoop.Invoke(mb, m, args);
    }
}

namespace Photon
{
    /// <summary>PUN's base class with the callbacks the game overrides as no-ops (derives straight from UnityEngine.MonoBehaviour).</summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
    }
}
