/*
 * Maps a clip's active zone marker to a pair of integers. exploreZoneName reads the tagInstance of
 * the first active child under the parent's layer_zone layer. getZoneByName then maps the names
 * zone_00 to zone_12 to pairs, for example {2, 3} for zone_06.
 */
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

public class ZoneConfiguration
{
	private static Dictionary<string, int> sv;

	public static int[] getZone(Transform parent, int state) {
		string zone = string.Empty;
		exploreZoneName(parent, ref zone, state);
		return getZoneByName(zone);
	}
		
	public static int[] getZoneByName(string zoneName) {
		int[] zone = new int[2];
		
		switch(zoneName)
		{
		case "zone_00":
			zone[0] = 1 ;
			zone[1] = 1;
			break;
		case "zone_01" :
			zone[0] = 1 ;
			zone[1] = 2;
			break;
		case "zone_02" :
			zone[0] = 2 ;
			zone[1] = 1;
			break;
		case "zone_03" :
			zone[0] = 2 ;
			zone[1] = 2;
			break;
		case "zone_04" :
			zone[0] = 1 ;
			zone[1] = 3;
			break;
		case "zone_05" :
			zone[0] = 3 ;
			zone[1] = 1;
			break;
		case "zone_06" :
			zone[0] = 2;
			zone[1] = 3;
			break;
		case "zone_07" :
			zone[0] = 3 ;
			zone[1] = 2;
			break;
		case "zone_08" :
			zone[0] = 1 ;
			zone[1] = 4;
			break;
		case "zone_09" :
			zone[0] = 4 ;
			zone[1] = 1;
			break;
		case "zone_10" :
			zone[0] = 2 ;
			zone[1] = 4;
			break;
		case "zone_11" :
			zone[0] = 4 ;
			zone[1] = 2;
			break;
		case "zone_12" :
			zone[0] = 4 ;
			zone[1] = 4;
			break;
		// Any unlisted name, including an empty one, gives {1, 1}.
		default :
			zone[0] = 1 ;
			zone[1] = 1;
			break;
		}
		return zone;
	}
	
	/// <summary>
	/// Without a UMovieClip the name falls back to zone_01, which maps to {1, 2}. With no active
	/// child it stays as passed in.
	/// </summary>
	public static void exploreZoneName(Transform parent, ref string zone, int state) {
		UMovieClip mc = parent.gameObject.GetComponent<UMovieClip>();
		if(mc == null) {
			Debug.Log("layerMC null");
			zone = "zone_01";
			return;
		}
		
		UMovieClipLayer layerZone = mc.GetLayer("layer_zone");
	
		foreach (Transform elem in layerZone.transform) {
			if (elem.gameObject.active) {
				zone = elem.gameObject.GetComponent<UMovieClipElement>().tagInstance;
				break;
			}
		}	
	}
}
