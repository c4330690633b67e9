/*
 * Base component for objects lying on the map, such as loot, units and placed items; plants and
 * placeables build on it. Awake takes Unity's instance id, runs the virtual Setup that subclasses
 * extend, hides a shadow that has no sprite and shows the asset's sprite. One of the Init methods
 * then places the object, sets its depth from y, records its truncated cell and floor, and can
 * hold the collider off for a moment. Placed objects that have save data swap Unity's id for one
 * built from floor and cell, which subclasses use for save entries and coroutine tags. Dead raises
 * onDead, drops the light revealer and calls Remove, which here hands the object back to its pool;
 * Pickup disables the collider and raises onPickup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class Objects : MonoBehaviour
{
    /// <summary>
    /// Nearly every method reads this (sprite, HP, effects, sounds, light radius, pool id), and
    /// subclass Setup reads its id during Awake, so it must be assigned before Awake.
    /// </summary>
    public ObjectAsset asset;

    public SpriteRenderer sprite;
    public Transform myTransform, spriteTransform;
    public Collider2D myCollider;
    public SpriteRenderer shadow;
    /// <summary>
    /// Starts as Unity's GetInstanceID in Awake and is replaced by GetMyInstanceID when placed with
    /// save data, or by SaveNewInstanceId; instanceIdString is updated alongside it each time.
    /// </summary>
    protected int instanceId;

    /// <summary>
    /// HP and quantity are held in ObscuredInt and read or written as plain ints through the
    /// properties below.
    /// </summary>
    protected ObscuredInt _currentHP;
    protected int currentHP
    {
        get
        {
            return (int)_currentHP;
        }
        set
        {
            _currentHP = value;
        }
    }
    /// <summary>
    /// Subclass damage code checks this: once it is true, further damage is ignored, and loot
    /// starts with it already true.
    /// </summary>
    protected bool dead;

    protected ObscuredInt _quantity;
    protected int quantity
    {
        get
        {
            return (int)_quantity;
        }
        set
        {
            _quantity = value;
        }
    }

    protected ItemProperties properties;
    /// <summary>
    /// Position truncated to whole numbers by RoundMyPosition, e.g. (12.7, 3.9) becomes (12, 3); it
    /// feeds GetMyInstanceID.
    /// </summary>
    protected Vector2 myRoundedPosition;

    /// <summary>
    /// Stays null unless a subclass Setup calls InitSaveData; InitPlaced checks for null, but
    /// UpdateBasicSaveData and SaveNewInstanceId do not.
    /// </summary>
    protected WorldObjectSaveData saveData;

    protected string instanceIdString;
    protected int myFloor;
    protected ObscuredBool mine;

    public event OnDead onDead;
    public delegate void OnDead(Vector2 pos, Objects obj, bool playerKilled);

    public event OnPickup onPickup;
    public delegate void OnPickup(Vector2 pos, Objects obj, int quantity);

    /// <summary>
    /// DamagedEffect clears this and it is set again 0.4 seconds later, so at most one damage
    /// effect spawns per 0.4 seconds.
    /// </summary>
    protected bool canShowEffect = true;

    /// <summary>
    /// Builds the id from floor, a literal "0", then rounded x and y as digits, y padded to three
    /// (a map is 200 cells a side). Floor 1 at (12,3) gives "1012003" and at (1,23) "101023", so
    /// the two do not share an id; a large result overflows int.Parse.
    /// </summary>
    protected int GetMyInstanceID()
    {
        return int.Parse(CurrentFloor + "0" + (int)myRoundedPosition.x + ((int)myRoundedPosition.y).ToString("D3"));
    }

    void Awake()
    {
        // Gives instanceIdString a value before Setup runs, since subclass Setup copies the id
        // into save data.
        instanceId = GetInstanceID();
        instanceIdString = instanceId.ToString();

        Setup();

        if(shadow != null && shadow.sprite == null)
        {
            shadow.gameObject.SetActive(false);
        }

        if(sprite != null && asset != null)
        {
            sprite.sprite = asset.ItemSprite;
        }
    }

    protected void InitSaveData()
    {
        saveData = new WorldObjectSaveData();
        saveData.instanceId = GetInstanceID();
        saveData.objectAssetId = asset.id;
        // When called from Awake, myFloor is still 0 here; UpdateBasicSaveData writes the real
        // floor before each save.
        saveData.floor = myFloor;
    }

    protected void UpdateBasicSaveData()
    {
        // Called before save data is returned, so position and floor match where the object stands
        // now.
        saveData.position = MyPosition;
        saveData.floor = myFloor;
    }
    
    virtual protected void Setup()
    {
        myTransform = transform;
    }
    
    virtual public WorldObjectSaveData Save()
    {
        return saveData;
    }
    
    virtual public void Load(int id)
    {
        
    }

    virtual public void Delete()
    {

    }

    public int CurrentFloor
    {
        get
        {
            return myFloor;
        }
    }

    virtual public bool Interact()
    {
        return false;
    }

    virtual public bool Interact(ObjectAsset obj)
    {
        return false;
    }

    virtual public void Init()
    {

    }

    virtual public bool UseStairs()
    {
        return false;
    }

    virtual public void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        // Order matters: UpdateZ reads the position just set, and the rounded cell is then taken
        // from it.
        myTransform.position = pos;
        properties = prop;
        UpdateZ();
        RoundMyPosition();
        if(sprite != null)
        {
            sprite.sortingOrder = Definitions.kLootSortingOrder;
        }
        myFloor = currentFloor;
        // With a delay the collider stays off while _Delay scatters the item by up to about half a
        // unit, then enables it after 0.5 seconds, so a dropped item is not picked up at once.
        if (delay)
        {
            myCollider.enabled = false;
            Timing.RunCoroutine(_Delay(true, 0.5f));
        }
        else
        {
            myCollider.enabled = true;
        }
    }

    virtual public void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        myTransform.position = pos;
        properties = prop;
        UpdateZ();
        RoundMyPosition();
        myFloor = currentFloor;
        RegisterLight(currentFloor);
        if (delay)
        {
            myCollider.enabled = false;
            Timing.RunCoroutine(_Delay(false, 0.5f));
        }
        else
        {
            myCollider.enabled = true;
        }
    }

    /// <summary>
    /// Needs saveData, and the rounded position and floor must already be set, since the new id is
    /// built from them.
    /// </summary>
    protected void SaveNewInstanceId()
    {
        instanceId = GetMyInstanceID();
        instanceIdString = instanceId.ToString();
        saveData.instanceId = instanceId;
    }

    virtual public void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        myTransform.position = pos;
        this.mine = mine;
        properties = prop;
        UpdateZ();
        RoundMyPosition();
        if(sprite != null)
        {
            sprite.sortingOrder = Definitions.kPlacedSortingOrder;
        }
        myFloor = currentFloor;
        // The id is derived from the floor and the rounded position, and both are set above.
        if(saveData != null)
        {
            saveData.instanceId = GetMyInstanceID();
            instanceId = saveData.instanceId;
            instanceIdString = instanceId.ToString();
        }
        RegisterLight(currentFloor);
        if (delay)
        {
            myCollider.enabled = false;
            Timing.RunCoroutine(_Delay(false, 0.5f));
        }
        else
        {
            myCollider.enabled = true;
        }
    }

    protected void RegisterLight(int floor = 0)
    {
        // Only assets with a positive LightRadius register; Dead removes the revealer for every
        // object regardless.
        if(asset.LightRadius > 0)
        {
            FovController.Instance.RegisterRevealer(this, floor);
        }
    }

    protected void RoundMyPosition()
    {
        // The cast truncates toward zero, so both -0.4 and 0.9 become 0.
        myRoundedPosition.x = (int)MyPosition.x;
        myRoundedPosition.y = (int)MyPosition.y;
    }

    virtual public void TakeDamage(int damage, UnitBody unit, bool knockback = false, bool magic = false)
    {
        
    }
    
    virtual protected void TakeDamage(int damage, int effect = 0)
    {

    }

    virtual protected void TakeMagicDamage(int damage, int effect = 0)
    {

    }

    virtual public void AddStatusEffect(StatusEffect effect, int duration, int value)
    {

    }
        
    virtual public void Dead(bool playerKilled = false)
    {
        // Listeners get the position before Remove moves the transform to zero.
        if (onDead != null)
        {
            onDead(myTransform.position, this, playerKilled);
        }
        FovController.Instance.RemoveRevealer(this, myFloor);
        Remove();
    }

    protected int GetEffectId(StatusEffect effect)
    {
        // Maps four status effects to pooled effect ids; any other value gives 0, which
        // DamagedEffect replaces with the asset's own damaged effect.
        if (effect == StatusEffect.Burning)
        {
            return 30011;
        }
        else if (effect == StatusEffect.Poison)
        {
            return 30012;
        }
        else if (effect == StatusEffect.Bleeding)
        {
            return 30004;
        }
        else if (effect == StatusEffect.IceSlow)
        {
            return 30014;
        }
        return 0;
    }

    virtual public void Pickup()
    {
        // Disabling the collider first stops further trigger events from picking the same object
        // up again.
        myCollider.enabled = false;
        if (onPickup != null)
        {
            onPickup(myTransform.position, this, quantity);
        }
    }

    public void Pickable()
    {
        // Scatters the object and enables its collider after 2.5 seconds; the collider is not
        // disabled here.
        Timing.RunCoroutine(_Delay(true, 2.5f));
    }

    public int Quantity
    {
        set
        {
            quantity = value;
        }
    }

    public ItemProperties ItemProperties
    {
        get
        {
            return properties;
        }
    }
    
    virtual public void Remove()
    {
        // Resetting to the origin means a pooled instance that is reused later does not keep its
        // old position.
        myTransform.position = Vector2.zero;
        FastPoolManager.GetPool(asset.id, asset.prefab).FastDestroy(gameObject);
    }

    protected void DamagedEffect(int effect = 0)
    {
        // The threshold test uses the asset's effect even when an effect id is passed in; a
        // non-zero argument only chooses which pool is used.
        if (gameObject != null && Alive && canShowEffect && (int)asset.damagedEffect > 10000)
        {
            canShowEffect = false;
            Timing.RunCoroutine(_DamagedEffectCoolDown());
            effect = effect == 0 ? (int)asset.damagedEffect : effect;
            FastPoolManager.GetPool(effect).FastInstantiate(SpritePosition, Quaternion.identity, null);
        }
    }

    virtual public bool ShouldSave
    {
        get
        {
            return true;
        }
    }

    public Vector2 SpritePosition
    {
        get
        {
            return spriteTransform.position;
        }
    }
    
    protected void DeadEffect()
    {
        // Comparing the squared distance with 25 limits this to within 5 units of the player: an
        // offset of (3,4) gives 25 and spawns, while (4,4) gives 32 and does not.
        if (gameObject != null && Alive && (int)asset.deadEffect > 10000 && GameController.instance.player != null && Vector2.SqrMagnitude(GameController.instance.player.MyPosition - MyPosition) <= 25)
        {
            FastPoolManager.GetPool((int)asset.deadEffect).FastInstantiate(SpritePosition, Quaternion.identity, null);
        }
    }

    protected void DeadSound()
    {
        if (gameObject != null && Alive)
        {
            GameController.instance.sound.PlaySfx(asset.deadSound);
        }
    }

    protected void DamagedSound()
    {
        if (gameObject != null && Alive)
        {
            GameController.instance.sound.PlaySfx(asset.damagedSound);
        }
    }

    public Vector2 MyRoundedPosition
    {
        get
        {
            return myRoundedPosition;
        }
    }

    protected void UpdateZ()
    {
        Vector3 dest3 = (Vector3)MyPosition;
        // Depth follows y, e.g. y = 30 gives z = 3; _Delay keeps the same rule for its tween
        // target.
        dest3.z = dest3.y / 10;
        myTransform.position = dest3;
    }
    
    public Transform MyTransform
    {
        get
        {
            return myTransform;
        }
    }

    public bool Alive
    {
        get
        {
            // False when the object or any of its parents is inactive.
            return gameObject.activeInHierarchy;
        }
    }

    public Vector2 MyPosition
    {
        get
        {
            return (Vector2)myTransform.position;
        }
    }

    public virtual T Asset<T>()
    {
        // Boxing through object lets the generic cast compile; an asset that is not a T throws
        // InvalidCastException.
        return (T)(object)asset;
    }

    IEnumerator<float> _Delay(bool move = true, float delay = 0.5f)
    {
        if (move)
        {
            var dest = myTransform.position;
            // Random.Range with floats includes both ends, so each axis moves by between -0.5 and
            // 0.51.
            dest.x += UnityEngine.Random.Range(-0.5f, 0.51f);
            dest.y += UnityEngine.Random.Range(-0.5f, 0.51f);
            // Depth follows y/10, as UpdateZ sets it.
            dest.z = dest.y / 10;
            // The rounded cell is refreshed only when the 0.35-second tween ends, so it matches
            // where the object lands.
            myTransform.DOMove(dest, 0.35f).OnComplete(RoundMyPosition);
        }
        yield return Timing.WaitForSeconds(delay);
        // The collider is enabled after the delay whether or not the object moved.
        myCollider.enabled = true;
    }

    IEnumerator<float> _DamagedEffectCoolDown()
    {
        yield return Timing.WaitForSeconds(0.4f);
        canShowEffect = true;
    }
}
