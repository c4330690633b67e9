using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Crafting beside the backpack, under the hand-crafting or station title: the recipes on show
/// (CraftingController.Recipes), of which a picked one is crafted from the backpack and hotbar, and
/// the discovery slots, into which materials are dragged from the backpack or hotbar; Discover asks
/// CraftingController to make (and unlock) the recipe they hold. Closing returns what is left
/// (CraftingController).
/// </summary>
public class UI_Crafting : UI_Panel {

    [SerializeField] TextMeshProUGUI title;
    [SerializeField] UI_InventorySlot[] slots;
    [SerializeField] Transform list;
    [SerializeField] GameObject slotPrefab;
    [SerializeField] TextMeshProUGUI itemTitle;
    [SerializeField] TextMeshProUGUI materials;
    [SerializeField] Button craftButton;

    bool bound;
    int hover = -1;
    UI_SlotList rows;
    List<CraftingRecipeAsset> recipes = new List<CraftingRecipeAsset>();
    CraftingRecipeAsset selected;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        rows = new UI_SlotList(list, slotPrefab);
        rows.onSelect += OnSelect;
    }

    public void ShowCrafting(string title) {
        this.title.text = title;
        if (!bound) {
            Bind();
        }
        Show();
        ShowRecipes();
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

    /// <summary>
    /// The rows are named Crafting.Recipe1, Crafting.Recipe2... in the list's order.
    /// </summary>
    void ShowRecipes() {
        recipes = GameController.instance.craft.Recipes;
        rows.Fill(recipes);
        for (int i = 0; i < recipes.Count; i++) {
            list.GetChild(i).name = "Crafting.Recipe" + (i + 1);
        }
        selected = null;
        itemTitle.text = string.Empty;
        materials.text = string.Empty;
        craftButton.interactable = false;
    }

    /// <summary>
    /// A picked recipe shows its materials as have/need.
    /// </summary>
    void OnSelect(int index) {
        selected = recipes[index];
        itemTitle.text = Helpers.ItemTitleString(selected.productAsset);
        materials.text = GameController.instance.craft.MaterialsText(selected).TrimEnd();
        craftButton.interactable = true;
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

    /// <summary>
    /// Crafts the picked recipe from the backpack and hotbar.
    /// </summary>
    public void Craft() {
        GameController.instance.sound.PlayClick();
        if (selected != null && GameController.instance.craft.Craft(selected)) {
            OnSelect(recipes.IndexOf(selected));
        }
    }

    /// <summary>
    /// Tries the materials in the discovery slots; a recipe found joins the list.
    /// </summary>
    public void Discover() {
        GameController.instance.sound.PlayClick();
        if (GameController.instance.craft.Discover() != null) {
            ShowRecipes();
        }
    }
}
