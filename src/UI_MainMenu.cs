using UnityEngine;

/// <summary>
/// Title screen: offline play (through the slot picker), online play, options, rate, more games,
/// quit, and the free-gem ad offer when PromoController has one.
/// </summary>
public class UI_MainMenu : UI_Panel {

    [SerializeField] GameObject freeGemButton;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(Active);
    }

    void Start() {
        freeGemButton.SetActive(false);
        GameController.instance.promo.onHaveFreeMenuGemAd += ShowFreeGem;
    }

    void ShowFreeGem() {
        freeGemButton.SetActive(true);
    }

    public void Play() {
        GameController.instance.sound.PlayClick();
        GameController.instance.hud.ui_CharacterSelect.Show();
    }

    /// <summary>
    /// A player without an account name creates one first; UI_AccountCreate goes on from there.
    /// </summary>
    public void Multiplayer() {
        GameController.instance.sound.PlayClick();
        HudController hud = GameController.instance.hud;
        if (string.IsNullOrEmpty(GameController.instance.multiplayer.AccountID)) {
            hud.ui_AccountCreate.Show();
        } else {
            hud.ui_Multiplayer.Multiplayer();
        }
    }

    public void Options() {
        GameController.instance.hud.ui_Options.Show();
    }

    public void FreeGem() {
        freeGemButton.SetActive(false);
        GameController.instance.promo.ShowMenuFreeGem();
    }

    public void Rate() {
        GameController.instance.Rate();
    }

    public void MoreGames() {
        GameController.instance.MoreGames();
    }

    public void Quit() {
        GameController.instance.Quit();
    }
}
