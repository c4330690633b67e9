using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill levels (indexed by LevelSkills), the overall level and its rank icon.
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

    void OnDestroy() {
        LevelController.onLevelGain -= OnLevelGain;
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
