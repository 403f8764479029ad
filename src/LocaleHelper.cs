/*
 * Resolves the device locale as a language_COUNTRY string and caches it in static fields. The
 * first GetLocale call asks Android's java.util.Locale for the default locale; later calls return
 * the cached value. SetLocale can set the value before or after that, and IsFenvidor tests the
 * result against the French and Italian codes.
 */
using UnityEngine;

public static class LocaleHelper
{
	const string JAVA_SIGN_GET_LOCALE = "()Ljava/util/Locale;";
	const string JAVA_SIGN_GET_STRING = "()Ljava/lang/String;";
	const string JAVA_CLASS_LOCALE = "java.util.Locale";
	public static string LOCALE_FRANCE = "fr_FR";
	public static string LOCALE_ITALIE = "it_IT";
	public static string LOCALE_US = "en_US";
	/// <summary>
	/// Used only as the starting value in ComputeLocale; it is replaced whenever the Java calls
	/// return.
	/// </summary>
	public static string LOCALE_DEFAULT = LOCALE_FRANCE;
	public static int STRINGBUFFER_SIZE = 1024;
	
	static string m_strLocale;
	/// <summary>
	/// Guards the lazy computation; it is set only after ComputeLocale returns, so an exception
	/// from the Java calls leaves it false and the next GetLocale retries.
	/// </summary>
	static bool m_isInitialized = false;
	
	public static bool IsFenvidor()
	{
		return IsFenvidor(GetLocale());
	}
	
	public static bool IsFenvidor(string _strLocale)
	{
		bool isFenvidor = false;
		// The match is exact: "fr_FR" and "it_IT" give true, while "fr_BE", "fr" or "FR_fr" give
		// false.
		if (_strLocale == LocaleHelper.LOCALE_FRANCE || _strLocale == LocaleHelper.LOCALE_ITALIE) {
			isFenvidor = true;
		}
		return isFenvidor;
	}
	
	public static string GetLocale()
	{
		if (!m_isInitialized) {
			m_strLocale = ComputeLocale();
			m_isInitialized = true;
		}
		return m_strLocale;
	}
	
	public static void SetLocale(string _strLocale)
	{
		// Null or empty input is ignored, so it cannot clear a value that was already set or
		// cached.
		if(! string.IsNullOrEmpty(_strLocale))
		{
			m_strLocale = _strLocale;
			m_isInitialized = true;
		}
	}
	
	private static readonly jvalue[] JAVA_NO_ARGS = new jvalue[0];
	
	static string ComputeLocale()
	{
		// Builds language_COUNTRY; for example "it" and "IT" give "it_IT", the form IsFenvidor
		// compares against.
		string strLocale = LOCALE_DEFAULT;
	
		// Both Java handles are in using blocks, so their references are released even if
		// getLanguage or getCountry throws.
		using (var cLocaleClass = new AndroidJavaClass(JAVA_CLASS_LOCALE)) {
			using (var cLocaleDefaultInstance = cLocaleClass.CallStatic<AndroidJavaObject>("getDefault")) {
				// Retrieve language
				string strAndroidLanguage = cLocaleDefaultInstance.Call<string>("getLanguage");
				// Retrieve country
				string strAndroidCountry = cLocaleDefaultInstance.Call<string>("getCountry");
				
				// Build locale string [Language_COUNTRY]
				strLocale = strAndroidLanguage + "_" + strAndroidCountry;
			}
		}
		Debug.Log ("ComputeLocale strLocale: "+strLocale);
		return strLocale;
	}
}
