using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crafting: the hand-crafting list, or a crafting station's own list while its panel is open
/// (ShowCrafting). A known recipe is crafted from materials in the backpack and then the hotbar.
/// The Definitions.kDiscoverySlots discovery slots let the player try materials: when they hold a
/// recipe's materials, Discover unlocks it, and crafts it from them when the amounts are there.
/// </summary>
public class CraftingController : MonoBehaviour {

    [SerializeField]
    private CraftingRecipeAssetList handCraftList;

    private CraftingRecipeAssetList currentList;
    private InventorySlot[] discoverySlots;

    void Awake() {
        discoverySlots = new InventorySlot[Definitions.kDiscoverySlots];
        for (int i = 0; i < discoverySlots.Length; i++) {
            discoverySlots[i] = new InventorySlot();
        }
        currentList = handCraftList;
    }

    void Start() {
        GameController.instance.hud.ui_Crafting.onClosed += Hud_ui_Crafting_onClosed;
    }

    /// <summary>
    /// Opens the inventory with a station's recipe list under the station's title. With the menu
    /// open, it only closes the menu, and the list is the hand list.
    /// </summary>
    public void ShowCrafting(CustomCraftingRecipeAssetList list, string title) {
        currentList = GameController.instance.hud.MenuActive ? handCraftList : list;
        GameController.instance.hud.ToggleInventoryCustomCrafting(title);
    }

    /// <summary>
    /// Closing the crafting panel goes back to hand crafting and returns what was left in the
    /// discovery slots.
    /// </summary>
    private void Hud_ui_Crafting_onClosed() {
        currentList = handCraftList;
        ReturnDiscoveryItems();
    }

    void ReturnDiscoveryItems() {
        GameController gc = GameController.instance;
        for (int i = 0; i < discoverySlots.Length; i++) {
            InventorySlot slot = discoverySlots[i];
            if (slot.item == null) {
                continue;
            }
            if (gc.inventory.AddToInventory(slot.item, slot.Quantity, slot.properties, false) == -1 && gc.player != null) {
                gc.map.SpawnItemCopy(slot, gc.player.MyPosition, gc.player.MyPosition, true);
            }
            slot.Clear();
        }
    }

    public InventorySlot GetInventorySlot(int index) {
        return discoverySlots[index];
    }

    /// <summary>
    /// The recipes on show: all of a station's list, or the discovered hand recipes.
    /// </summary>
    public List<CraftingRecipeAsset> Recipes {
        get {
            List<CraftingRecipeAsset> list = new List<CraftingRecipeAsset>();
            if (currentList == null || currentList.items == null) {
                return list;
            }
            bool station = currentList != handCraftList;
            for (int i = 0; i < currentList.items.Length; i++) {
                CraftingRecipeAsset r = currentList.items[i];
                if (r != null && (station || GameController.instance.craftable.DiscoveredList.Contains(r.Id))) {
                    list.Add(r);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// The recipe's materials a line each, as have/need over the backpack and hotbar.
    /// </summary>
    public string MaterialsText(CraftingRecipeAsset recipe) {
        GameController gc = GameController.instance;
        string text = string.Empty;
        foreach (ItemRequirement req in recipe.required) {
            int have = gc.inventory.GetQuantityOf(req.item) + gc.hotkey.GetQuantityOf(req.item);
            text += req.item.Title + " " + have + "/" + req.Quantity + "\n";
        }
        return text;
    }

    public bool HaveMaterials(CraftingRecipeAsset recipe) {
        GameController gc = GameController.instance;
        for (int i = 0; i < recipe.required.Length; i++) {
            ObjectAsset item = recipe.required[i].item;
            if (gc.inventory.GetQuantityOf(item) + gc.hotkey.GetQuantityOf(item) < recipe.required[i].Quantity) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Crafts a recipe from the backpack first and the hotbar for the rest. Refused when the
    /// crafting skill is too low or materials are missing.
    /// </summary>
    public bool Craft(CraftingRecipeAsset recipe) {
        GameController gc = GameController.instance;
        if (recipe == null || recipe.productAsset == null) {
            return false;
        }
        if (gc.level.CraftLevel < recipe.LevelRequired) {
            gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kCraftLevelTooLow), recipe.LevelRequired), false);
            return false;
        }
        if (!HaveMaterials(recipe)) {
            gc.hud.ui_Message.Show(Translations.kMissingRequired, true);
            return false;
        }
        for (int i = 0; i < recipe.required.Length; i++) {
            int left = gc.inventory.RemoveItemsFromInventory(recipe.required[i].item, recipe.required[i].Quantity);
            if (left > 0) {
                gc.hotkey.RemoveItemsFromHotKeys(recipe.required[i].item, left);
            }
        }
        GiveProduct(recipe);
        return true;
    }

    /// <summary>
    /// Finds the recipe of the current list whose materials, and nothing else, are in the
    /// discovery slots in any amount, and unlocks it. When the slots also hold the amounts, the
    /// materials are taken from there and the product given. Returns the recipe, or null.
    /// </summary>
    public CraftingRecipeAsset Discover() {
        GameController gc = GameController.instance;
        if (currentList == null || currentList.items == null) {
            return null;
        }
        for (int i = 0; i < currentList.items.Length; i++) {
            CraftingRecipeAsset recipe = currentList.items[i];
            if (recipe == null || recipe.productAsset == null || !Matches(recipe)) {
                continue;
            }
            gc.craftable.UnlockRecipe(recipe);
            if (!recipe.CanCraftFromThese(discoverySlots)) {
                return recipe;
            }
            if (gc.level.CraftLevel < recipe.LevelRequired) {
                gc.hud.ui_Message.Show(string.Format(gc.lang.Translate(Translations.kCraftLevelTooLow), recipe.LevelRequired), false);
                return recipe;
            }
            for (int r = 0; r < recipe.required.Length; r++) {
                int left = recipe.required[r].Quantity;
                for (int s = 0; s < discoverySlots.Length && left > 0; s++) {
                    if (discoverySlots[s].item != null && discoverySlots[s].item.id == recipe.required[r].item.id) {
                        int take = Mathf.Min(left, discoverySlots[s].Quantity);
                        discoverySlots[s].Use(take);
                        left -= take;
                    }
                }
            }
            GiveProduct(recipe);
            return recipe;
        }
        gc.hud.ui_Message.Show(Translations.kNothingHappened, true);
        return null;
    }

    /// <summary>
    /// Easy-craft matching: every material of the recipe is in some slot, whatever the amount,
    /// and no slot holds anything else.
    /// </summary>
    bool Matches(CraftingRecipeAsset recipe) {
        bool any = false;
        for (int s = 0; s < discoverySlots.Length; s++) {
            if (discoverySlots[s].item != null) {
                if (recipe.RecipeContains(discoverySlots[s].item.id) == -1) {
                    return false;
                }
                any = true;
            }
        }
        return any && recipe.CanCraftFromThese(discoverySlots, true);
    }

    void GiveProduct(CraftingRecipeAsset recipe) {
        GameController gc = GameController.instance;
        ObjectAsset product = recipe.productAsset;
        if (gc.inventory.AddToInventory(product, recipe.Quantity) == -1 && gc.player != null) {
            gc.map.LootSpawn(gc.player.MyPosition, product, true, -1, recipe.Quantity);
        }
        MyAnalytics.LogCraft(product.titleKey);
        if (product.Exp > 0) {
            gc.level.GainExp(LevelSkills.Crafting, product.Exp, true);
        }
        gc.sound.PlaySfx(Sfx.loot);
    }
}
