/*
 * MonoBehaviour whose Start and Update bodies are empty, so it runs no logic.
 */
using UnityEngine;

public class UI_BundleSlot : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
