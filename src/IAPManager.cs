/*
 * Wraps Unity IAP for the game's products. On mobile platforms, Awake registers every store ID,
 * and OnInitialized keeps the controller. BuyProduct stores the chosen index and the caller's
 * success and fail callbacks before starting a purchase. ProcessPurchase validates the receipt,
 * then either runs the success callback and sends payment logs to the game log server and
 * AppsFlyer, or grants jewels from restoreJewelCount when no BuyProduct index is stored. Failures
 * from initialization, validation and the store all reach the stored fail callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Members follow productIds order, so (int)StoreProductType.Jewel2 is 1 and selects
    /// "jewel_1_02". A new member needs an entry at the same position in productIds,
    /// restoreJewelCount and strPriceDollar.
    /// </summary>
    public enum StoreProductType
    {
        Jewel1,
        Jewel2,
        Jewel3,
        Jewel4,
        Package_1, // 유인원, 동물(토끼) Sale 1
        Package_2, // 유인원, 동물(고양이) Sale 2
        Package_3, // 유인원, 동물(강아지) Sale 3
        Package_4, // 곡, 보석    Sale 4
        Package_5, // 곡, 보석    Sale 5
        Package_6, // 곡, 보석    Sale 6
        Package_7, // 보석
        PeriodEventChristmas,
        JewelDiscount1,
        JewelDiscount2,
        JewelDiscount3,
        JewelDiscount4,
        Package_Sale_1, //보석 4000원
        Package_Sale_2, //보석 2500원
        Package_Sale_3, //보석 1200원
        Package_Sale_4, //곡 5000원
        Package_Sale_5, //곡 3300원
        Package_Sale_6, //곡 1900원
        Package_Sale_7, //그외 1000원
        JewelDiscount2_1, //보석 1000원
        JewelDiscount2_2, //보석 2100원
        JewelDiscount2_3, //보석 4400원
        JewelDiscount2_4, //보석 9000원
        Package_Sale2_1, //보석 1000원
        Package_Sale2_2, //나머지 1000원
        Package_Sale2_3, //나머지 1000원
        Package_Sale2_4, //나머지 1000원
        Package_Sale2_5, //나머지 1000원
        Package_Sale2_6, //나머지 1000원
        Package_Sale2_7, //나머지 1000원
        AdFree,   //광고제거상품 
        VIPPackage //VIP패키지 
    }

    /// <summary>
    /// Static, so the controller outlives this instance; it stays null until OnInitialized, and
    /// while it is null GetProduct returns null and BuyProduct returns false.
    /// </summary>
    private static IStoreController m_StoreController;
    /// <summary>
    /// Set in OnInitialized and used by RestorePurchases.
    /// </summary>
    private IAppleExtensions m_AppleExtensions;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Holds 36 store-specific IDs; an index into this array is also the key into restoreJewelCount
    /// and strPriceDollar, which have the same length.
    /// </summary>
    private readonly string[] productIds = {
        "jewel_1_01",
        "jewel_1_02",
        "jewel_1_03",
        "jewel_1_04",
        "animalpackage_1",
        "animalpackage_2",
        "animalpackage_3",
        "songpackage_1",
        "songpackage_2",
        "songpackage_3",
        "jewelpackage_1",
        "christmas_pack",
        "jewel_sale_1_01",
        "jewel_sale_1_02",
        "jewel_sale_1_03",
        "jewel_sale_1_04",
        "animalpackage_sale_1",
        "animalpackage_sale_2",
        "animalpackage_sale_3",
        "songpackage_sale_1",
        "songpackage_sale_2",
        "songpackage_sale_3",
        "jewelpackage_sale_1",
        "jewel_sale2_1_01",
        "jewel_sale2_1_02",
        "jewel_sale2_1_03",
        "jewel_sale2_1_04",
        "animalpackage_sale2_1",
        "animalpackage_sale2_2",
        "animalpackage_sale2_3",
        "songpackage_sale2_1",
        "songpackage_sale2_2",
        "songpackage_sale2_3",
        "jewelpackage_sale2_1",
        "ad_free_1",
        "vip_package_1"
    };

    /// <summary>
    /// Jewels passed to IncreaseJewelTemp when ProcessPurchase sees a purchase with no BuyProduct
    /// index. For example, "jewel_1_02" at index 1 passes 2100, and "animalpackage_1" at index 4
    /// passes 0.
    /// </summary>
    public readonly int[] restoreJewelCount = {
        1000,
        2100,
        4400,
        9000,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        1000,
        2100,
        4400,
        9000,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        1000,
        2100,
        4400,
        9000,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        1000
    };

    /// <summary>
    /// Prices as digit strings with no decimal point, sent as the price field of the payment log;
    /// for example, index 0 sends "499".
    /// </summary>
    public readonly string[] strPriceDollar = {
            "499",
            "999",
            "1999",
            "3999",
            "1199",
            "799",
            "599",
            "1199",
            "499",
            "299",
            "499",
            "1199",
            "249",
            "499",
            "999",
            "1999",
            "599",
            "399",
            "299",
            "599",
            "249",
            "149",
            "249",
            "99",
            "199",
            "399",
            "799",
            "249",
            "149",
            "99",
            "249",
            "199",
            "99",
            "99",
            "199",
            "1299"
        };

    /// <summary>
    /// Stays -1 until the first BuyProduct call; ProcessPurchase takes its jewel-grant branch only
    /// while the value is -1.
    /// </summary>
    private int m_selectedStoreIndex = -1;
    private Action<PurchaseEventArgs> actionPurchaseSuccess;
    private Action<PurchaseFailureReason> actionPurchaseFail;

    public override void Awake()
    {
        base.Awake();

        // Off mobile nothing initializes, so the controller stays null and every purchase is
        // refused.
        if (!Application.isMobilePlatform)
            return;

        // Instance of the Unity IAP module
        var module = StandardPurchasingModule.Instance();

        // Our builder to add the Unity IAP module
        var builder = ConfigurationBuilder.Instance(module);

        // configure google play
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        for (int i = 0; i < productIds.Length; i++)
        {
            // Every ID is registered as Consumable, so the store allows each one to be bought
            // repeatedly.
            builder.AddProduct(productIds[i], ProductType.Consumable);
        }

        // Asynchronous: the store answers later through OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);

    }

    public Product GetProduct(int storeIdIndex)
    {
        if (m_StoreController == null)
            return null;

        // A storeIdIndex outside 0 to 35 throws IndexOutOfRangeException before the store is
        // asked.
        return m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]);
    }

    public bool BuyProduct(int storeIdIndex, Action<PurchaseEventArgs> success, Action<PurchaseFailureReason> fail)
    {
        if (m_StoreController == null)
            return false;

        // Stored before InitiatePurchase because the result arrives later through ProcessPurchase
        // or OnPurchaseFailed, and both read these fields.
        m_selectedStoreIndex = storeIdIndex;
        actionPurchaseSuccess = success;
        actionPurchaseFail = fail;

        m_StoreController.InitiatePurchase(m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]));

        // A true result means the purchase was started, not that it succeeded.
        return true;
    }

    public void RestorePurchases()
    {
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            m_AppleExtensions.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // This loop only logs title, price and receipt state for each product; any
                // restored purchase is granted in ProcessPurchase.
                for (int i = 0; i < m_StoreController.products.all.Length; i++)
                {
                    var product = m_StoreController.products.all[i];
                    string txt = string.Format(
                        "{0} - {1} - {2}",
                        product.metadata.localizedTitle,
                        product.metadata.localizedPriceString,
                        product.hasReceipt);
                    Debug.Log(txt);
                }
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        // Logging only: first the full metadata of purchasable items, then the title and price of
        // every product.
        Debug.Log("Available items: " + controller.products.all.Length);
        foreach (var item in controller.products.all)
        {
            Debug.Log("item : " + item);

            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                                          new[]
                    {
                            item.metadata.localizedTitle,
                            item.metadata.localizedDescription,
                            item.metadata.isoCurrencyCode,
                            item.metadata.localizedPrice.ToString(),
                            item.metadata.localizedPriceString
                    }));
            }
        }

        for (int i = 0; i < m_StoreController.products.all.Length; i++)
        {
            var product = m_StoreController.products.all[i];
            string txt = string.Format(
                "{0} - {1}",
                product.metadata.localizedTitle,
                product.metadata.localizedPriceString);
            Debug.Log(txt);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        PurchaseFailureReason failure = PurchaseFailureReason.Unknown;

        // AppNotKnown, and any reason without a case, leave failure as Unknown.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                failure = PurchaseFailureReason.PurchasingUnavailable;
                // Billing disabled!
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                failure = PurchaseFailureReason.ProductUnavailable;
                // No products available for purchase!
                Debug.Log("No products available for purchase!");
                break;
        }

        // Only present if an earlier BuyProduct stored a fail callback; the init reason is passed
        // on as the matching purchase-failure value.
        if (actionPurchaseFail != null)
        {
            actionPurchaseFail(failure);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        // Stays true unless Validate throws IAPSecurityException.
        bool validPurchase = true;

            // Prepare the validator with the secrets we prepared in the Editor
            // obfuscation window.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);

            // Validation checks the receipt against the Google Play and Apple tangle data plus
            // Application.identifier; a receipt that fails these checks throws
            // IAPSecurityException, which is caught below.
            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(e.purchasedProduct.receipt);
                
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException) {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }
        
        if (validPurchase)
        {
            if (actionPurchaseSuccess != null)
            {
                actionPurchaseSuccess(e);
            }

            // With a BuyProduct index, this sends the payment log with that index's product ID and
            // dollar price string, then an AppsFlyer af_purchase event built from the store's own
            // metadata.
            if (m_selectedStoreIndex != -1)
            {
                GameServerLogManager.SendInAppLog(productIds[m_selectedStoreIndex], strPriceDollar[m_selectedStoreIndex], e.purchasedProduct.receipt);

                decimal Revenue = new decimal(0);
                decimal.TryParse(strPriceDollar[m_selectedStoreIndex], out Revenue);

                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                eventValue.Add("af_currency", e.purchasedProduct.metadata.isoCurrencyCode);
                // Uses the store's localized price rather than strPriceDollar.
                eventValue.Add("af_revenue", e.purchasedProduct.metadata.localizedPrice.ToString());
                eventValue.Add("af_quantity", "1");
                eventValue.Add("af_content_id", e.purchasedProduct.definition.id);
                eventValue.Add("af_description", e.purchasedProduct.metadata.localizedDescription);
                AppsFlyer.trackRichEvent("af_purchase", eventValue);
            }
            else
            {
                // With no BuyProduct index, the purchased storeSpecificId is matched against
                // productIds and that index's restoreJewelCount is passed on; an ID that is not in
                // the list grants nothing.
                for (int i = 0; i < productIds.Length; i++)
                {
                    if (e.purchasedProduct.definition.storeSpecificId == productIds[i])
                    {
                        PlayerDataManager.Inst.IncreaseJewelTemp(restoreJewelCount[i]);
                        // Stops at the first match; the IDs are distinct, so at most one grant
                        // happens.
                        break;
                    }
                }
            }
        }
        else
        {
            if (actionPurchaseFail != null)
            {
                // An invalid receipt reports Unknown because validation gives no store reason.
                actionPurchaseFail(PurchaseFailureReason.Unknown);
            }
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Forwards the store's reason unchanged to the fail callback stored by BuyProduct.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + product.definition.id);
        Debug.Log(failureReason);

        if (actionPurchaseFail != null)
        {
            actionPurchaseFail(failureReason);
        }
    }

    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    /// <summary>
    /// Inserts a space after a leading non-digit when a digit follows it. For example, "$4.99"
    /// becomes "$ 4.99", while "4.99", "US$4.99", null and one-character strings come back
    /// unchanged.
    /// </summary>
    public string GetPrettyLocalizedPriceString(string localizedPriceString)
    {
        if (!string.IsNullOrEmpty(localizedPriceString) && localizedPriceString.Length > 1)
        {
            if (localizedPriceString[0] < '0' || localizedPriceString[0] > '9')
            {
                if (localizedPriceString[1] >= '0' && localizedPriceString[1] <= '9')
                {
                    return localizedPriceString[0] + " " + localizedPriceString.Substring(1);
                }
            }
        }

        return localizedPriceString;
    }
}
