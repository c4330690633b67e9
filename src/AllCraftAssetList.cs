/*
 * Asset holding a list of crafting recipes, with lookups by reference or by id and a random pick.
 * An id of -1 and a failed search both return null.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "AllCraftAssetList", menuName = "Items/AllCraftAssetList")]
public class AllCraftAssetList : ScriptableObject {
    public CraftingRecipeAsset[] items;

    public CraftingRecipeAsset Item(CraftingRecipeAsset asset) {
        for(int i=0; i<items.Length; i++) {
            if(items[i] == asset) {
                return items[i];
            }
        }
        return null;
    }

	public CraftingRecipeAsset RandomAsset {
		get{
			// Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
			// come back.
			return items[UnityEngine.Random.Range(0, items.Length)];
		}
	}

	public CraftingRecipeAsset Item(int id) {
		if (id == -1) {
			return null;
		}
		for(int i=0; i<items.Length; i++) {
			if(items[i].id == id) {
				return items[i];
			}
		}
		return null;
	}


}
