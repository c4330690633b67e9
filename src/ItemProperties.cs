/*
 * Value describing an item stack: asset, id, quantity, enchant level, durability and bonus
 * property. The live counters are ObscuredInts. Presave copies them into plain save fields before
 * serialization, and Load copies them back. Being a struct, its methods only change the copy they
 * are called on.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public struct ItemProperties
{
    public ObjectAsset item; //Used by the world to load its sprite quickly
    public ObscuredInt id;
    public ObscuredInt quantity;
    public ObscuredInt enchant;
    public ObscuredInt maxHP;
    public ObscuredInt currentHP;
    public ItemProperty property;
    //Save
    public int saveId;
    public int saveQuantity;
    public int saveEnchant;
    public int saveHP;
    public int saveMaxHP;
    /// <summary>
    /// Set once the stack is filled from its asset, so later slot updates keep these values.
    /// </summary>
    public bool loaded;


    public void Clear()
    {
        item = null;
        id = 0;
        quantity = 0;
        enchant = 0;
        // -1 durability means the item has no life.
        maxHP = -1;
        currentHP = -1;
        property = ItemProperty.None;
    }

    public void Presave()
    {
        // An empty stack, with id 0 or less, saves zeros and -1 durability whatever values are
        // left over.
        if (id > 0)
        {
            saveId = id;
            saveQuantity = quantity;
            saveEnchant = enchant;
            saveHP = currentHP;
            saveMaxHP = maxHP;
        }
        else
        {
            saveId = 0;
            saveQuantity = 0;
            saveEnchant = 0;
            saveHP = -1;
            saveMaxHP = -1;
        }
    }

    public void Load()
    {
        id = saveId;
        quantity = saveQuantity;
        enchant = saveEnchant;
        currentHP = saveHP;
        maxHP = saveMaxHP;
    }

    public bool DecreaseLife()
    {
        // Items without durability, or stacks with a negative MaxHP, are left as they are and
        // report false.
        if (item == null || item.HP == 0 || MaxHP < 0)
        {
            return false;
        }

        currentHP--;
        return true;
    }

    public bool IncreaseLife(int hp)
    {
        if (item == null || item.HP == 0)
        {
            return false;
        }

        currentHP += hp;

        // Caps healing at MaxHP: at 8 of 10, repairing 5 gives 10.
        if (CurrentHP > MaxHP)
        {
            currentHP = maxHP;
        }

        return true;
    }

    public int Enchant
    {
        get
        {
            return enchant;
        }
    }

    public int Id
    {
        get
        {
            return id;
        }
    }

    public int Quantity
    {
        get
        {
            return quantity;
        }
    }

    public int CurrentHP
    {
        get
        {
            return currentHP;
        }
    }

    public int MaxHP
    {
        get
        {
            return maxHP;
        }
    }

    public bool HaveLife
    {
        get
        {
            return maxHP > 0;
        }
    }
}
