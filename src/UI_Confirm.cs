/*
 * A single reusable yes/no dialog. ShowConfirm stores the callbacks and labels, shows or hides
 * each button, and opens the panel. The Yes and No buttons both go through Answer.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no question. The answer closes the panel, runs that answer's action, then onDone.
/// </summary>
public class UI_Confirm : UI_Panel {

    [SerializeField] TextMeshProUGUI message;
    [SerializeField] Button yesButton;
    [SerializeField] Button noButton;
    [SerializeField] TextMeshProUGUI yesText;
    [SerializeField] TextMeshProUGUI noText;

    Action onYes, onNo, onDone;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    /// <summary>
    /// Either button can be hidden with showYes or showNo, which gives a one-button message.
    /// </summary>
    public void ShowConfirm(string text, Action onYes, string yesLabel, Action onNo, string noLabel, Action onDone = null, bool showYes = true, bool showNo = true) {
        this.onYes = onYes;
        this.onNo = onNo;
        this.onDone = onDone;
        message.text = text;
        yesText.text = yesLabel;
        noText.text = noLabel;
        yesButton.gameObject.SetActive(showYes);
        noButton.gameObject.SetActive(showNo);
        Show();
    }

    /// <summary>
    /// Asks a Translations key with Yes/Cancel; only Yes acts.
    /// </summary>
    public void Ask(string key, Action onYes) {
        GameController.instance.sound.PlayClick();
        LanguageController lang = LanguageController.instance;
        ShowConfirm(lang.Translate(key), onYes, lang.Translate(Translations.kYes), null, lang.Translate(Translations.kCancel));
    }

    public void Yes() {
        Answer(onYes);
    }

    public void No() {
        Answer(onNo);
    }

    void Answer(Action action) {
        // onDone is copied before all three callbacks are cleared. Clearing first makes a second
        // press do nothing, and lets an action open a new confirmation without its fresh callbacks
        // being wiped. The order is: close, then the chosen action, then onDone.
        Action done = onDone;
        onYes = onNo = onDone = null;
        Close();
        if (action != null) action();
        if (done != null) done();
    }
}
