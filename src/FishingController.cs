using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// A cast of the fishing rod: after the bite wait, an empty water tile tells "nothing hooked"; a
/// fish spot opens the fishing panel, where the player keeps the bar behind the gem until the catch
/// is landed. A landed catch drops the spot's loot at the player's feet (plus the rod's extra
/// catches) and gives its exp (plus the rod's extra exp); a lost one "unhooks".
/// </summary>
public class FishingController : MonoBehaviour {

    [SerializeField]
    private float biteTime = 1f;

    private bool fishing;
    private ResourceAsset fish;
    const string kTag = "fishing";

    public void BeginFishing(ResourceAsset fish, Vector3 pos) {
        if (fishing) {
            return;
        }
        fishing = true;
        this.fish = fish;
        Timing.RunCoroutine(_Bite(), kTag);
    }

    IEnumerator<float> _Bite() {
        yield return Timing.WaitForSeconds(biteTime);
        GameController gc = GameController.instance;
        if (!gc.IsPlaying() || gc.player == null) {
            fishing = false;
            yield break;
        }
        if (fish == null) {
            fishing = false;
            gc.hud.ui_Message.Show(Translations.kFishedNothing, true);
            yield break;
        }
        gc.hud.ui_Fishing.BeginFishing(this);
    }

    /// <summary>
    /// Called by the fishing panel when the catch is landed or lost (or the panel is reset).
    /// </summary>
    public void EndFishing(bool landed) {
        if (!fishing) {
            return;
        }
        fishing = false;
        GameController gc = GameController.instance;
        if (!gc.IsPlaying() || gc.player == null) {
            return;
        }
        FishingRodAsset rod = gc.hotkey.EquippedItem as FishingRodAsset;
        int extraCatches = rod != null ? rod.ExtraCatches : 0;
        int extraXP = rod != null ? rod.ExtraXP : 0;
        if (!landed || !fish.DropItems(gc.player.MyPosition, extraCatches)) {
            gc.hud.ui_Message.Show(Translations.kFishGotAway, true);
            return;
        }
        if (fish.Exp + extraXP > 0) {
            gc.level.GainExp(fish.expType, fish.Exp + extraXP, true);
        }
    }
}
