/*
 * A placed crafting machine. Holding a recipe's input item and interacting starts a bake, if the
 * inventory and hotkeys together hold the required materials, which are then removed. The bake
 * coroutine counts down in five-second steps and then marks the machine harvestable; the next
 * interaction spits out the products. Remaining time, harvest state and recipe id go to a separate
 * ES2 file, which Load reads to resume the coroutine. Coroutines are tagged with instanceIdString
 * so Dead and Remove can stop them all, and machines whose LifeTime isn't -1 also despawn on a
 * timer.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using SolAR.Utils;
using MovementEffects;
using System.Collections.Generic;

public class MachineObject : PlacableObject
{
    /// <summary>
    /// Recipe being baked or waiting for harvest; null when idle.
    /// </summary>
    protected MachineRecipeAsset currentRecipe;
    /// <summary>
    /// Seconds left in the current bake; 0 when idle or ready.
    /// </summary>
    protected ObscuredInt currentBakeTimeRemaining;

    protected ObscuredBool harvestable;

    [SerializeField]
    protected SpriteRenderer statusImage;

    public override void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitLootable(pos, prop, delay, currentFloor);
        // The status icon stays hidden until a bake starts or products are ready.
        statusImage.enabled = false;
    }

    public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        statusImage.enabled = false;
        if (MyAsset.LifeTime != -1)
            Timing.RunCoroutine(_DespawnTimer(), instanceIdString);
    }

    #region Save / Load

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        // Only a busy machine writes a state file; an idle one deletes the file, so a later Load
        // finds no old bake.
        if ((harvestable || currentBakeTimeRemaining > 0))
        {
            ES2.Save<MachineSaveData>(new MachineSaveData
            {
                remainingSeconds = currentBakeTimeRemaining,
                harvestable = harvestable,
                currentRecipeId = currentRecipe == null ? -1 : currentRecipe.Id
            }, SavePath);
        }
        else
            ES2.Delete(SavePath);

        return saveData;
    }

    public override void Load(int id)
    {
        instanceId = id;
        instanceIdString = instanceId.ToString();

        if (ES2.Exists(SavePath))
        {
            try
            {
                MachineSaveData machineSaveData = ES2.Load<MachineSaveData>(SavePath);
                saveData.instanceId = id;
                currentBakeTimeRemaining = machineSaveData.remainingSeconds;
                harvestable = machineSaveData.harvestable;

                // A saved recipe id of -1 means no recipe; an id not found among the asset's
                // recipes leaves currentRecipe null.
                if (machineSaveData.currentRecipeId != -1)
                {

                    for (int i = 0; i < MyAsset.recipes.Length; i++)
                    {
                        if (MyAsset.recipes[i].Id == machineSaveData.currentRecipeId)
                        {
                            currentRecipe = MyAsset.recipes[i];
                            break;
                        }
                    }
                }

                // Passing -1 resumes from the loaded remaining seconds rather than starting a
                // fresh bake.
                if (currentBakeTimeRemaining > 0)
                    Timing.RunCoroutine(_Bake(-1), instanceIdString);
                else if (harvestable)
                    ReadyForHarvest();

                if (MyAsset.LifeTime != -1)
                    Timing.RunCoroutine(_DespawnTimer(), instanceIdString);
            }
            catch (System.IO.EndOfStreamException)
            {
                Debug.Log("machine failed to load");
                SaveNewInstanceId();
            }
        }
        else
            SaveNewInstanceId();
    }

    #endregion

    public override bool Interact(ObjectAsset obj)
    {
        // Empty hands harvest ready products, tools damage the machine, and any other held item
        // harvests if ready or else starts a matching recipe when idle. It always returns true.
        if ((((ItemAsset)asset).Handsable && obj == null))
        {
            if (harvestable)
            {
                SpitProduct();
            }

            return true;
        }
        else if (obj == null)
        {
            if (harvestable)
            {
                SpitProduct();
            }

            return true;
        }

        if (obj.Tool)
        {
            int damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage);
            return true;
        }

        if (harvestable)
        {
            SpitProduct();
        }
        else if (!harvestable && currentBakeTimeRemaining == 0)
        {
            // Picks the recipe for the held item. It stays set even if BakeObject then refuses for
            // missing materials, and is replaced on the next attempt.
            currentRecipe = HoldingObjectCanBeUsed(obj);
            if (currentRecipe != null)
            {
                BakeObject();
            }
        }

        return true;
    }

    /// <summary>
    /// Ends the machine after LifeTime seconds; since Dead kills every coroutine with this tag, an
    /// earlier death also cancels this timer.
    /// </summary>
    IEnumerator<float> _DespawnTimer()
    {
        yield return Timing.WaitForSeconds(MyAsset.LifeTime);
        Dead();
    }

    protected MachineAsset MyAsset { get { return (MachineAsset)asset; } }

    protected MachineRecipeAsset HoldingObjectCanBeUsed(ObjectAsset obj)
    {
        // The first recipe whose holdingItem equals obj wins; null when none matches.
        for (int i = 0; i < MyAsset.recipes.Length; i++)
        {
            if (MyAsset.recipes[i].holdingItem == obj)
            {
                return MyAsset.recipes[i];
            }
        }

        return null;
    }

    protected bool HaveRequiredMaterials()
    {
        // Counts the inventory first and adds hotkey stock only when that falls short. Needing 5
        // with 3 in inventory and 2 on the hotkeys passes.
        for (int i = 0; i < currentRecipe.required.Length; i++)
        {
            int playerQty = GameController.instance.inventory.GetQuantityOf(currentRecipe.required[i].item);
            if (playerQty < currentRecipe.required[i].Quantity)
            {
                playerQty += GameController.instance.hotkey.GetQuantityOf(currentRecipe.required[i].item);
                if (playerQty < currentRecipe.required[i].Quantity)
                    return false; // Player doesn't have the required materials to update
            }
        }

        return true;
    }

    protected void BakeObject()
    {
        if(!HaveRequiredMaterials())
        {
            GameController.instance.hud.ui_Message.Show(Translations.kMissingRequired, true);
            return;
        }


        bool removedAll = true;

        for (int i = 0; i < currentRecipe.required.Length; i++)
        {
            // Each removal returns the shortfall it couldn't take, which is then taken from the
            // hotkeys; any shortfall left stops the bake from starting.
            int difference = GameController.instance.inventory.RemoveItemsFromInventory(currentRecipe.required[i].item, currentRecipe.required[i].Quantity);
            if (difference > 0)
                difference = GameController.instance.hotkey.RemoveItemsFromHotKeys(currentRecipe.required[i].item, difference);

            if(difference > 0)
                removedAll = false;
        }

        if (removedAll)
        {
            GameController.instance.sound.PlaySfx(currentRecipe.bakeSound);
            Timing.RunCoroutine(_Bake(currentRecipe.Duration), instanceIdString);
        }
    }

    /// <summary>
    /// required is a duration in in-game hours: 0 finishes at once, and a negative value keeps the
    /// loaded remaining seconds.
    /// </summary>
    protected IEnumerator<float> _Bake(int required)
    {
        sprite.sprite = MyAsset.onSprite;
        statusImage.enabled = true;
        statusImage.sprite = MyAsset.workingSprite;

        // With HourInSeconds at 60, for example, 2 hours becomes 120 seconds, or 24 five-second
        // ticks.
        if (required > 0)
            currentBakeTimeRemaining = WaitInSecs(required);
        else if (required == 0)
        {
            SpitProduct();
            yield break;
        }

        // Time only drops while FController's StopTimer is off. A remainder like 7 goes to 2 and
        // then to -3, ending the loop, and ReadyForHarvest resets it to 0.
        while (currentBakeTimeRemaining > 0)
        {
            Shake();
            yield return Timing.WaitForSeconds(5);
            if (!FController.Instance.StopTimer)
                currentBakeTimeRemaining -= 5;
        } 


        ReadyForHarvest();
    }

    protected override void TakeDamage(int dmg = 1, int effect = 0)
    {
        // Dead machines and machines without the mine flag ignore hits. When a machine is
        // destroyed, assets marked WillBreak skip the drop.
        if (!dead && mine)
        {
            currentHP -= dmg;
            Shake();
            DamagedEffect();
            DamagedSound();

            if (currentHP <= 0)
            {
                dead = true;
                if (!MyAsset.WillBreak)
                {
                    Drop();
                }
                Delete();
                Dead();
            }
        }
    }

    protected void ReadyForHarvest()
    {
        // OffSpriteWhenDone swaps back to the asset's plain sprite, and the status icon switches
        // to the ready sprite.
        if (MyAsset.OffSpriteWhenDone)
        {
            sprite.sprite = asset.sprite;
        }

        harvestable = true;
        currentBakeTimeRemaining = 0;
        statusImage.sprite = MyAsset.readySprite;
        statusImage.enabled = true;
    }

    protected int WaitInSecs(int i)
    {
        // Converts in-game hours to real seconds, using TimeController's HourInSeconds.
        return i * TimeController.Instance.HourInSeconds;
    }

    #region Actions

    protected void Shake()
    {
        // Completes any tween running on the sprite before starting a new shake.
        DG.Tweening.ShortcutExtensions.DOComplete(spriteTransform);
        DG.Tweening.ShortcutExtensions.DOShakePosition(spriteTransform, 1f, Definitions.kShakePower);
    }

    #endregion

    public override void Dead(bool playerKilled = false)
    {
        // Clears bake state and stops every coroutine tagged with this instance before the base
        // handling.
        currentRecipe = null;
        currentBakeTimeRemaining = 0;
        harvestable = false;
        Timing.KillCoroutines(instanceIdString);
        base.Dead(playerKilled);
    }

    protected virtual void SpitProduct()
    {
        // Unity Analytics - Basically store which item in machines has been crafted
        MyAnalytics.LogMachineCraft(currentRecipe.productAsset.titleKey);

        // Spawns one loot object per unit of the recipe's quantity at the machine, so
        // currentRecipe must be set when this runs.
        for (int i = 0; i < currentRecipe.Quantity; i++)
        {
            GameController.instance.map.LootSpawn(MyPosition, currentRecipe.productAsset);
        }

        sprite.sprite = MyAsset.ItemSprite;
        currentRecipe = null;
        currentBakeTimeRemaining = 0;
        harvestable = false;
        statusImage.enabled = false;

        if (asset.Exp > 0)
            GameController.instance.level.GainExp(LevelSkills.Crafting, asset.Exp, false);

        Delete();
    }

    public override void Remove()
    {
        // Timed machines use the base removal; permanent ones stop their coroutines and destroy
        // the object directly.
        if (MyAsset.LifeTime != -1)
            base.Remove();
        else
        {
            Timing.KillCoroutines(instanceIdString);
            Destroy(gameObject);
        }
    }
}
