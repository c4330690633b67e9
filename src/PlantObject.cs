/*
 * A crop that moves through the stages of its asset on a timer. InitPlaced, and Load when an entry
 * exists, start _Grow under the tag instanceIdString; each run counts one stage's time in
 * 10-second steps, then NextStage advances the sprite and starts the next run. Past the last stage
 * the plant is either swapped for a tile object or becomes harvestable, and Harvest spawns loot,
 * sometimes a seed, and then dies or replants at an earlier stage. Fertilizer can skip a stage,
 * add time or multiply the next yield. Save and Load keep stage, grow time and multiplier in a
 * separate ES2 entry, and Dead and Remove kill the tagged coroutines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class PlantObject : Objects
{
    [SerializeField]
    private Collider2D collisionCollider;
    private bool shakeOnTouch;
    private LayerMask shakeOnTouchLayers;

    private bool lootable;
    private bool harvestable;
    private PlantAsset MyAsset
    {
        get
        {
            return (PlantAsset)asset;
        }
    }

    /// <summary>
    /// Index into the asset's stages; it reaches stages.Length once the last stage has finished.
    /// </summary>
    private ObscuredInt currentStage;
    /// <summary>
    /// Seconds counted toward the current stage; NextStage, Harvest and Dead reset it.
    /// </summary>
    private ObscuredInt currentGrowTime;
    /// <summary>
    /// Multiplies HarvestQty at harvest; a fertilizer can raise it once, and Harvest sets it back
    /// to 1.
    /// </summary>
    private ObscuredInt yieldMultiplier = 1;

    protected override void Setup()
    {
        base.Setup();
        InitSaveData();
    }

    private string SavePath
    {
        get
        {
            return GameController.instance.SlotSavePath + "&tag=plantObject_" + instanceIdString;
        }
    }

    override public WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        // The plant's own state goes to its own ES2 entry, keyed by instance id, alongside the
        // basic save data returned to the caller.
        ES2.Save(new PlantSaveData
        {
            currentStage = currentStage,
            growTime = currentGrowTime,
            yieldMultiplier = yieldMultiplier
        }, SavePath);
        return saveData;
    }

    override public void Load(int id)
    {
        // Set before SavePath is read, because the entry is found by this id.
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath)) // looks for the file based on the files destination
        {
            try
            {
                PlantSaveData data = ES2.Load<PlantSaveData>(SavePath);
                saveData.instanceId = id;
                currentStage = data.currentStage;
                currentGrowTime = data.growTime;
                yieldMultiplier = data.yieldMultiplier;
                SetPlantSprite();
                Timing.KillCoroutines(GetMyInstanceID().ToString());
                // Growth resumes from the saved time: if a stage needs 60 seconds and 30 were
                // saved, _Grow waits three more 10-second steps.
                Timing.RunCoroutine(_Grow(), instanceIdString);
            }
            catch (System.IO.EndOfStreamException)
            {
                // A truncated entry that throws EndOfStreamException is handled like a missing
                // one, by switching to the position-based id.
                SaveNewInstanceId();
            } 
        }
        else
        {
            Debug.Log("plant failed to load");
            SaveNewInstanceId();
        }
    }

    override public bool ShouldSave
    {
        get
        {
            return !lootable;
        }
    }

    /* this is for plants on the ground */
    override public void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        // Loot plants start dead and with a trigger collider, so they can be picked up but not
        // damaged; no growth coroutine is started for them.
        base.InitLootable(pos, prop, delay, currentFloor);
        currentHP = asset.HP;
        dead = true;
        canShowEffect = true;
        collisionCollider.isTrigger = true;
        lootable = true;
        currentStage = 0;
        sprite.sprite = asset.ItemSprite;
        quantity = 1;

        shakeOnTouch = asset.shakeOnTouch;
        shakeOnTouchLayers = asset.shakeOnTouchLayers;
    }

    override public void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        currentHP = asset.HP;
        dead = false;
        canShowEffect = true;
        // Plants that can be walked on get a trigger collider, so the player passes through them.
        collisionCollider.isTrigger = MyAsset.CanWalkOn;
        lootable = false;
        currentStage = 0;
        yieldMultiplier = 1;
        sprite.sprite = MyAsset.stages[currentStage].sprite;
        shakeOnTouch = asset.shakeOnTouch;
        shakeOnTouchLayers = asset.shakeOnTouchLayers;
        sprite.sortingOrder = 0;
        // Killing the tag first keeps a reused plant from running two growth loops at once.
        Timing.KillCoroutines(instanceIdString);
        Timing.RunCoroutine(_Grow(), instanceIdString);
    }

    IEnumerator<float> _Grow()
    {
        // Each run handles one stage. Example: a Time of 2 with HourInSeconds 30 is 60 seconds, or
        // six counted steps. A step counts only when growOn equals plantedOn or the tile under the
        // plant matches growOn, and the timer is not stopped; otherwise growth pauses.
        if (currentStage < MyAsset.stages.Length)
        {
            int time = WaitInSecs(MyAsset.stages[currentStage].Time);
            while (currentGrowTime < time)
            {
                yield return Timing.WaitForSeconds(10);
                
                if (MyAsset.growOn == MyAsset.plantedOn || (int)MyAsset.growOn == GameController.instance.map.GetTileBrush(MyPosition, myFloor))
                {
                    if (!FController.Instance.StopTimer)
                    {
                        currentGrowTime += 10;
                    }
                }
            }
            // NextStage starts the following run, so this run ends here.
            NextStage();
            GameController.instance.map.FillTile(MyPosition, BrushType.Tilled, true, CurrentFloor);
        }
        else
        {
            // Waits one frame before acting on the finished final stage.
            yield return 0f;
            // A plant with a tile-on-harvest id is replaced: the ground becomes dirt, the tile
            // object is placed, and the plant's save entry is removed before it dies.
            if(MyAsset.tileOnHarvest > 0)
            {
                GameController.instance.map.FillTile(MyPosition, BrushType.Dirt, true, CurrentFloor);
                GameController.instance.map.PlaceObjectTileObjectDelay(MyPosition, MyAsset.tileOnHarvest, CurrentFloor);
                Delete();
                Dead(false);
            }
            else
            {
                // Otherwise the plant stays at its last stage and waits for a harvest by hand.
                currentGrowTime = 0;
                harvestable = true;                
            }
        }
    }

    /// <summary>
    /// Callers must stop any running growth coroutine first: _Grow calls this as its last step, and
    /// the fertilizer branch kills the tag before calling it.
    /// </summary>
    private void NextStage()
    {
        currentStage++;
        SetPlantSprite();
        currentGrowTime = 0;
        Timing.RunCoroutine(_Grow(), instanceIdString);
    }

    /// <summary>
    /// Clamps the stage to the sprite list: below zero it shows the first sprite, and at or past
    /// the end the last one, e.g. with four stages a currentStage of 4 shows stages[3].
    /// </summary>
    private void SetPlantSprite()
    {
        /* sets the sprite */
        if (currentStage <= 0)
        {
            sprite.sprite = MyAsset.stages[0].sprite;
        }
        else if (currentStage < MyAsset.stages.Length)
        {
            sprite.sprite = MyAsset.stages[currentStage].sprite;
        }
        else if (currentStage >= 0)
        {
            sprite.sprite = MyAsset.stages[MyAsset.stages.Length - 1].sprite;
        }
    }

    override public bool Interact(ObjectAsset obj)
    {
        // Bare hands harvest only when the plant is handsable and ready; before that, the null
        // branch below returns true with no effect.
        if (((ItemAsset)asset).Handsable && obj == null && harvestable)
        {
            Harvest();
            return true;
        }
        else if (obj is FertilizerAsset)
        {
            if (obj.Asset<FertilizerAsset>().increaseStage)
            {
                Timing.KillCoroutines(instanceIdString);
                NextStage();
            }
            else if (obj.Asset<FertilizerAsset>().YieldMultiplier > 1)
            {
                // The multiplier applies once per harvest: a second fertilizer shows a message but
                // is still consumed below.
                if (yieldMultiplier == 1)
                {
                    yieldMultiplier = obj.Asset<FertilizerAsset>().YieldMultiplier;
                }
                else
                {
                    GameController.instance.hud.ui_Message.Show(Translations.kAlreadyUsed, true);
                }
            }
            else
            {
                // Added time is seen at the next 10-second check and can finish the stage early.
                currentGrowTime += obj.Asset<FertilizerAsset>().IncreaseTime;
            }
            // The sound plays and the equipped slot is used in every fertilizer branch.
            GameController.instance.sound.PlaySfx(obj.useSound);
            GameController.instance.hotkey.UseEquippedSlot();
            return true;
        }
        else if (obj == null)
        {
            // placing the plants now calls the plant object interact because it's set as a non walkable tile. kinda hacky but placing them on top of the tile was cool too
            return true;
        }
        else if (obj.Tool)
        {
            var damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage);
            return true;
        }
        return false;
    }

    public void SyncStage(int stage)
    {
        // Changes only the stage and sprite; the grow coroutine and counted time are left as they
        // are.
        currentStage = stage;
        SetPlantSprite();
    }

    public int Stage
    {
        get
        {
            return currentStage;
        }
    }

    private void Harvest()
    {
        MyAnalytics.LogMachineCraft(MyAsset.titleKey);
        // A random harvest spawns one item and ignores the multiplier; otherwise HarvestQty ×
        // yieldMultiplier items spawn, e.g. 3 × 2 gives 6.
        if(MyAsset.randomHarvestItem != null && MyAsset.randomHarvestItem.Length > 0)
        {
            GameController.instance.map.LootSpawn(MyPosition, MyAsset.RandomHarvestItem);
        }
        else
        {
            for (int i = 0; i < MyAsset.HarvestQty * yieldMultiplier; i++)
            {
                GameController.instance.map.LootSpawn(MyPosition, MyAsset.harvestItem);
            }
        }
        yieldMultiplier = 1;
        // A successful seed roll spawns the plant's own asset as loot.
        if (UnityEngine.Random.Range(0f, 1f) < MyAsset.SeedDropChance)
        {
            GameController.instance.map.LootSpawn(MyPosition, MyAsset);
        }
        if (MyAsset.DeadOnHarvest) // Harvest and delete / die
        {
            Delete();
            Dead(false);
        }
        else if (UnityEngine.Random.Range(0f, 1f) < 0.25f) // 25% chance to die when harvesting
        {
            Delete();
            Dead(false);
        }
        else
        {
            // A plant that survives goes back to ReplantAtStage with zero time and a fresh growth
            // coroutine.
            harvestable = false;
            currentGrowTime = 0;
            currentStage = MyAsset.ReplantAtStage;
            SetPlantSprite();
            Timing.RunCoroutine(_Grow(), instanceIdString);
        }
        if (asset.Exp > 0)
        {
            GameController.instance.level.GainExp(LevelSkills.Farming, MyAsset.Exp);
        }
    }

    private void TakeDamage(int dmg = 1)
    {
        // Same rule as for placed items, but Drop is empty, so a chopped plant leaves no loot.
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

    private int WaitInSecs(int i)
    {
        // Stage times are in hours; this converts them to seconds.
        return i * TimeController.Instance.HourInSeconds;
    }

    private void Shake()
    {
        // Completing any running tween first stops a new shake from stacking on an unfinished one.
        spriteTransform.DOComplete(false);
        spriteTransform.DOShakePosition(Definitions.kShakeSpeed, Definitions.kShakePower, 10, 90, false, true);
    }

    private void Shiver()
    {
        spriteTransform.DOComplete(false);
        spriteTransform.DOPunchRotation(Definitions.kShiverPower, Definitions.kShiverDuration, 3, 1f);
    }

    override public void Delete()
    {
        ES2.Delete(SavePath);
    }

    override public void Dead(bool playerKilled = false)
    {
        // Tweens and growth are stopped and the stage state is reset before the base raises onDead
        // and removes the plant.
        spriteTransform.DOComplete(false);
        Timing.KillCoroutines(instanceIdString);
        currentGrowTime = 0;
        currentStage = 0;
        harvestable = false;
        base.Dead(playerKilled);
    }

    private void Drop()
    {
    }
    
    override public void Remove()
    {
        // The tagged coroutines are killed before the object is destroyed; plants are destroyed
        // rather than returned to a pool.
        Timing.KillCoroutines(instanceIdString);
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (lootable && col.gameObject.layer == Definitions.kPlayerLayer)
        {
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
            Shiver();
        }
    }
}
