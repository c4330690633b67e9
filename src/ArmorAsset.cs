/*
 * Armor equipment with sprites for the body, the arm and each leg, plus whether it can be
 * enchanted and its highest enchant level.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "ArmorAsset", menuName = "Assets/ArmorAsset")]
public class ArmorAsset : EquipmentAsset {
	public Sprite bodySprite;
	public Sprite armSprite;
	public Sprite leftLegSprite;
	public Sprite rightLegSprite;

    [SerializeField]
    private ObscuredInt maxEnchant;
    public int MaxEnchant {
        get {
            return maxEnchant;
        }
    }
    [SerializeField]
    private ObscuredBool enchantable;
    public bool Enchantable {
        get {
            return enchantable;
        }
    }
}
