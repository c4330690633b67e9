/*
 * Shows a pooled text message, fades it out and returns it to its pool. A legacy Text or a
 * TextMeshPro label may be assigned. Show and ShowScale set the text, reset the colour and start a
 * MEC coroutine that calls Hide after a delay. Hide fades the label over half a second, and its
 * OnComplete runs Remove, which resets the scale and hands the object back to FastPoolManager
 * through poolId.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_MessageItem : MonoBehaviour {
	public int poolId;
	public Text text;
	public TextMeshProUGUI TMPText;
	Transform myTransform;
	/// <summary>
	/// Captured once in Awake so that each reuse can restore full opacity after an earlier fade.
	/// When both labels are set, only text's colour is kept.
	/// </summary>
	Color baseColor;

	void Awake () {
        if (text != null) {
            baseColor = text.color;
        }else if(TMPText != null) {
            baseColor = TMPText.color;
        }
		myTransform = transform;
	}

	public void Show(string txt){
		// The last sibling draws on top, so the newest message covers older ones under the same
		// parent.
		myTransform.SetAsLastSibling();
        if (text != null) {
            text.color = baseColor;
            text.text = txt;
        }
        if (TMPText != null) {
            TMPText.color = baseColor;
            TMPText.text = txt;
        }
        Timing.RunCoroutine(RemoveIn(3));
	}
	public void ShowScale(string txt){
		myTransform.SetAsLastSibling();
        if (text != null) {
            text.color = baseColor;
            text.text = txt;
        }
        if (TMPText != null) {
            TMPText.color = baseColor;
            TMPText.text = txt;
        }
		// Scale tweens to 3 over 0.35 s, and removal starts after 0.5 s, so the fade runs at the
		// enlarged size. Remove puts the scale back to one before pooling.
		myTransform.DOScale(3, .35f);
        Timing.RunCoroutine(RemoveIn(.5f));
	}

	IEnumerator<float> RemoveIn(float sec = 3){
		yield return Timing.WaitForSeconds(sec);
        Hide();
	}

    void Hide() {
        if (text != null) {
            text.DOFade(0, 0.5f).OnComplete(Remove);
        }
        if (TMPText != null) {
            TMPText.DOFade(0, 0.5f).OnComplete(Remove);
        }
    }

	void Remove(){
		myTransform.localScale = Vector2.one;
		FastPoolManager.GetPool(poolId).FastDestroy(gameObject);
	}
	/// <summary>
	/// Killing tweens on disable stops a fade that is still running from calling Remove later.
	/// </summary>
	void OnDisable(){
        if (text != null) {
            text.DOKill();
        }
        if (TMPText != null) {
            TMPText.DOKill();
        }
    }
}
