// Stand-in for the third-party carrier billing SDKs (EGamePlugin with its APIResponse and ReturnCode,
// MMResponse, FakePurchase) and for the payment service the game's binding reaches: written from the
// game's calls. BillingStandIn answers every purchase request "not paid", so the game runs its failure
// path; only a test may set AnswerPaidForTests. Nothing here grants anything.
using System;

public class EGamePlugin
{
    public enum ReturnCode
    {
        RETURNCODE_SUCCESS,
        RETURNCODE_CANCEL,
        RETURNCODE_ERROR
    }

    // The SDK's answer to a purchase request, as IAP.OnAPICallBack reads it.
    public class APIResponse
    {
        public string Paycode;
        public string Orderid;
        public string Desc;
        public ReturnCode ReturnCode;
    }
}

// The answer of the other carrier's SDK, as UnisocialNativeBindingCM.MMIapHandler fills it.
public class MMResponse
{
    public string TradeID;
    public string OrderID;
    public string Paycode;
    public bool IsSuccess;
    public int Code;

    public MMResponse() { }
}

// A store product in a purchase answer (IAP.OnPurchaseComplete).
public class FakePurchase
{
    public string Sku;
}

// The payment service on this desktop: there is no carrier to pay, so every request is answered
// "not paid", the way the carrier answers a purchase that did not go through.
public static class BillingStandIn
{
    // Tests only: while true, requests are answered "paid". Nothing in the game or the stand-ins sets it.
    public static bool AnswerPaidForTests;

    // Requests seen so far (pay codes), for tests to check that a request arrived.
    public static int RequestCount;
    public static string LastPayCode;

    // A purchase through the first SDK's binding (EGameBuyProduct(payCode, description, payload)): the
    // answer the binding hands to its OnCallBack listeners.
    public static EGamePlugin.APIResponse EGameBuyProduct(string payCode, string description, string payload)
    {
        Record(payCode);
        EGamePlugin.APIResponse response = new EGamePlugin.APIResponse();
        response.Paycode = payCode;
        response.Orderid = payload;
        if (AnswerPaidForTests)
        {
            response.ReturnCode = EGamePlugin.ReturnCode.RETURNCODE_SUCCESS;
            response.Desc = "paid (test answer)";
        }
        else
        {
            response.ReturnCode = EGamePlugin.ReturnCode.RETURNCODE_ERROR;
            response.Desc = "not paid: no payment service on this desktop";
        }
        return response;
    }

    static void Record(string payCode)
    {
        RequestCount++;
        LastPayCode = payCode;
    }
}
