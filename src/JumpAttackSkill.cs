/*
 * Special attack that tweens the unit in one jump onto its target, triggers its attack hit, then
 * starts cooldown.
 */
using UnityEngine;
using DG.Tweening;

public class JumpAttackSkill : UnitSkills
{
    public override void SpecialAttack()
    {
        if (unit.target != null)
        {
            unit.MyTransform.DOJump(unit.target.MyPosition, 2f, 1, 0.5f);
            unit.RunAttackCoroutine();

            CoolDown();
        }
    }

    public override bool CanUse()
    {
        return canUse && Random.Range(0f, 1f) < 0.1f;
    }
}
