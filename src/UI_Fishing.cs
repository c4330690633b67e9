using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fishing panel: the gem drifts along the line, the bar sinks and each Reel lifts it. While
/// the bar is behind the gem the catch fills, otherwise it drains; full lands the catch, empty
/// loses it. HudController.Reset ends it.
/// </summary>
public class UI_Fishing : UI_Panel {

    [SerializeField] Slider gem;
    [SerializeField] Slider bar;
    [SerializeField] Slider progress;
    [SerializeField] TextMeshProUGUI info;
    [SerializeField] float sink = 0.3f;
    [SerializeField] float lift = 0.15f;
    [SerializeField] float reach = 0.12f;
    [SerializeField] float fill = 0.4f;
    [SerializeField] float drain = 0.25f;
    [SerializeField] float gemSpeed = 0.15f;

    FishingController controller;
    float gemTarget;
    bool playing;

    protected override void Setup() {
        useCanvas = true;
        sound = false;
        CanvasOn(false);
    }

    public void BeginFishing(FishingController controller) {
        this.controller = controller;
        info.text = LanguageController.instance.Translate(Translations.kFishingText);
        gem.value = gemTarget = Random.Range(0.2f, 0.8f);
        bar.value = 0.5f;
        progress.value = 0.3f;
        playing = true;
        Show();
    }

    public void Reel() {
        if (playing) {
            bar.value = Mathf.Min(1f, bar.value + lift);
        }
    }

    void Update() {
        if (!playing) {
            return;
        }
        float dt = Time.deltaTime;
        if (Mathf.Abs(gem.value - gemTarget) < 0.01f) {
            gemTarget = Random.Range(0f, 1f);
        }
        gem.value = Mathf.MoveTowards(gem.value, gemTarget, gemSpeed * dt);
        bar.value = Mathf.Max(0f, bar.value - sink * dt);
        progress.value = Mathf.Clamp01(progress.value + (Mathf.Abs(bar.value - gem.value) <= reach ? fill : -drain) * dt);
        if (progress.value >= 1f || progress.value <= 0f) {
            Finish(progress.value >= 1f);
        }
    }

    void Finish(bool landed) {
        playing = false;
        Close();
        if (controller != null) {
            controller.EndFishing(landed);
        }
    }

    public void EndFishing() {
        if (playing) {
            Finish(false);
        }
        Close();
    }
}
