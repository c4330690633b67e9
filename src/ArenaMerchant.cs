using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// NPC whose interaction only opens its shop panel.
/// </summary>
public class ArenaMerchant : NPCUnit {

	// Update is called once per frame
	void Update () {
	
	}

    public override bool Interact(ObjectAsset obj) {
        GameController.instance.hud.ShowNPC(asset.Asset<NPCAsset>());

        return true;
    }

}
