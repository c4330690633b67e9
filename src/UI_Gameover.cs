using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Death screen with the snapshot TakeScreenShot puts in thumbnail. Respawn goes on in normal mode;
/// in hardcore mode the same button ends the hero and returns to the menu (GameController.Respawn).
/// </summary>
public class UI_Gameover : UI_Panel {

    public Image thumbnail;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI respawnText;
    [SerializeField] TextMeshProUGUI dayText;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public void Gameover(bool hardcore) {
        LanguageController lang = LanguageController.instance;
        title.text = lang.Translate(hardcore ? Translations.kGameOver : Translations.kYouDied);
        respawnText.text = lang.Translate(hardcore ? Translations.kMenu : Translations.kRespawn);
        dayText.text = lang.Translate(Translations.kDayText).Replace("%d", GameController.instance.time.Day.ToString());
        Show();
    }

    public void Respawn() {
        GameController.instance.sound.PlayClick();
        GameController.instance.Respawn();
    }

    public void Menu() {
        GameController.instance.sound.PlayClick();
        GameController.instance.ReturnToMenu();
    }

    public void Share() {
        SocialController.instance.ShareOthers();
    }
}
