using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Chat: the last lines received or sent, an input field and Send. In a room, sending goes to the
/// other players through MultiplayerController.SendChat; in the lobby, to the lobby channel (or
/// "@name text" privately) through LobbyChatController, whose messages come back here.
/// </summary>
public class UI_Chat : UI_Panel {

    [SerializeField] TMP_InputField input;
    [SerializeField] TextMeshProUGUI log;
    [SerializeField] int maxLines = 8;

    List<string> lines = new List<string>();

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    void Start() {
        GameController.instance.networkController.onDisconnected += Close;
        LobbyChatController.instance.onChatReceived += (from, text, priv) => ReceivedText(from + (priv ? " (private): " : ": ") + text);
    }

    public void ReceivedText(string text) {
        lines.Add(text);
        if (lines.Count > maxLines) lines.RemoveAt(0);
        log.text = string.Join("\n", lines.ToArray());
    }

    public void Send() {
        string text = input.text.Trim();
        if (text.Length == 0) return;
        input.text = string.Empty;
        if (!GameController.instance.multiplayer.inRoom) {
            LobbyChatController.instance.SendChat(text);
            return;
        }
        text = GameController.instance.charCreator.CharName + ": " + text;
        GameController.instance.multiplayer.SendChat(text);
        ReceivedText(text);
    }

    public void ClearChat() {
        lines.Clear();
        log.text = string.Empty;
    }

    public void ToggleChat() {
        TogglePanel();
        GameController.instance.hud.ui_Message.Show(Active ? Translations.kChatOn : Translations.kChatOff, true);
    }
}
