using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A melee weapon, bow (UseArrow) or staff (UseMagicAmmo, fires staffAmmo). Damage is power plus
/// enchant; against players it is cut by playerReduction unless the caller skips it (PVP enchant).
/// </summary>
[CreateAssetMenu(fileName = "Weapon.", menuName = "Assets/WeaponAsset")]
public class WeaponAsset : ItemAsset
{
    [SerializeField] ObscuredInt power = 1;
    [Header("Hit radius")]
    [SerializeField] ObscuredFloat range = 0.3f;
    [SerializeField] ObscuredBool knockBack;
    [SerializeField] ObscuredBool useArrow;
    [SerializeField] ObscuredBool useMagicAmmo;
    [Header("Fraction of damage kept against players")]
    [SerializeField] ObscuredFloat playerReduction = 0.5f;

    public Vector2 colliderOffset;
    public AmmoAsset staffAmmo;
    public ItemProperty defaultEnchant;

    public int Power { get { return power; } }
    public float Range { get { return range; } }
    public bool KnockBack { get { return knockBack; } }
    public bool UseArrow { get { return useArrow; } }
    public bool UseMagicAmmo { get { return useMagicAmmo; } }

    public int AttackDamage(int enchant)
    {
        return power + enchant;
    }

    public int AttackDamage(int enchant, bool skipPlayerReduction)
    {
        int d = AttackDamage(enchant);
        if (!skipPlayerReduction)
        {
            d = Mathf.Max(1, Mathf.RoundToInt(d * playerReduction));
        }
        return d;
    }

    // Damage to entity
    public override int Damage
    {
        get
        {
            return power;
        }
    }
}
