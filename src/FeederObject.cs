/*
 * A placed feeder stores a count of food units. Players add them one at a time from the hotbar,
 * and other code drains them through Feed. Filling stops at the asset's maxFeed. The count is
 * saved per instance under SavePath, and the sprite shows onSprite while any food remains.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SolAR.Utils;
using UnityEngine;

public class FeederObject : PlacableObject
{
    private ObscuredInt feed;

    #region Save/Load

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        ES2.Save<FeederSaveData>(new FeederSaveData { quantity = feed }, SavePath);
        return saveData;
    }

    /// <summary>
    /// Restores the stored count and refreshes the sprite; without a saved file it only registers a
    /// fresh instance id.
    /// </summary>
    public override void Load(int id)
    {
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath))
        {
            saveData.instanceId = id;
            FeederSaveData data = ES2.Load<FeederSaveData>(SavePath);
            feed = data.quantity;
            UpdateSprite();
        } else
            SaveNewInstanceId();
    }

    #endregion

    public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        feed = 0;
        UpdateSprite();
    }

    /// <summary>
    /// The accepted food calls Use, an empty hand is reported as handled with no effect, tools
    /// damage the feeder, and anything else returns false.
    /// </summary>
    public override bool Interact(ObjectAsset obj)
    {
        if (obj == Asset<FeederAsset>().accepts)
        {
            Use();
            return true;
        } else if (obj == null) return true;

        if (obj.Tool)
        {
            int damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Takes one accepted item from the hotkeys per call and grants farming experience if the asset
    /// gives any; a full feeder only shows a message.
    /// </summary>
    protected override void Use()
    {
        if (feed < Asset<FeederAsset>().maxFeed)
        {
            feed++;
            GameController.instance.hotkey.RemoveItemsFromHotKeys(Asset<FeederAsset>().accepts, 1);
            UpdateSprite();

            if (asset.Exp > 0)
                GameController.instance.level.GainExp(LevelSkills.Farming, asset.Exp);
        }
        else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kFeederIsFull, true);
        }
    }

    public bool HasFood
    {
        get { return feed > 0; }
    }

    /// <summary>
    /// Removes one unit and reports whether any was available.
    /// </summary>
    public bool Feed()
    {
        if (feed > 0)
        {
            feed--;
            UpdateSprite();
            return true;
        }

        return false;
    }

    private void UpdateSprite()
    {
        if (feed > 0)
        {
            sprite.sprite = Asset<FeederAsset>().onSprite;
        }
        else
        {
            sprite.sprite = asset.ItemSprite;
        }

    }
}
