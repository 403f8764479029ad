/*
 * Loads named animation sequences from an XML node into ListStep and builds the file paths where
 * each item's animation file is stored. Each child of the node becomes one AnimSequence, named
 * after its tag. Each grandchild becomes an AnimElem: a frame, 3D animation, sound or fx cue with
 * a start time and display options. Each sequence's elements are sorted by start time. Callers
 * then look up a sequence by its numeric tag.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;


//Eg.
//<animations>
//		<Idle>
//			<frame name="standardIdle" time="0"/>
//			<anim name="stirIdle" time="2000"/>
//		</Idle>
//		<Selected>
//			<frame name="neutre2" time="0"/>
//			<anim name="cligne1" time="4000"/>
//		</Selected>
//		<Falling>
//			<frame name="perds1" time="0"/>
//		</Falling>
//	</animations>



public class AnimationModel 
{
	/// <summary>
	/// One named step, such as Idle or Selected, holding its timed elements in start-time order
	/// once loaded.
	/// </summary>
	public class AnimSequence
	{
		public AnimSequence ()
		{}

		public string name = string.Empty;
		/// <summary>
		/// Stays -1 when the XML element has no tagID attribute, so getSequenceForTag(-1) returns
		/// the first untagged sequence.
		/// </summary>
		public int tagID = -1; // -1 : no tag
		public List<AnimElem> list = new List<AnimElem>();

		/// <summary>
		/// Builds a new list but adds the same AnimElem instances, so changing a field on an
		/// element of the copy also changes it in the original.
		/// </summary>
		public AnimSequence getCopy()
		{
			AnimSequence seq = new AnimSequence();
			seq.name = name;
			seq.tagID = tagID;
			foreach (AnimElem one in list)
				seq.list.Add (one);
			return seq;
		}
	}

	public enum AnimOrientationOnly
	{
		ANIMONLY_BOTH = 0,
		ANIMONLY_BACK = -1,
		ANIMONLY_BACK1 = -2,
		ANIMONLY_BACK2 = -3,
		ANIMONLY_FRONT =  1,
		ANIMONLY_FRONT1 = 2,
		ANIMONLY_FRONT2 = 3,
	}

	/// <summary>
	/// One timed cue inside a sequence. Its fields fall back to the defaults below when the XML
	/// omits an attribute.
	/// </summary>
	public class AnimElem
	{
		public AnimElem ()
		{}

		/// <summary>
		/// Holds one of the FRAME, ANIM, SOUND or FX constants, or stays empty for an unrecognised
		/// XML tag.
		/// </summary>
		public string type = string.Empty;
		public string name = string.Empty;
		public string object3d = string.Empty;
		public string texture3d = string.Empty;
		public string object3d2 = string.Empty;
		public string texture3d2 = string.Empty;
		public bool relativeOrientation = true;
		public bool fxOnObject = false;
		public int orientation = 0;  // 0 both, 1 front, -1 back
		public int timeInMs = 0;
		public float speedAnim = 1.0f;
		/// <summary>
		/// -1 is the value kept when the XML has no duration attribute.
		/// </summary>
		public int durationInMs = -1;
		public bool hideShadow = false;
		public int forcelayerPM = 0;
		public AnimOrientationOnly onlyforOrientation = AnimOrientationOnly.ANIMONLY_BOTH;
		public float offsetx = 0;
		public float offsety = 0;
		public float offsetz = 0;
		public bool billboard =  false;
		public bool billboard2 =  false;
		public float scalex = 1;
		public float scaley = 1;

		public WrapMode mode = WrapMode.Once;

		public override string ToString()
		{
			return "AnimElem type=" + type + " name=" + name;
		}
	}

	public static string getAnimationSavepath(uint itemid, bool useReferentAnimPathIfExisting = true)
	{
		return getAnimationSavepath((int)itemid, useReferentAnimPathIfExisting);
	}

	/// <summary>
	/// Resolves to the meta folder beside the project's data folder, for example
	/// ".../05_ResourcesServer/meta/android/Anim_42.xml" for item 42 with no reference item.
	/// </summary>
	public static string getAnimationSavepath(int itemid, bool useReferentAnimPathIfExisting = true)
	{
		return Application.dataPath + "/../05_ResourcesServer/meta/" + getAnimationFilename(itemid, useReferentAnimPathIfExisting) + ".xml";
	}

	public static string getAnimationSavepathZip(uint itemid, bool useReferentAnimPathIfExisting = true)
	{
		return Application.dataPath + "/../05_ResourcesServer/meta/" + getAnimationFilename(itemid, useReferentAnimPathIfExisting) + ".zip";
	}


	public static string getPMAnimationSavepath()
	{
		return Application.dataPath + "/../05_ResourcesServer/meta/" + getPMAnimationFilename() + ".xml";
	}

	public static string getAnimationFilename(uint itemid, bool useReferentAnimPathIfExisting = true)
	{
		return getAnimationFilename((int)itemid, useReferentAnimPathIfExisting);
	}

	/// <summary>
	/// When asked, and the item model names a nonzero idItemReference, that item's id replaces the
	/// given one, so several items can share one animation file.
	/// </summary>
	public static string getAnimationFilename(int itemid, bool useReferentAnimPathIfExisting = true)
	{
		if (useReferentAnimPathIfExisting) 
		{
			ItemModel modelItem = ItemModel.GetItemModel(itemid);
			if (modelItem != null && modelItem.idItemReference != 0)
				itemid = (int) modelItem.idItemReference;
		}

		return "android/Anim_" + itemid;
	}

	public static string getPMAnimationFilename()
	{
		return "android/Anim_pm";
	}
	
	/// <summary>
	/// Appends to ListStep without clearing it, so calling this twice on the same node duplicates
	/// every sequence.
	/// </summary>
	public void InitFromXml(XMLNode node)
	{
		foreach (XMLNode item in node.children)
		{
			// XML comments appear as child nodes and would otherwise become empty sequences.
			if (item.tag == "#comment")
				continue;

			AnimSequence seq = new AnimSequence();

			seq.name = item.tag;
			if (item.attributes.ContainsKey("tagID"))
				seq.tagID = int.Parse(item.attributes["tagID"]);

			foreach (XMLNode anim in item.children)
			{
				AnimElem element = new AnimElem();
				// "frame" and "anim" tags are matched by literal name and stored as the FRAME and
				// ANIM constants. Sound and fx tags are matched against the constants' own values.
				if (anim.tag == "frame") {
					element.type = FRAME;
				} else if (anim.tag == "anim") {
					element.type = ANIM;
				} else if (anim.tag == SOUND) {
					element.type = SOUND;
				} else if (anim.tag == FX) {
					element.type = FX;
				}
				element.name = anim.attributes["name"];
				// name and time are read without a fallback, and int.Parse throws FormatException
				// on a non-numeric time.
				element.timeInMs = int.Parse(anim.attributes["time"]);
				element.object3d = Utils.GetXMLNodeAttribute(anim, "object3d", string.Empty);
				element.texture3d = Utils.GetXMLNodeAttribute(anim, "texture3d", string.Empty);
				element.object3d2 = Utils.GetXMLNodeAttribute(anim, "object3d2", string.Empty);
				element.texture3d2 = Utils.GetXMLNodeAttribute(anim, "texture3d2", string.Empty);
				element.relativeOrientation = Utils.GetXMLNodeAttributeBool(anim, "relativeOrientation", true);
				element.fxOnObject = Utils.GetXMLNodeAttributeBool(anim, "fxOnObject", false);
				element.orientation = Utils.GetXMLNodeAttributeInteger(anim, "orientation", 0);
				element.speedAnim = Utils.GetXMLNodeAttributeFloat(anim, "speed", 1.0f);
				element.durationInMs = Utils.GetXMLNodeAttributeInteger(anim, "duration", -1);
				element.hideShadow = Utils.GetXMLNodeAttributeBool(anim, "hideshadow", false); 
				element.forcelayerPM = Utils.GetXMLNodeAttributeInteger(anim, "layerpm", 0);
				// The integer is cast straight to the enum, so a value outside -3..3 is kept as a
				// raw number.
				element.onlyforOrientation = (AnimOrientationOnly)Utils.GetXMLNodeAttributeInteger(anim, "objorient", 0);
				element.offsetx = Utils.GetXMLNodeAttributeFloat(anim, "offsetx", 0);
				element.offsety = Utils.GetXMLNodeAttributeFloat(anim, "offsety", 0);
				element.offsetz = Utils.GetXMLNodeAttributeFloat(anim, "offsetz", 0);
				element.scalex = Utils.GetXMLNodeAttributeFloat(anim, "scalex", 1.0f);
				element.scaley = Utils.GetXMLNodeAttributeFloat(anim, "scaley", 1.0f);

				seq.list.Add(element);
			}

			// Orders by start time only. For example, elements at 2000, 0 and 500 end up at 0,
			// 500, 2000. List.Sort is not stable, so elements sharing a time may swap order.
			seq.list.Sort(delegate(AnimElem x, AnimElem y){ return Convert.ToInt32(x.timeInMs - y.timeInMs); });

			ListStep.Add(seq);
		}
	}




	
	public AnimationModel(XMLNode node = null)
	{
		if (node != null)
		{
			InitFromXml(node);
		}
	}


	/// <summary>
	/// Gives a total order: time first, then type, name and orientation, returning 0 only when all
	/// four match.
	/// </summary>
	public class AnimElem_SortByTimeAndType : IComparer<AnimElem>
	{
		public int Compare(AnimElem one, AnimElem other)
		{ 
			if (one.timeInMs > other.timeInMs) return 1; if (one.timeInMs < other.timeInMs) return -1; 
			if (one.type.CompareTo(other.type) > 0) return 1; if (one.type.CompareTo(other.type) < 0) return -1; 
			if (one.name.CompareTo(other.name) > 0) return 1; if (one.name.CompareTo(other.name) < 0) return -1; 
			if (one.orientation > other.orientation) return 1; if (one.orientation < other.orientation) return -1; 
			return 0;
		}
	}
	
	public class AnimSequence_SortByName : IComparer<AnimSequence>
	{
		public int Compare(AnimSequence one, AnimSequence other)
		{ 
			if (one.name.CompareTo(other.name) > 0) return 1; if (one.name.CompareTo(other.name) < 0) return -1; 
			return 0;
		}
	}



	/// <summary>
	/// Values stored in AnimElem.type. These differ from the XML tag names for frame and anim.
	/// </summary>
	public const string FRAME   = "anim flash";	
	public const string ANIM    = "anim 3d";
	public const string SOUND   = "sound";
	public const string FX      = "fx";	

	public List<AnimSequence> ListStep = new List<AnimSequence>();

	/// <summary>
	/// Scans in load order and returns the first match, or null when no sequence carries the tag.
	/// </summary>
	public AnimationModel.AnimSequence getSequenceForTag(int tag)
	{
		foreach (AnimationModel.AnimSequence seq in ListStep)
		{
			if (seq.tagID == tag)
				return seq;
		}

		return null;
	}

	public void Serialize(string filePath)
	{
	}
}
