/*
 * Item asset for consumables: recovery amounts, buff values, poison flags, a cooldown and a
 * duration, all stored obscured and read back as plain values. DefensePotion and
 * MagicDefensePotion are not stored; each is derived from whether the matching value is positive.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

[CreateAssetMenu(fileName = "Food.", menuName = "Assets/FoodAsset")]
public class FoodAsset : ItemAsset
{
    [SerializeField]
    private ObscuredInt hpRecover;
    [SerializeField]
    private ObscuredInt hungerRecover;
    [SerializeField]
    private ObscuredInt defenseValue;
    [SerializeField]
    private ObscuredInt magicDefenseValue;
    [SerializeField]
    private ObscuredInt poisonValue;
    [SerializeField]
    private ObscuredInt hasteValue;
    /// <summary>
    /// Read through Poisonious; PoisonValue is a separate number, and nothing here ties the two
    /// together.
    /// </summary>
    [SerializeField]
    private ObscuredBool poisonious;
    [SerializeField]
    private ObscuredBool removePoison;
    [SerializeField]
    private ObscuredBool regen;
    [SerializeField]
    private ObscuredInt eatingCoolDown;
    [SerializeField]
    private ObscuredInt duration;

    public int PoisonValue
    {
        get
        {
            return poisonValue;
        }
    }

    public int DefenseValue
    {
        get
        {
            return defenseValue;
        }
    }

    public int MagicDefenseValue
    {
        get
        {
            return magicDefenseValue;
        }
    }

    public int HasteValue
    {
        get
        {
            return hasteValue;
        }
    }

    public bool RemovePoison
    {
        get
        {
            return removePoison;
        }
    }

    /// <summary>
    /// True only for a strictly positive MagicDefenseValue; 0 or a negative value gives false.
    /// </summary>
    public bool MagicDefensePotion
    {
        get
        {
            return MagicDefenseValue > 0;
        }
    }

    /// <summary>
    /// Same rule applied to DefenseValue: 5 gives true, while 0 or -2 give false.
    /// </summary>
    public bool DefensePotion
    {
        get
        {
            return DefenseValue > 0;
        }
    }

    public bool Poisonious
    {
        get
        {
            return poisonious;
        }
    }

    public bool Regen
    {
        get
        {
            return regen;
        }
    }

    public int Duration
    {
        get
        {
            return duration;
        }
    }

    public int EatingCoolDown
    {
        get
        {
            return eatingCoolDown;
        }
    }

    public int HungerRecover
    {
        get
        {
            return hungerRecover;
        }
    }

    public int HPRecover
    {
        get
        {
            return hpRecover;
        }
    }
}
