// Stand-in for the AppsFlyer attribution SDK (global AppsFlyer): writes each event to the log
// (UnityEngine.Debug.Log) instead of sending it.
using UnityEngine;

public class AppsFlyer {
	private static string currencyCode = string.Empty;

	public static void trackEvent(string eventName, string eventValue) {
		Debug.Log("AppsFlyer (stand-in) event " + eventName + " = \"" + eventValue + "\"" + (currencyCode.Length > 0 ? " (" + currencyCode + ")" : string.Empty));
	}

	public static void setCurrencyCode(string currencyCode) {
		AppsFlyer.currencyCode = currencyCode ?? string.Empty;
		Debug.Log("AppsFlyer (stand-in) currency code " + AppsFlyer.currencyCode);
	}
}
