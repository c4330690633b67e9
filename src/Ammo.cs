/*
 * Moves a pooled projectile in a straight line for a limited time and resolves what it hits.
 * Launch places it on a floor, sets its velocity and facing, and starts the _Running countdown
 * under the instance's coroutine tag. The countdown, a trigger hit, or the object being disabled
 * all end in Dead, which stops the countdown and clears started. Damage and status effects are
 * applied only on the master client, but every client removes the projectile on a unit hit.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Photon;
using MovementEffects;

public class Ammo : Objects {
    protected Vector2 direction;
    protected GameObject shooter;
    protected float duration;
    protected Rigidbody2D myRigid;
    protected CodeStage.AntiCheat.ObscuredTypes.ObscuredInt extraDamage;
    protected bool enemy;

    bool started;

    protected override void Setup() {
        base.Setup();
        myRigid = GetComponent<Rigidbody2D>();
    }

    protected AmmoAsset Asset {
        get {
            return (AmmoAsset)asset;
        }
    }

    public void Launch(GameObject shooter, Vector2 start, Vector2 direction, int floor, int extraDmg = 0, bool enemy = false) {
        // Parenting with worldPositionStays false and then setting the world position puts the
        // projectile exactly at start inside the floor's container.
        myTransform.SetParent(GameController.instance.map.FloorContainerTransform(floor), false);
        myTransform.position = start;
        RoundMyPosition();
        myFloor = floor;
        RegisterLight(floor);
        extraDamage = extraDmg;
        this.shooter = shooter;
        this.direction = direction;
        duration = Asset.Duration;
        this.enemy = enemy;
        myRigid.velocity = direction * Asset.Speed;
        spriteTransform.up = direction;
        // Killing any countdown under this tag first keeps a relaunched pooled projectile from
        // running two countdowns at once.
        MovementEffects.Timing.KillCoroutines(instanceIdString);
        MovementEffects.Timing.RunCoroutine(_Running(), instanceIdString);
        started = true;
    }

    void OnDisable() {
        // Only a launched projectile is ended here, and Dead clears started first, so a disable
        // caused by Dead itself does not call Dead again.
        if (started) {
            Dead(false);
        }
    }

    protected IEnumerator<float> _Running () {
        // Each tick removes 0.05 s, so a Duration of 1 gives about 20 ticks before the projectile
        // dies.
        while (duration > 0) {
            duration -= 0.05f;
            RoundMyPosition();
            yield return MovementEffects.Timing.WaitForSeconds(0.05f);
        }
        Dead(false);
    }

    public override void Dead(bool playerKilled = false) {
        MovementEffects.Timing.KillCoroutines(instanceIdString);
        started = false;
        base.Dead(false);
    }

    protected virtual void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject == shooter) {
            return;
        }

        if (enemy && col.gameObject.layer == Definitions.kEnemyLayer) {
            return;
        }

        // A player's shot passes through players unless PVP or arena battle mode is on, while an
        // enemy's shot passes through enemies.
        if (col.gameObject.layer == Definitions.kPlayerLayer &&
            !enemy &&
            !GameController.instance.multiplayer.PVP &&
            !GameController.instance.pvpArenaController.BattleMode) {
            return;
        }

        if (col.gameObject.layer == Definitions.kPlayerLayer || col.gameObject.layer == Definitions.kEnemyLayer) {
            if (GameController.instance.multiplayer.IsMaster) {
                Objects obj = col.GetComponent<Objects>();

                if (obj != null) {
                    obj.TakeDamage(asset.Damage + extraDamage, null);
                }

                if (Asset.statusEffect != StatusEffect.None) {
                    // obj may be null here; TryStatusEffect checks for that.
                    TryStatusEffect(obj);
                }
            }            
            Dead(false);
        }
        else if (Asset.deathOnCollision) {
            DeadSound();
            DeadEffect();
            Dead(false);
        }
    }

    protected void TryStatusEffect (Objects obj) {
        // The roll is uniform in 0 to 1, so a StatusChance of 0.25 applies the effect about one
        // hit in four.
        if (obj != null && obj.Alive && UnityEngine.Random.Range(0f, 1f) < Asset.StatusChance) {
            obj.AddStatusEffect(Asset.statusEffect, Asset.StatusDuration, Asset.StatusValue);
        }
    }
    
}
