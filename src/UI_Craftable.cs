/*
 * Panel listing the known recipes from the crafting controller. Refresh fills the rows and resets
 * the selection whenever the panel opens. Selecting a row shows that recipe's product title and
 * materials and enables Craft only when they are available. A successful Craft reselects the
 * recipe so the counts update.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The known recipes of the current crafting list (CraftingController.Recipes). Picking one shows
/// its materials (have/need); Craft makes it from the backpack and hotbar.
/// </summary>
public class UI_Craftable : UI_Panel {

    [SerializeField] Transform list;
    [SerializeField] GameObject slotPrefab;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI itemTitle;
    [SerializeField] TextMeshProUGUI materials;
    [SerializeField] Button craftButton;

    UI_SlotList rows;
    List<CraftingRecipeAsset> recipes = new List<CraftingRecipeAsset>();
    CraftingRecipeAsset selected;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        rows = new UI_SlotList(list, slotPrefab);
        rows.onSelect += OnSelect;
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        Refresh();
    }

    void Refresh() {
        // The list reference comes from CraftingController.Recipes on every show, so newly learned
        // recipes appear.
        recipes = GameController.instance.craft.Recipes;
        rows.Fill(recipes);
        title.text = LanguageController.instance.Translate(Translations.kDiscovered) + " " + recipes.Count;
        selected = null;
        itemTitle.text = string.Empty;
        materials.text = string.Empty;
        // Craft stays disabled until a recipe is picked.
        craftButton.interactable = false;
    }

    void OnSelect(int index) {
        // The row index points into recipes as filled by the last Refresh.
        selected = recipes[index];
        itemTitle.text = Helpers.ItemTitleString(selected.productAsset);
        materials.text = GameController.instance.craft.MaterialsText(selected);
        craftButton.interactable = GameController.instance.craft.HaveMaterials(selected);
    }

    public void Craft() {
        if (selected != null && GameController.instance.craft.Craft(selected)) {
            // Reselecting the same recipe refreshes the have/need text and the button after
            // materials were used up. A failed Craft leaves the panel as it was.
            OnSelect(recipes.IndexOf(selected));
        }
    }
}
