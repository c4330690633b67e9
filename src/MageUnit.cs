/*
 * Makes a ranged unit that sometimes vanishes and reappears on the far side of its target instead
 * of attacking. A teleport hides the unit and runs _Teleport, which waits a frame, moves it, and
 * re-enables it after a second. The master then sends the effect and the final position to the
 * other clients through RPCs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Photon;
using PathologicalGames;
using MovementEffects;

public class MageUnit : RangedUnit {

	protected override void DoAttack () {
        // Random.Range over ints excludes 8, so 0 comes up one time in eight and causes a teleport
        // plus cooldown; all other rolls attack normally.
        if (!coolingDown) {
            int chance = Random.Range(0, 8);
            if (chance != 0) {
                base.DoAttack();
                return;
            }
            else {
                coolingDown = true;
                MovementEffects.Timing.RunCoroutine(_CoolDown().CancelWith(gameObject));
                TeleportToOtherSide();
            }
        }
    }

    void TeleportToOtherSide () {
        DeadEffect();
        gameObject.SetActive(false);
        MovementEffects.Timing.RunCoroutine(_Teleport());
        
        if (GameController.instance.multiplayer.MasterRpc) {
            photonView.RPC("RpcTeleport", PhotonTargets.Others);
        }
    }

    [PunRPC]
    void RpcTeleport () {
        DeadEffect();
    }

    [PunRPC]
    void RpcTeleported (Vector3 pos) {
        myTransform.position = pos;
        gameObject.SetActive(true);
    }

    IEnumerator<float> _Teleport () {
        
        yield return 0;
        Vector2 distance = target.MyPosition - MyPosition;
        // Mirrors the unit through its target. A mage at (0,0) with a target at (3,1) lands at
        // (6,2).
        myTransform.position = target.MyPosition + distance;
        yield return MovementEffects.Timing.WaitForSeconds(1);
        gameObject.SetActive(true);

        if (GameController.instance.multiplayer.MasterRpc) {
            photonView.RPC("RpcTeleported", PhotonTargets.Others, myTransform.position);
        }
    }
}
