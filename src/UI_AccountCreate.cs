/*
 * Panel for choosing a multiplayer account id. CreateAccount rejects names shorter than 5
 * characters locally; otherwise it asks the multiplayer service to validate the id and locks the
 * panel. The onAccountValidated callback then closes the panel and opens the multiplayer screen,
 * or reports that the name is taken. In both cases it unlocks the panel.
 */
using UnityEngine;
using TMPro;

public class UI_AccountCreate : UI_Panel
{
    [SerializeField]
    private TMP_InputField input;

    [SerializeField]
    private TextMeshProUGUI createButtonText;

    private void Start()
    {
        // Subscribed in Start, so the panel must have started before a validation result arrives,
        // or that result is missed.
        GameController.instance.multiplayer.onAccountValidated += GameController_instance_multiplayer_onAccountValidated;
        this.CanvasOn(false);
    }

    void GameController_instance_multiplayer_onAccountValidated(bool success)
    {
        if (success)
        {
            this.Close();

            GameController.instance.hud.ui_Multiplayer.Multiplayer();
        }
        else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kAlreadyTaken, true);
        }
        // Re-enables the input that CreateAccount disabled, whichever result comes back.
        this.canvasGroup.interactable = true;
    }

    public void CreateAccount()
    {
        if (input.text.Length < 5)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kTooShort, true);
        }
        else
        {
            GameController.instance.multiplayer.ValidateAccountId(input.text);
            // Disabling interaction prevents a second request while the first is pending.
            this.canvasGroup.interactable = false;
        }
    }
}
