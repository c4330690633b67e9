/*
 * Character creation panel that leaves the choice of hair and face to its subscribers. Each button
 * raises an event carrying a callback into this panel. Subscribers pick the next, previous or
 * random asset and invoke the callback, which updates the preview images. Create passes the typed
 * hero name to onCreate. The container object is switched off in Setup and HidePanel and switched
 * on in ShowPanel, alongside the base panel behaviour.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_CharacterCreate : UI_Panel
{
    /// <summary>
    /// Handlers receive a callback rather than returning a value; the preview changes only if a
    /// handler invokes it.
    /// </summary>
    public delegate void OnNextHair(UI_CharacterCreate.SetHairCallback callback);

    public delegate void OnPrevHair(UI_CharacterCreate.SetHairCallback callback);

    public delegate void OnNextFace(UI_CharacterCreate.SetFaceCallback callback);

    public delegate void OnPrevFace(UI_CharacterCreate.SetFaceCallback callback);

    public delegate void OnRandom(UI_CharacterCreate.SetFaceCallback faceCallback, UI_CharacterCreate.SetHairCallback hairCallback);

    public delegate void OnCreate(string name);

    public delegate void SetHairCallback(PlayerAsset.CharacterHair hairAsset);

    public delegate void SetFaceCallback(Sprite sprite);

    [SerializeField]
    private Image hairSprite;
    [SerializeField]
    private Image faceSprite;

    [SerializeField]
    private RectTransform hairRect;

    [SerializeField]
    private RectTransform faceRect;

    [SerializeField]
    private Transform diceSprite;

    [SerializeField]
    private InputField heroName;

    public event UI_CharacterCreate.OnNextHair onNextHair;

    public event UI_CharacterCreate.OnPrevHair onPrevHair;

    public event UI_CharacterCreate.OnNextFace onNextFace;

    public event UI_CharacterCreate.OnPrevFace onPrevFace;

    public event UI_CharacterCreate.OnRandom onRandom;

    public event UI_CharacterCreate.OnCreate onCreate;

    protected override void Setup()
    {
        base.Setup();
        // The container starts inactive, so the panel is hidden until ShowPanel runs.
        this.containerRectTrans.gameObject.SetActive(false);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        // The container is deactivated after the base hide has run.
        this.containerRectTrans.gameObject.SetActive(false);
    }

    protected override void ShowPanel()
    {
        // The container is activated before the base show runs.
        this.containerRectTrans.gameObject.SetActive(true);
        base.ShowPanel();
    }

    public void PrevHair()
    {
        if (this.onPrevHair != null)
        {
            this.onPrevHair(new UI_CharacterCreate.SetHairCallback(this.SetHair));
        }
    }

    public void NextHair()
    {
        if (this.onNextHair != null)
        {
            this.onNextHair(new UI_CharacterCreate.SetHairCallback(this.SetHair));
        }
    }

    public void PrevFace()
    {
        if (this.onPrevFace != null)
        {
            this.onPrevFace(new UI_CharacterCreate.SetFaceCallback(this.SetFace));
        }
    }

    public void NextFace()
    {
        if (this.onNextFace != null)
        {
            this.onNextFace(new UI_CharacterCreate.SetFaceCallback(this.SetFace));
        }
    }

    public void Create()
    {
        if (this.onCreate != null)
        {
            this.onCreate(this.heroName.text);
        }
    }

    public void Random()
    {
        if (this.onRandom != null)
        {
            this.onRandom(new UI_CharacterCreate.SetFaceCallback(this.SetFace), new UI_CharacterCreate.SetHairCallback(this.SetHair));
        }

        // Finishing any running dice tweens first stops repeated clicks from stacking jumps and
        // rotations.
        diceSprite.DOComplete();
        // One jump of power 10 to local position (0, 3), lasting 0.35 seconds.
        diceSprite.DOLocalJump(new Vector2(0.0f, 3f), 10f, 1, 0.35f);
        // Punches the dice 25 degrees on the z axis for 0.25 seconds with vibrato 10.
        diceSprite.DOPunchRotation(new Vector3(0.0f, 0.0f, 25f), 0.25f, 10);
    }

    private void SetHair(PlayerAsset.CharacterHair hairAsset)
    {
        // Position and size come from the hair asset, so each hair style can have its own
        // placement in the preview.
        this.hairSprite.sprite = hairAsset.sprite;
        this.hairRect.anchoredPosition = hairAsset.spritePos;
        this.hairRect.sizeDelta = hairAsset.spriteSize;
    }

    private void SetFace(Sprite face)
    {
        this.faceSprite.sprite = face;
    }
}
