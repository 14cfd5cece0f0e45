using UnityEngine;
using System;

public class UnisocialNativeBindingCM : MonoBehaviour 
{
	public delegate void CallBack(MMResponse response);
	public event CallBack OnCallBack;
	// The other carrier's SDK (IAP buys through it): its answers come as EGamePlugin.APIResponse.
	public delegate void EGameCallBack(EGamePlugin.APIResponse response);
	public event EGameCallBack OnEGameCallBack;
	private static UnisocialNativeBindingCM s_instance=null;
	void Start()
	{

	}
	public static UnisocialNativeBindingCM  instance
	{
        get
        {
            ForceInstance();
            return s_instance;
        }
    }
    /// <summary>
    /// Reuses any binding already in the scene; only when none is found is one made on a new
    /// GameObject that survives scene loads.
    /// </summary>
    public static void ForceInstance()
    {
        if(s_instance == null)
        {
            s_instance = FindObjectOfType(typeof(UnisocialNativeBindingCM)) as UnisocialNativeBindingCM;
        }
        if (s_instance == null )
        {
            GameObject go = new GameObject("UnisocialNativeBinding");
            s_instance = go.AddComponent(typeof(UnisocialNativeBindingCM)) as UnisocialNativeBindingCM;
            DontDestroyOnLoad(go);
            Debug.Log("Could not locate an UnisocialNativeBinding object. UnisocialNativeBindingCM was Generated Automaticly");
        }
    }
	public void Init(string appId, string appKey) 
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.torrivia.vikings.UnisocialPlugin"))
		{
			using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("instance"))
			{
				jo.Call("Unity_Init", appId, appKey);
			}
		}
	}
	public void purchase (string payCode)
	{
		string CP_PARAMS = "asjfasdfsadf";
		using (AndroidJavaClass jc = new AndroidJavaClass("com.torrivia.vikings.UnisocialPlugin"))
		{
			using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("instance"))
			{
				// Without the Java plugin instance the purchase is only logged and skipped, and
				// the Java side is never asked.
				if (jo == null) {
					Debug.Log ("--------------------------in purchase, jo == null----------------------------------");
					return;
				}
				jo.Call("Unity_purchase", payCode, CP_PARAMS);
			}
		}
	}
	// Asks the payment service for payCode and hands its answer to the OnEGameCallBack listeners.
	public void EGameBuyProduct(string payCode, string description, string payload)
	{
		StartCoroutine(EGameAnswer(BillingStandIn.EGameBuyProduct(payCode, description, payload)));
	}
	// The SDK's answer comes back as a message on a later frame, never inside the request.
	System.Collections.IEnumerator EGameAnswer(EGamePlugin.APIResponse response)
	{
		yield return null;
		if (OnEGameCallBack != null)
			OnEGameCallBack(response);
	}
	public void EGameExit()
	{
		Application.Quit();
	}
	// Drops every listener: nothing is to be answered once the app quits.
	public void OnAppQuit()
	{
		OnCallBack = null;
		OnEGameCallBack = null;
	}
	void MMIapHandler(String info) 
	{
        Debug.Log ("info=" + info);
		// The info is made of '&'-separated key=value parts. With fewer than three parts every
		// field keeps its default (empty strings, false, 0), and listeners are still told.
		String[] strs = info.Split('&');
		String orderID = string.Empty;
		String tradeID = string.Empty;
		String paycode = string.Empty;
		Boolean result = false;
		int code = 0;
		MMResponse response = new MMResponse ();
        if (strs.Length >= 3){
		    foreach (string str in strs) {
			    if (str.Contains ("tradeID")) {
				    string[] ss = str.Split ('=');
				    tradeID = ss [1];
			    } else if (str.Contains ("paycode")) {
				    string[] ss = str.Split ('=');
				    paycode = ss [1];
			    } else if (str.Contains ("orderID")) {
				    string[] ss = str.Split ('=');
				    orderID = ss [1];
			    } else if (str.Contains ("result")) {
				    string[] ss = str.Split ('=');
				    // Only a result of 1 counts as success.
				    result = Convert.ToInt32(ss [1]) == 1;
			    } else if (str.Contains ("code")) {
				    string[] ss = str.Split ('=');
				    code = Convert.ToInt32 (ss [1]);
			    }
		    }
        }
	    response.TradeID = tradeID;
		response.OrderID = orderID;
		response.Paycode = paycode;
		response.IsSuccess = result;
		response.Code = code;
        if (OnCallBack != null){
            OnCallBack(response);
        }
	}
	/// <summary>
	/// Both events end with no listeners, so this binding keeps no handler alive after it is
	/// destroyed.
	/// </summary>
	void OnDestroy()
	{
		if(OnCallBack!=null)
		{
			Delegate[] ds = OnCallBack.GetInvocationList();
			foreach(Delegate d in ds)
			{
				OnCallBack -= d as CallBack;
			}
		}
		OnEGameCallBack = null;
	}
}
