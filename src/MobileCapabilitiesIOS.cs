/*
 * Reports No for both telephony and low memory without querying.
 */
using UnityEngine;

public class MobileCapabilitiesIOS : MobileCapabilitiesBase
{

	public CapabilityValue HasTelephony()
	{
		return CapabilityValue.No;
	}

	public CapabilityValue HasLowMemory()
	{
		return CapabilityValue.No;
	}
}
