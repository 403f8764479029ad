/*
 * Reports No for both capabilities without querying the device.
 */
using UnityEngine;

public class MobileCapabilitiesDummy : MobileCapabilitiesBase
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
