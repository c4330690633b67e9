/*
 * Recipe data: a product, a duration in game hours, a held item, required items and an output
 * quantity. CanCraftFromThese checks inventory slots against the requirements, and RecipeContains
 * reports the amount required for one item id.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "MachineRecipe.", menuName = "Assets/MachineRecipeAsset")]
public class MachineRecipeAsset : ScriptableObject
{
    public ObscuredInt id;
    public ObjectAsset productAsset;
    [Header("Game hour")]
    public ObscuredInt duration;
    public ObjectAsset holdingItem;
    public ItemRequirement[] required;
    public ObscuredInt quantity = 1;
    public Sfx bakeSound;

    public int Id
    {
        get
        {
            return id;
        }
    }

    /// <summary>
    /// Sets the id only while it is still 0 and the argument is not -1. UpdateId(7) on id 0 gives
    /// 7, a later UpdateId(9) leaves it at 7, and UpdateId() changes nothing.
    /// </summary>
    public void UpdateId(int id = -1)
    {
        if (this.id == 0)
        {
            if (id != -1)
                this.id = id;
        }
    }


    /// <summary>
    /// Each requirement must be met by a single slot with the same item id and at least the
    /// required quantity; amounts in separate slots are not added together. Empty slots are
    /// skipped, an empty required array gives true, and one slot can satisfy several requirements.
    /// </summary>
    public bool CanCraftFromThese(InventorySlot[] discoverySlots)
    {
        bool can = true;
        for (int i = 0; i < required.Length; i++)
        {
            //for inner search
            bool found = false;
            for (int j = 0; j < discoverySlots.Length; j++)
            {
                if (discoverySlots[j].item == null)
                {
                    continue;
                }
                if (required[i].item.id == discoverySlots[j].item.id && discoverySlots[j].Quantity >= required[i].Quantity)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                //can't craft
                can = false;
                break;
            }
        }
        return can;
    }

    /// <summary>
    /// Returns the quantity of the first requirement for itemId, or -1 when the recipe has none.
    /// </summary>
    public int RecipeContains(int itemId)
    {
        for (int i = 0; i < required.Length; i++)
        {
            if (required[i].item.id == itemId)
            {
                return required[i].Quantity;
            }
        }
        return -1;
    }

    public int Duration
    {
        get
        {
            return duration;
        }
    }

    public int Quantity
    {
        get
        {
            return quantity;
        }
    }
}
