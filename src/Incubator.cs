/*
 * A machine whose finished recipe spawns a unit on its own tile and floor instead of loot, then
 * returns to idle and grants farming experience. Unlike the base SpitProduct, it does not call
 * Delete, so the incubator stays for the next recipe.
 */
using UnityEngine;

public class Incubator : MachineObject
{
    protected override void SpitProduct()
    {
        // Unity Analytics - Basically count which item in machines is crafted
        MyAnalytics.LogMachineCraft(currentRecipe.productAsset.titleKey);

        GameController.instance.map.SpawnUnit((int)MyPosition.x, (int)MyPosition.y, (UnitAsset)currentRecipe.productAsset, myFloor);
        sprite.sprite = MyAsset.ItemSprite;
        currentRecipe = null;
        currentBakeTimeRemaining = 0;
        harvestable = false;
        statusImage.enabled = false;

        if (asset.Exp > 0)
            GameController.instance.level.GainExp(LevelSkills.Farming, asset.Exp);
    }

    public override void Remove()
    {
        Destroy(gameObject);
    }
}
