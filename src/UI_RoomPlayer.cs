/*
 * One player row in a room list. Init stores the player, name and account id. It shows the kick
 * button only when myWorld is true, and hides the add-friend button when FriendsController already
 * finds the player. Kick asks for confirmation, and ConfirmKick then passes the kick to the
 * multiplayer controller. AddFriend sends a friend request. HideAddFriend hides the button and
 * shows the accepted message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_RoomPlayer : MonoBehaviour
{
    public PhotonPlayer player;

    [SerializeField] private Text nickname;
    [SerializeField] public Button friendButton;
    [SerializeField] public Button kickButton;

    private string pName;
    private string accountId;

    [SerializeField] private Text aid;

    public void Init(PhotonPlayer player, string name, string accountId, bool myWorld)
    {
        this.player = player;
        nickname.text = name;

        aid.text = accountId;
        this.accountId = accountId;
        this.pName = name;


        if (myWorld)
        {

            kickButton.gameObject.SetActive(true);
        }
        else
        {
            kickButton.gameObject.SetActive(false);
        }
        if (FriendsController.instance.Find(player, accountId))
        {
            friendButton.gameObject.SetActive(false);
        }
        else
        {
            friendButton.gameObject.SetActive(true);
        }

    }

    public void HideAddFriend()
    {
        friendButton.gameObject.SetActive(false);

        GameController.instance.hud.ui_Message.Show(Translations.kFriendAccepted, true);
    }

    /// <summary>
    /// In PVP arena mode the kick is refused with a message. Otherwise a confirm dialog shows the
    /// translated kick text joined to the stored name, and ConfirmKick runs only on yes.
    /// </summary>
    public void Kick()
    {
        GameController.instance.sound.PlayClick();

        if (GameController.instance.multiplayer.PVPArena)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return;
        }

        GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConcatString(LanguageController.instance.Translate(Translations.kKickPlayer), pName),
          ConfirmKick,
          LanguageController.instance.Translate(Translations.kYes), null,
          LanguageController.instance.Translate(Translations.kCancel));

    }

    private void ConfirmKick()
    {
        GameController.instance.multiplayer.KickUserOut(player);
    }

    public void AddFriend()
    {
        GameController.instance.sound.PlayClick();

        GameController.instance.multiplayer.RequestFriend(player);
    }
}
