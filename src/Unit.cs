/*
 * Runs a non-player unit in a Photon-synced game. The master client runs the AI loop every frame:
 * find the nearest target, chase or wander, attack in range, or roll a special skill. Other
 * clients only move toward the streamed position and replay the streamed animation state. Damage
 * and status effects are always applied on the master first, then mirrored to others by RPC.
 * Cooldown, knockback and slow state live in shared fields that coroutines set and clear over
 * time, tagged with instanceIdString so Dead and OnDestroy can kill them; UnitSkills on the same
 * object feed the special-attack path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EnergyBarToolkit;
using CodeStage.AntiCheat.ObscuredTypes;

public class Unit : UnitBody
{
    protected System.Action callback;
    /// <summary>
    /// The object being chased or attacked; it is cleared when it dies or leaves sight range, and
    /// FindTarget picks a new one.
    /// </summary>
    public Objects target;
    /// <summary>
    /// Vector3.zero doubles as "no wander point chosen yet" in Wander.
    /// </summary>
    protected Vector3 wanderTarget = Vector3.zero;

    public delegate void OnMoved(Vector2 oldPos, Vector2 newPos, Unit unit);
    public event OnMoved onMoved;

    public delegate void OnSpawned(Unit unit);
    public event OnSpawned onSpawned;

    [SerializeField] protected Animator anim;
    [SerializeField] protected CircleCollider2D attackCollider;

    protected Vector2 pos;
    protected Vector2 origin;
    /// <summary>
    /// Seconds since Wander last picked a point; a new point is chosen once this passes 2.15.
    /// </summary>
    protected float lastfind = 0f;
    /// <summary>
    /// True for AttackSpeed seconds after any normal or special attack; while true both DoAttack
    /// and DoSpecialAttack do nothing.
    /// </summary>
    protected bool coolingDown = false;
    /// <summary>
    /// While true, RunLoop returns early, so forces added by knockback or a rush skill are not
    /// overwritten by steering velocity.
    /// </summary>
    protected bool knockedback = false;
    protected bool returnToOrigin = true;
    /// <summary>
    /// Divisor applied in MoveSpeed; a slow effect sets it to its value, so a value of 2 halves
    /// speed.
    /// </summary>
    protected float moveSpeedModifier = 1f;

    protected EnergyBar hpBar;
    protected Rigidbody2D myRigid;
    private Vector2 ahead;
    protected Vector2 velocity;
    private Vector2 avoidance;

    /// <summary>
    /// Fixed-size cast buffer; a non-alloc cast reports at most 10 hits into it.
    /// </summary>
    RaycastHit2D[] hits = new RaycastHit2D[10];
    /// <summary>
    /// Buffer for FindTarget's cast, which caps the candidates considered at 50.
    /// </summary>
    protected RaycastHit2D[] targets = new RaycastHit2D[50];

    bool inRange = false;
    bool attacking = false;

    /// <summary>
    /// Sprite-to-sprite distance to the target, refreshed only by CheckTargetIsValid; it keeps its
    /// last value after the target is cleared.
    /// </summary>
    protected float targetDistance;

    /// <summary>
    /// Gate for Interact: false for GiveTimer seconds after a successful give.
    /// </summary>
    protected ObscuredBool canGive;

    /// <summary>
    /// Last position received from the stream; non-master clients move toward it in Update.
    /// </summary>
    protected Vector3 syncPosition;
    /// <summary>
    /// 0 means facing left and 1 means facing right; it is streamed so other clients set the same
    /// animator direction.
    /// </summary>
    protected float faceDirection = 1f;
    protected PhotonView photonView;
    protected bool syncMoving = false;
    /// <summary>
    /// Streamed once and then cleared, so each attack triggers exactly one remote attack animation.
    /// </summary>
    protected bool syncAttack = false;

    protected override void Setup()
    {
        base.Setup();

        // The attack collider starts disabled and is only switched on for a single frame in
        // _DoAttack.
        myRigid = GetComponent<Rigidbody2D>();

        photonView = GetComponent<PhotonView>();

        if (attackCollider != null)
        {
            attackCollider.enabled = false;
        }

        InitSaveData();

        // Max HP comes from the asset here; Start may double it later.
        _hp = (ObscuredInt)asset.HP;
        // Every UnitSkills component on this object becomes a candidate for DoSpecialAttack.
        unitSkills = GetComponents<UnitSkills>();
    }

    protected string SavePath
    {
        get
        {
            // The key depends on instanceIdString, so it changes whenever Load reassigns the id.
            return GameController.instance.SlotSavePath + "&tag=uObject" + instanceIdString;
        }
    }

    public override WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();

        return saveData;
    }

    public override void Load(int id)
    {
        instanceId = id;
        instanceIdString = instanceId.ToString();

        // The saved id is kept only if a save exists under the key built from it; otherwise
        // Unity's runtime instance id is used, so SavePath and the coroutine tags still differ per
        // unit.
        if (ES2.Exists(SavePath))
        {
            saveData.instanceId = id;
        }
        else
        {
            instanceId = GetInstanceID();
            instanceIdString = instanceId.ToString();
        }
    }

    protected ObscuredInt _hp;

    int HP { get { return _hp; } }

    protected UnitSkills[] unitSkills;

    void Start()
    {
        if (GameController.instance.multiplayer.inRoom && !GameController.instance.multiplayer.OtherMode)
        {
            // In a room with OtherMode off, max HP is doubled from the asset value: asset HP 50
            // gives 100.
            _hp = (ObscuredInt)(asset.HP * 2);
        }

        if (GetComponent<EnergyBarSpawnerUGUI>() != null)
        {
            hpBar = GetComponent<EnergyBarSpawnerUGUI>().instance.GetComponent<EnergyBar>();
            hpBar.SetValueMax(HP);
            hpBar.SetValueCurrent(HP);
            // The bar starts full and hidden, and only shows once the unit takes damage.
            hpBar.gameObject.SetActive(false);
        }

        if (photonView != null)
        {
            if (photonView.instantiationData != null)
            {
                // Network-created units get full HP here; other units get it in InitUnit.
                currentHP = HP;

                if (!PhotonNetwork.isMasterClient)
                {
                    // Element 0 of the instantiation data is the floor index, used for parenting
                    // in the map case and passed to InitUnit.
                    int floor = (int)photonView.instantiationData[0];

                    if (GameController.instance.multiplayer.Arena)
                    {
                        myTransform.SetParent(GameController.instance.arenaController.CurrentMapTransform, false);
                    }
                    else if (GameController.instance.multiplayer.Dungeon)
                    {
                        myTransform.SetParent(GameController.instance.dungeonController.CurrentMapTransform, false);
                    }
                    else
                    {
                        myTransform.SetParent(GameController.instance.map.FloorContainerTransform(floor), false);
                    }

                    // Element 1, when present, is the spawn position. InitUnit also resets HP and
                    // flags and starts the despawn timer.
                    if (photonView.instantiationData.Length > 1)
                        InitUnit((Vector2)photonView.instantiationData[1], new ItemProperties(), false, floor);
                    // Seeding syncPosition keeps Update from pulling the unit toward the world
                    // origin before the first stream arrives.
                    syncPosition = myTransform.position;
                }
            }
        }

        coolingDown = false;
    }

    void OnDestroy()
    {
        // Stops every coroutine tagged with this unit's id, such as the despawn timer and status
        // effects.
        MovementEffects.Timing.KillCoroutines(instanceIdString);

        // Only on a client that does not own the view, and only if the unit had lost HP and the
        // local player is alive within 4 units (squared distance 16): that client plays loot,
        // death sound and pooled death effect for itself.
        if (photonView != null && !photonView.isMine && currentHP != HP && GameController.instance.player != null && GameController.instance.player.Alive && Vector2.SqrMagnitude(GameController.instance.player.MyPosition - MyPosition) <= 16)
        {
            DropItem();

            GameController.instance.sound.PlaySfx(asset.deadSound);

            FastPoolManager.GetPool((int)asset.deadEffect).FastInstantiate((Vector3)SpritePosition);
        }
    }

    public override void InitUnit(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitUnit(pos, prop, delay, currentFloor);

        canGive = true;

        // The spawn point is recorded after base.InitUnit has placed the unit.
        origin = myTransform.position;

        dead = false;

        currentHP = HP;

        moveSpeedModifier = 1f;

        coolingDown = false;

        if (hpBar != null)
        {
            hpBar.SetValueMax(HP);
            hpBar.SetValueCurrent(HP);

            hpBar.gameObject.SetActive(false);
        }

        // Flying units get a trigger collider, so they do not physically block or get blocked by
        // other colliders.
        if (Asset.CanFly)
        {
            myCollider.isTrigger = true;
        }
        else
        {
            myCollider.isTrigger = false;
        }

        canShowEffect = true;
        knockedback = false;

        // Starts the despawn loop. CancelWith ends it if the object is destroyed, and the tag lets
        // Dead and OnDestroy kill it.
        MovementEffects.Timing.RunCoroutine(_DespawnTimer().CancelWith(gameObject), instanceIdString);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (Alive)
        {
            if (stream.isWriting)
            {
                // This local hides the field of the same name. A write happens only if some player
                // is within 9 units (squared 81). In a dungeon, one write is forced through
                // dungeonSynced even when nobody is near.
                bool inRange = false;
                for (int i = 0; i < GameController.instance.multiplayer.players.Count; i++)
                {
                    if (Vector2.SqrMagnitude(MyPosition - GameController.instance.multiplayer.players[i].MyPosition) <= 81)
                    {
                        inRange = true;
                        break;
                    }
                    else if (GameController.instance.multiplayer.Dungeon && !dungeonSynced)
                    {
                        inRange = true;
                        dungeonSynced = true;
                        break;
                    }
                }

                if (!inRange)
                {
                    // Returning before any SendNext sends nothing this tick, so readers keep their
                    // last syncPosition.
                    return;
                }

                // These four writes must stay in the same order as the four reads below.
                stream.SendNext(myTransform.position);
                stream.SendNext(faceDirection);
                stream.SendNext(syncMoving);
                stream.SendNext(syncAttack);

                syncAttack = false;
            }
            else
            {
                syncPosition = (Vector3)stream.ReceiveNext();

                float newDirection = (float)stream.ReceiveNext();
                // The animator is only touched when the direction actually changes.
                if (newDirection != faceDirection)
                    SyncDirection(newDirection);

                SyncMoving((bool)stream.ReceiveNext());

                // A true attack flag fires the attack trigger and drops the moving pose, matching
                // what DoAttack did on the master.
                if ((bool)stream.ReceiveNext())
                {
                    anim.SetTrigger(Definitions.anim_Attack);
                    anim.SetBool(Definitions.anim_Moving, false);
                }
            }
        }
    }

    void SyncMoving(bool moving)
    {

        // Sets the bool only when it differs, so an unchanged state causes no animator call.
        if (anim.GetBool(Definitions.anim_Moving) != moving)
        {
            anim.SetBool(Definitions.anim_Moving, moving);
        }
    }

    private void Update()
    {
        if (GameController.instance.multiplayer.IsMaster)
        {
            RunLoop();
        }
        else
        {
            // Gaps of 3 units or more (squared 9) snap at once. Smaller gaps close by 10×deltaTime
            // of the gap each frame, about 17% at 60 fps.
            if (Vector2.SqrMagnitude(MyPosition - (Vector2)syncPosition) >= 9f)
            {
                myTransform.position = syncPosition;
            }
            else
            {
                myTransform.position = Vector2.Lerp(myTransform.position, syncPosition, Time.deltaTime * 10f);
            }

            // The Z position is updated after every position change, just as the master path does
            // after moving.
            UpdateZ();
        }

        
        // Runs on every client: once HP is back at or above max, the bar is hidden again.
        if (hpBar != null && hpBar.gameObject.activeInHierarchy && currentHP >= HP)
            hpBar.gameObject.SetActive(false);
    }

    protected virtual void RunLoop()
    {
        if (!dead && GameController.instance.IsPlaying())
        {
            if (knockedback)
            {
                // While knocked back, all targeting and steering is skipped and only physics moves
                // the unit.
                return;
            }

            MultiplayerRecheckTarget();

            if (target != null)
            {
                // Drops a dead target and refreshes targetDistance; the range checks below read
                // that value.
                CheckTargetIsValid();
            }

            if (target != null && targetDistance < Asset.AttackRange)
            {
                //stop moving
                if (anim.GetBool(Definitions.anim_Moving))
                {
                    // Attacking always stops the moving pose. DoAttack itself does nothing during
                    // cooldown, but the unit still stands still.
                    syncMoving = false;
                    anim.SetBool(Definitions.anim_Moving, false);
                }

                DoAttack();

                return;
            }
            else if (target != null && targetDistance < Asset.SpecialAttackRange)
            {
                // Between attack range and special range, one special skill is rolled. If none
                // fires, control falls through to moving toward the target. With attack range 1
                // and special range 4, a distance of 3 lands here.
                if (DoSpecialAttack())
                {
                    if (anim.GetBool(Definitions.anim_Moving))
                    {
                        syncMoving = false;
                        anim.SetBool(Definitions.anim_Moving, false);
                    }

                    return;
                }
            }
            else if (targetDistance > Asset.sightRange)
            {
                // Beyond sight range the target is dropped, and Seek will look for a new one this
                // same frame.
                target = null;
            }

            //start moving
            if (!anim.GetBool(Definitions.anim_Moving))
            {
                // Any frame that reaches this point shows the moving animation, whether chasing,
                // wandering or standing with no target.
                syncMoving = true;
                anim.SetBool(Definitions.anim_Moving, true);
            }

            SeekOrGoToTarget();

            if (target != null)
            {
                // Per-frame hook that runs only while a target is held.
                Ability();
            }
        }
    }

    float recheckTarget = 0f;

    void MultiplayerRecheckTarget()
    {
        // Accumulates frame time. While in a room, every 5 seconds FindTarget may swap to a closer
        // target even if one is already held.
        recheckTarget += Time.deltaTime;
        if (recheckTarget >= 5f)
        {
            if (GameController.instance.multiplayer.inRoom)
                FindTarget();
            recheckTarget = 0f;
        }
    }

    public override bool Interact(ObjectAsset obj)
    {
        // Needs all three: the give lock open, the asset has a poopItem, and the offered asset is
        // in giveItems. The method returns true either way.
        if (canGive && Asset.poopItem != null && CheckGivenItem(obj))
        {
            canGive = false;
            // Locks further gives until _CanGiveReset waits GiveTimer seconds.
            MovementEffects.Timing.RunCoroutine(_CanGiveReset());

            // Consumes the equipped hotbar item, then drops the reward at the unit's position.
            GameController.instance.hotkey.UseEquippedSlot();

            GameController.instance.map.LootSpawn(MyPosition, Asset.poopItem);
        }

        return true;
    }

    protected bool CheckGivenItem(ObjectAsset obj)
    {
        // Linear search by reference equality over the asset's give list; an empty list never
        // matches.
        for (int i = 0; i < Asset.giveItems.Length; i++)
        {
            if (Asset.giveItems[i] == obj)
            {
                return true;
            }
        }

        return false;
    }

    protected IEnumerator<float> _CanGiveReset()
    {
        yield return MovementEffects.Timing.WaitForSeconds(Asset.GiveTimer);
        canGive = true;
    }

    protected virtual void Ability()
    {

    }

    /// <summary>
    /// Asset speed divided by the modifier: speed 3 with a modifier of 2 gives 1.5.
    /// </summary>
    protected float MoveSpeed { get { return Asset.MoveSpeed / moveSpeedModifier; } }

    protected virtual void SeekOrGoToTarget()
    {
        Vector2 desiredDirection = Seek();

        if (desiredDirection != Vector2.zero)
        {
            // Seek's direction is at most 0.35 long, so ×5 gives at most 1.75 before clamping to
            // MoveSpeed. A MoveSpeed of 1.5 caps at 1.5; a MoveSpeed of 3 leaves 1.75.
            velocity = Vector2.ClampMagnitude(desiredDirection * 5, MoveSpeed);

            myRigid.velocity = velocity;
            UpdateZ();
        }
        else if (Asset.CanWander)
        {
            Wander();
        }
        else
        {
            // A unit with no target that cannot wander stands still.
            myRigid.velocity = Vector2.zero;
        }

        // Physics is switched back on every frame, undoing the kinematic state set while
        // attacking.
        myRigid.isKinematic = false;

        // Facing follows velocity. A wander frame that does not move keeps the old velocity and so
        // the old facing.
        SetDirection();
    }

    void SyncDirection(float direction)
    {
        anim.SetFloat(Definitions.anim_Direction, direction);
    }

    protected void SetDirection()
    {
        // Only negative x faces left, so zero velocity faces right.
        if (velocity.x < 0)
        {
            faceDirection = 0;
            anim.SetFloat(Definitions.anim_Direction, 0f);
        }
        else
        {
            faceDirection = 1;
            anim.SetFloat(Definitions.anim_Direction, 1f);
        }
    }

    protected virtual void CheckTargetIsValid()
    {
        // Precondition: target is not null; RunLoop checks this before calling.
        if (!target.Alive)
        {
            target = null;
            return;
        }

        targetDistance = Vector2.Distance(target.SpritePosition, SpritePosition);
    }

    protected void UpdateTargetFaceDirection()
    {
        if (target != null)
        {
            // Faces the target by position rather than velocity, so attacks face the right way
            // while standing still.
            if (target.MyPosition.x < MyPosition.x)
            {
                faceDirection = 0;
                anim.SetFloat(Definitions.anim_Direction, 0f);
            }
            else
            {
                faceDirection = 1;
                anim.SetFloat(Definitions.anim_Direction, 1f);
            }
        }
    }

    protected virtual void Wander()
    {
        lastfind += Time.deltaTime;

        // A new point is picked every 2.15 seconds or when none is set. Integer Random.Range(-1,
        // 2) gives -1, 0 or 1, so each axis moves -3, 0 or +3; (-1, 1) gives (-3, +3), and (0, 0)
        // picks the current spot.
        if (wanderTarget == Vector3.zero || lastfind > 2.15f)
        {
            wanderTarget = myTransform.position;
            wanderTarget.x += Random.Range(-1, 2) * 3;
            wanderTarget.y += Random.Range(-1, 2) * 3;

            lastfind = 0f;
        }

        // This local hides the target field. It is the position one steering step ahead.
        Vector2 target = MyPosition + WalkWander(wanderTarget);
        Vector2 point = target;
        // The walkability probe is offset by half a unit on both axes.
        point.x += 0.5f;
        point.y += 0.5f;

        // The unit only moves when the probe point is walkable. Otherwise the rigidbody keeps
        // whatever velocity it had.
        if (GameController.instance.map.CheckFloorObjectWalkable(point))
        {
            // Same shaping as seeking: unit direction clamped to 0.35, ×5, then capped by
            // MoveSpeed.
            Vector2 heading = Vector2.ClampMagnitude((target - MyPosition).normalized, 0.35f);
            velocity = Vector2.ClampMagnitude(heading * 5, MoveSpeed);

            myRigid.velocity = velocity;
            UpdateZ();
        }
    }

    public Rigidbody2D RigidBody
    {
        // Exposed so skills can push the body and toggle kinematic mode.
        get { return myRigid; }
    }

    private Vector2 Seek()
    {
        // A new search happens only when no target is held. A found target is used in the same
        // call.
        if (target == null)
        {
            FindTarget();
        }

        if (target != null)
        {
            // The returned direction always has length 0.35 while a target exists, or zero
            // otherwise.
            return Vector2.ClampMagnitude((target.MyPosition - MyPosition).normalized, 0.35f);
        }
        else
        {
            return Vector2.zero;
        }
    }

    private Vector2 CollisionCheck(Vector2 tarPos)
    {
        ahead = MyPosition + velocity;

        avoidance = Vector2.zero;

        Vector2 point = ahead;
        point.x += 0.5f;
        point.y += 0.5f;

        int hitCount = Physics2D.CircleCastNonAlloc(ahead,
               0.15f,
               Vector2.down,
        hits, 0.1f,
        Asset.collisionLayers);

        if (hitCount > 0)
        {
            int closest = 0;
            float distFromObjX = 1000000f;
            for (int i = 0; i < hitCount; i++)
            {
                float dist = Vector2.SqrMagnitude(ahead - (Vector2)hits[i].transform.position);
                if (dist < distFromObjX)
                {
                    closest = i;
                    distFromObjX = dist;
                }
            }

            avoidance = ahead - (Vector2)hits[closest].transform.position + hits[closest].collider.offset;
            avoidance.Normalize();
            avoidance -= (tarPos - MyPosition).normalized;
        }
        else if (!GameController.instance.map.CheckFloorObjectWalkable(point))
        {
            avoidance = ahead - GameController.instance.map.CurrentMap.GetMapPosition(ahead) + Vector2.one;
            avoidance.Normalize();
            avoidance = avoidance - (tarPos - MyPosition).normalized;

            avoidance = -tarPos.normalized;

            avoidance -= (tarPos - MyPosition).normalized;
        }

        return avoidance;
    }

    protected Vector2 WalkWander(Vector2 pos)
    {
        Vector2 steeringForce = Vector2.zero;

        // If pos equals MyPosition, normalizing the zero vector leaves it zero, and the steering
        // only carries the current velocity.
        Vector2 desiredVelocity = pos - MyPosition;
        desiredVelocity.Normalize();
        desiredVelocity.Scale(Vector2.one * 3f);

        // The steering is the gap between a length-3 desired velocity and the current one. From
        // rest at deltaTime 0.02 toward +x: 3×0.02×1.1 = 0.066, ×3 = 0.198, plus 0 velocity, ×1.1
        // ≈ 0.218, then capped by MoveSpeed.
        steeringForce = (desiredVelocity - velocity) * Time.deltaTime * 1.1f;

        steeringForce = Vector2.ClampMagnitude(steeringForce, 2f);

        steeringForce.Scale(Vector2.one * 3f);

        steeringForce += velocity;
        steeringForce = Vector2.ClampMagnitude(steeringForce * 1.1f, MoveSpeed);

        return steeringForce;
    }

    public override void TakeDamage(int damage, UnitBody unit, bool knockback = false, bool magic = false)
    {
            
        // The attacker's position sets the knockback direction. With no attacker, the unit's own
        // position gives a zero push.
        Vector2 pos = unit == null ? MyPosition : unit.MyPosition;

        if (GameController.instance.multiplayer.IsMaster)
        {
            // Damage is always applied on the master: directly here, or through an RPC from other
            // clients.
            RpcTakeDamage(pos, damage, knockback, magic);
        }
        else
        {
            photonView.RPC("RpcTakeDamage", PhotonTargets.MasterClient, pos, damage, knockback, magic);
        }
    }

    protected override void TakeDamage(int damage, int effect = 0)
    {
        // Master-side damage; hits from _NegativeHP come in with their effect id.
        currentHP -= damage;

        if (hpBar != null)
            hpBar.SetValueCurrent(currentHP);

        if (currentHP < HP && hpBar != null)
        {
            hpBar.gameObject.SetActive(true);
        }

        // Crits are never rolled on this path, so damage text is always normal.
        bool crit = false;
        ShowDamageText(damage, crit);

        DamagedEffect(effect);

        if (currentHP <= 0)
        {
            dead = true;
        }

        // CheckDead runs on every hit, so either death handling or the hurt sound happens here.
        // Only hits that leave the unit alive are mirrored to other clients.
        if (!CheckDead() && GameController.instance.multiplayer.inRoom && GameController.instance.multiplayer.IsMaster)
        {
            photonView.RPC("RpcSyncTakeDamage", PhotonTargets.Others, damage, crit, effect);
        }
    }

    public void Knockbacked(bool knockedback)
    {
        // Lets skills pause and resume the AI loop around their own movement.
        this.knockedback = knockedback;
    }

    void KnockBack(Vector2 unitPosition)
    {
        knockedback = true;
        myRigid.isKinematic = false;

        // After 0.1 seconds the AI resumes and the leftover velocity is zeroed.
        MovementEffects.Timing.RunCoroutine(_KnockBack().CancelWith(gameObject));

        // Points away from the attacker and is not normalized. An attacker 0.5 away gives a force
        // of 87.5.
        Vector2 dir = MyPosition - unitPosition;
        myRigid.AddForce(dir * 175);
    }

    IEnumerator<float> _KnockBack()
    {
        yield return MovementEffects.Timing.WaitForSeconds(0.1f);

        knockedback = false;
        myRigid.velocity = Vector2.zero;
    }

    public override void AddStatusEffect(StatusEffect effect, int duration, int value)
    {
        // Dead units ignore new effects. Otherwise the master applies the effect, and other
        // clients forward it to the master.
        if (!dead)
        {
            if (GameController.instance.multiplayer.IsMaster)
            {
                RpcAddStatusEffect(effect, duration, value);
            }
            else
            {
                photonView.RPC("RpcAddStatusEffect", PhotonTargets.MasterClient, effect, duration, value);
            }
        }
    }

    IEnumerator<float> _Slowed(int duration, int value)
    {
        // The effect value becomes the speed divisor. The effect visual plays once per second for
        // duration ticks, then speed returns to normal.
        moveSpeedModifier = value;

        while (duration > 0)
        {
            duration -= 1;

            DamagedEffect(30014);

            yield return MovementEffects.Timing.WaitForSeconds(1f);
        }

        moveSpeedModifier = 1f;
    }

    IEnumerator<float> _NegativeHP(int duration, int value, StatusEffect effect)
    {
        while (duration > 0)
        {
            // Damage lands only on the master, while playing and alive. Copies on other clients
            // just count down. Duration 3 with value 5 deals at most 15 in total.
            if (GameController.instance.IsPlaying() && !dead && GameController.instance.multiplayer.IsMaster)
            {
                TakeDamage(value, GetEffectId(effect));
            }

            duration -= 1;

            yield return MovementEffects.Timing.WaitForSeconds(1f);
        }
    }

    public override string Title { get { return asset.Title; } }

    protected bool CheckDead()
    {
        if (dead)
        {
            // Combat exp goes to the local player only within 4 units (squared 16) when online,
            // and always offline.
            if (GameController.instance.multiplayer.online)
            {
                if (Vector2.SqrMagnitude(GameController.instance.player.MyPosition - MyPosition) <= 16)
                    CombatExp();
            }
            else
            {
                CombatExp();
            }

            DropItem();

            DeadSound();
            Dead(true);

            // Only when MasterRpc is set is the networked object destroyed, which removes it on
            // every client.
            if (GameController.instance.multiplayer.MasterRpc)
            {
                PhotonNetwork.Destroy(gameObject);
            }

            return true;
        }
        else
        {
            GameController.instance.sound.PlaySfx(Asset.damagedSound);
        }

        return false;
    }

    protected void CombatExp()
    {
        // Units with zero or negative exp give nothing.
        if (asset.Exp > 0)
        {
            GameController.instance.level.GainExp(LevelSkills.Combat, asset.Exp);
        }
    }

    /// <summary>
    /// The asset must be a UnitAsset, or this cast throws.
    /// </summary>
    protected UnitAsset Asset { get { return (UnitAsset)asset; } }

    protected virtual IEnumerator<float> _DespawnTimer()
    {
        // A timer of zero or less yields once and ends, so such units never despawn on their own.
        if (Asset.DespawnTimer > 0)
        {
            yield return MovementEffects.Timing.WaitForSeconds(Asset.DespawnTimer);

            // The unit despawns only without a target or when the target is on another floor, and
            // only on the master. Otherwise the check repeats as a new tagged coroutine after
            // another full wait.
            if (target == null || myFloor != target.CurrentFloor)
            {
                if (GameController.instance.multiplayer.IsMaster)
                {
                    Dead(false);

                    if (GameController.instance.multiplayer.MasterRpc)
                    {
                        PhotonNetwork.Destroy(gameObject);
                    }

                    yield break;
                }
            }

            MovementEffects.Timing.RunCoroutine(_DespawnTimer().CancelWith(gameObject), instanceIdString);
        }
        else
        {
            yield return 0f;
        }
    }

    void OnDisable()
    {
        // The attack lock is cleared on every disable, so a re-enabled unit can attack at once.
        coolingDown = false;
    }

    protected virtual void DoAttack()
    {
        if (!coolingDown && Alive)
        {
            // The cooldown coroutine sets coolingDown right away, so later frames see the lock.
            MovementEffects.Timing.RunCoroutine(_CoolDown().CancelWith(gameObject));

            UpdateTargetFaceDirection();

            // The body stays kinematic, unmoved by forces, until _CoolDown finishes or the next
            // movement frame turns physics back on.
            myRigid.isKinematic = true;

            anim.SetTrigger(Definitions.anim_Attack);

            // The hit itself comes from _DoAttack via RunAttackCoroutine, not from this method.
            syncAttack = true;
        }
    }

    bool DoSpecialAttack()
    {
        if (!coolingDown && Alive && unitSkills != null && unitSkills.Length > 0)
        {
            // One skill is picked at random. If it refuses, no other skill is tried this frame.
            // With two skills at 10% each, the chance per frame is 10% while both are ready.
            int useSkill = Random.Range(0, unitSkills.Length);
            if (unitSkills[useSkill].CanUse())
            {
                MovementEffects.Timing.RunCoroutine(_CoolDown().CancelWith(gameObject));

                UpdateTargetFaceDirection();

                // Physics is frozen before the skill runs; the rush skill turns it back on to
                // push.
                myRigid.isKinematic = true;

                syncAttack = true;

                unitSkills[useSkill].SpecialAttack();

                return true;
            }
        }

        return false;
    }

    public void RunAttackCoroutine()
    {
        // Public entry point that skills use to fire the attack hit frame.
        MovementEffects.Timing.RunCoroutine(_DoAttack());
    }

    protected virtual IEnumerator<float> _DoAttack()
    {
        if (GameController.instance.player != null)
        {
            //near target
            if (Vector2.SqrMagnitude(GameController.instance.player.MyPosition - MyPosition) <= 49)
            {
                AttackSound();
            }


            // The collider is on for exactly one frame, which is when OnTriggerEnter2D can
            // register the hit. Without a local player, no hit happens.
            attackCollider.enabled = true;
            yield return 0f;
            attackCollider.enabled = false;
        }
        else
        {
            yield return 0f;
        }

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Only the current target counts, and only the master deals damage, so each hit is applied
        // once.
        if (target != null && col.gameObject == target.gameObject && GameController.instance.multiplayer.IsMaster)
        {
            bool crit = false;

            target.TakeDamage(Damage(crit), this);

            TryStatusEffect(target);
        }
    }

    protected void TryStatusEffect(Objects obj)
    {
        // StatusChance is a 0–1 probability: 0.25 means 25% per hit. Targets that are already dead
        // are skipped.
        if (obj.Alive && Random.Range(0f, 1f) < Asset.StatusChance)
        {
            obj.AddStatusEffect(Asset.statusEffect, Asset.StatusDuration, Asset.StatusValue);
        }
    }

    protected void AttackSound()
    {
        GameController.instance.sound.PlaySfx(Asset.attackSound);
    }

    protected int Damage(bool crit)
    {
        // Integer Random.Range excludes its maximum, so the +1 makes maxDamage reachable. Min 3,
        // max 5 gives 3–5, and a crit adds 3 for 6–8.
        return Random.Range(Asset.minDamage, Asset.maxDamage + 1) + (crit ? Asset.minDamage : 0);
    }

    protected virtual bool FindTarget()
    {
        // Circle cast of radius sightRange, moved 1 unit downward, against attack layers only.
        int hitCount = Physics2D.CircleCastNonAlloc(
                       myTransform.position,
                       Asset.sightRange,
                       Vector2.down,
                targets, 1f,
                Asset.attackLayers);

        if (hitCount > 0)
        {
            // Candidates must be closer than the current target, compared by squared distance;
            // with no target the limit is 1000000. The method returns true whenever anything was
            // hit, even if the target did not change.
            float distFromObjX = target != null ? Vector2.SqrMagnitude(MyPosition - target.MyPosition) : 1000000f;
            for (int i = 0; i < hitCount; i++)
            {
                float dist = Vector2.SqrMagnitude(MyPosition - (Vector2)targets[i].transform.position);
                if (dist < distFromObjX)
                {
                    distFromObjX = dist;
                    // A hit without an Objects component sets target to null.
                    target = targets[i].collider.GetComponent<Objects>();
                }
            }

            return true;
        }

        return false;
    }

    protected IEnumerator<float> _CoolDown()
    {
        coolingDown = true;
        // AttackSpeed is the number of seconds between attacks, not a rate.
        yield return MovementEffects.Timing.WaitForSeconds(Asset.AttackSpeed);
        myRigid.isKinematic = false;
        coolingDown = false;
    }

    public override void Dead(bool playerKilled = false)
    {
        if (hpBar != null)
            hpBar.gameObject.SetActive(false);

        // Tagged coroutines (despawn loop and status effects) stop before the base death runs.
        MovementEffects.Timing.KillCoroutines(instanceIdString);

        DeadEffect();

        base.Dead(playerKilled);
    }

    protected void DropItem()
    {
        Asset.DropItems(MyPosition);
    }

    protected void SetDirectionFromMove(Vector2 from, Vector2 to)
    {
    }

    protected void SetCoordinates()
    {
    }

    protected void AnimateMove()
    {
    }

    //MULTIPLAYER STUFF
    private bool dungeonSynced = false;

    [PunRPC]
    protected void RpcTakeDamage(Vector2 position, int damage, bool knockback, bool magic)
    {
        // While both MasterRpc and NetworkController.ResumeWipe are set, incoming damage is
        // ignored.
        if (GameController.instance.multiplayer.MasterRpc && NetworkController.ResumeWipe)
        {
            return;
        }

        TakeDamage(damage);

        if (knockback)
        {
            // Knockback is applied after the damage, even if that damage killed the unit.
            KnockBack(position);
        }
    }

    [PunRPC]
    protected void RpcSyncTakeDamage(int damage, bool crit, int effect)
    {
        try
        {
            // Mirrors the master's damage without sound or death handling; the unit is removed by
            // the master's network destroy.
            currentHP -= damage;

            hpBar.SetValueCurrent(currentHP);

            if (currentHP < HP)
            {
                hpBar.gameObject.SetActive(true);
            }

            if (currentHP <= 0)
            {
                dead = true;
            }

            ShowDamageText(damage, crit);

            DamagedEffect(effect);
        }
        catch (System.NullReferenceException)
        {
            if (currentHP <= 0)
            {
                dead = true;
            }
        }
    }

    [PunRPC]
    protected void RpcAddStatusEffect(StatusEffect effect, int duration, int value)
    {
        // The effect is applied locally first. A master in a room then sends the same effect to
        // every other client.
        if (gameObject && gameObject != null && !dead)
        {
            RpcSyncAddStatusEffect(effect, duration, value);

            if (GameController.instance.multiplayer.inRoom && GameController.instance.multiplayer.IsMaster)
            {
                photonView.RPC("RpcSyncAddStatusEffect", PhotonTargets.Others, effect, duration, value);
            }
        }
    }

    [PunRPC]
    protected void RpcSyncAddStatusEffect(StatusEffect effect, int duration, int value)
    {
        // IceSlow slows the unit. Every other effect becomes damage over time using its effect id.
        if (effect == StatusEffect.IceSlow)
        {
            MovementEffects.Timing.RunCoroutine(_Slowed(duration, value).CancelWith(gameObject), instanceIdString);
        }
        else
        {
            MovementEffects.Timing.RunCoroutine(_NegativeHP(duration, value, effect).CancelWith(gameObject), instanceIdString);
        }
    }
}
