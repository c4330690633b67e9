using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// A cast of the fishing rod: after the bite wait, an empty water tile tells "nothing hooked",
/// a fish drops its catch at the player's feet (plus the rod's extra catches) and gives its exp
/// (plus the rod's extra exp).
/// </summary>
public class FishingController : MonoBehaviour {

    [SerializeField]
    private float biteTime = 1f;

    private bool fishing;
    const string kTag = "fishing";

    public void BeginFishing(ResourceAsset fish, Vector3 pos) {
        if (fishing) {
            return;
        }
        fishing = true;
        Timing.RunCoroutine(_Fish(fish, pos), kTag);
    }

    IEnumerator<float> _Fish(ResourceAsset fish, Vector3 pos) {
        yield return Timing.WaitForSeconds(biteTime);
        fishing = false;
        GameController gc = GameController.instance;
        if (!gc.IsPlaying() || gc.player == null) {
            yield break;
        }
        if (fish == null) {
            gc.hud.ui_Message.Show(Translations.kFishedNothing, true);
            yield break;
        }
        FishingRodAsset rod = gc.hotkey.EquippedItem as FishingRodAsset;
        int extraCatches = rod != null ? rod.ExtraCatches : 0;
        int extraXP = rod != null ? rod.ExtraXP : 0;
        if (!fish.DropItems(gc.player.MyPosition, extraCatches)) {
            gc.hud.ui_Message.Show(Translations.kFishGotAway, true);
            yield break;
        }
        if (fish.Exp + extraXP > 0) {
            gc.level.GainExp(fish.expType, fish.Exp + extraXP, true);
        }
    }
}
