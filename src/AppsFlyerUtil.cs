/*
 * Forwards analytics events and the currency code to AppsFlyer, and logs each call. The helpers
 * build on trackEvent: a first-Facebook-connection event sent once per saved PlayerPrefs flag, a
 * tutorial-finished event, and a purchase event that sets the currency before it sends the product
 * name and price.
 */
using UnityEngine;

public class AppsFlyerUtil
{
	private const string KEYSAVE_FIRST_FACEBOOK_CONNECTION	= "AppsFlyer_facebookFirstConnection";
	
	private const string EVENTNAME_FIRST_FACEBOOK_CONNECTION= "facebookFirstConnection";
	private const string EVENTNAME_TUTORIAL_FINISHED		= "tutorialFinished";

	private const string EVENTVALUE_DONE 					= "Done";

	public static void trackEvent(string eventName, string eventValue)
	{
		AppsFlyer.trackEvent(eventName, eventValue);

		// An empty value only changes the log wording; the event is sent to AppsFlyer either way.
		if (eventValue != string.Empty)
			Log.Print("[AppsFlyer] trackEvent: Event \"" + eventName + "\" with value : " + eventValue, 131072);
		else
			Log.Print("[AppsFlyer] trackEvent: Event \"" + eventName + "\" with no value", 131072);
	}
	
	public static void setCurrencyCode(string currencyCode)
	{
		AppsFlyer.setCurrencyCode(currencyCode);
		
		Log.Print("[AppsFlyer] setCurrencyCode: " + currencyCode, 131072);
	}

	public static void trackFirstFacebookConnection()
	{
		// GetString returns an empty string for a key never saved, so the first call sees a state
		// other than Done.
		string state = PlayerPrefs.GetString(KEYSAVE_FIRST_FACEBOOK_CONNECTION);

		if (state != EVENTVALUE_DONE)
		{
			PlayerPrefs.SetString(KEYSAVE_FIRST_FACEBOOK_CONNECTION, EVENTVALUE_DONE);

			trackEvent(EVENTNAME_FIRST_FACEBOOK_CONNECTION, string.Empty);
		}
	}

	public static void trackTutorialFinished()
	{
		trackEvent(EVENTNAME_TUTORIAL_FINISHED, string.Empty);
	}

	/// <summary>
	/// The product name becomes the event name. The price, formatted by the invariant culture,
	/// becomes its value.
	/// </summary>
	public static void trackIAP(string productname, float price, string currencyCode)
	{
		// The currency is set before the purchase event goes out. With InvariantCulture, a price
		// of 1.99f is sent as "1.99" on every device locale.
		setCurrencyCode(currencyCode);

		trackEvent(productname, price.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
