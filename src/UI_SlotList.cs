using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of UI_ShopSlot rows under one transform, reused between fills, with single selection.
/// Used by UI_IAP, UI_Crafting, UI_Craftable and UI_Discovery.
/// </summary>
public class UI_SlotList {

    public delegate void OnSelect(int index);
    public event OnSelect onSelect;

    readonly Transform list;
    readonly GameObject prefab;
    readonly List<UI_ShopSlot> slots = new List<UI_ShopSlot>();

    public UI_SlotList(Transform list, GameObject prefab) {
        this.list = list;
        this.prefab = prefab;
    }

    /// <summary>
    /// A row per recipe: its product and the quantity it makes.
    /// </summary>
    public void Fill(IList<CraftingRecipeAsset> recipes) {
        List<ObjectAsset> items = new List<ObjectAsset>();
        List<int> quantities = new List<int>();
        foreach (CraftingRecipeAsset r in recipes) {
            items.Add(r.productAsset);
            quantities.Add(r.Quantity);
        }
        Fill(items, quantities);
    }

    /// <summary>
    /// Shows rows 0..items.Count-1 and hides the rest.
    /// </summary>
    public void Fill(IList<ObjectAsset> items, IList<int> quantities) {
        for (int i = 0; i < items.Count; i++) {
            if (i == slots.Count) {
                GameObject go = Object.Instantiate(prefab);
                go.transform.SetParent(list, false);
                UI_ShopSlot created = go.GetComponent<UI_ShopSlot>();
                created.onSelectSlot += Select;
                slots.Add(created);
            }
            InventorySlot slot = new InventorySlot();
            slot.UpdateItem(items[i], quantities[i], new ItemProperties());
            slots[i].Init(slot, false, i);
            slots[i].Deselect();
        }
        for (int i = items.Count; i < slots.Count; i++) {
            slots[i].Hide();
        }
    }

    void Select(int index) {
        for (int i = 0; i < slots.Count; i++) {
            if (i != index) slots[i].Deselect();
        }
        if (onSelect != null) onSelect(index);
    }
}
