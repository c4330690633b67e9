using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The backpack grid. InventoryController builds one slot per backpack slot through AddUISlot.
/// The panel also draws the icon that follows a drag (from any container), handles drops onto its
/// slots, and flies the icon of picked-up loot to the backpack button.
/// </summary>
public class UI_Inventory : UI_Panel {

    [SerializeField] Transform list;
    [SerializeField] GameObject inventorySlotPrefab;
    [SerializeField] Image dragImage;
    [SerializeField] GameObject lootPrefab;
    [SerializeField] RectTransform lootTarget;

    List<UI_InventorySlot> slots = new List<UI_InventorySlot>();
    int hover = -1;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        dragImage.enabled = false;
    }

    /// <summary>
    /// The worn slots show with the backpack.
    /// </summary>
    protected override void ShowPanel() {
        base.ShowPanel();
        GameController.instance.hud.ui_Equipment.Show();
    }

    protected override void HidePanel() {
        base.HidePanel();
        GameController.instance.hud.ui_Equipment.Close();
    }

    public UI_InventorySlot AddUISlot(InventorySlot slot, int index) {
        GameObject go = Instantiate(inventorySlotPrefab);
        go.transform.SetParent(list, false);
        go.name = "Inventory.Slot" + (index + 1);
        UI_InventorySlot sl = go.GetComponent<UI_InventorySlot>();
        sl.Init(slot, false, index);
        slots.Add(sl);
        sl.onSelectSlot += OnSelectSlot;
        sl.onEnterSlot += OnEnterSlot;
        sl.onExitSlot += OnExitSlot;
        sl.onUpSlot += OnUpSlot;
        sl.onDownSlot += OnDownSlot;
        sl.onDragging += OnDragging;
        return sl;
    }

    void OnSelectSlot(int slot) {
        GameController.instance.sound.PlayClick();
        GameController.instance.hud.ui_ItemInfo.ShowItem(GameController.instance.inventory.GetInventorySlot(slot));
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

    public void OnDownSlot(Sprite sprite) {
        dragImage.sprite = sprite;
    }

    public void OnDragging(Vector2 position) {
        dragImage.enabled = dragImage.sprite != null;
        dragImage.transform.position = position;
    }

    void EndDrag() {
        dragImage.enabled = false;
        dragImage.sprite = null;
    }

    /// <summary>
    /// A backpack slot was released: every container checks whether the drop landed on it.
    /// </summary>
    void OnUpSlot(int up) {
        EndDrag();
        InventorySlot from = GameController.instance.inventory.GetInventorySlot(up);
        if (hover != up) Receive(from);
        hover = -1;
        HudController hud = GameController.instance.hud;
        hud.ui_HotKeys.OnInventoryUpSlot(up);
        hud.ui_Storage.OnInventorySlotUpSlot(up);
        hud.ui_Crafting.Receive(from);
        hud.ui_Equipment.Receive(from);
        hud.ui_IAP.OnSlotUp(up, false);
        hud.ui_DeleteSlot.OnSlotUp(up, false);
    }

    /// <summary>
    /// A hotbar slot was released: a hovered backpack slot receives it.
    /// </summary>
    public bool OnHotKeyUpSlot(int up) {
        EndDrag();
        if (hover == -1) return false;
        GameController.instance.hotkey.MoveToInventory(up, hover);
        hover = -1;
        return true;
    }

    /// <summary>
    /// A storage slot was released: a hovered backpack slot receives it; the chest slot and its
    /// display copy stay in step.
    /// </summary>
    public void OnStorageUpSlot(int up) {
        EndDrag();
        StorageController storage = GameController.instance.storage;
        InventorySlot chest = storage.CurrentStorage[up];
        if (Receive(chest)) {
            storage.ManagedStorage[up].LoadSlot(chest.item, chest.properties);
        }
    }

    /// <summary>
    /// A slot of another container (crafting) was released: a hovered backpack slot receives it.
    /// </summary>
    public bool Receive(InventorySlot from) {
        EndDrag();
        int target = hover;
        hover = -1;
        if (target == -1 || !Active) return false;
        Move(from, GameController.instance.inventory.GetInventorySlot(target));
        return true;
    }

    /// <summary>
    /// Stacks onto the same stackable item when the sum fits, otherwise swaps the two slots.
    /// </summary>
    public static void Move(InventorySlot from, InventorySlot to) {
        if (from.item == null) return;
        ItemAsset asset = from.item as ItemAsset;
        if (from.item == to.item && asset != null && asset.stackable && from.Quantity + to.Quantity <= asset.stackSize) {
            to.AddQty(from.Quantity);
            from.Clear();
        } else {
            ObjectAsset item = to.item;
            ItemProperties properties = to.properties;
            to.LoadSlot(from.item, from.properties);
            from.LoadSlot(item, properties);
        }
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    /// <summary>
    /// The looted item's icon flies from its place in the world to the backpack button.
    /// </summary>
    public void LootItem(Sprite sprite, Vector2 pos, int amount) {
        if (lootPrefab == null || Camera.main == null) return;
        GameObject go = FastPoolManager.GetPool(Definitions.kLootAnimationPoolId, lootPrefab, true).FastInstantiate(lootTarget.parent);
        go.GetComponent<Image>().sprite = sprite;
        go.transform.position = Camera.main.WorldToScreenPoint(pos);
        go.transform.DOMove(lootTarget.position, .5f).OnComplete(() => FastPoolManager.GetPool(Definitions.kLootAnimationPoolId).FastDestroy(go));
    }
}
