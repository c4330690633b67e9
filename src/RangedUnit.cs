using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit that shoots `ammo` at its target instead of striking: each attack (on the master, where
/// the AI runs) launches an enemy projectile from the FastPool with the unit's damage roll added,
/// and in a room the shot is repeated on the other clients for display (damage stays on the master).
/// Without ammo it attacks in melee like Unit.
/// </summary>
public class RangedUnit : Unit
{
    [SerializeField]
    protected AmmoAsset ammo;

    protected override void DoAttack()
    {
        if (ammo == null)
        {
            base.DoAttack();
            return;
        }
        if (!coolingDown && Alive && target != null)
        {
            // stands where it is to shoot, rather than walking on into its target
            myRigid.velocity = Vector2.zero;
            base.DoAttack();
            Vector2 start = SpritePosition;
            Vector2 dir = (target.SpritePosition - start).normalized;
            if (dir == Vector2.zero) dir = Vector2.down;
            Shoot(start, dir, Damage(false));
            if (GameController.instance.multiplayer.MasterRpc)
            {
                photonView.RPC("RpcShoot", PhotonTargets.Others, start, dir);
            }
        }
    }

    protected override IEnumerator<float> _DoAttack()
    {
        if (ammo == null)
        {
            return base._DoAttack();
        }
        return NoMelee();
    }

    IEnumerator<float> NoMelee()
    {
        yield return 0f;
    }

    void Shoot(Vector2 start, Vector2 dir, int extraDamage)
    {
        PlayerController player = GameController.instance.player;
        if (player != null && Vector2.SqrMagnitude(player.MyPosition - MyPosition) <= 49)
        {
            AttackSound();
        }
        GameObject missile = FastPoolManager.GetPool(ammo.id, ammo.prefab).FastInstantiate();
        missile.GetComponent<Ammo>().Launch(gameObject, start, dir, CurrentFloor, extraDamage, true);
    }

    [PunRPC]
    void RpcShoot(Vector2 start, Vector2 dir)
    {
        PlayerController player = GameController.instance.player;
        if (ammo != null && player != null && player.CurrentFloor == CurrentFloor)
        {
            Shoot(start, dir, 0);
        }
    }
}
