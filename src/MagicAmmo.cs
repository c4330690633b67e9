/*
 * Handles hits for magic projectiles using the same pass-through and damage rules as Ammo. The
 * difference is the two extra arguments passed to TakeDamage. As in Ammo, damage and status
 * effects are applied only on the master client, and the projectile is removed on a unit hit.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MagicAmmo : Ammo {

    protected override void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject == shooter) {
            return;
        }

        if (enemy && col.gameObject.layer == Definitions.kEnemyLayer) {
            return;
        }

        if (col.gameObject.layer == Definitions.kPlayerLayer &&
            !enemy &&
            !GameController.instance.multiplayer.PVP &&
            !GameController.instance.pvpArenaController.BattleMode) {
            return;
        }

        if (col.gameObject == shooter) {
            return;
        }

        if (enemy && col.gameObject.layer == Definitions.kEnemyLayer) {
            return;
        }

        if (col.gameObject.layer == Definitions.kPlayerLayer || col.gameObject.layer == Definitions.kEnemyLayer) {
            if (GameController.instance.multiplayer.IsMaster) {
                Objects obj = col.GetComponent<Objects>();

                if (obj != null) {
                    // Unlike Ammo, false and true are passed as TakeDamage's extra arguments.
                    obj.TakeDamage(asset.Damage + extraDamage, null, false, true);
                }

                if (Asset.statusEffect != StatusEffect.None) {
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

}
