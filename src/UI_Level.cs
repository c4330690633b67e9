using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill levels (indexed by LevelSkills), the overall level and its rank icon. The skill levels
/// come from LevelController.onLevelGain (a slot's saved levels are raised as it loads), and start
/// from 0 when a slot is picked.
/// </summary>
public class UI_Level : UI_Panel {

    [SerializeField] TextMeshProUGUI[] skillLevels;
    [SerializeField] TextMeshProUGUI levelText;
    [SerializeField] Image rankIcon;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        LevelController.onLevelGain += OnLevelGain;
    }

    void Start() {
        GameController.instance.hud.ui_CharacterSelect.onSlotSelect += OnSlotSelect;
    }

    void OnDestroy() {
        LevelController.onLevelGain -= OnLevelGain;
    }

    void OnSlotSelect(int slot) {
        for (int i = 0; i < skillLevels.Length; i++) {
            OnLevelGain((LevelSkills)i, 0);
        }
    }

    void OnLevelGain(LevelSkills skill, int level) {
        skillLevels[(int)skill].text = level.ToString();
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        LevelController level = GameController.instance.level;
        levelText.text = LanguageController.instance.Translate(Translations.kLevel) + " " + level.Level;
        rankIcon.sprite = level.RankIcon;
    }
}
