/*
 * Binds one InventorySlot to its visuals and translates Unity pointer events into slot-index
 * events. Init subscribes to the slot's change, enchant and durability events and draws the
 * current state at once. Press, drag, release, enter and exit each raise their own event, while
 * the dragged flag keeps a drag from also counting as a tap-select. Subclasses can override
 * OnDown, OnUp, Select and Slot_onIdentified to change behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// One slot of a grid (backpack, hotbar, storage, shop...): shows an InventorySlot and turns pointer
/// input into events. A press starts a drag (onDownSlot), moving raises onDragging, the release
/// raises onUpSlot with this slot's index, and the containers check which of their slots is hovered
/// (onEnterSlot/onExitSlot) to find the drop target. A tap without dragging selects the slot.
/// </summary>
public class UI_InventorySlot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
    IPointerEnterHandler, IPointerExitHandler, IDragHandler {

    public delegate void OnSelectSlot(int slot);
    public event OnSelectSlot onSelectSlot;
    public delegate void OnEnterSlot(int slot);
    public event OnEnterSlot onEnterSlot;
    public delegate void OnExitSlot(int slot);
    public event OnExitSlot onExitSlot;
    public delegate void OnUpSlot(int slot);
    public event OnUpSlot onUpSlot;
    public delegate void OnDownSlot(Sprite sprite);
    public event OnDownSlot onDownSlot;
    public delegate void OnDragging(Vector2 position);
    public event OnDragging onDragging;

    [SerializeField] protected Image itemImage;
    [SerializeField] protected TextMeshProUGUI qty;
    [SerializeField] protected Slider lifeBar;
    [SerializeField] protected TextMeshProUGUI enchant;
    [SerializeField] protected GameObject selectedMark;

    protected bool hotKey;
    protected int slotIndex;
    int maxHP;
    bool dragged;

    public int Index { get { return slotIndex; } }

    /// <summary>
    /// The current contents are drawn immediately and the slot starts unselected.
    /// </summary>
    public virtual void Init(InventorySlot slot, bool hotkey, int index) {
        hotKey = hotkey;
        slotIndex = index;
        slot.onChange += Slot_onChange;
        slot.onEnchant += Slot_onEnchant;
        slot.onDecreaseLife += Slot_onDecreaseLife;
        Slot_onChange(slot.Sprite, slot.properties);
        Deselect();
    }

    protected void Slot_onChange(Sprite sprite, ItemProperties properties) {
        itemImage.sprite = sprite;
        itemImage.enabled = sprite != null;
        // An empty slot, or a sprite with no item asset, hides the count and the bar and clears
        // the enchant label.
        if (sprite != null && properties.item != null) {
            Slot_onIdentified(properties);
        } else {
            qty.enabled = false;
            if (lifeBar != null) lifeBar.gameObject.SetActive(false);
            Slot_onEnchant(0);
        }
    }

    /// <summary>
    /// Count for stacks of 2 or more, a durability bar (0..1) for items with HP, and the enchant level.
    /// </summary>
    protected virtual void Slot_onIdentified(ItemProperties properties) {
        // The count shows only for stacks of 2 or more.
        qty.enabled = properties.quantity > 1;
        qty.text = properties.quantity.ToString();
        // The max HP is cached here for Slot_onDecreaseLife, which gets only the current HP later.
        maxHP = properties.MaxHP;
        if (lifeBar != null) {
            // The bar shows only when the item type has HP and the item's max HP is positive.
            lifeBar.gameObject.SetActive(properties.item.HP > 0 && maxHP > 0);
            // The bar is normalized to 0..1: 30 HP of 120 gives 0.25.
            lifeBar.maxValue = 1;
            Slot_onDecreaseLife(properties.CurrentHP);
        }
        Slot_onEnchant(properties.Enchant);
    }

    protected void Slot_onEnchant(int value) {
        if (enchant == null) return;
        enchant.enabled = value != 0;
        // Zero hides the label. A positive value gets a plus sign, so 3 shows "+3", and -2 shows
        // "-2".
        enchant.text = value > 0 ? "+" + value : value.ToString();
    }

    protected void Slot_onDecreaseLife(int currentHP) {
        // The maxHP check avoids dividing by zero for items without durability.
        if (lifeBar != null && maxHP > 0) {
            lifeBar.value = Mathf.Clamp01((float)currentHP / maxHP);
        }
    }

    public virtual void Select() {
        if (selectedMark != null) selectedMark.SetActive(true);
        // Select sets only this slot's mark and does not clear the marks of other slots.
        if (onSelectSlot != null) onSelectSlot(slotIndex);
    }

    public void Deselect() {
        if (selectedMark != null) selectedMark.SetActive(false);
    }

    protected virtual void OnDown() {
        // An empty slot does not start a drag.
        if (itemImage.enabled && onDownSlot != null) onDownSlot(itemImage.sprite);
    }

    protected virtual void OnUp() {
        // The release is always reported, even without a drag, so the listeners decide whether it
        // drops anything.
        if (onUpSlot != null) onUpSlot(slotIndex);
    }

    public void OnPointerDown(PointerEventData eventData) {
        // The flag is reset on every press so that a plain tap after a drag still selects.
        dragged = false;
        OnDown();
    }

    public void OnPointerUp(PointerEventData eventData) {
        OnUp();
    }

    public void OnPointerClick(PointerEventData eventData) {
        // The click arrives after the release, and OnDrag has set the flag in between, so a drag
        // never selects.
        if (!dragged) Select();
    }

    public void OnDrag(PointerEventData eventData) {
        dragged = true;
        if (onDragging != null) onDragging(eventData.position);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (onEnterSlot != null) onEnterSlot(slotIndex);
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (onExitSlot != null) onExitSlot(slotIndex);
    }
}
