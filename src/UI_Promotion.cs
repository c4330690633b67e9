/*
 * Shows and hides the HUD's promotion widgets: an ad-chest button, a free-gems button, an upsell
 * offer and a bundle offer. Awake caches the button GameObjects and hides everything. Start then
 * subscribes to the game controller's promo and network events and to PPPP's purchase event, and
 * those events turn the widgets on or off. A button click logs analytics, hides its button and
 * raises this class's matching event, or buys the upsell product remembered in productId. Awake
 * must run before any handler, because the Show helpers use the GameObjects cached there.
 */
using Mad2D;
using MovementEffects;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class UI_Promotion : MonoBehaviour
{
    public delegate void OnAdChestClick();
    public delegate void OnFreeGemClick();
    public delegate void OnAdChestExpired();
    public delegate void OnFreeGemExpired();

    public event OnAdChestClick onAdChestClick;
    public event OnFreeGemClick onFreeGemClick;
    public event OnAdChestExpired onAdChestExpired;
    public event OnFreeGemExpired onFreeGemExpired;

    /// <summary>
    /// The click handlers pass these tags to Timing.KillCoroutines to stop coroutines running under
    /// them.
    /// </summary>
    private const string chestTag = "chestTag";
    private const string gemsTag = "gemsTag";

    [SerializeField] private CanvasGroup adChestButton;
    [SerializeField] private CanvasGroup gemsButton;
    private GameObject adChestGO;
    private GameObject gemsGO;

    [SerializeField] private GameObject upsellGO;
    [SerializeField] private GameObject bundleGO;
    [SerializeField] private TextMeshProUGUI upsellGems;
    [SerializeField] private TextMeshProUGUI upsellPrice;
    [SerializeField] private TextMeshProUGUI upsellTime;

    /// <summary>
    /// Holds the id of the upsell product from the last onHaveUpsell. It is empty until then, and
    /// while it is empty PurchaseUpsell buys nothing. A purchase with this id hides the upsell
    /// offer.
    /// </summary>
    private string productId = string.Empty;

    private void Awake()
    {
        adChestGO = adChestButton.gameObject;
        gemsGO = gemsButton.gameObject;
        upsellGO.SetActive(false);
        ShowAdChestButton(false);
        ShowFreeGemsButton(false);
        bundleGO.SetActive(false);
    }

    private void Start()
    {
        GameController.instance.promo.onHaveAdChestAd += GameController_instance_promo_onHaveAdChestAd;
        GameController.instance.promo.onHaveFreeGemAd += GameController_instance_promo_onHaveFreeGemAd;
        GameController.instance.networkController.onConnected += GameController_instance_networkController_onConnected;
        GameController.instance.promo.onHaveUpsell += GameController_instance_promo_onHaveUpsell;
        GameController.instance.promo.onHaveBundle += GameController_instance_promo_onHaveBundle;
        PPPP.Instance.onPurchase += PPPP_Instance_onPurchase;
    }

    private void GameController_instance_promo_onHaveBundle()
    {
        bundleGO.SetActive(true);
    }

    /// <summary>
    /// Runs two independent checks. A purchase matching the remembered upsell id hides the upsell
    /// offer. A bundle purchase hides the bundle only when the extra GameController flag is also
    /// set; otherwise the bundle stays visible.
    /// </summary>
    private void PPPP_Instance_onPurchase(string productId)
    {
        if (productId == this.productId)
        {
            upsellGO.SetActive(false);
        }

        if (productId == PPPP.kBundle && GameController.instance.AMAZON)
        {
            bundleGO.SetActive(false);
        }

    }

    /// <summary>
    /// Remembers the product id for PurchaseUpsell, then fills in the offer. The gem count and time
    /// left go through Helpers formatting, and the price is the store's localized string. A later
    /// call replaces the earlier offer.
    /// </summary>
    private void GameController_instance_promo_onHaveUpsell(Product product, int gemValue, double hourLeft)
    {
        productId = product.definition.id;
        upsellGO.SetActive(true);
        upsellGems.text = Helpers.GemText(gemValue);
        upsellPrice.text = product.metadata.localizedPriceString;
        upsellTime.text = Helpers.TimeRemaining(hourLeft);
    }

    /// <summary>
    /// Any connection, whatever the master flag, hides both ad buttons. They come back only when
    /// the promo raises its ad events again.
    /// </summary>
    private void GameController_instance_networkController_onConnected(bool master)
    {
        ShowFreeGemsButton(false);
        ShowAdChestButton(false);
    }

    private void GameController_instance_promo_onHaveFreeGemAd()
    {
        ShowFreeGemsButton(true);
    }

    /// <summary>
    /// Waits secs seconds on the Timing scheduler, then hides the button.
    /// </summary>
    private IEnumerator<float> _HideFreeGemsIn(float secs)
    {
        yield return Timing.WaitForSeconds(secs);
        ShowFreeGemsButton(false);
    }

    private void GameController_instance_promo_onHaveAdChestAd()
    {
        ShowAdChestButton(true);
    }

    private IEnumerator<float> _HideAdChestIn(float secs)
    {
        yield return Timing.WaitForSeconds(secs);
        ShowAdChestButton(false);
    }

    /// <summary>
    /// Stops coroutines under chestTag so a pending timed hide cannot act after the click. It then
    /// hides the button and raises onAdChestClick if anyone listens.
    /// </summary>
    public void AdChestClick()
    {
        MyAnalytics.LogClick("AdChest", "Click");

        Timing.KillCoroutines(chestTag);
        ShowAdChestButton(false);
        if (onAdChestClick != null)
            onAdChestClick();

        
    }

    /// <summary>
    /// Follows the same sequence as AdChestClick, using gemsTag and onFreeGemClick.
    /// </summary>
    public void FreeGemClick()
    {
        MyAnalytics.LogClick("AdGem", "Click");

        Timing.KillCoroutines(gemsTag);
        ShowFreeGemsButton(false);
        if (onFreeGemClick != null)
            onFreeGemClick();
    }

    public void PurchaseUpsell()
    {
        MyAnalytics.LogClick("Upsell", "Click");

        GameController.instance.sound.PlayClick();

        // If no upsell has been announced yet, the click only logs and plays the sound.
        if (productId != string.Empty)
        {
           
            
            PPPP.Instance.BuyProductID(productId);
            
        }
        

        
    }

    /// <summary>
    /// Sets alpha, raycast blocking and the GameObject together, so a hidden button is invisible
    /// and cannot take clicks.
    /// </summary>
    private void ShowAdChestButton(bool show)
    {
        if (show)
        {
            adChestButton.alpha = 1;
            adChestButton.blocksRaycasts = true;
            adChestGO.SetActive(true);
        }
        else
        {
            adChestButton.alpha = 0;
            adChestButton.blocksRaycasts = false;
            adChestGO.SetActive(false);
        }
    }

    private void ShowFreeGemsButton(bool show)
    {
        if (show)
        {
            gemsButton.alpha = 1;
            gemsButton.blocksRaycasts = true;
            gemsGO.SetActive(true);
        }
        else
        {
            gemsButton.alpha = 0;
            gemsButton.blocksRaycasts = false;
            gemsGO.SetActive(false);
        }
    }
}
