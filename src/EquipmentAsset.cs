/*
 * Extends an item asset with equipment stats (hp, mp, defense, magic defense) and a single item
 * property that carries both an int value and a float percent value. Each stat is exposed as a
 * plain number.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "EquipmentAsset", menuName = "Assets/EquipmentAsset")]
public class EquipmentAsset : ItemAsset
{
    [SerializeField]
    private ObscuredInt hp;
    [SerializeField]
    private ObscuredInt mp;
    [SerializeField]
    private ObscuredInt defense;
    [SerializeField]
    private ObscuredInt magicDefense;
    /// <summary>
    /// Selects which property the two value fields describe; within this class, only MoveSpeed is
    /// read from it.
    /// </summary>
    public ItemProperty itemProperty;
    [SerializeField]
    private ObscuredInt itemPropertyValue;
    [Header("Used for item properties where value needs to be float and not int")]
    [SerializeField]
    private ObscuredFloat itemPropertyPercentValue;

    public int ItemPropertyValue
    {
        get
        {
            return itemPropertyValue;
        }
    }

    public float ItemPropertyPercentValue
    {
        get
        {
            return itemPropertyPercentValue;
        }
    }

    public int Defense
    {
        get
        {
            return defense;
        }
    }

    public int MagicDefense
    {
        get
        {
            return magicDefense;
        }
    }

    /// <summary>
    /// Returns the percent value only when itemProperty is MoveSpeed and 0 otherwise, so equipment
    /// with any other property adds no move speed.
    /// </summary>
    public float MoveSpeed
    {
        get
        {
            if (itemProperty == ItemProperty.MoveSpeed)
                return ItemPropertyPercentValue;
            return 0f;
        }
    }

    public int HP
    {
        get
        {
            return hp;
        }
    }

    public int MP
    {
        get
        {
            return mp;
        }
    }
}
