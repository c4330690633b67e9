/*
 * Interacting opens the arena window where MasterRpc holds, or shows the host-only message
 * otherwise; the interaction is reported handled either way.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Photon;

public class ArenaMaster : Objects {

	public override bool Interact (ObjectAsset obj) {
        if (GameController.instance.multiplayer.MasterRpc) {
            GameController.instance.hud.ui_Arena.Show();
        }
        else {
            GameController.instance.hud.ui_Message.Show(Translations.kHostOnly);
        }

        return true;
    }
}
