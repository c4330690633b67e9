/*
 * A scribe NPC that trades recipe pages for recipes. Handing it a RecipePageAsset unlocks a random
 * recipe through the craftable controller, uses up the held page, and quicksaves. Any other item,
 * or an empty hand, shows the NPC's bubble for five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCScribe : NPCUnit {

    List<CraftingRecipeAsset> undiscoveredList;

	// Update is called once per frame
	void Update () {
	
	}

    public override bool Interact(ObjectAsset obj) {

        if (obj == null || !(obj is RecipePageAsset)) {
            // The bubble is not restarted while it is already showing.
            if (!thinkingBubble.gameObject.activeInHierarchy) {
                MovementEffects.Timing.RunCoroutine(_ShowNPCBubble());
            }
        }
        else {
            UnlockRandomRecipe();
            GameController.instance.hotkey.UseEquippedSlot();
            GameController.instance.QuickSave(false, true, true);
        }

        return true;
    }

    void UnlockRandomRecipe () {
        GameController.instance.craftable.UnlockRandomRecipe();
    }

    /// <summary>
    /// Gathers the recipes that are not in DiscoveredList into a reused list and unlocks one at
    /// random; if all are known, it unlocks nothing.
    /// </summary>
    void Unlock (CraftingRecipeAsset[] recipes) {
        if (undiscoveredList == null) {
            undiscoveredList = new List<CraftingRecipeAsset>();
        }

        undiscoveredList.Clear();

        for (int i = 0; i < recipes.Length; i++) {
            if (!GameController.instance.craftable.DiscoveredList.Contains(recipes[i].Id)) {
                undiscoveredList.Add(recipes[i]);
            }
        }

        if (undiscoveredList.Count > 0) {
            GameController.instance.craftable.UnlockRecipe(undiscoveredList[Random.Range(0, undiscoveredList.Count)]);
        }
    }
}
