/// <summary>
/// Fishing panel; HudController.Reset ends it. FishingController runs a cast without it.
/// </summary>
public class UI_Fishing : UI_Panel {

    protected override void Setup() {
        useCanvas = true;
        sound = false;
        CanvasOn(false);
    }

    public void EndFishing() {
        Close();
    }
}
