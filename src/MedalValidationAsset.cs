/*
 * Editor-made asset that only holds a list of object assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MedalValidationAsset.", menuName = "Assets/MedalValidationAsset")]
public class MedalValidationAsset : ScriptableObject
{
    public ObjectAsset[] assets;
}
