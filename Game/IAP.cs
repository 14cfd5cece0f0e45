/*
 * Sells gold packs through a native carrier billing plugin and tracks each purchase through a
 * small state machine that UI code polls. Static tables indexed by PurchaseID hold each product's
 * SKU, purchase type and price string, and Purchase2ID maps a SKU back to that index. A purchase
 * starts in RequestBuy, which only proceeds when purchaseState is NONE. The plugin's reply arrives
 * in OnAPICallBack, which sets PURCHASE_COMPLETE or PURCHASE_FAILED, credits the save data and
 * reports the payment to Umeng analytics. Callers wait for PurchaseFinished, read purchaseState,
 * then call ProcessPurchase to return to NONE before the next purchase; OnVGP runs that whole
 * sequence as a coroutine.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class IAP : MonoBehaviour
{
    public enum PurchaseID
    {
        GOLD_2X,
        GOLD_01,
        GOLD_02,
        GOLD_03,
        GOLD_04,
        GOLD_05,
        GOLD_2X_CONSUMABLE,
        COUNT
    };

    public enum PurchaseType
    {
        MANAGED,
        COUSUMABLE,
        AUTO_CONSUMABLE
    };

    public class ProductData
    {
        // the product name
        public string name;
        // the product description, localized
        public string description;
        // the product price, localized
        public string price;
        public string priceValue;

        public ProductData() { }

		public ProductData(string _name, string _description, string _price, string _priceValue)
        {
            name = _name;
            description = _description;
            price = _price;
            priceValue = _priceValue;
        }
    }

    public static IAP instance = null;


    /// <summary>
    /// SKU per PurchaseID, in enum order; the first and last entries share the same code.
    /// </summary>
    public static string[] purchaseSku = new string[] 
        {
            "5075874", "5075869", "5075870", "5075871", "5075872", "5075873", "5075874"
        };

	/// <summary>
	/// Purchase type per PurchaseID, in enum order; only the first entry is MANAGED, which changes
	/// how TrackUmengPayment reports it.
	/// </summary>
	public static PurchaseType[] purchaseType = new PurchaseType[]
	{
		PurchaseType.MANAGED,
		PurchaseType.AUTO_CONSUMABLE,
		PurchaseType.AUTO_CONSUMABLE,
		PurchaseType.AUTO_CONSUMABLE,
		PurchaseType.AUTO_CONSUMABLE,
		PurchaseType.AUTO_CONSUMABLE,
		PurchaseType.AUTO_CONSUMABLE,
    };


	/// <summary>
	/// Price per PurchaseID as a plain number string; it is shown through the localized price
	/// format and parsed with int.Parse and float.TryParse for analytics.
	/// </summary>
	public static string[] purchasePrice = new string[]
	{
		"30",
		"1",
		"5",
		"10",
		"20",
		"30",
        "30"
	};


	/// <summary>
	/// Linear search that returns the first index whose SKU matches, or -1 when nothing matches.
	/// </summary>
	private static int Purchase2ID(string purchaseName)
    {
        for (int a = 0; a < purchaseSku.Length; ++a)
        {
            if (purchaseSku[a] == purchaseName)
                return a;
        }
        return -1;
    }


    public string GetLastError()
    {
        return lastError;
    }

    public void SetLastError(string error)
    {
        lastError = error;
    }

    
    void Awake()
    {
        // Blanking the first SKU means a lookup of the shared code now finds the last entry,
        // GOLD_2X_CONSUMABLE, rather than GOLD_2X.
        purchaseSku[0] = string.Empty;
        instance = this;
    }

	string lastError = string.Empty;

    /// <summary>
    /// Alphabet for ComputeRandomString: 62 letters and digits.
    /// </summary>
    static string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    static int payloadLength = 15;


    /// <summary>
    /// Lifecycle of the plugin connection; only INITIALIZED makes StateReady and Ready return true.
    /// </summary>
    public enum State
    {
        UNINITIALIZED,
        INITIALIZING,
        INITIALIZED,
        INIT_FAILED,
        DESTROYED,
        // Other names Shop.UpdateIAPState uses for the states above.
        PURCHASING = INITIALIZING,
        ALLOWED = INITIALIZED,
        FAILED = INIT_FAILED,
        UNAVAILABLE = UNINITIALIZED,
        UNALLOWED = DESTROYED,
    }
    public State state;


    public enum RestoreState
    {
        RESTORE_NONE,
        RESTORING,
        RESTORE_OK,
        RESTORE_ERROR,
    };
    /// <summary>
    /// Shared by all instances; restore has no real store work here, so it only moves between NONE
    /// and a finished state.
    /// </summary>
    public static RestoreState restoreState = RestoreState.RESTORE_NONE;

    public static string lastRestoreError = string.Empty;


    public enum PurchaseState
    {
        NONE,
        PURCHASING,
        PURCHASE_COMPLETE,
        PURCHASE_FAILED,
        FAILED = PURCHASE_FAILED
    };
    /// <summary>
    /// Gate for RequestBuy: a purchase can start only from NONE, and ProcessPurchase is the only
    /// method that resets it.
    /// </summary>
    public PurchaseState purchaseState = PurchaseState.NONE;

    private enum PurchaseEnabledState
    {
        UNKNOWN,
        ENABLED,
        DISABLED
    }

    public void OnEnable()
    {

    }


    /// <summary>
    /// Resets the purchase state on every call, but hooks the plugin callback only from
    /// UNINITIALIZED or INIT_FAILED. A DESTROYED instance stays destroyed, and a second call on a
    /// ready instance does not subscribe twice.
    /// </summary>
    public void Init()
    {
        purchaseState = PurchaseState.NONE;

		if (state == State.UNINITIALIZED || state == State.INIT_FAILED)
		{
			Debug.Log("\nIAP Create");
            UnisocialNativeBindingCM.ForceInstance();

            // add our callback handler
            if (UnisocialNativeBindingCM.instance != null)
            {
				UnisocialNativeBindingCM.instance.OnEGameCallBack += new UnisocialNativeBindingCM.EGameCallBack(this.OnAPICallBack);
            }

			// Marked ready as soon as the handler is attached; no reply from the plugin is
			// awaited.
			state = State.INITIALIZED;
		}
        
    }

    public void Destroy()
    {
        if (state != State.DESTROYED)
        {
            state = State.DESTROYED;

            // remove our callback handler
            if (UnisocialNativeBindingCM.instance != null)
            {
                // Removal works with a fresh delegate because delegates compare equal when they
                // have the same target and method.
                UnisocialNativeBindingCM.instance.OnEGameCallBack -= new UnisocialNativeBindingCM.EGameCallBack(this.OnAPICallBack);
            }
        }
    }

    public void RequestBuy(PurchaseID id)
    {
        RequestBuy(id, 1);
    }

    public void RequestBuy(PurchaseID id, int amount)
    {
        // The enum value indexes purchaseSku directly; COUNT has no entry.
        RequestBuy(purchaseSku[(int)id], amount);
    }

    public void RequestBuy(string purchaseID, int amount)
    {

        // Requests made while another purchase is pending or unacknowledged are ignored without
        // any feedback.
        if (purchaseState == PurchaseState.NONE)
        {
            purchaseState = PurchaseState.PURCHASING;

		    ProductData productData = GetProductData(purchaseID);

		    // A new random payload is generated and saved for each attempt; the localized
		    // description is passed through to the native purchase screen.
		    UnisocialNativeBindingCM.instance.EGameBuyProduct(purchaseID, productData.description, ComputePayload(true));
        }
    }

    public static void RestoreCompletedTransactions()
    {
        //don't need it
        restoreState = RestoreState.RESTORE_OK;
    }

    public static void ShowStore()
    {
        //don't need it
    }

    /// <summary>
    /// Builds display data from the gold table entry at the SKU's index, or returns null when that
    /// table has no entry. For example, the SKU at index 3 gives the price text from
    /// "#PURCHASE_PRICE" formatted with "10", and a raw priceValue of "10".
    /// </summary>
    public static ProductData GetProductData(string productID)
    {

		int id = Purchase2ID(productID);

		Profile.GoldData gold = ConstData.instance.GetGoldData(id);

		if (gold == null)
			return null;

		string desc;

		// An entry without its own description key falls back to its name plus "_DESC", and the
		// localized text gets the gold amount as argument {0}.
		if (gold.desc.Length > 0) {
			desc = gold.desc;
		} else {
			desc = gold.name + "_DESC";
		}

       return new ProductData(
            LocMgr.GetText("#"+gold.name), 
            string.Format(LocMgr.GetText("#" + desc), gold.GetGoldAmount()), 
            string.Format(LocMgr.GetText("#PURCHASE_PRICE"), purchasePrice[id]),
			purchasePrice[id]
        );
    }

    public static bool PurchasesAvailable()
    {
        return true;
    }


    public bool PurchasesEnabled()
    {
        return true;
    }

    public bool PurchasesDisabled()
    {
        return false;
    }

    public bool StateReady()
    {
        return state == State.INITIALIZED;
    }

    public bool StateFailed()
    {
        // DESTROYED counts as failed, so a destroyed instance never becomes ready again.
        return state == State.INIT_FAILED || state == State.DESTROYED;
    }

    public bool Ready()
    {
        return PurchasesAvailable() && PurchasesEnabled() && StateReady();
    }

    public static bool HasBought(PurchaseID product)
    {
        //don't need none-consumable now
        return false;
    }


    public static string GetProductID(int id)
    {
        return purchaseSku[id];
    }
    


    public void OnRestoreSuceededEvent()
    {

        // The guard makes repeated success notifications log only once.
        if (restoreState != RestoreState.RESTORE_OK)
        {
            restoreState = RestoreState.RESTORE_OK;
            Debug.Log("Restore Suceeded!");
        }

    }

    public void OnRestoreFailedEvent(string msg)
    {
        if (restoreState != RestoreState.RESTORE_ERROR)
        {
            lastRestoreError = msg;
            restoreState = RestoreState.RESTORE_ERROR;
            Debug.Log("Restore failed: " + msg);
        }
    }
    public void OnTransactionRestored(string sku)
    {

        Debug.Log("OnTransactionRestored: " + sku);
    }


    public static bool RestoreFinished()
    {
        return restoreState == RestoreState.RESTORE_OK || restoreState == RestoreState.RESTORE_ERROR;
    }


    /// <summary>
    /// Acknowledges a finished restore so RestoreFinished goes back to false.
    /// </summary>
    public static void ProcessRestore()
    {
        restoreState = RestoreState.RESTORE_NONE;
    }

   
    // A product has been successfully purchased - this can be real money products, or consumable items
    // Note: This is only called if the purchase response code is RESULT_OK
    public void OnPurchaseComplete(FakePurchase product, int quantity)
    {
        Debug.Log("OnPurchaseComplete");

        // Repeated completion notifications are ignored once the state is already complete.
        if (purchaseState != PurchaseState.PURCHASE_COMPLETE)
        {
            purchaseState = PurchaseState.PURCHASE_COMPLETE;
            Debug.Log("TransactionCompleted: " + product.Sku + ", " + quantity);
        }
    }

    // Notify that a product purchase has failed
    public void OnPurchaseFailed(string productID, int quantity, string localizedDescription)
    {

        if (purchaseState != PurchaseState.PURCHASE_FAILED)
        {
            purchaseState = PurchaseState.PURCHASE_FAILED;
            Debug.Log("TransactionFailed: " + productID + ", " + quantity + ", " + localizedDescription);
            // Stored only on the first failure, so GetLastError keeps that message until another
            // failure follows a reset.
            lastError = localizedDescription;
        }
    }


    /// <summary>
    /// Polled by OnVGP and UI code; it stays true until ProcessPurchase is called.
    /// </summary>
    public bool PurchaseFinished()
    {
        return purchaseState == PurchaseState.PURCHASE_COMPLETE || purchaseState == PurchaseState.PURCHASE_FAILED;
    }

    public void ProcessPurchase()
    {
        purchaseState = PurchaseState.NONE;
    }


    void OnInitialized()
    {
        if (state != State.INITIALIZED)
        {
            state = State.INITIALIZED;
        }
    }

    /// <summary>
    /// Appends one random character at a time until the length reaches payloadLength, so each
    /// result has 15 characters. Random.Range with int arguments excludes the upper bound, so every
    /// index stays within 0 to 61.
    /// </summary>
    public static string ComputeRandomString()
    {
        string result = string.Empty;

        while (result.Length < payloadLength)
        {
            result += characters[UnityEngine.Random.Range(0, characters.Length)];
        }

        return result;
    }

    public static string ComputePayload(bool consumable)
    {
        if (consumable)
        {
            // developer payload is sent when the purchase is initiated
            // Tip: With some stores, the payloads will show up on the users statement
            // Check with your store’s requirements for more details
            string payload = ComputeRandomString();
            // Flushed right away so the payload survives if the app quits during the native
            // purchase flow.
            CustomPlayerPrefs.SetString("lastOrderId", payload);
            CustomPlayerPrefs.Flush();
            return payload;
        }
        return string.Empty;
    }

    // This verifies the developer payload
    // When a product has been purchased, the developer payload is returned with the
    // request response. To verify the response was not compromised,
    // this should be validated by the game before the product is purchased
    // Tip: This could be validated with "static" content computed the same as payload, or by sending it to server.
    private bool VerifyDeveloperPayload(string developerPayload, bool consumable)
    {
        // Accepts every payload, so a success return code always counts as verified.
        return true;
    }

    /// <summary>
    /// Converts the price text to a whole number for analytics; "20" parses to 20.0 and rounds to
    /// 20. A missing product or unparsable price skips tracking.
    /// </summary>
    private void TrackUmengPayment(string paycode)
    {
        IAP.ProductData productData = GetProductData(paycode);
        if (null == productData) return;

        float fPrice = 0;
        if (!float.TryParse(productData.priceValue, out fPrice)) return;

        int price = (int)Mathf.Round(fPrice);

        TrackUmengPayment(paycode, price);
    }

    private void TrackUmengPayment(string paycode, int price)
    {
        // The index is cast to the enum only to name the item in the MANAGED report.
        PurchaseID id = (IAP.PurchaseID)Purchase2ID(paycode);
        IAP.ProductData productData = GetProductData(paycode);
        if (null == productData) return;

        float fPrice = 0;
        if (!float.TryParse(productData.priceValue, out fPrice)) return;

        Profile.GoldData gold = ConstData.instance.GetGoldData((int)id);
        double gNum = (double)price;
        double goodsNum = (double)gold.goldAmount;
        Umeng.GA.PaySource paySource = Umeng.GA.PaySource.电信;
        // MANAGED items are reported with the enum name as item and a quantity of 1; all others
        // are reported as the price plus the gold amount only.
        if (IAP.purchaseType[(int)id] == IAP.PurchaseType.MANAGED)
        {
            Umeng.GA.Pay(gNum, paySource, (id.ToString()), 1, goodsNum);
        }
        else
        {
            Umeng.GA.Pay(gNum, paySource, goodsNum);
        }
    }

	// This is called by the UnisocialNativeBinding instance 
	private void OnAPICallBack(EGamePlugin.APIResponse response)
	{
        Debug.Log(string.Format("paycode = {0}, orderid = {1}, desc = {2}, returncode = {3}",
                                response.Paycode, response.Orderid, response.Desc, response.ReturnCode));

		// Only the success branch sets this, so cancel, error and any other return code fall
		// through to the failure block below.
		bool verified = false;

		switch (response.ReturnCode) 
		{
			case EGamePlugin.ReturnCode.RETURNCODE_SUCCESS:

				int id = Purchase2ID(response.Paycode);

				verified = VerifyDeveloperPayload(response.Orderid, true);
			
				// Let the store buy the product!
				if (verified && purchaseState != PurchaseState.PURCHASE_COMPLETE)
				{
					purchaseState = PurchaseState.PURCHASE_COMPLETE;
					Debug.Log("TransactionCompleted: " + response.Paycode);
					SaveData.instance.OnPurchaseComplete(id, true);

                    // The price sent to analytics comes from int.Parse of the table string, not
                    // from the plugin reply.
                    TrackUmengPayment(response.Paycode, int.Parse(IAP.purchasePrice[id]));
				}
				break;
            case EGamePlugin.ReturnCode.RETURNCODE_CANCEL:
                break;
            case EGamePlugin.ReturnCode.RETURNCODE_ERROR:
                break;
        }


		if (!verified && purchaseState != PurchaseState.PURCHASE_FAILED)
		{
			purchaseState = IAP.PurchaseState.PURCHASE_FAILED;
			// The failure message is the enum name of the return code, not localized text.
			lastError = response.ReturnCode.ToString ();
			Debug.Log("TransactionFailed: " + lastError);
		}

	}


    private void Update()
    {
        // Clearing the flag before calling Init means each request triggers exactly one attempt on
        // the next frame.
        if (retryInit)
        {
            retryInit = false;
            Init();
        }
    }

    private bool retryInit = false;
    private int retryCount = 5;

    public class VGPResult {

        /// <summary>
        /// Starts as failed, so Failed() is true unless OnVGP copies a completed state into it.
        /// </summary>
        public PurchaseState result = PurchaseState.PURCHASE_FAILED;

		public VGPResult()
        {
        }

        public bool Failed()
        {
            return result != PurchaseState.PURCHASE_COMPLETE;
        }

    }



    /// <summary>
    /// Coroutine that waits one frame per check: first until Ready, then until the purchase
    /// finishes. It then copies the outcome into result, if one is given, and calls ProcessPurchase
    /// so the next purchase can start. If a purchase is already pending, RequestBuy does nothing
    /// and this waits for that purchase to finish.
    /// </summary>
    public IEnumerator OnVGP(string productIdentifier, int quantity, VGPResult result)
    {
        if (PurchasesAvailable() && !PurchasesDisabled())
        {

            if (!Ready())
            {
                Init();
            }

            while (!Ready())
            {
                yield return 0;
            }

            RequestBuy(productIdentifier, quantity);
            while (!PurchaseFinished())
            {
                yield return 0;
            }

            if (result != null)
            {
                result.result = purchaseState;
            }

            ProcessPurchase();

        }

    }

    public static string GetProductPriceValue(int productID)
    {
        return purchasePrice[productID];
    }


}
