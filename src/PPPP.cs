/*
 * Runs the game's in-app purchases through Unity IAP: it registers every product as a consumable,
 * starts the store a second after launch, fills the shop from the initialized product list and
 * validates each purchase receipt before crediting gems or a bundle. Product ids and their amounts
 * are two parallel arrays that share one index, and that index travels through the shop UI, the
 * unlock and the backend report. Each purchase outcome, success or failure, is also posted to a
 * game backend by a coroutine that reads the store receipt. The store controller is static, so a
 * later instance sees an earlier initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

public class PPPP : MonoBehaviour, IStoreListener
{
    public delegate void OnDidInitialized(string amazonId);
    public delegate void OnPackageReady(Product product, string productId, int value);
    public delegate void OnPurchase(string productId);

    [SerializeField]
    private GameObject restoreButton;
    /// <summary>
    /// Static, so every instance shares one store; both this and the extension provider must be set
    /// before any purchase or restore call proceeds.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private ObscuredString amazonUserId;

    // Product identifiers for all products capable of being purchased.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.
    public static string kPackage10 = "psg3_30";
    public static string kPackage50 = "psg3_100";
    public static string kPackage200 = "psg3_200";
    public static string kPackage500 = "psg3_500";
    public static string kPackage2000 = "psg3_1250";
    public static string kPackage10000 = "psg3_3000";
    public static string kPromo = "psg3_promo";
    public static string kBundle = "psg3_bundle";

    /// <summary>
    /// Amounts granted per product, indexed exactly like coins: index 2 ("psg3_200") grants 200,
    /// the promo grants 250 and the bundle 0. Reordering either array without the other credits the
    /// wrong amount.
    /// </summary>
    public static ObscuredInt[] coinsValue = new ObscuredInt[] 
    {
        30,
        100,
        200,
        500,
        1250,
        3000,
        250,
        0
    };


    /// <summary>
    /// Category codes returned in slot 0 of CheckIfProductIdIsGood and switched on in UnlockItem.
    /// </summary>
    private enum IAPTYPE
    {
        Gems,
        Bundle
    }

    private string platform;
    /// <summary>
    /// Numeric platform sent to the backend in _LogIt and used there to choose which receipt fields
    /// to add.
    /// </summary>
    private int platformID;

    /// <summary>
    /// Product ids in the order that fixes each product's index; the same index is passed to the
    /// shop UI, AddPurchase and coinsValue.
    /// </summary>
    private string[] coins = new string[]
    {
        kPackage10,
        kPackage50,
        kPackage200,
        kPackage500,
        kPackage2000,
        kPackage10000,
        kPromo,
        kBundle
    };

    public event OnPackageReady onPackageReady;
    public event OnPurchase onPurchase;
    public event OnDidInitialized onInitialized;

    private ConfigurationBuilder builder;
    private static PPPP _instance = null;
    /// <summary>
    /// Shared across instances because it is static.
    /// </summary>
    private static System.Action<bool> biv;
    
    public static PPPP Instance { get { return _instance; } }

    void Awake ()
    {
        _instance = this;
    }
	// Use this for initialization
	void Start () 
	{
	    // The one-second delay means purchases are refused as not initialized until StartIAPLoad
	    // has run and the store has called back.
	    Invoke("StartIAPLoad", 1f);
	}

    void StartIAPLoad()
    {
        // The builder has to exist before InitializePurchasing runs, since products are added to
        // it and IOSPurchase reads Apple configuration from it later.
        if (builder == null)
        {
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        }

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        // Any platform other than iPhone or Android, including the editor and macOS, is reported
        // as Windows.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "Apple";
            platformID = (int)User.Platform.apple;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
            platformID = (int)User.Platform.android;
        }
        else
        {
            platform = "Windows";
            platformID = (int)User.Platform.windows;
        }
    }

    public void InitializePurchasing ()
    {
        // Calling this again after the store is ready adds nothing, so products are registered at
        // most once per successful initialization.
        if (IsInitialized())
        {
            return;
        }

        for (int i = 0; i < coins.Length; i++)
        {
            builder.AddProduct(coins[i], ProductType.Consumable);
        }

        // Then build dem.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                // An id the store does not know yields a null product and is logged, not thrown.
                if (product != null && product.availableToPurchase)
                {
                    string info = string.Format("Purchasing product asychronously: '{0}'", product.definition.id);
                    MyAnalytics.LogClick(info, "Purchase");
                    // The outcome arrives later at ProcessPurchase or OnPurchaseFailed, not here.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    MyAnalytics.LogFail("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase", "IAP");
                }
            }
            else
            {
                MyAnalytics.LogFail("BuyProductID FAIL. Not initialized.", "IAP");
            }
        }
        catch (Exception e)
        {
            MyAnalytics.LogFail("BuyProductID: FAIL. Exception during purchase. " + e, "IAP");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            MyAnalytics.LogFail("RestorePurchases FAIL. Not initialized.", "IAP");
            return;
        }

        // Restoring only runs on Apple platforms; everywhere else it just logs a failure.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
            });
        }
        else
        {
            MyAnalytics.LogFail("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform, "IAP");
        }
    }

    void SetupPackages()
    {
        for (int i = 0; i < coins.Length; i++)
        {
            // Runs only after OnInitialized has set the controller; a product the store did not
            // return is passed on as null.
            Product p = m_StoreController.products.WithID(coins[i]); 

            // The promo gets no shop entry, but onPackageReady still fires for every product,
            // promo and bundle included.
            if (coins[i] != kPromo)
            {
                GameController.instance.hud.ui_Purchase.InitIAP(p, coins[i], i);
            }

            if (onPackageReady != null)
            {
                onPackageReady(p, coins[i], coinsValue[i]);
            }
        }
    }



    //
    // --- IStoreListener
    //
    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // The Amazon user id is read before listeners are told, so onInitialized always receives
        // it before the shop is filled.
        amazonUserId = extensions.GetExtension<IAmazonExtensions>().amazonUserId;

        if (onInitialized != null)
        {
            onInitialized(amazonUserId);
        }

        SetupPackages();
    }


    public void OnInitializeFailed (InitializationFailureReason error)
    {
        MyAnalytics.LogFail("OnInitializeFailed InitializationFailureReason:" + error, "IAP");
    }

    PurchaseProcessingResult WindowsPurchase(PurchaseEventArgs args)
    {
        int[] info = CheckIfProductIdIsGood(args.purchasedProduct.definition.id);
        // Slot 0 is -1 only when the id matches none of the known products, so unknown ids are
        // neither credited nor logged.
        if (info[0] > -1)
        {
            Product p = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
            UnlockItem(info[0], info[1], args.purchasedProduct.definition.id);
            MyAnalytics.LogTransaction(p.metadata.isoCurrencyCode, p.metadata.localizedPriceString, args.purchasedProduct.definition.id, platform);
        }

        return PurchaseProcessingResult.Complete;
    }

    void AndroidPurchase(IPurchaseReceipt productReceipt, string productId, Product product)
    {
        GooglePlayReceipt googleReceipt = productReceipt as GooglePlayReceipt;
        if (googleReceipt != null)
        {
            // An ordinal mismatch between the receipt's package and this app's bundle identifier
            // rejects the purchase; the failure report starts before the throw because
            // StartCoroutine runs the coroutine up to its first yield at once.
            if (!String.Equals(googleReceipt.packageName, Application.bundleIdentifier, StringComparison.Ordinal))
            {
                MyAnalytics.LogFail("FAKE PURCHASE:" + googleReceipt.packageName, "IAP");
                StartCoroutine(_LogIt(product, 0));
                throw new IAPSecurityException();
            }

            // The id is taken from the validated Google receipt, while the unlock is recorded
            // under the caller's productId.
            int[] info = CheckIfProductIdIsGood(googleReceipt.productID);
            if (info[0] > -1)
            {
                UnlockItem(info[0], info[1], productId);
                StartCoroutine(_LogIt(product, 1));
            }
            else
            {
                // failed
                MyAnalytics.LogFail("Invalid Receipt:" + googleReceipt.productID, "IAP");
                StartCoroutine(_LogIt(product, 0));
                throw new IAPSecurityException();
            }
        }
        else
        {
            // A receipt that is not a Google Play receipt is treated as forged.
            MyAnalytics.LogFail("FAKE PURCHASE:" + productId, "IAP");
            StartCoroutine(_LogIt(product, 0));
            throw new IAPSecurityException();
        }
    }

    void IOSPurchase(IPurchaseReceipt productReceipt, string productId, Product product)
    {
        IAppleConfiguration apple = builder.Configure<IAppleConfiguration>();
        byte[] receiptData = System.Convert.FromBase64String(apple.appReceipt);
        // Validates the app's Apple receipt as a whole, so every in-app purchase it holds is
        // walked below, not only the current one.
        AppleReceipt receipt = new AppleValidator(AppleTangle.Data()).Validate(receiptData);

        if (receipt.bundleID != Application.bundleIdentifier)
        {
            MyAnalytics.LogFail("FAKE PURCHASE:" + receipt.bundleID, "IAP");
            StartCoroutine(_LogIt(product, 0));
            throw new IAPSecurityException();
        }

        foreach (AppleInAppPurchaseReceipt r in receipt.inAppPurchaseReceipts)
        {
            int[] info = CheckIfProductIdIsGood(r.productID);
            if (info[0] > -1)
            {
                UnlockItem(info[0], info[1], productId);
                StartCoroutine(_LogIt(product, 1));
            }
            else
            {
                // failed
                MyAnalytics.LogFail("Invalid Receipt:" + r.productID, "IAP");
                StartCoroutine(_LogIt(product, 0));
            }
        }
    }

    /// <summary>
    /// Posts one purchase outcome to the backend, where success is 1 or 0. The receipt is read as a
    /// JSON wrapper whose Payload is itself JSON holding a "json" string; a wrapper that does not
    /// parse throws before any request is made.
    /// </summary>
    IEnumerator _LogIt(Product product, int success)
    {

        string receipt = product.receipt;
        Dictionary<string, object> wrapper = Json.Deserialize(receipt) as Dictionary<string, object>;
        if (null == wrapper)
        {
            throw new InvalidReceiptDataException();
        }

        string payload = (string) wrapper["Payload"];
        Dictionary<string, object> details = Json.Deserialize(payload) as Dictionary<string, object>;
        string json = (string)details["json"];
        string transId = product.transactionID;

        int[] aaa = CheckIfProductIdIsGood(product.definition.id);

        string url = "https://game-backend.example/app/PSG3/psg3validation.php";
        WWWForm form = new WWWForm();
        // Falls back to GUID when the player has no UID yet.
        string _uid = (GameController.instance.UID.Length > 0) ? GameController.instance.UID : GameController.instance.GUID;
        form.AddField("uid", _uid);
        // Sends the amount for the product's index, so it needs an id that CheckIfProductIdIsGood
        // recognizes.
        form.AddField("val", (int)coinsValue[aaa[1]]);
        form.AddField("plat", platformID);
        form.AddField("succ", success);
        // A checksum that ties the request to this uid: MD5 of the uid joined with a fixed salt
        // string.
        form.AddField("ss", Helpers.Md5Sum(_uid + "VALIDATION_SALT_PLACEHOLDER"));
        form.AddField("pack", product.definition.id);
        

        if (platformID == (int)User.Platform.android)
        {
            Dictionary<string, object> jsonPayload = Json.Deserialize(json) as Dictionary<string, object>;
            // For Android, when the store JSON carries an orderId, the purchase token replaces the
            // transaction id and the order id is sent as well.
            if (jsonPayload.ContainsKey("orderId"))
            {
                transId = (string) jsonPayload["purchaseToken"];
                form.AddField("oid", (string)jsonPayload["orderId"]);
            }
        }
        else if(platformID == (int)User.Platform.apple)
        {
            form.AddField("payload", payload);
        }

        form.AddField("trans", transId);
       

        WWW hs_get = new WWW(url, form);
        // Waits for the request to finish; an error is only logged and nothing is retried.
        yield return hs_get;
        if (hs_get.error != null)
        {
            MyAnalytics.LogFail(hs_get.error, "IAP");
            yield return null;
        }
    }

    // inherited method
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Checks the receipt against the Google Play and Apple tangle data and this app's bundle
        // identifier; Validate throws when the receipt does not pass.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
     
        string info = string.Empty;
        try
        {
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                // Kept outside the loop so later log lines name the receipt being handled.
                info = productReceipt.productID;
                int[] p = CheckIfProductIdIsGood(info);
                if (p[0] > -1)
                {
                    AndroidPurchase(productReceipt, info, args.purchasedProduct);
                }
                else
                {
                    MyAnalytics.LogFail("FAKE PURCHASE:" + info, "IAP");
                    StartCoroutine(_LogIt(args.purchasedProduct, 0));
                    // Throwing here skips the transaction log for this receipt and lands in the
                    // IAPSecurityException handler below.
                    throw new IAPSecurityException();
                }

                Product product = m_StoreController.products.WithID(info);
                MyAnalytics.LogTransaction(product.metadata.isoCurrencyCode, product.metadata.localizedPriceString, info, platform);
            }
        }
        catch (IAPSecurityException)
        {
            // failed
            MyAnalytics.LogFail("Invalid Receipt:" + args.purchasedProduct.definition.id, "IAP");
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            // Every path returns Complete, so the store closes the transaction even when nothing
            // was granted, and it is not delivered again.
            return PurchaseProcessingResult.Complete;
        }
        catch (Exception e)
        {
            // failed
            MyAnalytics.LogFail("Invalid Validation: " + e + " ID:" + args.purchasedProduct.transactionID, "IAP");
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            return PurchaseProcessingResult.Complete;
        }

        return PurchaseProcessingResult.Complete;
    }


    public int CoinsValue(int id)
    {
        // No range check: id must lie within 0 to 7, the length of coinsValue.
        return coinsValue[id];
    }

    void UnlockItem(int category, int id, string productId)
    {
        switch ((IAPTYPE)category)
        {
            case IAPTYPE.Gems:
                // Gems credit the amount stored at the product's index, for example 1250 for
                // "psg3_1250" at index 4.
                GameController.instance.diamond.AddDiamond(coinsValue[id]);
                GameController.instance.sound.PlaySfx(Sfx.purchase);
                GameController.instance.diamond.AddPurchase(id);

                if (onPurchase != null)
                {
                    onPurchase(productId);
                }
                break;
            case IAPTYPE.Bundle:
                // Bundles go to the bundle sale controller instead of the diamond count; both
                // branches still record the purchase index and raise onPurchase.
                BundleSaleController.instance.BundlePurchased(id);
                GameController.instance.sound.PlaySfx(Sfx.purchase);
                GameController.instance.diamond.AddPurchase(id);
                if (onPurchase != null)
                {
                    onPurchase(productId);
                }
                break;

        }

        if (coins[id] == kPromo)
        {
            return;
        }



    }

    /// <summary>
    /// Returns {category, index}, both -1 for an unknown id. Example: "psg3_500" matches coins[3]
    /// and gives {0 (Gems), 3}. Comparison is ordinal, so case must match exactly.
    /// </summary>
    int[] CheckIfProductIdIsGood(string productId)
    {
        int[] ids = new int[2] { -1, -1};

        if (ids[0] == -1)
        {
            for (int i = 0; i < coins.Length; i++)
            {
                // The bundle test does not depend on i, so a bundle id is recognized on the loop's
                // first pass.
                if (String.Equals(productId, kBundle, StringComparison.Ordinal))
                {
                    ids[0] = (int)IAPTYPE.Bundle;
                    ids[1] = i;
                    break;
                }
                else if (String.Equals(productId, coins[i], StringComparison.Ordinal))
                {
                    ids[0] = (int)IAPTYPE.Gems;
                    ids[1] = i;
                    break;
                }
            }
        }

        return ids;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        MyAnalytics.LogFail("OnPurchaseFailed " + product.definition.id + " FailReason: " + failureReason, "IAP");
    }
}
