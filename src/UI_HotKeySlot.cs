using UnityEngine;
using TMPro;

/// <summary>
/// A slot of the hotbar; selecting it makes HotKeyController hold its item (onSelectSlot).
/// </summary>
public class UI_HotKeySlot : UI_InventorySlot {

    [SerializeField] TextMeshProUGUI keyNumber;

    public override void Init(InventorySlot slot, bool hotkey, int index) {
        base.Init(slot, true, index);
        name = "HotKeys.Slot" + (index + 1);
        if (keyNumber != null) keyNumber.text = (index + 1).ToString();
    }
}
