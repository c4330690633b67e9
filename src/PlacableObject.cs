/*
 * Placeable item that exists either as loot on the ground or as a placed object with HP. Setup
 * builds save data; Load keeps the given id when an ES2 entry exists under it and otherwise
 * switches to the position-based id. Interact sends bare hands on a handsable item, or a non-tool,
 * non-weapon item, to the Use hook, and sends tools to damage; at zero HP the object drops its
 * asset as loot, deletes its save entry and dies. A player touching loot picks it up, and contact
 * from a layer in the asset's shake mask makes the object shiver.
 */
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class PlacableObject : Objects
{
    public GameObject placedAnimation;
    [SerializeField]
    protected Collider2D collisionCollider;
    protected bool shakeOnTouch;
    protected LayerMask shakeOnTouchLayers;

    protected bool lootable;

    protected override void Setup()
    {
        base.Setup();
        InitSaveData();
    }

    protected string SavePath
    {
        get
        {
            // The tag gives one entry per instance id, so the path changes whenever
            // instanceIdString does.
            return GameController.instance.SlotSavePath + "&tag=itemObject_" + instanceIdString;
        }
    }

    override public WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        return saveData;
    }

    override public void Load(int id)
    {
        // Set before SavePath is read, since the path is built from this id.
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath)) // looks for the file based on the files destination
        {
            saveData.instanceId = id;
        }
        else
        {
            SaveNewInstanceId();
        }
    }

    override public void Delete()
    {
        ES2.Delete(SavePath);
    }

    override public bool ShouldSave
    {
        get
        {
            // Loot lying on the ground is not saved.
            return !lootable;
        }
    }
    
    override public void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitLootable(pos, prop, delay, currentFloor);
        currentHP = asset.HP;
        // Loot starts dead so tools cannot damage it, and its collider is a trigger so touching it
        // can pick it up.
        dead = true;
        quantity = 1;
        canShowEffect = true;
        collisionCollider.isTrigger = true;
        sprite.sprite = asset.sprite;
        if (placedAnimation != null)
        {
            placedAnimation.SetActive(false);
        }
        lootable = true;
        shakeOnTouch = asset.shakeOnTouch;
        shakeOnTouchLayers = asset.shakeOnTouchLayers;
    }

    override public void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        currentHP = asset.HP;
        dead = false;
        canShowEffect = true;
        collisionCollider.isTrigger = asset.IsTrigger;
        lootable = false;
        sprite.sprite = asset.ItemSprite;
        if (placedAnimation != null)
        {
            placedAnimation.SetActive(true);
        }
        shakeOnTouch = asset.shakeOnTouch;
        shakeOnTouchLayers = asset.shakeOnTouchLayers;
    }

    override public bool Interact(ObjectAsset obj)
    {
        // Checked in order: with bare hands only a Handsable object is used, and a weapon matches
        // no branch and returns false.
        if (((ItemAsset)asset).Handsable && obj == null)
        {
            Use();
            return true;
        }
        else if (obj != null && !obj.Tool && !obj.Weapon)
        {
            Use();
            return true;
        }
        else if (obj != null && obj.Tool)
        {
            var damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage, 0);
            return true;
        }
        return false;
    }

    virtual protected void Use()
    {

    }

    protected override void TakeDamage(int dmg = 1, int effect = 0)
    {
        // Only an owned object takes damage; dead is set before Drop, Delete and Dead so that
        // later hits are ignored.
        if (!dead && mine)
        {
            currentHP -= dmg;
            Shake();
            DamagedEffect();
            DamagedSound();

            if (currentHP <= 0)
            {
                dead = true;
                Drop();
                Delete();
                Dead(false);
            }
        }
    }

    private void Shake()
    {
        spriteTransform.DOShakePosition(Definitions.kShakeSpeed, Definitions.kShakePower, 10, 90, false, true);
    }

    private void Shiver()
    {
        spriteTransform.DOPunchRotation(Definitions.kShiverPower, Definitions.kShiverDuration, 3, 1f);
    }
    
    virtual protected void Drop()
    {
        if (mine)
        {
            GameController.instance.map.LootSpawn(MyPosition, asset, true);
        }
    }

    protected void OnTriggerEnter2D(Collider2D col)
    {
        if (lootable && col.gameObject.layer == Definitions.kPlayerLayer)
        {
            // Online, only a player whose PlayerController reports Mine picks it up; offline, any
            // contact on the player layer does.
            if (GameController.instance.multiplayer.online)
            {
                if (col.GetComponent<PlayerController>().Mine)
                {
                    Pickup();
                }
            }
            else
            {
                Pickup();
            }
        }
        else if (shakeOnTouch && shakeOnTouchLayers == (shakeOnTouchLayers | (1 << col.gameObject.layer)))
        {
            // A layer matches when OR-ing its bit leaves the mask unchanged: layer 8 adds 256, so
            // a mask that already holds 256 shivers.
            Shiver();
        }
    }
}
