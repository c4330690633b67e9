using TMPro;
using UnityEngine;

/// <summary>
/// Another player in the room asks to be friends. Accept adds them here and tells them
/// (MultiplayerController.AcceptFriendRequest), which adds this player on their side.
/// </summary>
public class UI_FriendRequest : UI_Panel {

    [SerializeField] TextMeshProUGUI text;

    PhotonPlayer requester;
    string accountId;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public void IncomingRequest(PhotonPlayer requester, string accountId) {
        this.requester = requester;
        this.accountId = accountId;
        text.text = requester.customProperties["nickname"] + " (" + accountId + ")";
        Show();
    }

    public void Accept() {
        if (requester != null) {
            FriendsController.instance.AddFriend(requester.userId, accountId);
            GameController.instance.multiplayer.AcceptFriendRequest(requester);
        }
        Clear();
    }

    public void Decline() {
        Clear();
    }

    public void Clear() {
        requester = null;
        Close();
    }
}
