using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The recipes this character has discovered, as recipe ids, saved per save slot under
/// "&amp;tag=crftd". The list is read back each time a player is created for a session.
/// </summary>
public class CraftableController : MonoBehaviour {

    [SerializeField]
    private AllCraftAssetList allRecipes;

    private List<int> discovered = new List<int>();

    public string Tag { get { return "&tag=crftd"; } }

    void Start() {
        GameController.instance.onPlayerCreated += Load;
    }

    void Load() {
        string path = GameController.instance.SlotSavePath + Tag;
        discovered = ES2.Exists(path) ? new List<int>(ES2.LoadArray<int>(path)) : new List<int>();
    }

    public void Save() {
        ES2.Save(discovered.ToArray(), GameController.instance.SlotSavePath + Tag);
        ES2.Save(discovered.ToArray(), GameController.instance.SlotSavePathRaw + Tag);
    }

    public List<int> DiscoveredList {
        get { return discovered; }
    }

    public void UnlockRecipe(CraftingRecipeAsset recipe) {
        if (recipe == null || discovered.Contains(recipe.Id)) {
            return;
        }
        discovered.Add(recipe.Id);
        string title = recipe.productAsset != null ? recipe.productAsset.Title : string.Empty;
        GameController.instance.hud.ui_Message.Show(LanguageController.instance.Translate(Translations.kDiscoveredRecipe) + " " + title, false);
        GameController.instance.sound.PlaySfx(Sfx.questComplete);
    }

    /// <summary>
    /// Unlocks one recipe not yet known; when all are known nothing happens.
    /// </summary>
    public void UnlockRandomRecipe() {
        List<CraftingRecipeAsset> unknown = new List<CraftingRecipeAsset>();
        if (allRecipes != null) {
            for (int i = 0; i < allRecipes.items.Length; i++) {
                if (allRecipes.items[i] != null && !discovered.Contains(allRecipes.items[i].Id)) {
                    unknown.Add(allRecipes.items[i]);
                }
            }
        }
        if (unknown.Count == 0) {
            GameController.instance.hud.ui_Message.Show(Translations.kNothingHappened, true);
            return;
        }
        UnlockRecipe(unknown[Random.Range(0, unknown.Count)]);
    }
}
