/*
 * Equipment asset with one extra setting, an obscured flag that marks the accessory as a shield.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Accessory.", menuName = "Assets/AccessoryAsset")]
public class AccessoryAsset : EquipmentAsset {
    [SerializeField]
    private ObscuredBool isShield;
    public bool IsShield {
        get {
            return isShield;
        }
    }
}
