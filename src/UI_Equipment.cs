using UnityEngine;

/// <summary>
/// What the hero wears (helmet, armour, two accessories, quiver), in EquipmentController's order.
/// Shown with the backpack; a backpack or hotbar item dropped on it is worn, tapping a worn item
/// takes it off.
/// </summary>
public class UI_Equipment : UI_Panel {

    [SerializeField] UI_InventorySlot[] slots;
    bool bound;
    int hover = -1;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    /// <summary>
    /// EquipmentController builds its slots at the first game start, so they are bound on first show.
    /// </summary>
    protected override void ShowPanel() {
        base.ShowPanel();
        if (!bound) {
            for (int i = 0; i < slots.Length; i++) {
                slots[i].Init(GameController.instance.equipment.GetEquipmentSlot(i), false, i);
                slots[i].onSelectSlot += Unequip;
                slots[i].onEnterSlot += OnEnterSlot;
                slots[i].onExitSlot += OnExitSlot;
            }
            bound = true;
        }
    }

    void OnEnterSlot(int slot) {
        hover = slot;
    }

    void OnExitSlot(int slot) {
        hover = -1;
    }

    /// <summary>
    /// A backpack or hotbar slot was released: dropped on a worn slot, its item is put on.
    /// </summary>
    public bool Receive(InventorySlot from) {
        bool dropped = hover != -1 && Active;
        hover = -1;
        return dropped && GameController.instance.equipment.Equip(from);
    }

    void Unequip(int slot) {
        slots[slot].Deselect();
        GameController.instance.equipment.Unequip(slot);
    }
}
