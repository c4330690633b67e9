/*
 * Placed object that takes one damage per use and drops its resource asset's items.
 */
using UnityEngine;

public class AdChest : PlacableObject
{
    protected override void Use()
    {
        TakeDamage(1,0);
    }

    protected override void Drop()
    {
        asset.Asset<ResourceAsset>().DropItems(MyPosition);
    }
}
