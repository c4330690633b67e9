using TMPro;
using UnityEngine;

/// <summary>
/// The three save slots. Each shows its hero and day, "Create Hero" when empty, or "Locked" when
/// the save carries the lock tag that GameController refuses. Picking a slot closes the panel and
/// raises onSlotSelect; GameController then plays it or opens character creation.
/// </summary>
public class UI_CharacterSelect : UI_Panel {

    public delegate void OnSlotSelect(int slot);
    public event OnSlotSelect onSlotSelect;

    const int kSlots = 3;

    [SerializeField] TextMeshProUGUI[] slotTexts;
    [SerializeField] GameObject[] deleteButtons;
    [SerializeField] GameObject[] resetButtons;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        Refresh();
    }

    static string SlotPath(int slot) {
        return slot == 1 ? Definitions.kSavePath_2 : slot == 2 ? Definitions.kSavePath_3 : Definitions.kSavePath;
    }

    void Refresh() {
        LanguageController lang = LanguageController.instance;
        for (int i = 0; i < kSlots; i++) {
            string path = SlotPath(i);
            bool used = ES2.Exists(path);
            if (!used) {
                slotTexts[i].text = lang.Translate(Translations.kCreateHero);
            } else if (ES2.Exists(path + "&tag=lkdw")) {
                slotTexts[i].text = "Locked";
            } else {
                string hero = ES2.Exists(path + "&tag=chName") ? ES2.Load<string>(path + "&tag=chName") + "\n" : string.Empty;
                int day = ES2.Exists(path + "&tag=tiCD") ? ES2.Load<int>(path + "&tag=tiCD") : 1;
                slotTexts[i].text = hero + lang.Translate(Translations.kDayText).Replace("%d", day.ToString());
            }
            deleteButtons[i].SetActive(used);
            resetButtons[i].SetActive(used);
        }
    }

    public void SelectSlot(int slot) {
        Close();
        if (onSlotSelect != null) {
            onSlotSelect(slot);
        }
    }

    public void DeleteSlot(int slot) {
        GameController.instance.hud.ui_Confirm.Ask(Translations.kDeleteCharacter, () => {
            GameController.instance.DeleteSlot(slot);
            Refresh();
        });
    }

    public void ResetWorld(int slot) {
        GameController.instance.hud.ui_Confirm.Ask(Translations.kResetWorld, () => GameController.instance.ResetWorld(slot));
    }

    public void Cancel() {
        Close();
    }
}
