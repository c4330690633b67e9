using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hotbar: builds a UI_HotKeySlot per HotKeyController slot, keeps one selected, and handles
/// drops onto its slots from the hotbar, the backpack and storage.
/// </summary>
public class UI_HotKeys : MonoBehaviour {

    [SerializeField] Transform list;
    [SerializeField] GameObject hotKeySlotPrefab;

    List<UI_HotKeySlot> slots = new List<UI_HotKeySlot>();
    int current = -1;
    int hover = -1;

    public UI_HotKeySlot AddUISlot(InventorySlot slot, int index) {
        GameObject go = Instantiate(hotKeySlotPrefab);
        go.transform.SetParent(list, false);
        UI_HotKeySlot sl = go.GetComponent<UI_HotKeySlot>();
        sl.Init(slot, true, index);
        slots.Add(sl);
        UI_Inventory inventory = GameController.instance.hud.ui_Inventory;
        sl.onSelectSlot += OnSelectSlot;
        sl.onEnterSlot += OnEnterSlot;
        sl.onExitSlot += OnExitSlot;
        sl.onUpSlot += OnUpSlot;
        sl.onDownSlot += inventory.OnDownSlot;
        sl.onDragging += inventory.OnDragging;
        return sl;
    }

    void OnSelectSlot(int slot) {
        current = slot;
        for (int i = 0; i < slots.Count; i++) {
            if (i != slot) slots[i].Deselect();
        }
    }

    void OnEnterSlot(int slot) {
        hover = slot;
    }

    void OnExitSlot(int slot) {
        hover = -1;
    }

    /// <summary>
    /// Selects the held slot again so the player's held item follows a change of its contents.
    /// </summary>
    public void ReselectCurrentHotkey() {
        if (current >= 0 && current < slots.Count) {
            slots[current].Select();
        }
    }

    /// <summary>
    /// A hotbar slot was released: every container checks whether the drop landed on it.
    /// </summary>
    void OnUpSlot(int up) {
        HudController hud = GameController.instance.hud;
        bool changed = false;
        if (hover != -1 && hover != up) {
            GameController.instance.hotkey.MoveFromHotKeyToHotKey(up, hover);
            changed = true;
        }
        hover = -1;
        changed |= hud.ui_Inventory.OnHotKeyUpSlot(up);
        hud.ui_Storage.OnHotKeyUpSlot(up);
        changed |= hud.ui_Crafting.Receive(GameController.instance.hotkey.GetInventorySlot(up));
        changed |= hud.ui_Equipment.Receive(GameController.instance.hotkey.GetInventorySlot(up));
        changed |= hud.ui_IAP.OnSlotUp(up, true);
        changed |= hud.ui_DeleteSlot.OnSlotUp(up, true);
        if (changed) ReselectCurrentHotkey();
    }

    /// <summary>
    /// A backpack slot was released: a hovered hotbar slot receives it.
    /// </summary>
    public bool OnInventoryUpSlot(int up) {
        if (hover == -1) return false;
        GameController.instance.hotkey.MoveInventoryToHotKey(up, hover);
        hover = -1;
        ReselectCurrentHotkey();
        return true;
    }

    /// <summary>
    /// A crafting slot was released: a hovered hotbar slot receives it.
    /// </summary>
    public bool OnDiscoveryUpSlot(int up) {
        if (hover == -1) return false;
        GameController.instance.hotkey.FromDiscoveryToHotKey(up, hover);
        hover = -1;
        ReselectCurrentHotkey();
        return true;
    }

    /// <summary>
    /// A storage slot was released: a hovered hotbar slot receives it.
    /// </summary>
    public void OnStorageUpSlot(int up) {
        if (hover != -1) {
            GameController.instance.hotkey.FromStorageToHotKey(up, hover);
            ReselectCurrentHotkey();
        }
        hover = -1;
    }
}
