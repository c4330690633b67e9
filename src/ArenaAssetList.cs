/*
 * Asset holding the list of arena definitions, with no lookup helpers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArenaAssetList", menuName = "Items/ArenaAssetList")]
public class ArenaAssetList : ScriptableObject {
    public ArenaAsset[] items;
}
