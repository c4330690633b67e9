using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading screen shown while a world loads. The bar creeps towards 95 % and fills on Hide.
/// </summary>
public class UI_Loading : UI_Panel {

    [SerializeField] Slider progress;
    [SerializeField] TextMeshProUGUI percent;

    protected override void Setup() {
        useCanvas = true;
        sound = false;
        CanvasOn(false);
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        SetProgress(0);
    }

    public void Hide() {
        SetProgress(1);
        Close();
    }

    public void SetProgress(float value) {
        progress.value = value;
        percent.text = Mathf.RoundToInt(value * 100) + "%";
    }

    void Update() {
        if (Active) {
            SetProgress(Mathf.Lerp(progress.value, .95f, Time.unscaledDeltaTime));
        }
    }
}
