/*
 * Fills shop slots from an array of item assets, hands them to the HUD, and raises onItemSelected
 * with the slot the UI reports by index. Slots are kept between calls and reused, and the list
 * grows when a shop has more items than any earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopController : MonoBehaviour
{
    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    private HudController hud;
    private List<InventorySlot> shopSlots = new List<InventorySlot>();
    
    // Use this for initialization
    void Start()
    {
        hud = GameController.instance.hud;
        hud.ui_Storage.onClosed += new UI_Panel.OnClosed(Hud_ui_Storage_onClosed);
    }

    /// <summary>
    /// Precondition: slot must be less than shopSlots.Count.
    /// </summary>
    private void Slot_onSelectSlot(int slot)
    {
        if (onItemSelected != null)
            onItemSelected(shopSlots[slot]);
    }

    private void Hud_ui_Storage_onClosed()
    {
    }
    
    public void OnShopItemSelected(int slot)
    {
        Debug.Log(slot);
        Slot_onSelectSlot(slot);
    }

    public void ShowShop(ObjectAsset[] items, string title)
    {
        // Example: with 3 slots kept from before and 5 items, the first loop refills slots 0 to 2,
        // previous ends at 3, and the second loop adds slots 3 and 4. With fewer items than slots,
        // the extra slots keep their old content and items.Length is passed on as the count.
        int previous = 0;
        for (int i = 0; i < items.Length; i++)
        {
            if(i < shopSlots.Count)
            {
                shopSlots[i].Clear();
                shopSlots[i].UpdateItem(items[i], 1, shopSlots[i].properties);
                previous++;
            }
            else
                break;
        }

        for (int i = previous; i < items.Length; i++)
        {
            shopSlots.Add(new InventorySlot());
            shopSlots[i].UpdateItem(items[i], 1, shopSlots[i].properties);
        }
        
        hud.ToggleShop(shopSlots, items.Length, title);
    }
}
