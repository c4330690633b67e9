using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Trash drop zone: a backpack or hotbar slot released over it raises onDelete.
/// </summary>
public class UI_DeleteSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public delegate void OnDelete(int slot, bool hotkey);
    public event OnDelete onDelete;

    bool hover;

    public void OnPointerEnter(PointerEventData eventData) {
        hover = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        hover = false;
    }

    public bool OnSlotUp(int slot, bool hotkey) {
        bool dropped = hover;
        hover = false;
        if (dropped && onDelete != null) {
            onDelete(slot, hotkey);
        }
        return dropped;
    }
}
