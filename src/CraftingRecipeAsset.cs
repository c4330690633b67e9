/*
 * Recipe data: an id, the product asset and how many are made, a level requirement and the list of
 * required items. UpdateId fills the id once. CanCraftFromThese checks a set of inventory slots
 * against every requirement, and RecipeContains reports how much of one item the recipe needs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Craft.", menuName = "Assets/CraftingRecipeAsset")]
public class CraftingRecipeAsset : ScriptableObject 
{
    public int Id {
        get {
            return id;
        }
    }
    public ObscuredInt id;
    public ObjectAsset productAsset;
    public int Quantity {
        get {
            return (int) quantity;
        }
    }
    public ObscuredInt quantity = 1;
    [SerializeField]
    private ObscuredInt levelRequired = 0;
    public int LevelRequired{
        get{ 
            return (int)levelRequired;
        }
    }
    public ItemRequirement[] required;

    public void UpdateId(int id=-1)
    {
        // Only an unset id of 0 is replaced, and only by a value other than -1, so later calls
        // leave an assigned id alone.
        if(this.id == 0)
        {
            if(id != -1)
                this.id = id;
        }
    }

    public bool CanCraftFromThese(InventorySlot[] discoverySlots, bool easyCraft=false)
    {
        bool canCraft = true;
        for(int i=0; i<required.Length; i++)
        {
            bool encontradoElemento=false;

            for(int e=0; e<discoverySlots.Length; e++)
            {
                if(discoverySlots[e].item == null)
                    continue;

                if(required[i].item.id == discoverySlots[e].item.id)
                {
                    // easyCraft accepts any slot holding the item, whatever its quantity;
                    // otherwise a single slot must hold the full amount, since quantities across
                    // slots are not added up.
                    if(easyCraft || discoverySlots[e].Quantity >= required[i].Quantity)
                    {
                        encontradoElemento = true;
                        break;
                    }
                }
            }

            if(!encontradoElemento)
            {
                canCraft = false;
                break;//quit we have not find this one
            }
        }
        return canCraft;
    }

    public int RecipeContains(int itemId)
    {
        for (int i = 0; i < required.Length; i++) {
            if (required[i].item.id == itemId) {
                return required[i].Quantity;
            }
        }
        // -1 means the item is not in the recipe; otherwise the quantity comes from the first
        // matching requirement.
        return -1;
    }

}
