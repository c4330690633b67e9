/*
 * Forwards Attack calls to the serialized parent Unit's attack coroutine.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AnimationTrigger : MonoBehaviour {

    [SerializeField]
    Unit parent;

    public void Attack () {
        parent.RunAttackCoroutine();
    }
}
