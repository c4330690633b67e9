/*
 * Special attack that pushes the unit's physics body toward its target. It marks the unit knocked
 * back so the AI loop skips steering, and clears that mark 0.2 seconds later while the shared
 * four-second skill lock runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class RushAttackSkill : UnitSkills
{

    public override void SpecialAttack()
    {
        if (unit.target != null)
        {
            unit.Knockbacked(true);
            unit.RigidBody.isKinematic = false;

            GameController.instance.sound.PlaySfx(Sfx.footsteps);

            Vector2 dir = unit.target.MyPosition - unit.MyPosition;
            // The direction is not normalized, so the push grows with distance: a target 2 units
            // away gives a force of 350.
            unit.RigidBody.AddForce(dir * 175);

            CoolDown();

            MovementEffects.Timing.RunCoroutine(_MyCoolDown().CancelWith(gameObject));
        }
    }

    System.Collections.Generic.IEnumerator<float> _MyCoolDown()
    {
        yield return MovementEffects.Timing.WaitForSeconds(0.2f);

        unit.Knockbacked(false);
    }

    public override bool CanUse()
    {
        return canUse && Random.Range(0f, 1f) < 0.1f;
    }
}
