/*
 * A breakable world item loses HP when hit by hand or by weapon, as its asset allows. Each hit
 * shakes the sprite and plays damage effects, and at zero HP it drops the resource asset's items.
 * Only objects with the mine flag set take damage or drop anything. It also shivers when a
 * collider on one of the asset's chosen layers enters its trigger.
 */
using SolAR.Utils;
using UnityEngine;

public class ItemObject : Objects
{
    private bool shakeOnTouch;
    private LayerMask shakeOnTouchLayers;

    protected override void Setup()
    {
        base.Setup();
        InitSaveData();
    }

    private string SavePath
    {
        get { return GameController.instance.SlotSavePath + "&tag=itemObject_" + instanceIdString; }
    }

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        return saveData;
    }

    /// <summary>
    /// With a save file the loaded id is kept; otherwise the Unity object's own instance id is used
    /// instead.
    /// </summary>
    public override void Load(int id)
    {
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath))
        {
            saveData.instanceId = id;
        } else
        {
            instanceId = GetInstanceID();
            instanceIdString = instanceId.ToString();
        }
    }

    /// <summary>
    /// Placing resets HP to the asset's full value and copies the shake-on-touch settings from the
    /// asset.
    /// </summary>
    public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        currentHP = asset.HP;
        dead = false;
        canShowEffect = true;

        quantity = 1;
        shakeOnTouch = asset.shakeOnTouch;
        shakeOnTouchLayers = asset.shakeOnTouchLayers;
    }

    public override bool Interact(ObjectAsset obj)
    {
        // Bare hands hit only Handsable items and weapons only Weaponable ones; any other pairing
        // returns false so the caller can handle it.
        if ((((ItemAsset)asset).Handsable && obj == null) || (obj != null && ((ItemAsset)asset).Weaponable && obj.Weapon))
        {
            int damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage);
            return true;
        }
        return false;
    }

    #region Actions

    /// <summary>
    /// Objects without the mine flag ignore hits. At zero HP, items are dropped before Dead runs.
    /// </summary>
    void TakeDamage(int dmg = 1)
    {
        if (!mine)
            return;

        currentHP -= dmg;
        Shake();
        DamagedEffect();
        DamagedSound();
        if (currentHP <= 0)
        {
            Drop();
            dead = true;
            Dead();
        }
        
    }

    void Shake()
    {
        DG.Tweening.ShortcutExtensions.DOShakePosition(spriteTransform, Definitions.kShakeSpeed, Definitions.kShakePower);
    }

    void Shiver()
    {
        DG.Tweening.ShortcutExtensions.DOPunchRotation(spriteTransform, Definitions.kShiverPower, Definitions.kShiverDuration, 3, 1);
    }

    #endregion

    ResourceAsset MyAsset { get { return (ResourceAsset)asset; } }
    #region Drops
    void Drop()
    {
        if (mine)
            MyAsset.DropItems(MyPosition);
    }
    #endregion

    #region Triggers
    void OnTriggerEnter2D(Collider2D col)
    {
        // Tests the collider's layer bit against the mask; for layer 8 the mask needs bit 1<<8 =
        // 256 set.
        if (shakeOnTouch && (shakeOnTouchLayers & (1 << col.gameObject.layer)) != 0)
        {
            Shiver();
        }
    }
    #endregion
}
