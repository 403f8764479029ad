/*
 * Exposes device capabilities as static booleans, asking the Android query class at most once per
 * capability and caching the answer. Unknown marks a capability not yet queried, and only Yes maps
 * to true.
 */
using UnityEngine;

public class MobileCapabilitiesBase
{
	public enum CapabilityValue
	{
		Unknown = -1,

		No,
		Yes,
	}
}

public class MobileCapabilities : MobileCapabilitiesBase
{
	private static MobileCapabilitiesAndroid m_instance = new MobileCapabilitiesAndroid();

	private static CapabilityValue m_nTelephony = CapabilityValue.Unknown;
	private static CapabilityValue m_nLowMemory = CapabilityValue.Unknown;

	public static bool HasTelephony { get { return _HasTelephony(); } }
	public static bool HasLowMemory { get { return _HasLowMemory(); } }

	/// <summary>
	/// A No answer is cached as well, because the Android query returns only Yes or No, never
	/// Unknown.
	/// </summary>
	private static bool _HasTelephony()
	{
		if (m_nTelephony == CapabilityValue.Unknown)
		{
			m_nTelephony = m_instance.HasTelephony();
		}

		return (m_nTelephony == CapabilityValue.Yes);
	}

	private static bool _HasLowMemory()
	{
		if (m_nLowMemory == CapabilityValue.Unknown)
		{
			m_nLowMemory = m_instance.HasLowMemory();
		}

		return (m_nLowMemory == CapabilityValue.Yes);
	}
}
