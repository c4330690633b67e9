using UnityEngine;

/// <summary>
/// A placed locked chest (LockedTreasureAsset). Used while holding a key that opens it, the key is
/// spent and one rolled item drops where the chest stood; a key for another chest is refused; used
/// with anything else it shows the loot it may hold.
/// </summary>
public class TreasureChest : PlacableObject
{
    protected override void Use()
    {
        ObjectAsset held = GameController.instance.hotkey.EquippedItem;
        if (held == null || !held.Key)
        {
            GameController.instance.hud.ui_Treasure.ShowTreasureChest(Asset<LockedTreasureAsset>().Treasures);
        }
        else if (!held.Asset<TreasureKeyAsset>().CanOpen(asset))
        {
            GameController.instance.hud.ui_Message.Show(Translations.kWrongKey, true);
        }
        else if (!dead && mine)
        {
            dead = true;
            GameController.instance.hotkey.UseEquippedSlot();
            GameController.instance.sound.PlaySfx(Sfx.openTreasure);
            Asset<LockedTreasureAsset>().DropItems(MyPosition);
            Delete();
            Dead(false);
        }
    }
}
