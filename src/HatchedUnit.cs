/*
 * Runs a hatched creature that grows up, feeds, lays eggs and can be milked for an item or turned
 * into a pet. Growth, feeding and laying are countdowns in seconds, set from asset hours times
 * HourInSeconds and run as coroutines under the instance tag, each restarting the next step when
 * it ends. Feeding searches for a stocked feeder; RunLoop then walks to it, and each feed or
 * failed search heals or costs one HP, so starving kills the creature. Grow and feed timers, HP,
 * adulthood and the give flag are saved to a per-instance ES2 key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Photon;
using PathologicalGames;
using MovementEffects;

public class HatchedUnit : Unit {

    /// <summary>
    /// Seconds left before adulthood, counted down by _Grow and saved, so a reload resumes where it
    /// stopped.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt currentGrowTime;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredBool adult;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt currentFeedTime;
    /// <summary>
    /// Set by FindFood to a feeder to walk to; DoFeed clears it after one feed attempt.
    /// </summary>
    Objects feederTarget;
    /// <summary>
    /// Not saved, so after a reload AdultHood starts the egg countdown from full.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt currentLayTime;

    string SavePath {
        get {
            // Depends on instanceIdString, so Load must set the id before reading this path.
            return GameController.instance.SlotSavePath + "&tag=hatObject" + instanceIdString;
        }
    }

    /// <summary>
    /// The creature's own state goes to its own key; the returned object is the base data refreshed
    /// by UpdateBasicSaveData.
    /// </summary>
    public override WorldObjectSaveData Save() {
        base.UpdateBasicSaveData();

        HatchedUnitSaveData data = new HatchedUnitSaveData() {
            currentGrowTime = currentGrowTime,
            currentFeedTime = currentFeedTime,
            hp = currentHP,
            adult = adult,
            canGive = canGive
        };
        
        ES2.Save(data, SavePath);

        return saveData;
    }

    /// <summary>
    /// With no saved file, or a file that ends early, the instance falls back to the Unity instance
    /// id.
    /// </summary>
    public override void Load (int id) {
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath)) {
            try {
                HatchedUnitSaveData data = ES2.Load<HatchedUnitSaveData>(SavePath);
                saveData.instanceId = id;
                currentGrowTime = data.currentGrowTime;
                currentFeedTime = data.currentFeedTime;
                currentHP = data.hp;
                adult = data.adult;
                canGive = data.canGive;
                if (canGive != true) {
                    MovementEffects.Timing.RunCoroutine(_CanGiveReset());
                }

                if (currentHP < asset.HP) {
                    Invoke("UpdateHPBar", 0.35f);
                }

                MovementEffects.Timing.KillCoroutines(GetInstanceID().ToString());

                // A saved countdown above zero is resumed without refetching, e.g. 1200 s left
                // resumes as 120 ten-second ticks; zero starts a full countdown.
                if (adult != true) {
                    if (currentGrowTime > 0) {
                        MovementEffects.Timing.RunCoroutine(_Grow(false), instanceIdString);
                    }
                    else {
                        MovementEffects.Timing.RunCoroutine(_Grow(), instanceIdString);
                    }
                }
                else {
                    AdultHood();
                }

                if (currentFeedTime > 0) {
                    MovementEffects.Timing.RunCoroutine(_FindFeed(false), instanceIdString);
                }
                else {
                    MovementEffects.Timing.RunCoroutine(_FindFeed(), instanceIdString);
                }
            }
            catch (System.IO.EndOfStreamException) {
                Debug.Log("hatched load fail");
                instanceId = GetInstanceID();
                instanceIdString = instanceId.ToString();
            }
        }
        else {
            instanceId = GetInstanceID();
            instanceIdString = instanceId.ToString();
        }

        
    }

    void UpdateHPBar () {
        hpBar.SetValueCurrent(currentHP);
        hpBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// A freshly spawned creature is a child and starts full grow and feed countdowns.
    /// </summary>
    public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0) {
        base.InitUnit(pos, prop, delay, currentFloor);

        adult = false;

        MovementEffects.Timing.RunCoroutine(_Grow(), instanceIdString);
        MovementEffects.Timing.RunCoroutine(_FindFeed(), instanceIdString);
    }

    protected override void RunLoop() {
        if (!dead && GameController.instance.IsPlaying()) {

            if (knockedback) {
                return;
            }

            if (target != null) {
                CheckTargetIsValid();
            }

            // DoAttack does nothing here, so reaching the target only stops the walk animation.
            if (target != null && targetDistance < Asset.AttackRange) {

                // attacking
                if (anim.GetBool(Definitions.anim_Moving)) {
                    syncMoving = false;
                    anim.SetBool(Definitions.anim_Moving, false);
                }

                DoAttack();
                return;
            }
            else {

                if (targetDistance > Asset.sightRange) {
                    target = null;
                }

                // A known feeder overrides the followed player as target, and feeding happens only
                // once it is within AttackRange.
                if (feederTarget != null) {
                    target = feederTarget;

                    // has food source
                    if (FeederDistance < Asset.AttackRange) {
                        DoFeed();
                    }
                }

                // navigating to the target
                if (anim.GetBool(Definitions.anim_Moving) != true) {
                    syncMoving = true;
                    anim.SetBool(Definitions.anim_Moving, true);
                }

                SeekOrGoToTarget();
            }
            
        }
    }

    public override bool Interact(ObjectAsset obj) {

        // Both branches need canGive and a poop item. A held item that passes CheckGivenItem is
        // consumed for one poop item and starts the give cooldown; the pet item instead turns the
        // creature into a pet.
        if (canGive == true && Asset.poopItem != null) {
            if (CheckGivenItem(obj)) {
                canGive = false;

                MovementEffects.Timing.RunCoroutine(_CanGiveReset());
                GameController.instance.hotkey.UseEquippedSlot();

                GameController.instance.map.LootSpawn(MyPosition, Asset.poopItem, true, -1, 1);
            }
            else if ((Asset.itemToMakePet) == obj && MakePet()) {
                GameController.instance.hotkey.UseEquippedSlot();
            }
        }

        return true;
    }

    bool MakePet() {
        // AddToInventory returns -1 on failure, so the creature is removed only if the pet item
        // fits.
        if (GameController.instance.inventory.AddToInventory(Asset.petItem, 1, useActivatedSlotOnly: false) != -1) {
            Dead(false);
            return true;
        }

        return false;
    }

    float FeederDistance {
        get {
            // Callers read this only while feederTarget is set.
            return Vector2.Distance(feederTarget.SpritePosition, SpritePosition);
        }
    }

    HatchedUnitAsset Asset {
        get {
            return (HatchedUnitAsset) asset;
        }
    }

    /// <summary>
    /// Converts hours to seconds, e.g. 3 hours with HourInSeconds 60 gives 180.
    /// </summary>
    int WaitInSecs(int i) {
        return i * TimeController.Instance.HourInSeconds;
    }

    /// <summary>
    /// Counts down in 10 s steps and pauses while FController's StopTimer is set; 180 s takes 18
    /// ticks before AdultHood.
    /// </summary>
    IEnumerator<float> _Grow (bool fetchTime = true) {

        if (fetchTime) {
            currentGrowTime = WaitInSecs((int)Asset.hourToAdult);
        }

        while (currentGrowTime > 0) {
            yield return MovementEffects.Timing.WaitForSeconds(10);
            
            if (!FController.Instance.StopTimer) {
                currentGrowTime -= 10;
            }
        }

        AdultHood();

    }

    /// <summary>
    /// Ignores StopTimer. While the creature is not Alive it counts 2 s per 2 s wait, so the total
    /// time is the same. The countdown ends in a food search.
    /// </summary>
    IEnumerator<float> _FindFeed (bool fetchTime = true) {

        if (fetchTime) {
            currentFeedTime = WaitInSecs((int)Asset.hourToFeed);
        }

        while (currentFeedTime > 0) {
            if (Alive) {
                yield return MovementEffects.Timing.WaitForSeconds(10);
                currentFeedTime -= 10;
            }
            else {
                yield return MovementEffects.Timing.WaitForSeconds(2);
                currentFeedTime -= 2;
            }
        }

        FindFood();

    }

    /// <summary>
    /// Pauses both while StopTimer is set and while the creature is not Alive.
    /// </summary>
    IEnumerator<float> _LayEgg (bool fetchTime = true) {

        if (fetchTime) {
            currentLayTime = WaitInSecs((int)Asset.hourToLayEgg);
        }

        while (currentLayTime > 0) {
            if (Alive) {
                yield return MovementEffects.Timing.WaitForSeconds(10);

                if (!FController.Instance.StopTimer) {
                    currentLayTime -= 10;
                }
            }
            else {
                yield return MovementEffects.Timing.WaitForSeconds(2);
            }
        }

        LayEgg();

    }


    /// <summary>
    /// Swaps in the adult animator, clears the grow timer so a later save reads as grown, and
    /// starts the egg cycle.
    /// </summary>
    void AdultHood () {
        anim.runtimeAnimatorController = Asset.adultHood.animController;
        currentGrowTime = 0;
        adult = true;

        MovementEffects.Timing.RunCoroutine(_LayEgg(), instanceIdString);
    }

    /// <summary>
    /// An egg appears only at or above base HP, but the cycle restarts either way, so a laying
    /// attempt repeats every hourToLayEgg hours.
    /// </summary>
    void LayEgg () {
        if (currentHP >= asset.baseHp) {
            GameController.instance.map.LootSpawn(SpritePosition, Asset.eggObject, true, floor:myFloor);
        }
        
        MovementEffects.Timing.RunCoroutine(_LayEgg(), instanceIdString);
    }

    protected override void DoAttack() {
    }

    void DoFeed() {
        // The cast relies on RunLoop having set target to feederTarget. A successful feed gives
        // one HP and a failed one costs one HP.
        if (((FeederObject) target).Feed()) {
            Heal();
        }
        else {
            Hungry();
        }
        feederTarget = null;
        // Restarting the feed countdown here limits the creature to one feed attempt per cycle.
        MovementEffects.Timing.RunCoroutine(_FindFeed(), instanceIdString);
    }

    /// <summary>
    /// Only the local player can be a target, and only within sightRange while wearing equipment
    /// with followProperty. Otherwise the target is cleared and false is returned.
    /// </summary>
    protected override bool FindTarget () {
        if (GameController.instance.player != null && GameController.instance.multiplayer.MyWorld) {
            // test casting distance to player
            targetDistance = Vector2.Distance(MyPosition, GameController.instance.player.MyPosition);
            target = null;
            if (targetDistance < Asset.sightRange && GameController.instance.player.EquipmentPropertiesContain(Asset.followProperty)) {
                target = GameController.instance.player;
                return true;
            }
        }
        
        return false;
    }

    protected override void CheckTargetIsValid () {
        // Rechecking sets the target back to the player or to null on every loop; RunLoop puts the
        // feeder back afterwards.
        FindTarget();
    }

    void Heal () {
        // Adds one HP up to the asset's HP and hides the bar once HP is full.
        if (currentHP >= asset.HP) {
            if (hpBar != null) hpBar.gameObject.SetActive(false);
            return;
        }

        currentHP++;

        if (currentHP > asset.HP) {
            currentHP = asset.HP;
            if (hpBar != null) hpBar.gameObject.SetActive(false);
        }
        if (hpBar != null) hpBar.SetValueCurrent(currentHP);
    }

    void Hungry () {
        currentHP--;
        if (hpBar != null) {
            hpBar.SetValueCurrent(currentHP);
            hpBar.gameObject.SetActive(true);
        }

        // dead is set before DropItem and Dead, so RunLoop stops acting on this creature.
        if (currentHP <= 0) {
            dead = true;
            DropItem();
            Dead(false);
        }
    }

    void FindFood () {
        // Every feeder within findFoodRange of the creature is a hit (the cast does not sweep).
        int found = Physics2D.CircleCastNonAlloc (
                            myTransform.position,
                            Asset.findFoodRange,
                            Vector2.down,
                            targets,
                            0,
                            (int)Asset.feederLayerMask);

        Objects closestFeeder = null;

        

        if (Alive && found > 0) {
            // Squared distances are compared, and a feeder must be nearer than the current target.
            // For example, with the player 5 units away (25), a feeder at 4 units (16) is taken
            // and one at 6 units (36) is not. With no target the bound is 1000 units.
            float closest = (target != null) ? Vector2.SqrMagnitude(MyPosition - target.MyPosition) : 1000000f;
            Objects obj = null;
            for (int i = 0; i < found; i++) {
                obj = targets [i].collider.GetComponent<Objects>();
                if (obj.asset == Asset.feeder && ((FeederObject) obj).HasFood) {
                    float distance = Vector2.SqrMagnitude(MyPosition - (Vector2) targets [i].transform.position);
                    if (distance < closest) {
                        closest = distance;
                        closestFeeder = obj;
                    }
                }
            }

            // Finding a feeder does not restart the countdown; DoFeed does that after the feed
            // attempt.
            if (closestFeeder != null) {
                feederTarget = closestFeeder;
            }
            else {
                Hungry();
                MovementEffects.Timing.RunCoroutine(_FindFeed(), instanceIdString);
            }
        }
        else {
            // A dead creature or an empty search costs one HP and starts the next search
            // countdown.
            Hungry();
            MovementEffects.Timing.RunCoroutine(_FindFeed(), instanceIdString);
        }


    }


}
