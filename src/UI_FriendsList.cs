using TMPro;
using UnityEngine;

/// <summary>
/// Friends panel opened from the online menu (UI_Multiplayer.FriendsList): the account names of
/// the friends made in rooms; its Close button calls UI_Panel.Close.
/// </summary>
public class UI_FriendsList : UI_Panel {

    [SerializeField] TextMeshProUGUI list;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        list.text = string.Join("\n", FriendsController.instance.AccountIds);
    }
}
