/*
 * Runs an NPC that follows a player wearing gear with its followProperty, or walks to the nearest
 * object built from its station asset. Reaching a non-player target marks it stationed. A
 * stationed NPC opens its NPC window when the player interacts without a weapon; any other
 * interaction shows a want bubble. The stationed flag is saved per instance, stops despawning, and
 * is cleared whenever the NPC has no target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalletra;

public class NPCUnit : Unit {

    [SerializeField]
    protected SpriteRenderer thinkingBubble;

    /// <summary>
    /// Set on reaching a station or through Stationed, cleared in RunLoop when there is no target,
    /// and saved across loads.
    /// </summary>
    bool stationed;

    public ObjectAsset[] items;

    protected override void Setup() {
        base.Setup();

        if (thinkingBubble != null) {
            thinkingBubble.sprite = Asset.wantBubble;
            thinkingBubble.gameObject.SetActive(false);
        }
    }

    public override WorldObjectSaveData Save() {
        UpdateBasicSaveData();

        NpcUnitSaveData data = new NpcUnitSaveData() {
            stationed = stationed
        };

        ES2.Save(data, SavePath);

        return saveData;
    }

    /// <summary>
    /// The id is set first because SavePath is built from it; without a saved file the Unity
    /// instance id is used.
    /// </summary>
    public override void Load(int id) {
        instanceId = id;
        instanceIdString = instanceId.ToString();

        if (ES2.Exists(SavePath)) {
            NpcUnitSaveData data = ES2.Load<NpcUnitSaveData>(SavePath);
            stationed = data.stationed;

            if (stationed) {
                MovementEffects.Timing.KillCoroutines(GetInstanceID().ToString());
            }

            saveData.instanceId = id;
        }
        else {
            instanceId = GetInstanceID();
            instanceIdString = instanceId.ToString();
        }
    }

    /// <summary>
    /// A stationed NPC stops coroutines under instanceIdString, the tag _DespawnTimer reschedules
    /// itself under.
    /// </summary>
    public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0) {
        base.InitUnit(pos, prop, delay, currentFloor);

        thinkingBubble.gameObject.SetActive(false);

        if (stationed) {
            MovementEffects.Timing.KillCoroutines(instanceIdString);
        }
    }

    /// <summary>
    /// After each wait, the master removes an unstationed NPC that has no target or whose target is
    /// on another floor. Otherwise the timer reschedules itself tied to the GameObject. A
    /// non-positive DespawnTimer yields once and never despawns.
    /// </summary>
    protected override IEnumerator<float> _DespawnTimer() {
        if (Asset.DespawnTimer > 0) {
            yield return MovementEffects.Timing.WaitForSeconds(Asset.DespawnTimer);

            if ((target == null || this.myFloor != target.CurrentFloor) && stationed == false && GameController.instance.multiplayer.IsMaster) {
                Dead(false);
            }
            else {
                MovementEffects.Timing.RunCoroutine(_DespawnTimer().CancelWith(gameObject), instanceIdString);
            }
        }
        else {
            yield return 0;
        }
    }

    public void Stationed () {
        stationed = true;
    }

    protected override void RunLoop() {
        if (!dead && GameController.instance.IsPlaying()) {

            if (knockedback) {
                return;
            }

            if (target != null) {
                CheckTargetIsValid();
            }
            else {
                // Losing the target unstations the NPC, so it can despawn again.
                stationed = false;
            }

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

                // Targets beyond sightRange are dropped, which also happens to a station the NPC
                // has walked away from.
                if (targetDistance > Asset.sightRange) {
                    target = null;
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

    float TargetDistance {
        get {
            // Station targets are measured between sprite positions; a player target is measured
            // between MyPositions in CanFollowPlayer.
            return Vector2.Distance(target.SpritePosition, SpritePosition);
        }
    }

    NPCAsset Asset {
        get {
            return (NPCAsset)asset;
        }
    }

    int WaitInSecs(int i) {
        return i * TimeController.Instance.HourInSeconds;
    }

    /// <summary>
    /// Reaching the player does nothing, but reaching any other target within AttackRange stations
    /// the NPC.
    /// </summary>
    protected override void DoAttack() {
        if (target.gameObject.layer != Definitions.kPlayerLayer) {
            stationed = true;
        }
    }

    public override bool Interact(ObjectAsset obj) {
        if (stationed == true) {
            // When stationed, an empty hand or a non-weapon item opens the NPC window, while a
            // weapon only shows the bubble.
            if (obj == null || obj.Weapon == false) {
                StationInteract();
            }
            else if (!thinkingBubble.gameObject.activeInHierarchy) {
                MovementEffects.Timing.RunCoroutine(_ShowNPCBubble());
            }
        }
        else {
            if (!thinkingBubble.gameObject.activeInHierarchy) {
                MovementEffects.Timing.RunCoroutine(_ShowNPCBubble());
            }
        }

        return true;
    }

    protected IEnumerator<float> _ShowNPCBubble () {
        thinkingBubble.gameObject.SetActive(true);
        // The bubble shows for five seconds and then hides itself.
        yield return MovementEffects.Timing.WaitForSeconds(5f);
        thinkingBubble.gameObject.SetActive(false);
    }

    protected void StationInteract() {
        GameController.instance.hud.ShowNPC(Asset);
    }

    /// <summary>
    /// A player target is kept only while CanFollowPlayer holds; a station target just has its
    /// distance refreshed.
    /// </summary>
    protected override void CheckTargetIsValid() {
        if (target.gameObject.layer == Definitions.kPlayerLayer) {
            if (CanFollowPlayer() == false) {
                target = null;
            }
        }
        else {
            targetDistance = TargetDistance;
        }
    }

    /// <summary>
    /// Besides answering, this stores the player distance in targetDistance when following is
    /// allowed.
    /// </summary>
    protected bool CanFollowPlayer() {
        if (target != null && target.gameObject.layer == Definitions.kPlayerLayer) {
            float distance = Vector2.Distance(MyPosition, target.MyPosition);
            if (distance < Asset.sightRange && (target as PlayerController).EquipmentPropertiesContain(Asset.followProperty)) {
                targetDistance = distance;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A followable player wins. Otherwise a circle of radius sightRange is cast one unit downward
    /// on attackLayers, and the nearest station closer than the current target, or than 100 units,
    /// becomes the target. For example, with the target 8 units away, a station at 6 is taken. The
    /// method returns true whenever the cast hits anything, even if no station was picked.
    /// </summary>
    protected override bool FindTarget() {

        if (CanFollowPlayer()) {
            return true;
        }
        
        int found = Physics2D.CircleCastNonAlloc (
                            myTransform.position,
                            Asset.sightRange,
                            Vector2.down,
                            targets,
                            1,
                            (int)Asset.attackLayers);

        Objects closestStation = null;

        if (found > 0) {
            float closest = (target != null) ? Vector2.Distance(MyPosition, target.MyPosition) : 100f;
            Objects obj = null;
            for (int i = 0; i < found; i++) {
                obj = targets [i].collider.GetComponent<Objects>();
                if (obj.asset == Asset.station) {
                    float distance = Vector2.Distance(MyPosition, targets [i].transform.position);
                    if (distance < closest) {
                        closest = distance;
                        closestStation = obj;
                    }
                }
            }

            if (closestStation != null) {
                target = closestStation;
            }

            return true;
        }
        return false;
    }
}
