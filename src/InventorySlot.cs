/*
 * One inventory slot, pairing an item asset with its ItemProperties. It raises events so a view
 * can redraw when the item changes, is enchanted or loses durability. Nearly every change ends in
 * Refresh, which copies the asset into the properties and fires onChange with the sprite, or with
 * null when the slot is empty. Saving goes through Presave and Load, which mirror the obscured
 * counters into plain fields and back.
 */
using UnityEngine;

public class InventorySlot
{
    public delegate void OnChange(Sprite sprite, ItemProperties properties);
    public event OnChange onChange;

    public delegate void OnEnchant(int value);
    public event OnEnchant onEnchant;

    public delegate void OnRemove();
    public event OnRemove onRemove;

    public delegate void OnDecreaseLife(int currentHP);
    public event OnDecreaseLife onDecreaseLife;

    public ObjectAsset item;
    public ItemProperties properties;

    public void UpdateItem(ObjectAsset asset, int qty, ItemProperties properties)
    {
        item = asset;

        // A null asset means the slot is being emptied or set from raw properties, so they are
        // copied without checks.
        if (asset == null)
            this.properties = properties;
        else if (this.properties.id == 0)
        {
            // Id 0 marks an empty slot. Properties not already loaded get their id, quantity, item
            // and durability filled from the asset.
            this.properties = properties;

            if (!this.properties.loaded)
            {
                this.properties.id = asset.id;
                this.properties.quantity = qty;
                this.properties.item = asset;

                if (asset.Tool || asset.Weapon)
                {
                    this.properties.maxHP = asset.HP;
                    this.properties.currentHP = asset.HP;
                }
                else
                {
                    // -1 durability marks an item without life, which ItemProperties.DecreaseLife
                    // then skips because MaxHP is negative.
                    this.properties.maxHP = -1;
                    this.properties.currentHP = -1;
                }
                this.properties.loaded = true;
            }
        }
        else
        {
            // Stacking onto an occupied slot: the incoming quantity wins over qty when positive.
            // With 5 held, qty 2 and incoming quantity 3, the slot ends at 8.
            qty = properties.quantity > 0 ? properties.quantity : qty;
            this.properties.quantity += qty;
        }
        Refresh();
    }

    /// <summary>
    /// Used for loading slot, no checks are made.
    /// </summary>
    /// <param name="asset">Asset.</param>
    /// <param name="properties">Properties.</param>
    public void LoadSlot(ObjectAsset asset, ItemProperties properties)
    {
        item = asset;
        this.properties = properties;
        Refresh();
    }

    /// <summary>
    /// Removes qty units and clears the slot at zero or below, so it returns false exactly when the
    /// slot is now empty.
    /// </summary>
    public bool Use(int qty = 1)
    {
        properties.quantity -= qty;
        if (properties.quantity <= 0)
        {
            Clear();
        }
        else Refresh();

        return Quantity > 0;
    }

    /// <summary>
    /// Returns false for items without durability; otherwise it heals up to MaxHP and notifies
    /// listeners with the new HP.
    /// </summary>
    public bool RepairItem(int hp)
    {
        if (properties.IncreaseLife(hp))
        {
            if (onDecreaseLife != null)
                onDecreaseLife(properties.CurrentHP);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Caps the total at the item's stackSize, which needs item to be an ItemAsset. With stackSize
    /// 10, holding 9 and adding 3 leaves 10. It always returns true.
    /// </summary>
    public bool AddQty(int qty = 1)
    {
        properties.quantity += qty;
        if (properties.quantity > ((ItemAsset)item).stackSize)
            properties.quantity = ((ItemAsset)item).stackSize;
        Refresh();

        return true;
    }

    public void Clear()
    {
        item = null;
        properties.Clear();
        Refresh();
    }

    /// <summary>
    /// A weapon can't be dropped when its effective property is EnchantSeal, taking the slot's own
    /// property or else the weapon's default enchant.
    /// </summary>
    public bool CanDrop
    {
        get
        {
            if (item != null && item.Weapon)
            {
                ItemProperty property = properties.property == 0 ? item.Asset<WeaponAsset>().defaultEnchant : properties.property;
                return property != ItemProperty.EnchantSeal;
            }

            return true;
        }
    }

    public void Refresh()
    {
        // Keeps properties.item in step with item, since the life checks in ItemProperties read
        // that field.
        properties.item = item;

        if (onChange != null)
        {
            if (item == null)
            {
                onChange(null, properties);
            }
            else
                onChange(item.sprite, properties);
        }
    }

    /// <summary>
    /// Wears one durability point. At zero the break is logged and the slot cleared, so listeners
    /// then receive -1 from the cleared properties.
    /// </summary>
    public void DecreaseLife()
    {
        if (properties.DecreaseLife())
        {
            if (properties.CurrentHP <= 0)
            {
                // Unity Analytics - Analytic event when equipment item breaks - Basically check which item breaks
                MyAnalytics.LogEvent(properties.item.Title, "ItemDurability");

                Clear();
            }
            
            if (onDecreaseLife != null)
                onDecreaseLife(properties.CurrentHP);
        }
    }

    public int ItemLife { get { return properties.CurrentHP; } }

    /// <summary>
    /// Adds to the enchant level and reports the new total; EnchantWithProperty sets the bonus
    /// property without notifying anyone.
    /// </summary>
    public void Enchant(int value = 1)
    {
        properties.enchant += value;

        if (onEnchant != null)
            onEnchant(properties.enchant);
    }

    public void EnchantWithProperty(ItemProperty prop)
    {
        properties.property = prop;
    }

    public int EnchantValue { get { return properties.Enchant; } }

    /// <summary>
    /// A property is item's bonus stat from enchantment (weapon) or whateber 
    /// </summary>
    /// <value>The enchantment property.</value>
    public ItemProperty EnchantmentProperty { get { return properties.property; } }
    /// <summary>
    /// Gets the Accessory's property. For weapons use WeaponEnchantmentProperty.
    /// </summary>
    /// <value>The accessory property.</value>
    public ItemProperty AccessoryProperty { get { return item == null ? ItemProperty.None : item.Asset<AccessoryAsset>().itemProperty; } }
    /// <summary>
    /// Gets the weapon enchantment property. For Accessories user AccessoryProperty.
    /// </summary>
    /// <value>The weapon enchantment property.</value>
    public ItemProperty WeaponEnchantmentProperty { get { return properties.property == 0 ? item.Asset<WeaponAsset>().defaultEnchant : properties.property; } }

    /// <summary>
    /// Call before serializing the slot's properties, and Load after deserializing them, since
    /// these fill and read back the plain save fields.
    /// </summary>
    public void Presave()
    {
        properties.Presave();
    }

    public void Load()
    {
        properties.Load();
    }

    public Sprite Sprite { get { return item == null ? null : item.sprite; } }

    public int Quantity { get { return properties.quantity; } }
}
