/*
 * Queries Android through the Java bridge: HasTelephony reads the current activity from the Unity
 * player class, asks it for the phone system service, and reports Yes when the phone type differs
 * from 0. HasLowMemory reports No without any query.
 */
using UnityEngine;

public class MobileCapabilitiesAndroid : MobileCapabilitiesBase
{
	private const string ANDROID_CLASS_UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
	private const string ANDROID_CLASS_TELEPHONY_MANAGER = "android.telephony.TelephonyManager";
	private const string ANDROID_CLASS_CONTEXT = "android.content.Context";

	private const string ANDROID_SERVICE_TELEPHONY = "phone";

	private const int ANDROID_PHONE_TYPE_NONE = 0;

	public CapabilityValue HasTelephony()
	{
		int nPhoneType = ANDROID_PHONE_TYPE_NONE;

		using (AndroidJavaClass jclassUnityPlayer = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER))
		{
			using (AndroidJavaObject jobjUnityActivity = jclassUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// A null service leaves the phone type at 0, so the result is No; each using block
				// releases its Java reference.
				using (AndroidJavaObject jobjTelephonyManager = jobjUnityActivity.Call<AndroidJavaObject>("getSystemService", ANDROID_SERVICE_TELEPHONY))
				{
					if (jobjTelephonyManager != null)
					{
						nPhoneType = jobjTelephonyManager.Call<int>("getPhoneType");
					}

					Debug.Log("Android TelephonyManager.PhoneType: " + nPhoneType);
				}
			}
		}

		return (nPhoneType != ANDROID_PHONE_TYPE_NONE) ? CapabilityValue.Yes : CapabilityValue.No;
	}

	public CapabilityValue HasLowMemory()
	{
		return CapabilityValue.No;
	}
}
