using UnityEngine;

/// <summary>
/// What the hero wears (helmet, armour, two accessories, quiver), in EquipmentController's order.
/// Tapping a worn item takes it off.
/// </summary>
public class UI_Equipment : UI_Panel {

    [SerializeField] UI_InventorySlot[] slots;
    bool bound;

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
            }
            bound = true;
        }
    }

    void Unequip(int slot) {
        slots[slot].Deselect();
        GameController.instance.equipment.Unequip(slot);
    }
}
