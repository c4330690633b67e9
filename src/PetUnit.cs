using UnityEngine;

/// <summary>
/// A summoned pet: fights the monsters it meets and otherwise follows the player while they wear its
/// follow property.
/// </summary>
public class PetUnit : Unit {

    PetUnitAsset Asset {
        get {
            return (PetUnitAsset) asset;
        }
    }

    protected override bool FindTarget () {
        // A monster in sight comes first; the player is only followed within sight.
        target = null;
        if (base.FindTarget()) {
            return true;
        }

        PlayerController player = GameController.instance.player;
        targetDistance = Vector2.Distance(MyPosition, player.MyPosition);
        if (targetDistance < Asset.sightRange && player.EquipmentPropertiesContain(Asset.followProperty)) {
            target = player;
            return true;
        }

        return false;
    }

    /// <summary>
    /// While following, the search re-runs each tick so a monster met on the way is taken up.
    /// </summary>
    protected override void CheckTargetIsValid () {
        if (target == GameController.instance.player) {
            FindTarget();
        }

        if (target != null) {
            base.CheckTargetIsValid();
        }
    }

    /// <summary>
    /// Beside the player it waits instead of biting.
    /// </summary>
    protected override void DoAttack () {
        if (target == GameController.instance.player) {
            myRigid.velocity = Vector2.zero;
        }
        else {
            base.DoAttack();
        }
    }
}
