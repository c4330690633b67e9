using UnityEngine;

/// <summary>
/// Emote picker; the sprites are shown above the players' heads (PlayerController.ShowEmote).
/// </summary>
public class UI_Emotes : UI_Panel {

    [SerializeField] Sprite[] emotes;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    public Sprite Emote(int id) {
        return id >= 0 && id < emotes.Length ? emotes[id] : null;
    }

    public void SendEmote(int id) {
        GameController.instance.multiplayer.SendEmote(id);
        Close();
    }
}
