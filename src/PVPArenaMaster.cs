/*
 * Interacting asks whether the player is ready and, on Yes, enters PVP battle through the arena
 * controller. No host check is made, and the interaction is always reported handled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PVPArenaMaster : Objects {

    public override bool Interact(ObjectAsset obj) {
        GameController.instance.hud.ui_Confirm.ShowConfirm(
            LanguageController.instance.Translate(Translations.kAreYouReady),
            () => Confirm(),
            LanguageController.instance.Translate(Translations.kYes), null,
            LanguageController.instance.Translate(Translations.kCancel), null,
            true, true);

        return true;
    }

    void Confirm () {
        GameController.instance.pvpArenaController.EnterBattle();
    }

}
