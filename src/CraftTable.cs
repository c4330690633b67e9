/*
 * Using it opens crafting with its machine asset's custom craft list, if one is set.
 */
using UnityEngine;

public class CraftTable : PlacableObject
{
    protected override void Use()
    {
        if (Asset<MachineAsset>().customCraftList != null)
            GameController.instance.craft.ShowCrafting(Asset<MachineAsset>().customCraftList, asset.Title);
    }
}
