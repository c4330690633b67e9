using UnityEngine;

/// <summary>
/// In-game menu: save, options, return to the title screen (saving first; online by leaving the
/// room and server) and quit, each leaving the game asked for confirmation.
/// </summary>
public class UI_Menu : UI_Panel {

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public void Save() {
        GameController.instance.Save(true);
        GameController.instance.hud.ui_Message.Show(Translations.kSave, true);
        Close();
    }

    public void Options() {
        Close();
        GameController.instance.hud.ui_Options.Show();
    }

    public void ReturnToMenu() {
        GameController.instance.hud.ui_Confirm.Ask(Translations.kConfirmMenu, () => {
            Close();
            GameController.instance.Save(true);
            // Online, leaving goes through the disconnect, whose event returns to the menu.
            if (GameController.instance.multiplayer.online) {
                GameController.instance.networkController.Disconnect();
            } else {
                GameController.instance.ReturnToMenu();
            }
        });
    }

    public void Quit() {
        GameController.instance.hud.ui_Confirm.Ask(Translations.kConfirmQuit, GameController.instance.Quit);
    }
}
