/*
 * Holds warnItemList, and destroys its GameObject on any platform other than the macOS editor.
 */
using System.Collections.Generic;
using UnityEngine;


public class ValidationController : MonoBehaviour {
    public List<ObjectAsset> warnItemList;


    void Awake() {
        if(Application.platform != RuntimePlatform.OSXEditor) {
            Destroy(gameObject);
        }
    }
}
