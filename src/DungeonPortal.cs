/*
 * Lets the player enter the dungeon set on this portal. A portal with no dungeon shows a can't-do
 * message; otherwise, where MasterRpc holds, a confirmation showing the dungeon's level range
 * starts it by Id on Yes, and other clients see the host-only message. Interact returns true in
 * every case.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Photon;

public class DungeonPortal : Objects {

    [SerializeField]
    private DungeonAsset dungeonAsset;

    public override bool Interact(ObjectAsset obj) {

        if (dungeonAsset == null) {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat);
            return true;
        }

        if (GameController.instance.multiplayer.MasterRpc) {
            GameController.instance.hud.ui_Confirm.ShowConfirm(
                Helpers.PortalText(Translations.kEnterDungeon, dungeonAsset.MinLevel, dungeonAsset.MaxLevel),
                () => Enter(),
                LanguageController.instance.Translate(Translations.kYes), null,
                LanguageController.instance.Translate(Translations.kCancel), null,
                true, true);
        }
        else {
            GameController.instance.hud.ui_Message.Show(Translations.kHostOnly);
        }

        return true;
    }

    private void Enter () {
        GameController.instance.dungeonController.InitDungeon(dungeonAsset.Id);
    }

}
