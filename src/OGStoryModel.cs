using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class OGStoryModel
{
	public static List<OGStoryModel> OGStoriesList;

	private static Dictionary<uint, Texture2D> listPreview = null;

	public Const.OGStoriesActionType actionType = Const.OGStoriesActionType.LEARN;
	public Const.OGStoriesObjectType objectType = Const.OGStoriesObjectType.ITEM;
	public string titleKey = "aa";
	public string descriptionKey = "aa";
	public string portrait;
	public string picturePath;
	
	public uint   id;
	public uint	  giftItemID;
	public string imgName;
	public string videoName;
	public string title;
	public string description;
	public GameInteractionsModel interactionConfig;
	
	private uint previewid;
	private Texture2D previewItem;


	#region public_API
	public OGStoryModel(XMLNode ogStoryNode = null)
	{
		if (ogStoryNode != null)
		{
			InitFromXML(ogStoryNode);
		}
	}

	/// <summary>
	/// Loads the story catalogue once. After the first call the list is non-null even if loading
	/// failed, so later calls return at once and never retry.
	/// </summary>
	public static IEnumerator Deserialize()
	{
		if (OGStoriesList != null) {
			yield break;
		}

		OGStoriesList = new List<OGStoryModel>();

		WwwRes loader = ObjectFactory.instance.GetXmlLoader("OGStories", false);
		yield return loader.Wait();
		
		if (loader.error == null)
		{
			XMLParser parser = new XMLParser();
			string rawText = loader.text;
			// Since the OGStory.xml is ziped, use ZipUtilis for uncompressing
			rawText = ZipUtils.UnzipFileFromByteArray(loader.bytes);

			XMLNode xmlDoc = parser.Parse(rawText);
		
			// Each direct child of the root becomes one story, in file order. A missing id,
			// actionType, objectType or giftItemID attribute makes the parse throw.
			foreach (XMLNode node in xmlDoc.children)
			{
				OGStoriesList.Add(new OGStoryModel(node));
			}

			ObjectFactory.instance.SaveBundle(loader);
		}
		else
		{
			Debug.LogError("Error loading item file : " + loader.error + " url : " + loader.url);
			Main.launchCriticalError(loader.error);
			loader.Dispose();
		}
	}

	static string getOGStoriesFilePath() {
		return Application.dataPath + "/../../05_ResourcesServer/meta/OGStories.xml";
	}

	/// <summary>
	/// Returns the OG Story list filled by Deserialize.
	/// </summary>
	/// <returns>Every OG Story loaded so far, or NULL if Deserialize has not run</returns>
	public static List<OGStoryModel> GetOGStoriesList()
	{
		return OGStoriesList;
	}

	/// <summary>
	/// Get the OG Story object defined in the OGStory.xml using its identifier
	/// </summary>
	/// <param name="id">identifier (not the same as the Item ID)</param>
	/// <returns>The found OG Story or NULL if none were defined</returns>
	public static OGStoryModel GetOGStoryModel(uint id)
	{
		// Throws if Deserialize has not run, because the list is still null. On duplicate ids the
		// first match wins.
		foreach(OGStoryModel ogstory in OGStoriesList)
		{
			if(ogstory.id == id)
				return ogstory;
		}
		Debug.LogError("OG Story: " + id + " not defined.");

		return null;
	}
	/// <summary>
	/// Get the OG story defined by id
	/// </summary>
	/// <param name="id">OGStory ID</param>
	/// <returns>The found OG Story or NULL if none matches</returns>
	public static OGStoryModel GetOGStoryById(ulong id)
	{
		// Takes a ulong, so an id above uint.MaxValue never matches. A miss returns null without
		// logging, unlike GetOGStoryModel.
		return  OGStoriesList.Find (obj => id == obj.id);
	}
	
	#endregion

	#region private_methods
	
	public void InitFromXML(XMLNode ogStoryNode)
	{
		if (ogStoryNode != null)
		{
			InitAttributes(ogStoryNode);
			InitChildNodes(ogStoryNode);
		}
	}
	
	private void InitAttributes(XMLNode ogStoryNode)
	{
		id			= uint.Parse(ogStoryNode.attributes["id"]);
		// The integer is cast without a range check, so a value outside the enum is stored as it
		// is.
		actionType	= (Const.OGStoriesActionType) int.Parse (ogStoryNode.attributes ["actionType"]);
		objectType  = (Const.OGStoriesObjectType)  int.Parse(ogStoryNode.attributes["objectType"]);		
		
		giftItemID = uint.Parse(ogStoryNode.attributes["giftItemID"]);
		imgName = Utils.GetXMLNodeAttribute(ogStoryNode, "image", string.Empty);
		videoName = Utils.GetXMLNodeAttribute(ogStoryNode, "video", string.Empty);
	}
	private void InitChildNodes(XMLNode ogStoryNode)
	{
		// The loop below never sets this, so it stays null after parsing.
		interactionConfig = null;
		foreach (XMLNode val in ogStoryNode.children)
		{
			if(val.tag == "title") {
				// Only entries whose lang matches the current language are kept. If several match,
				// the last one wins. If none match, the title stays null.
				if(val.attributes.ContainsKey("lang") && val.attributes["lang"] == Const.languagesDiminutif[(int)Const.CURRENT_LANG])
					title = val.content;
			} else if (val.tag == "description" && val.attributes.ContainsKey("lang") && val.attributes["lang"] == Const.languagesDiminutif[(int)Const.CURRENT_LANG]) {
				description = val.content;
			}
		}
	}

	private void InitElemSelectConfig(XMLNode node)
	{
		interactionConfig = new GameInteractionsModel(node);
	}

	#endregion
	#region PUBLIC ACCESSORS

	/// <summary>
	/// Removes the story from the list without reloading it, so later lookups of this id fail and
	/// log an error.
	/// </summary>
	public static void refreshOGStory(uint ogStoryId){
		OGStoryModel ogStory = GetOGStoryModel(ogStoryId);
		int index = 0;
		if (ogStory != null) {
			index = OGStoriesList.IndexOf (ogStory);
			OGStoriesList.Remove(ogStory);
		}
	}

	#endregion
}
