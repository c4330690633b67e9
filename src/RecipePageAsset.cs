/*
 * Item that carries a set of crafting recipes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RecipePageAsset.", menuName = "Assets/RecipePageAsset")]
public class RecipePageAsset : ItemAsset
{
    public CraftingRecipeAsset[] recipes;
}
