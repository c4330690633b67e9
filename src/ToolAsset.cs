/*
 * Tool item data with a power value, one flag per tool kind and a collider shape.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Tool.", menuName = "Assets/ToolAsset")]
public class ToolAsset : ItemAsset
{
    [SerializeField] ObscuredInt power;
    [SerializeField] ObscuredBool hoe;
    [SerializeField] ObscuredBool pick;
    [SerializeField] ObscuredBool axe;
    [SerializeField] ObscuredBool shovel;
    [SerializeField] ObscuredBool waterBucket;
    [SerializeField] ObscuredBool fishingRod;

    public Vector2 colliderOffset;
    public Vector2 colliderSize;
    
    public bool FishingRod { get { return fishingRod; } }
    public bool Axe { get { return axe; } }
    public bool WaterBucket { get { return waterBucket; } }
    public bool Shovel { get { return shovel; } }
    public bool Hoe { get { return hoe; } }
    public bool Pickaxe { get { return pick; } }
    public int Power { get { return power; } }

    public int AttackDamage(int enchant)
    {
        // Adds the enchantment on top of power: power 10 with enchant 3 gives 13.
        return power + enchant;
    }

    // Damage to entity
    public override int Damage
    {
        get
        {
            // Unlike AttackDamage, this leaves out any enchantment.
            return power;
        }
    }
}
