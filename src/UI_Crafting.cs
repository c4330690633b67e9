using TMPro;
using UnityEngine;

/// <summary>
/// Crafting slots beside the backpack, under the hand-crafting or station title. Materials are
/// dragged in from the backpack or hotbar; Craft asks CraftingController to make (and unlock) the
/// recipe they hold. Closing returns what is left (CraftingController).
/// </summary>
public class UI_Crafting : UI_Panel {

    [SerializeField] TextMeshProUGUI title;
    [SerializeField] UI_InventorySlot[] slots;

    bool bound;
    int hover = -1;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public void ShowCrafting(string title) {
        this.title.text = title;
        if (!bound) {
            Bind();
        }
        Show();
    }

    void Bind() {
        UI_Inventory inventory = GameController.instance.hud.ui_Inventory;
        for (int i = 0; i < slots.Length; i++) {
            slots[i].Init(GameController.instance.craft.GetInventorySlot(i), false, i);
            slots[i].onEnterSlot += OnEnterSlot;
            slots[i].onExitSlot += OnExitSlot;
            slots[i].onUpSlot += OnUpSlot;
            slots[i].onDownSlot += inventory.OnDownSlot;
            slots[i].onDragging += inventory.OnDragging;
        }
        bound = true;
    }

    void OnEnterSlot(int slot) {
        hover = slot;
    }

    void OnExitSlot(int slot) {
        hover = -1;
    }

    /// <summary>
    /// A crafting slot was released: onto another crafting slot, the backpack or the hotbar.
    /// </summary>
    void OnUpSlot(int up) {
        InventorySlot from = GameController.instance.craft.GetInventorySlot(up);
        if (hover != up) Receive(from);
        hover = -1;
        HudController hud = GameController.instance.hud;
        hud.ui_Inventory.Receive(from);
        hud.ui_HotKeys.OnDiscoveryUpSlot(up);
    }

    /// <summary>
    /// A slot of another container was released: a hovered crafting slot receives it.
    /// </summary>
    public bool Receive(InventorySlot from) {
        int target = hover;
        hover = -1;
        if (target == -1 || !Active) return false;
        UI_Inventory.Move(from, GameController.instance.craft.GetInventorySlot(target));
        return true;
    }

    public void Craft() {
        GameController.instance.sound.PlayClick();
        GameController.instance.craft.Discover();
    }
}
