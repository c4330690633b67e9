using System.Collections.Generic;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily gift wheel, opened by SpinController.onShowSpin. Spin raises onSpin, runs a marker round the
/// gifts and lands on a random gift that is not marked "never", then raises onSpinEnd(slot), which
/// pays it. After a spin, watching a rewarded ad (onAdWatch) allows one more. Offered off play (on
/// the menu, no backpack to pay into), the wheel is kept and shown once the hero is in play.
/// </summary>
public class UI_GiftSpin : UI_Panel {

    public delegate void OnSpin();
    public event OnSpin onSpin;
    public delegate void OnSpinEnd(int slot);
    public event OnSpinEnd onSpinEnd;
    public delegate void OnAdWatch();
    public event OnAdWatch onAdWatch;

    [SerializeField] Image[] giftIcons;
    [SerializeField] TextMeshProUGUI[] giftQty;
    [SerializeField] RectTransform marker;
    [SerializeField] TextMeshProUGUI resultText;
    [SerializeField] Button spinButton;
    [SerializeField] Button adButton;

    GiftsSpinnerAsset.GiftSlot[] gifts, offer;
    bool spinning;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    void Start() {
        GameController.instance.spin.onShowSpin += ShowSpin;
    }

    void Update() {
        if (offer != null && GameController.instance.IsPlaying()) ShowSpin(offer);
    }

    public void ShowSpin(GiftsSpinnerAsset.GiftSlot[] gifts) {
        offer = GameController.instance.IsPlaying() ? null : gifts;
        if (offer != null) return;
        this.gifts = gifts;
        for (int i = 0; i < giftIcons.Length; i++) {
            bool used = i < gifts.Length;
            giftIcons[i].gameObject.SetActive(used);
            if (used) {
                giftIcons[i].sprite = gifts[i].gift.ItemSprite;
                giftQty[i].text = gifts[i].Qty > 1 ? gifts[i].Qty.ToString() : string.Empty;
            }
        }
        resultText.text = string.Empty;
        SetButtons(true);
        GameController.instance.sound.PlayGiftMusic();
        Show();
    }

    void SetButtons(bool canSpin) {
        spinButton.interactable = canSpin;
        adButton.gameObject.SetActive(!canSpin && !spinning);
    }

    public void Spin() {
        if (spinning || gifts == null || !spinButton.interactable) return;
        spinning = true;
        SetButtons(false);
        if (onSpin != null) onSpin();
        Timing.RunCoroutine(_Spin(Pick()).CancelWith(gameObject));
    }

    int Pick() {
        List<int> allowed = new List<int>();
        int count = Mathf.Min(gifts.Length, giftIcons.Length);
        for (int i = 0; i < count; i++) {
            if (!gifts[i].Never) allowed.Add(i);
        }
        return allowed.Count == 0 ? 0 : allowed[Random.Range(0, allowed.Count)];
    }

    IEnumerator<float> _Spin(int slot) {
        int count = Mathf.Min(gifts.Length, giftIcons.Length);
        int steps = count * 3 + slot;
        for (int i = 0; i <= steps; i++) {
            marker.position = giftIcons[i % count].transform.position;
            yield return Timing.WaitForSeconds(.05f + .2f * i / steps);
        }
        spinning = false;
        resultText.text = Helpers.ItemTitleString(gifts[slot].gift) + " x" + gifts[slot].Qty;
        SetButtons(false);
        if (onSpinEnd != null) onSpinEnd(slot);
    }

    public void WatchAd() {
        AdMediation.Instance.ShowAd(() => {
            if (onAdWatch != null) onAdWatch();
            SetButtons(true);
        });
    }
}
