/*
 * Storage box that shows the item in its first slot on top of itself. Use opens the storage window
 * only for the owner, passing RefreshSprite as its callback; Load also refreshes the display, and
 * Drop hides it.
 */
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class Showcase : StorageBox
{
    [SerializeField]
    private SpriteRenderer showItem;
    private Transform showItemTransform;

    protected override void Setup()
    {
        base.Setup();

        showItemTransform = showItem.transform;
    }

    private void RefreshSprite()
    {
        if(slots[0] != null && slots[0].item != null)
        {
            showItem.gameObject.SetActive(true);
            showItem.sprite = slots[0].item.ItemSprite;
        }
        else
        {
            showItem.gameObject.SetActive(false);
            return;
        }
        Vector2 sprite_position =  Vector2.zero;
        // Offsets the sprite by its pivot: a pivot at x 16 on a sprite 32 pixels wide gives 0, and
        // y adds the asset's displayItemYBuffer to the pivot ratio.
        sprite_position.x = showItem.sprite.pivot.x / showItem.sprite.rect.width - 0.5f;
        sprite_position.y = (showItem.sprite.pivot.y / showItem.sprite.rect.height) + asset.Asset<StorageAsset>().displayItemYBuffer;
        showItemTransform.localPosition = sprite_position;
    }

    protected override void Use()
    {
        if (mine)
        {
            GameController.instance.storage.ShowStorage(slots, asset.Title, RefreshSprite);
        }
    }

    override protected void Drop()
    {
        showItem.gameObject.SetActive(false);
        base.Drop();
    }

    override public void Load(int id)
    {
        base.Load(id);        
        RefreshSprite();
    }
}
