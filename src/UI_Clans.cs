/*
 * Panel for the clan title. The stored title is read lazily from the global ES2 save and shown
 * whenever the panel opens. SetTitle asks for confirmation through UI_Confirm, and only the Yes
 * answer runs Apply, which checks the DController balance, charges titleCost, then saves and shows
 * the new title.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The clan title shown under the hero's name online (Photon property "title"). Setting it costs
/// titleCost gems after a confirmation; it is kept in the global save.
/// </summary>
public class UI_Clans : UI_Panel {

    [SerializeField] TMP_InputField input;
    [SerializeField] TextMeshProUGUI current;
    [SerializeField] int titleCost = 0;
    [SerializeField] string currencyName = "Gems";

    string title;

    string SavePath { get { return Definitions.kSavePath_g + "&tag=clan"; } }

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public string Title {
        get {
            if (title == null) {
                // The save is read once and cached; with no saved value the title is an empty
                // string.
                title = ES2.Exists(SavePath) ? ES2.Load<string>(SavePath) : string.Empty;
            }
            return title;
        }
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        current.text = Title;
    }

    public void SetTitle() {
        string text = input.text.Trim();
        // Input that is empty or only whitespace is rejected before anything is asked.
        if (text.Length == 0) {
            GameController.instance.hud.ui_Message.Show(Translations.kTitleMissing, true);
            return;
        }
        LanguageController lang = LanguageController.instance;
        // The confirmation text is formatted with the title as {0}, the cost as {1} and the
        // currency name as {2}. The lambda captures the trimmed text, so editing the field after
        // asking does not change what is applied. Cancel has no action.
        GameController.instance.hud.ui_Confirm.ShowConfirm(string.Format(lang.Translate(Translations.kClanConfirm), text, titleCost, currencyName),
            () => Apply(text), lang.Translate(Translations.kYes), null, lang.Translate(Translations.kCancel));
    }

    void Apply(string text) {
        DController diamond = GameController.instance.diamond;
        // The balance is checked when the player confirms, not when the question is asked.
        if (diamond.Count < titleCost) {
            GameController.instance.hud.ui_Message.Show(string.Format(LanguageController.instance.Translate(Translations.kNotEnoughItem), currencyName), false);
            return;
        }
        // The gems are removed before the title is stored and saved.
        diamond.RemoveDiamond(titleCost);
        title = text;
        ES2.Save(title, SavePath);
        current.text = title;
    }
}
