/*
 * Drives the item a player holds: it swaps the arm sprite, hit offset, hit radius and cooldown
 * when the equipped item changes, turns the arm toward the facing direction, and performs the
 * swing or use action. For the local player, Update reads the static ATTACKING flag each frame,
 * calls Attack, and sends SyncAttack over the network when that flag flips while online; remote
 * copies replay swings through SyncAttacking and lerp toward syncRotation. Attack first
 * circle-casts for enemies, items, NPCs and players, and only when nothing is handled (or a water
 * tool is held) falls through to tool work on the tile map, placing, consuming, mounting or
 * summoning. Both swing paths share the coolingDown gate, which the _CoolDown coroutine clears
 * after coolDownSpeed seconds.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using Smooth;
using Mopsicus.InfiniteScroll;
using UnityEngine.UI;

public class PlayerWeapon : MonoBehaviour
{


    #region Serialized Fields

    /// <summary>
    /// Cooldown in seconds with no item equipped; also the starting value of coolDownSpeed.
    /// </summary>
    const float handsCoolDownSpeed = 0.35f;
    [SerializeField] SpriteRenderer sprite;
    [SerializeField] BoxCollider2D myCollider;
    [SerializeField] SpriteRenderer weaponArmSprite;
    [SerializeField] Transform weaponSpriteTransform;
    [SerializeField] Transform actionSpot;
    [SerializeField] Transform weaponSpot;
    [SerializeField] Transform weaponSpotDummy;
    [SerializeField] Sprite armSprite;
    public LayerMask enemyMask;
    #endregion
    #region private fields
    /// <summary>
    /// Seconds _CoolDown waits before another swing is allowed; set per item in WeaponChanged.
    /// ObscuredFloat is the anti-cheat library's float type.
    /// </summary>
    ObscuredFloat coolDownSpeed = handsCoolDownSpeed;
    /// <summary>
    /// Duration of the punch-rotation tween for one swing, derived from coolDownSpeed in
    /// WeaponChanged.
    /// </summary>
    ObscuredFloat swingSpeed = 0.3f;
    /// <summary>
    /// Radius of the circle cast in CheckForHits: 0.15 for hands, tools and other items, the
    /// asset's Range for weapons.
    /// </summary>
    ObscuredFloat hitRadius = 0.15f;
    Transform myTransform;
    InventorySlot myWeaponSlot;
    ObjectAsset weapon;
    /// <summary>
    /// Shared gate for Attack and SyncAttacking: set when a swing starts and cleared only by
    /// _CoolDown, so extra calls during the wait do nothing.
    /// </summary>
    bool coolingDown;
    /// <summary>
    /// Static, so every instance sees it, but only the instance whose player is Mine acts on it;
    /// the instance field attacking keeps last frame's value to detect changes.
    /// </summary>
    public static bool ATTACKING;
    GameController gc;
    PlayerMovement playerMovement;
    PlayerController player;
    const float WEAPONROTATESPEED = 0.25f;
    /// <summary>
    /// Z angles for the arm in each facing, 45 degrees apart going counterclockwise from TOPRIGHT
    /// at 0 to RIGHT at 315.
    /// </summary>
    Vector3 TOP = new Vector3(0, 0, 45);
    Vector3 BOTTOM = new Vector3(0, 0, 225);
    Vector3 LEFT = new Vector3(0, 0, 135);
    Vector3 RIGHT = new Vector3(0, 0, 315);
    Vector3 TOPLEFT = new Vector3(0, 0, 90);
    Vector3 TOPRIGHT = new Vector3(0, 0, 0);
    Vector3 BOTTOMLEFT = new Vector3(0, 0, 180);
    Vector3 BOTTOMRIGHT = new Vector3(0, 0, 270);
    /// <summary>
    /// Each swing punches the weapon sprite 75 degrees clockwise about z and springs it back.
    /// </summary>
    Vector3 ATTACKROTATION = new Vector3(0, 0, -75);
    /// <summary>
    /// Target arm rotation for the current facing; remote copies lerp toward it every frame in
    /// Update.
    /// </summary>
    Quaternion syncRotation;
    /// <summary>
    /// For the local player this is ATTACKING from the previous frame; remote copies only read it
    /// here, and it is public so it can be set from outside.
    /// </summary>
    public bool attacking;
    /// <summary>
    /// Tool use sound of the current frame, sent with SyncAttack and reset to Sfx.None at the end
    /// of every local Update.
    /// </summary>
    Sfx attackActionSound;
    Vector3 RIGHTWEAPONSPOTADJ = new Vector3(.35f, -.45f, 0f);
    Vector3 LEFTWEAPONSPOTADJ = new Vector3(-.35f, .45f, 0f);
    /// <summary>
    /// Buffer reused by the non-allocating circle casts in CheckForHits and CheckIfStairs; a cast
    /// records at most 10 hits and ignores the rest.
    /// </summary>
    RaycastHit2D[] hits = new RaycastHit2D[10];
    #endregion

    void Awake()
    {
        myTransform = transform;
        playerMovement = GetComponentInParent<PlayerMovement>();
        player = GetComponentInParent<PlayerController>();
        // Shows the bare arm until an item is equipped.
        sprite.sprite = armSprite;
    }

    void Start()
    {
        gc = GameController.instance;
        // Only the local player's weapon follows hotbar changes; remote copies receive their item
        // through WeaponSync.
        if (player.Mine) gc.hotkey.onWeaponChanged += OnWeaponChanged;
        // Starts with the hit spot at the hand action spot, matching the no-item state.
        weaponSpot.localPosition = actionSpot.localPosition;
        hitRadius = 0.15f;
    }

    void OnDestroy()
    {
        // Runs for remote copies too, which never subscribed; removing a handler that was never
        // added has no effect.
        gc.hotkey.onWeaponChanged -= OnWeaponChanged;
    }
    
    void Update()
    {
        if (gc.IsPlaying())
        {
            if (player.Mine)
            {
                // True only on the frame ATTACKING flips, so the network sync below fires on
                // transitions, not every frame.
                bool attackChanged = !(ATTACKING == attacking);
                if (ATTACKING)
                {
                    // Called every frame while the flag is held; the cooldown gate inside decides
                    // when a real swing happens.
                    Attack();
                    attacking = true;
                }
                else
                {
                    attacking = false;
                }
                // Sends the new attack state, any tool sound from this frame and the world
                // position of the hit spot.
                if (attackChanged && gc.multiplayer.online)
                    player.SyncAttack(ATTACKING, attackActionSound, AdjustedWeaponSpot);
                // Cleared so a tool sound is sent at most once.
                attackActionSound = Sfx.None;
            } else
            {
                //sync code
                if (attacking)
                {
                    // Replays only the swing visuals and sound, behind the same cooldown gate as a
                    // local attack.
                    SyncAttacking();
                }
                // A factor of 0.25 closes a quarter of the remaining angle each frame, so a 90
                // degree gap shrinks to 67.5, then about 50.6, and so on.
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, syncRotation, WEAPONROTATESPEED);

            }
        }
    }
    /// <summary>
    /// The slot is kept because later steps need it for DecreaseLife, UseItem and the fishing life
    /// check; a null slot means bare hands.
    /// </summary>
    public void OnWeaponChanged(InventorySlot weapon)
    {
        myWeaponSlot = weapon;
        if (weapon == null) WeaponChanged(null);
        else WeaponChanged(myWeaponSlot.item);
    }
    /// <summary>
    /// Entry point for remote copies: it sets the asset but leaves myWeaponSlot as it was.
    /// </summary>
    public void WeaponSync(ObjectAsset asset)
    {
        WeaponChanged(asset);
    }
    /// <summary>
    /// Derives the sprite, sprite offset, hit spot, hit radius, cooldown and swing speed from the
    /// asset; null means bare hands.
    /// </summary>
    void WeaponChanged(ObjectAsset asset)
    {
        weapon = asset;
        // Clears the sprite flip so ChangeWeaponDirection below can apply the right one for the
        // new item.
        ResetRotation();
        if (weapon == null)
        {
            weaponSpriteTransform.localPosition = (Vector2.zero);
            sprite.sprite = armSprite;
            coolDownSpeed = handsCoolDownSpeed;
            weaponSpot.localPosition = actionSpot.localPosition;
            hitRadius = 0.15f;
        }
        else
        {
            if (weapon.Weapon)
            {
                weaponSpriteTransform.localPosition = new Vector3(0, 0, 3);
                sprite.sprite = weapon.sprite;
                // Re-orients at once so the new sprite gets the flip for the current facing.
                ChangeWeaponDirection(playerMovement.FaceDirection);
                // Casting to WeaponAsset relies on the Weapon flag marking a WeaponAsset; any
                // other type throws InvalidCastException here.
                weaponSpot.localPosition = ((WeaponAsset)weapon).colliderOffset;
                hitRadius = ((WeaponAsset)weapon).Range;
            }
            else if (weapon.Tool)
            {
                weaponSpriteTransform.localPosition = ((ItemAsset)weapon).spriteTransformPosition;
                sprite.sprite = weapon.sprite;
                ChangeWeaponDirection(playerMovement.FaceDirection);
                weaponSpot.localPosition = ((ToolAsset)weapon).colliderOffset;
                hitRadius = 0.15f;
            }
            else
            {
                weaponSpriteTransform.localPosition = (Vector2.zero);
                sprite.sprite = armSprite;
                weaponSpot.localPosition = actionSpot.localPosition;
                hitRadius = 0.15f;
            }
            coolDownSpeed = weapon.UseCoolDown;
        }
        // Keeps the swing tween shorter than the cooldown for fast items: a cooldown of 0.35 gives
        // a swing of 0.30 and 0.45 gives 0.40, while anything above 0.5 uses a fixed 0.3.
        if (coolDownSpeed > 0.5f)
        {
            swingSpeed = .3f;
        }
        else
        {
            swingSpeed = coolDownSpeed - 0.05f;
        }

    }
    void ResetRotation()
    {
        weaponSpriteTransform.localRotation = Quaternion.Euler(Vector3.zero);
    }
    /// <summary>
    /// Used both as the clamp for UpdatePosition and as the cast distance in CheckForHits and
    /// CheckIfStairs.
    /// </summary>
    const float WEAPONRANGE = 0.05f;
    /// <summary>
    /// Clamps each axis into [-0.05, 0.05] before setting the local position; (0.2, -0.01) becomes
    /// (0.05, -0.01).
    /// </summary>
    public void UpdatePosition(Vector2 pos)
    {
        if (pos.x > WEAPONRANGE)
        {
            pos.x = WEAPONRANGE;
        }
        else if (pos.x < -WEAPONRANGE)
        {
            pos.x = -WEAPONRANGE;
        }

        if (pos.y > WEAPONRANGE)
        {
            pos.y = WEAPONRANGE;
        }
        else if (pos.y < -WEAPONRANGE)
        {
            pos.y = -WEAPONRANGE;
        }
        myTransform.localPosition = pos;
    }
    /// <summary>
    /// True for Right, TopRight and BottomRight facings, false for the others.
    /// </summary>
    bool right;
    const float COLLIDERFLASHSPEED = 0.05f;
    /// <summary>
    /// Each branch stores syncRotation and moves the arm only a quarter of the way toward it, so
    /// repeated calls converge; left-side and Up facings flip the sprite 180 degrees about y, while
    /// right-side facings clear the flip.
    /// </summary>
    public void ChangeWeaponDirection(FaceDirection direction)
    {

        if (direction == FaceDirection.Up)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(TOP);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOP), WEAPONROTATESPEED);
            right = false;
        }
        else if (direction == FaceDirection.Down)
        {
            // Down leaves the sprite rotation unchanged, so it keeps whatever flip it had before.
            syncRotation = Quaternion.Euler(BOTTOM);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOM), WEAPONROTATESPEED);
            right = false;
        }
        else if (direction == FaceDirection.Left)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(LEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(LEFT), WEAPONROTATESPEED);
            right = false;
        }
        else if (direction == FaceDirection.Right)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(RIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(RIGHT), WEAPONROTATESPEED);
            right = true;
        }
        else if (direction == FaceDirection.TopLeft)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(TOPLEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOPLEFT), WEAPONROTATESPEED);
            right = false;
        }
        else if (direction == FaceDirection.TopRight)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(TOPRIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOPRIGHT), WEAPONROTATESPEED);
            right = true;
        }
        else if (direction == FaceDirection.BottomLeft)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(BOTTOMLEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOMLEFT), WEAPONROTATESPEED);
            right = false;
        }
        else if (direction == FaceDirection.BottomRight)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(BOTTOMRIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOMRIGHT), WEAPONROTATESPEED);
            right = true;
        }
    }

    public void Use()
    {
    }
    /// <summary>
    /// Remote replay of a swing: the sound plays only when this player is within hearing, and the
    /// tween uses 10 vibrato steps against 2 for a local swing.
    /// </summary>
    public void SyncAttacking()
    {
        if (!coolingDown)
        {
            coolingDown = true;
            if (player.CanHearSound)
                gc.sound.PlaySfx(Sfx.swordSwing);
            weaponSpriteTransform.DOPunchRotation(ATTACKROTATION, swingSpeed, 10, 1f);
            Timing.RunCoroutine(_CoolDown());
        }
    }
    /// <summary>
    /// Order matters: mount handling first, then the hit check, and only when nothing was hit the
    /// item's own action; the swing tween and cooldown run whatever the outcome.
    /// </summary>
    public void Attack()
    {
        if (!coolingDown)
        {
            coolingDown = true;
            // Plays on every swing, even when nothing is hit or used.
            gc.sound.PlaySfx(Sfx.swordSwing);
            // Computed first because a water tool must skip the hit check: with the short-circuit
            // OR below, CheckForHits is never called while it is held.
            bool waterTool = weapon != null && weapon.Tool && ((ToolAsset)weapon).WaterBucket;
            // While mounted, swinging a mount item calls Mount instead of attacking.
            if (player.mounted && weapon != null && weapon.Mount)
            {
                player.Mount(weapon);
            }
            else
            {
                if (waterTool || !CheckForHits())
                {
                    if (weapon != null)
                    {
                        bool usedTool = false;
                        bool destroyItem = false;
                        bool isTool = weapon.Tool;
                        Sfx useSound = weapon.useSound;
                        var wep = weapon as WeaponAsset;
                        // The wep null check comes first, so the casting WeaponAsset property is
                        // only read when the item really is a WeaponAsset.
                        if (wep != null && WeaponAsset.UseArrow)
                        {
                            // With no arrow available nothing is fired and usedTool stays false,
                            // so the stairs check below runs.
                            var ammo = GameController.instance.equipment.UseArrow();
                            if (ammo != null)
                            {
                                FireMissile(ammo, gc.hotkey.WeaponSlot.EnchantValue);
                                usedTool = true;
                                destroyItem = true;
                            }
                        }
                        else if (wep != null && WeaponAsset.UseMagicAmmo)
                        {
                            FireMissile(WeaponAsset.staffAmmo, gc.hotkey.WeaponSlot.EnchantValue);
                            usedTool = true;
                            destroyItem = true;
                        }
                        else if (weapon.Placeable)
                        {
                            // No destroyItem here, because the place methods take from the slot
                            // themselves through UseEquippedSlot.
                            usedTool = PlaceItem();
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Hoe)
                        {
                            usedTool = Till();
                            destroyItem = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Pickaxe)
                        {
                            usedTool = Pickaxe();
                            destroyItem = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Axe)
                        {
                            usedTool = Axe();
                            destroyItem = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Shovel)
                        {
                            usedTool = Dig();
                            destroyItem = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).FishingRod)
                        {
                            usedTool = Fish();
                            destroyItem = true;
                        }
                        else if (waterTool)
                        {
                            usedTool = Water();
                            destroyItem = true;
                        }
                        else if (weapon.Consumerable)
                        {
                            // This branch and the bucket, mount and summon branches leave usedTool
                            // false, so the stairs check below still runs unless the item is Food.
                            player.UseItem(myWeaponSlot);
                        }
                        else if (weapon.Bucket)
                        {
                            FillBucket();
                        }
                        else if (weapon.Mount)
                        {
                            player.Mount(weapon);
                        }
                        else if (weapon is SummonerAsset)
                        {
                            player.SpawnPet(weapon.Asset<SummonerAsset>().toSummon);
                        }
                        else
                        {
                            usedTool = InteractWithTileMapObject();
                        }

                        // On success the item's use sound plays, tool and weapon slots lose one
                        // life, and tool sounds are kept for the network sync.
                        if (usedTool)
                        {
                            gc.sound.PlaySfx(useSound);
                            if (destroyItem) myWeaponSlot.DecreaseLife();
                            if (isTool) attackActionSound = useSound;
                        }
                        else
                        {
                            if (weapon == null || !weapon.Food)
                            {
                                CheckIfStairs();
                            }
                        }
                    }
                    else
                    {
                        // Empty hands with no hit try stairs and then the tile under the action
                        // spot.
                        InteractWithTileMapObject();
                    }
                }
            }
            // Always runs once a swing starts, so the animation and cooldown happen even when
            // nothing was hit or used.
            weaponSpriteTransform.DOPunchRotation(ATTACKROTATION, swingSpeed, 2, 1f);
            Timing.RunCoroutine(_CoolDown());
        }
    }

    /// <summary>
    /// Unchecked cast of weapon: a null item gives null, and any other non-WeaponAsset type throws.
    /// </summary>
    WeaponAsset WeaponAsset
    {
        get { return (WeaponAsset)weapon; }
    }

    /// <summary>
    /// Takes a pooled missile for the ammo id and launches it from the arm pivot toward the action
    /// spot with Power plus the enchant value as damage; in a multiplayer room the same shot is
    /// sent to other clients.
    /// </summary>
    void FireMissile(AmmoAsset ammo, int enchantValue)
    {
        GameObject missile = FastPoolManager.GetPool(ammo.id, ammo.prefab).FastInstantiate();
        Vector2 dir = (actionSpot.position - myTransform.position).normalized;
        missile.GetComponent<Ammo>().Launch(player.gameObject, myTransform.position, dir, player.CurrentFloor, WeaponAsset.Power + enchantValue, false);
        if (GameController.instance.multiplayer.inRoom)
        {
            player.SyncFireMissle(dir, player.CurrentFloor, WeaponAsset.Power + enchantValue, ammo.id);
        }
    }
    /// <summary>
    /// Casts a circle of hitRadius from the weapon spot a distance of 0.05 downward, filtered by
    /// enemyMask, and handles each hit by its layer; returns true if any hit was handled.
    /// </summary>
    bool CheckForHits()
    {
        int hitCount = Physics2D.CircleCastNonAlloc(AdjustedWeaponSpot, hitRadius, Vector2.down, hits, WEAPONRANGE, enemyMask);
        bool found = false;
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; i++)
            {
                Objects obj = hits[i].collider.GetComponent<Objects>();
                // Colliders without an Objects component are ignored.
                if (obj == null) continue;
                try
                {
                    int layerNum = hits[i].collider.gameObject.layer;
                    if (layerNum == Definitions.kEnemyLayer)
                    {
                        // Damage and knockback come from the hotbar's equipped item, not from the
                        // weapon field; a failed cast is rethrown with the item id.
                        if (IsUsingWeapon)
                        {
                            try
                            {
                                obj.TakeDamage(((WeaponAsset)gc.hotkey.EquippedItem).AttackDamage(gc.hotkey.WeaponSlot.EnchantValue), player, ((WeaponAsset)gc.hotkey.EquippedItem).KnockBack);
                                AddStatusEffectIfAny(obj);
                                found = true;
                                // Every enemy hit wears the weapon slot by one life.
                                gc.hotkey.WeaponSlot.DecreaseLife();
                            }
                            catch (System.InvalidCastException)
                            {
                                throw new System.InvalidCastException("IsUsingWeapon: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                            }
                        }
                        else if (IsUsingTool)
                        {
                            try
                            {
                                obj.TakeDamage(((ToolAsset)gc.hotkey.EquippedItem).AttackDamage(0), player);
                                found = true;
                            }
                            catch (System.InvalidCastException)
                            {
                                throw new System.InvalidCastException("IsUsingTool: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                            }
                        }
                        else if (weapon == null)
                        {
                            // Bare hands deal a fixed damage.
                            obj.TakeDamage(Definitions.kHandsDamage, player);
                            found = true;
                        }
                        else
                        {
                            obj.Interact(weapon);
                            found = true;
                        }
                    }
                    else if (layerNum == Definitions.kItemLayer)
                    {
                        obj.Interact();
                        found = true;
                    }
                    else if (layerNum == Definitions.kAttackableObjectLayer)
                    {
                        obj.Interact(gc.hotkey.EquippedItem);
                        found = true;
                        // Stops at the first attackable object; hits later in the buffer are left
                        // unprocessed.
                        break;
                    }
                    else if (layerNum == Definitions.kNPCLayer)
                    {
                        // interact with NPC
                        obj.Interact(gc.hotkey.EquippedItem);
                        found = true;
                    }
                    else if (layerNum == Definitions.kPlayerLayer)
                    {
                        // The attacker's own collider is skipped.
                        if (obj == player) continue;
                        // check for PVP stuff here
                        if (gc.multiplayer.PVP || gc.pvpArenaController.BattleMode)
                        {
                            // apply damage
                            if (IsUsingWeapon)
                            {
                                try
                                {
                                    // PVP-enchanted weapons pass skipPlayerReduction to the damage
                                    // formula and roll no status effect.
                                    bool skipPlayerReduction = (gc.hotkey.WeaponSlot.WeaponEnchantmentProperty == ItemProperty.PVPEnchanted);
                                    obj.TakeDamage(((WeaponAsset)gc.hotkey.EquippedItem).AttackDamage(gc.hotkey.WeaponSlot.EnchantValue, skipPlayerReduction), player, ((WeaponAsset)gc.hotkey.EquippedItem).KnockBack);
                                    if (!skipPlayerReduction) AddStatusEffectIfAny(obj);
                                    found = true;
                                    gc.hotkey.WeaponSlot.DecreaseLife();
                                }
                                catch (System.InvalidCastException)
                                {
                                    throw new System.InvalidCastException("PVP: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                                }
                            }

                        }
                    }
                }
                catch (UnassignedReferenceException) { Debug.Log("unit dead, check for hits failed"); }
            }
        }
        return found;
    }

    /// <summary>
    /// Rolls once against kWeaponStatusEffectPerc (Random.Range on floats includes both ends) and
    /// applies the effect matching the slot's enchantment; other enchantments apply nothing.
    /// </summary>
    private void AddStatusEffectIfAny(Objects obj)
    {
        ItemProperty prop = gc.hotkey.WeaponSlot.WeaponEnchantmentProperty;
        if ((prop != ItemProperty.None) && Random.Range(0f, 1f) <= Definitions.kWeaponStatusEffectPerc)
        {
            if (prop == ItemProperty.FireEnchanted)
            {
                obj.AddStatusEffect(StatusEffect.Burning, Definitions.BurningDuration, Definitions.BurningDamage);
            }
            else if (prop == ItemProperty.PoisonEnchanted)
            {
                obj.AddStatusEffect(StatusEffect.Poison, Definitions.PoisonDuration, Definitions.PoisonDamage);
            }
            else if (prop == ItemProperty.BleedEnchanted)
            {
                obj.AddStatusEffect(StatusEffect.Bleeding, Definitions.BleedDuration, Definitions.BleedDamage);
            }
            else if (prop == ItemProperty.IceEnchanted)
            {
                obj.AddStatusEffect(StatusEffect.IceSlow, Definitions.IceDuration, Definitions.IceSlow);
            }
        }
    }
    /// <summary>
    /// Casts at the arm's own position with a fixed 0.15 radius and returns UseStairs of the first
    /// attackable object hit; a missing Objects component ends in the caught exception and returns
    /// false.
    /// </summary>
    bool CheckIfStairs()
    {
        bool success = false;
        try
        {
            int hitCount = Physics2D.CircleCastNonAlloc(myTransform.position, 0.15f, Vector2.down, hits, WEAPONRANGE, enemyMask);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    //only hit interactables
                    if (hits[i].collider.gameObject.layer == Definitions.kAttackableObjectLayer)
                    {
                        return hits[i].collider.GetComponent<Objects>().UseStairs();
                    }
                }
            }
        }
        catch (System.NullReferenceException) { }
        return success;
    }

    /// <summary>
    /// Stairs take precedence over tile interaction.
    /// </summary>
    bool InteractWithTileMapObject()
    {
        if (CheckIfStairs()) return true;
        if (gc.map.InteractWithTile(AdjustedActionSpot)) return true;
        return false;
    }
    /// <summary>
    /// The equipped slot is used up only when planting succeeds; the same holds for the place
    /// methods below.
    /// </summary>
    bool PlantSeed()
    {
        if (gc.map.PlantSeed(AdjustedActionSpot, (PlantAsset)weapon))
        {
            gc.hotkey.UseEquippedSlot();
            return true;
        }
        return false;
    }

    bool PlaceTile()
    {
        if (gc.map.FillTile(AdjustedActionSpot, ((TileAsset)weapon).fillType))
        {
            gc.hotkey.UseEquippedSlot();
            return true;
        }
        return false;
    }
    bool PlaceWallTile()
    {
        if (gc.map.PlaceWallTile(AdjustedActionSpot, ((WallTileAsset)weapon).fillType))
        {
            gc.sound.PlaySfx(weapon.useSound);
            gc.hotkey.UseEquippedSlot();
            return true;
        }
        return false;
    }
    bool PlaceObject()
    {
        if (gc.map.PlaceObject(AdjustedActionSpot, weapon))
        {
            gc.sound.PlaySfx(weapon.useSound);
            gc.hotkey.UseEquippedSlot();
            return true;
        }
        return false;
    }

    /// <summary>
    /// In a multiplayer room, a client that is not master and lacks the minimum placing level is
    /// refused with a message; otherwise items are tried as tile, wall tile, seed and then object.
    /// </summary>
    bool PlaceItem()
    {
        if (gc.multiplayer.inRoom && !gc.multiplayer.IsMaster && !gc.level.MinPlaceLevel)
        {
            gc.hud.ui_Message.Show(Translations.kMinPlaceLevel);
            return false;
        }
        if (weapon.Tile)
        {
            return PlaceTile();
        }
        else if (weapon.WallTile)
        {
            return PlaceWallTile();
        }
        else if (weapon.Seed)
        {
            return PlantSeed();
        }
        return PlaceObject();
    }
    /// <summary>
    /// A result of -1 means failure; every other value, -2 included, counts as success.
    /// </summary>
    bool Dig()
    {
        int digSuccess = gc.map.DigTileTo(AdjustedActionSpot, ((ToolAsset)weapon).Power, false, true);
        if (digSuccess != -1)
        {
            if (digSuccess == -2)
            {
                return true;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same result rule as Dig, with the third argument set to true.
    /// </summary>
    bool Till()
    {
        int digSuccess = gc.map.DigTileTo(AdjustedActionSpot, ((ToolAsset)weapon).Power, true);
        if (digSuccess != -1)
        {
            if (digSuccess == -2)
            {
                return true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Success grants 1 Harvesting exp unless the result is -2.
    /// </summary>
    bool Pickaxe()
    {
        int toolSuccess = gc.map.ToolTheTile(AdjustedActionSpot, ((ToolAsset)weapon).Power, false, false, true, false);
        if (toolSuccess != -1)
        {
            if (toolSuccess == -2)
            {
                return true;
            }
            gc.level.GainExp(LevelSkills.Harvesting, 1, false);
            return true;
        }
        return false;
    }

    bool Axe()
    {
        int toolSuccess = gc.map.ToolTheTile(AdjustedActionSpot, ((ToolAsset)weapon).Power, false, true, false, false);
        if (toolSuccess != -1)
        {
            if (toolSuccess == -2)
            {
                return true;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fishes only when the slot's life is 0 or above 1. FishAtTile returns -1 for failure, 0 to
    /// begin fishing with no fish asset, or a resource id to look up. The method returns true in
    /// every case except -1, so Attack still wears the slot.
    /// </summary>
    bool Fish()
    {
        if (myWeaponSlot.ItemLife == 0 || myWeaponSlot.ItemLife > 1)
        {
            int fishID = gc.map.FishAtTile(AdjustedActionSpot, ((ToolAsset)weapon).Power);
            if (fishID == -1)
            {
                return false;
            }
            else if (fishID == 0)
            {
                GameController.instance.fishing.BeginFishing(null, actionSpot.position);
            }
            else
            {
                ResourceAsset fish = gc.world.resourceAssetList.Item(fishID);
                GameController.instance.fishing.BeginFishing(fish, actionSpot.position);
            }
        }
        return true;
    }

    /// <summary>
    /// Always returns true and shows the damaged effect whether or not the tile was watered.
    /// </summary>
    bool Water()
    {
        bool tileWatered = gc.map.WaterTheTile(AdjustedActionSpot);
        DamagedEffect();
        return true;
    }
    /// <summary>
    /// -1 means no water source; 1 swaps in the water-filled bucket and any other value the
    /// swamp-filled one.
    /// </summary>
    bool FillBucket()
    {
        int isWater = gc.map.FillWaterBucket(AdjustedActionSpot);
        if (isWater != -1)
        {
            if (isWater == 1)
            {
                gc.hotkey.ReplaceItem(weapon.Asset<WaterBucketAsset>().waterFilled);
            }
            else
            {
                gc.hotkey.ReplaceItem(weapon.Asset<WaterBucketAsset>().swampFilled);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Offsets the action spot by half a unit on each axis for tile map queries: (3.2, 4.7) becomes
    /// (3.7, 5.2).
    /// </summary>
    Vector2 AdjustedActionSpot
    {
        get
        {
            Vector2 pos = actionSpot.position;
            pos.x += .5f;
            pos.y += .5f;
            return pos;
        }
    }
    Vector3 AdjustedWeaponSpot
    {
        get
        {
            return weaponSpot.position;
        }
    }
    /// <summary>
    /// Same half-unit offset applied to the arm's own position.
    /// </summary>
    Vector2 AdjustedMyPosition
    {
        get
        {
            Vector2 pos = myTransform.position;
            pos.x += .5f;
            pos.y += .5f;
            return pos;
        }
    }

    /// <summary>
    /// MEC coroutine; the wait length is read when it starts, so changing items mid-cooldown does
    /// not shorten the current wait.
    /// </summary>
    IEnumerator<float> _CoolDown()
    {
        yield return Timing.WaitForSeconds(coolDownSpeed);
        coolingDown = false;
    }

    /// <summary>
    /// Base weapon damage with no enchant bonus, through the casting WeaponAsset property.
    /// </summary>
    int CalculateDamage()
    {
        return WeaponAsset.AttackDamage(0);
    }

    /// <summary>
    /// Reads the weapon field, while CheckForHits takes damage values from the hotbar's
    /// EquippedItem.
    /// </summary>
    bool IsUsingWeapon
    {
        get { return weapon != null && weapon.Weapon; }

    }
    bool IsUsingTool
    {
        get { return weapon != null && weapon.Tool; }
    }

    /// <summary>
    /// Spawns the pooled effect at the action spot only when the effect value, as an int, is above
    /// 10000.
    /// </summary>
    protected void DamagedEffect()
    {
        if ((int)weapon.damagedEffect > 10000)
        {
            FastPoolManager.GetPool((int)weapon.damagedEffect).FastInstantiate(actionSpot.position, Quaternion.identity);
        }
    }
}
