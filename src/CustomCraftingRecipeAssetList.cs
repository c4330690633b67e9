/*
 * A recipe list created from its own menu entry, with no members beyond CraftingRecipeAssetList.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustomCraftingRecipeAssetList", menuName = "Items/CustomCraftingRecipeAssetList")]
public class CustomCraftingRecipeAssetList : CraftingRecipeAssetList {
}
