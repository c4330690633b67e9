/*
 * Base for per-unit special attacks. It finds its Unit on the same object, CoolDown blocks reuse
 * for four seconds, and the base CanUse always refuses.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSkills : MonoBehaviour
{
    protected Unit unit;
    protected bool canUse = true;

    void Awake()
    {
        unit = GetComponent<Unit>();
    }

    public virtual void SpecialAttack()
    {

    }

    public virtual bool CanUse()
    {
        return false;
    }

    protected void CoolDown()
    {
        MovementEffects.Timing.RunCoroutine(_CoolDown());
    }

    protected IEnumerator<float> _CoolDown()
    {
        canUse = false;

        yield return MovementEffects.Timing.WaitForSeconds(4f);
        canUse = true;
    }
}
