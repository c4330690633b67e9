/// <summary>
/// Friends panel opened from the online menu (UI_Multiplayer.FriendsList); its Close button calls
/// UI_Panel.Close.
/// </summary>
public class UI_FriendsList : UI_Panel {

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }
}
