/*
 * Opens the device's mail client through a mailto link. The subject is a localized support title,
 * and the body is a localized text followed by the player's UID, account id, GUID and build
 * version. A lazily found singleton makes it reachable from other code.
 */
using System;
using UnityEngine;

/// <summary>
/// Options actions that are not panel state: the support mail, opened with the account ids in
/// its body.
/// </summary>
public class OptionsController : MonoBehaviour {

    private static OptionsController _instance;

    public static OptionsController instance {
        get {
            // If Awake has not run yet, the instance is looked up in the scene, which gives null
            // when there is none.
            if (_instance == null) {
                _instance = FindObjectOfType<OptionsController>();
            }
            return _instance;
        }
    }

    [SerializeField]
    private string supportAddress = "support@talvoria.example";

    void Awake() {
        // The first instance to wake keeps the slot, and later ones do not replace it.
        if (_instance == null) {
            _instance = this;
        }
    }

    public void SupportEmail() {
        GameController gc = GameController.instance;
        string subject = LanguageController.instance.Translate(Translations.kAccountSupport);
        string body = LanguageController.instance.Translate(Translations.kAccountSupport2)
            + "UID: " + gc.UID + "\nAID: " + gc.multiplayer.AccountID + "\nGUID: " + gc.GUID
            + "\nVersion: " + (string)Definitions.AppBuildVersion;
        // Subject and body are percent-escaped, so spaces and the newlines between the id lines
        // survive inside the URL.
        Application.OpenURL("mailto:" + supportAddress + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
    }
}
