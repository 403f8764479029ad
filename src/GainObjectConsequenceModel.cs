/*
 * Gives the player one item picked at random from a list of candidates. Each GainItem describes a
 * candidate as dash-separated Tag:value pairs: id, localization, an optional scene position and an
 * optional appear animation. The parameters are a version tag followed by one such string per
 * item, and an older format is still read. Applying picks an integrated item and builds an
 * ElementModel; sending to the web service then logs it with a localization adjusted to free
 * container space and places it through MoveNewItem, so apply must come before send for anything
 * to be placed.
 */
using UnityEngine;
using System.Collections.Generic;

// Class used to gain objects
public class GainObjectConsequenceModel : ConsequenceModel
{
	//
	// Class Properties
	//

	public class GainItem
	{
		/// <summary>
		/// Tags of the serialized form, e.g. "Id:12-Loc:1-X:40-Y:30-Anim:5".
		/// </summary>
		const string TAG_ITEMID = "Id";
		const string TAG_LOC = "Loc";
		const string TAG_POS_X = "X";
		const string TAG_POS_Y = "Y";
		const string TAG_ANIM = "Anim";
		
		public char m_cParamSeparator = '-';
		public char m_cParamTagSeparator = ':';
		
		public uint									m_itemId;
		
		public WSRequestDataPlayer.LocalizationObject m_Localization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
		
		public bool									m_isOnScene = false;
		/// <summary>
		/// Only meaningful when m_isOnScene is set, which happens as soon as an X or Y tag is read.
		/// </summary>
		public Vector2								m_posOnScene;
		
		public bool									m_isAppearAnim = false;
		public int									m_appearAnimTag = 0;
		
		public GainItem(string _param)
		{
			ReadStringParams(_param);
		}
		
		public GainItem(uint _itemId)
		{
			SetItemId(_itemId);
		}
		
		public void SetItemId(uint _itemId)
		{
			m_itemId = _itemId;
		}
		
		public void ReadStringParam(string _strParam)
		{
			// A piece without ':' is ignored; for a value that contains ':', only the part before
			// it is kept.
			string[] nameAndValue = _strParam.Split(m_cParamTagSeparator);
			if (nameAndValue != null && nameAndValue.Length > 1)
			{
				string tagName = nameAndValue[0];
				string valueStr = nameAndValue[1];
				
				switch (tagName)
				{
				case TAG_ITEMID:
					// On a bad value TryParse sets its out argument to 0, so the item id becomes 0
					// instead of keeping its old value.
					uint.TryParse(valueStr, out m_itemId);
					break;
				case TAG_LOC:
					uint localizationVal = 0;
					uint.TryParse(valueStr, out localizationVal);
					m_Localization = (WSRequestDataPlayer.LocalizationObject)localizationVal;
					break;
				case TAG_POS_X:
					// Reading either coordinate marks the item as placed on the scene; a
					// coordinate that is not given stays at its previous value, 0 for a new item.
					m_isOnScene = true;
					int iX = 0;
					int.TryParse(valueStr, out iX);
					m_posOnScene.x = iX;
					break;
				case TAG_POS_Y:
					m_isOnScene = true;
					int iY = 0;
					int.TryParse(valueStr, out iY);
					m_posOnScene.y = iY;
					break;
				case TAG_ANIM:
					// The Anim tag enables the appear animation even when its value fails to
					// parse, leaving tag 0.
					m_isAppearAnim = true;
					int.TryParse(valueStr, out m_appearAnimTag);
					break;
				// Unknown tags are skipped, so extra pairs do not stop the read.
				default:
					break;
				}
			}
		}

		public void ReadStringParams(string _strParams)
		{
			// Each piece is read on its own, so a repeated tag overwrites the earlier value.
			string[] strparams = _strParams.Split(m_cParamSeparator);
			if (strparams != null && strparams.Length > 0)
			{
				for (int i = 0; i < strparams.Length; i++)
				{
					string strparam = strparams[i];
					ReadStringParam(strparam);
				}
			}
		}
		
		public string GetStringParam(string _tag, int value)
		{
			return _tag + m_cParamTagSeparator + value.ToString();
		}
		
		public string GetStringParam(string _tag, uint value)
		{
			return _tag + m_cParamTagSeparator + value.ToString();
		}
		
		public string GetStringParams()
		{
			// Id and Loc are always written; position and animation only when their flags are set.
			// Coordinates are floored, e.g. x 40.7 becomes X:40.
			string strparams = GetStringParam(TAG_ITEMID, m_itemId);
			strparams += m_cParamSeparator;
			strparams += GetStringParam(TAG_LOC, (uint)m_Localization);
			if (m_isOnScene)
			{
				strparams += m_cParamSeparator;
				strparams += GetStringParam(TAG_POS_X, Mathf.FloorToInt(m_posOnScene.x));
				strparams += m_cParamSeparator;				
				strparams += GetStringParam(TAG_POS_Y, Mathf.FloorToInt(m_posOnScene.y));				
			}
			if (m_isAppearAnim)
			{
				strparams += m_cParamSeparator;
				strparams += GetStringParam(TAG_ANIM, m_appearAnimTag);
			}
			return strparams;
		}
	}

	/// <summary>
	/// The version tag is "Version" followed by this number, i.e. "Version1", and marks the current
	/// parameter format.
	/// </summary>
	private int m_iVersion = 1;
	private string m_strVerstionTag = "Version";
	
	public List<GainItem>						m_GainItemList = new List<GainItem>();
	
	/// <summary>
	/// Index of the list entry that the editor callbacks update; this class never changes it, so
	/// they act on the first item.
	/// </summary>
	private int m_idEdited = 0;
	/// <summary>
	/// Candidate chosen for creation; null until ComputeItemToCreate picks one, and reset whenever
	/// parameters are reloaded.
	/// </summary>
	private GainItem							m_ItemToGain = null;
	
	/// <summary>
	/// Element built by the last SpecificApplyConsequence, or null when no candidate was
	/// integrated.
	/// </summary>
	private ElementModel						m_elemCreated = null;

	/// <summary>
	/// Values copied into the web-service log; only localization and secondary id are ever
	/// reassigned.
	/// </summary>
	private WSRequestDataPlayer.LocalizationObject _objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
	private uint _secondaryId = 0;
	private int _position = -1;
	private int _dirt = 0;
	private int _usury = 0;
	private uint _orientation = 0u;
	private uint _x = 0u;
	private uint _y = 0u;
	//
	// Constructor
	//
	
	public GainObjectConsequenceModel () : base (CONSEQUENCE_TYPE.GAIN_ITEM, 2)
	{
		m_GainItemList = new List<GainItem>();

		// Restricts this consequence to a fixed set of allowed type codes, stored in the base
		// field.
		m_allowedTypes = new uint[] {
			3u, 5u, 6u, 7u, 8u, 9u, 10u, 11u, 12u, 13u,
			14u, 15u, 16u, 17u, 18u, 19u, 20u, 21u, 22u, 23u,
			25u, 26u, 27u, 28u, 29u, 30u, 31u,
			57u, 58u, 59u, 60u, 61u, 62u, 63u, 64u, 65u, 66u, 67u, 68u,
			101u,
			200u, 201u, 202u
		};
	}
	
	public string GetVersionTag()
	{
		return m_strVerstionTag+m_iVersion.ToString();
	}
	
	public override string GetInfosForExportExcel ()
	{
		return "Gain object(s)";
	}
	
	public override bool CheckValidity(ref string _sInvalidDataStr)
	{
		bool ret = true;
		// Checks every candidate instead of stopping at the first, appending one line per id that
		// is not integrated to the caller's text.
		foreach (GainItem item in m_GainItemList)
		{
			if(!ItemModel.IsItemIntegrated(item.m_itemId))
			{
				_sInvalidDataStr += "Consequence de gain d'objet invalide, Item id " + item.m_itemId.ToString() + "\n";
				ret = false;
			}
		}
		return ret;
	}

	protected override bool	CheckParams (string[] _strParamsList)
	{
		// Accepts any non-empty list, since both formats need at least one entry.
		return _strParamsList.Length >= 1;
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// Clearing m_ItemToGain forces a fresh random pick after a reload.
		m_GainItemList.Clear();
		m_ItemToGain = null;
		// Current format: the first entry is "Version1" and each further entry is one GainItem
		// string; "Version1" alone gives an empty list.
		if ( _strParamsList.Length > 0 && GetVersionTag() == _strParamsList[0] ) {
			if ( _strParamsList.Length > 1 )	{
				for (int i=1;i<_strParamsList.Length;i++) {
					
					string strParam = _strParamsList[i];
					GainItem item = new GainItem(strParam);
					m_GainItemList.Add(item);
				}		
			}		
		}
		else
		{	// deprecated from here
		
			// Older format: an optional numeric localization, then a dash-separated list of item
			// ids that all share it. E.g. ["2", "10-11"] gives items 10 and 11 with localization
			// 2, while ["10-11"] leaves the localization undefined; entries after the second are
			// ignored.
			int iParams = 0;
			if ( _strParamsList.Length > 1 ) {
				uint uiLoc;
				if (uint.TryParse(_strParamsList[0], out uiLoc)) {
					_objectLocalization = (WSRequestDataPlayer.LocalizationObject)uiLoc;
					iParams++;
				}
				else {
					// A non-numeric localization fails the whole load.
					return false;
				}
			}
			else {
				_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
			}
			
			string[] strIdList = _strParamsList[iParams].Split('-');
			
			foreach(string strId in strIdList)
			{
				uint itemId = 0;
				if ( uint.TryParse(strId, out itemId) ) {
					GainItem item = new GainItem(itemId);
					m_GainItemList.Add(item);
					item.m_Localization = _objectLocalization;
				} else {
					// A non-numeric id fails the load, and the ids parsed before it stay in the
					// list.
					return false;
				}
			}
			return true;
		}
		return true;
	}

	public uint GetGainItemId ()
	{
		// Triggers a pick if none exists yet, so the item reported here is the one later created;
		// returns 0 when no candidate is integrated.
		uint idItem = 0;
		if ( m_ItemToGain == null ) {
			ComputeItemToCreate();
		}
		if ( m_ItemToGain != null ) {
			idItem = m_ItemToGain.m_itemId;
		}
		return idItem;
	}

	public void ComputeItemToCreate ()
	{
		// Only candidates whose items are integrated can be chosen; one is picked uniformly with
		// Random.Range, whose int upper bound is exclusive.
		m_ItemToGain = null;
		if ( m_GainItemList.Count > 0 )
		{
			List<GainItem> itemList = new List<GainItem>();
			foreach(GainItem item in m_GainItemList)
			{
				if(ItemModel.IsItemIntegrated(item.m_itemId))
					itemList.Add(item);
			}
			if ( itemList.Count > 0 ) {
				m_ItemToGain = itemList[Random.Range(0, itemList.Count)];
			}
		}
	}
	
	public override string GetStringParams ()
	{
		// Entries are joined with ';', e.g. "Version1;Id:10-Loc:2;Id:11-Loc:2", which
		// SpecificInitParams reads back in the current format.
		string strparams = GetVersionTag();
		
		if (m_GainItemList.Count > 0)
		{
			foreach (GainItem item in m_GainItemList)
			{
				strparams += ";";
				strparams += item.GetStringParams();
			}
		}
		return strparams;
	}
	
	public override void SetSpecificExteriorParam (object param)
	{
		// The editor passes a boxed uint item id, and the cast throws InvalidCastException for any
		// other type; with an empty list nothing is set.
		if (m_GainItemList != null && m_idEdited >= 0 && m_idEdited < m_GainItemList.Count)
		{
			GainItem itemGainItemToSet = null;
			
			if ( m_GainItemList[m_idEdited] == null ) {
				itemGainItemToSet = new GainItem((uint)param);				
				m_GainItemList[m_idEdited] = itemGainItemToSet;
			}
			else {
				m_GainItemList[m_idEdited].SetItemId((uint)param);
			}
		}
	}

	protected override bool	SpecificCallBackTagSelected (int _tagID)
	{
		// Sets the animation tag but not m_isAppearAnim, so the tag is only written out if the
		// item already had an Anim entry.
		if (m_GainItemList != null && m_idEdited >= 0 && m_idEdited < m_GainItemList.Count && m_GainItemList[m_idEdited] != null)
		{
			m_GainItemList[m_idEdited].m_appearAnimTag = _tagID;
		}
		return true;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		// The log is built before the localization is worked out; the fields assigned below
		// replace its defaults.
		ConsequenceGainObjectLog actionLogger = new ConsequenceGainObjectLog(m_consequenceCategory, fromId, consequenceId, (int)progress, m_elemCreated, 0, 100, WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED);
		if(m_elemCreated != null)
		{
			// Starts from the candidate's requested localization and drops it to undefined when
			// the target container cannot take the item.
			_objectLocalization = m_ItemToGain.m_Localization;
			// Clothes keep the requested localization only while the wardrobe has free slots.
			if(m_elemCreated.itemModel.IsCloth())
			{
				_secondaryId = Main.Instance.grid.WardRobe.id;
				if(!Main.Instance.Player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.WARDROBE))
				{
					_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
				}
			}
			if(m_elemCreated.itemModel.IsFood())
			{
				// Food keeps the stocker localization only if it is stockable, the stocker was
				// requested and the fridge has room; every other food case becomes undefined.
				if(m_elemCreated.itemModel.stockable && _objectLocalization == WSRequestDataPlayer.LocalizationObject.LOCATION_STOCKER)
				{
					_secondaryId = Main.Instance.grid.Fridge.id;
					if(Main.Instance.Player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.FRIDGE))
					{
						_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_STOCKER;
					}
					else
					{
						_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
					}
				}
				else
				{
					_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
				}
			}
		}
		// When nothing was created, these fields keep their values from the previous send, or
		// their initial ones.
		actionLogger.objectLocalization = _objectLocalization;
		actionLogger.secondaryId = _secondaryId;
		actionLogger.position = _position;
		actionLogger.dirt = _dirt;
		actionLogger.usury = _usury;
		actionLogger.orientation = _orientation;
		actionLogger.x = _x;
		actionLogger.y = _y;

		ActionLoggerManager.instance.AddAction(actionLogger);
		
		// Placement comes after logging and uses the _objectLocalization computed above.
		MoveNewItem();
	}
	
	private void MoveNewItem()
	{
		if(m_elemCreated == null)
			return;
		
		// A scene position is used when the item can be placed on the map, the ground or a
		// support; otherwise the container rules below apply.
		if (m_ItemToGain.m_isOnScene)
		{
			if ( m_elemCreated.itemModel.posableOnMap || m_elemCreated.itemModel.posableOnGround || m_elemCreated.itemModel.posableOnSupport )
			{
				m_elemCreated.position = m_ItemToGain.m_posOnScene;
				Main.Instance.CreateOnScene(m_elemCreated, false, true);
				return;
			}
		}
		if(m_elemCreated.itemModel.IsCloth())
		{
			// Clothes with a defined localization go into a wardrobe that has room, and are also
			// worn when the localization is LOCATION_PM; otherwise a popup shows the new element.
			if(Main.Instance.Player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.WARDROBE) && _objectLocalization != WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED )
			{
				Main.Instance.Player.AddElemToWardRobe(m_elemCreated, true);
				if (_objectLocalization == WSRequestDataPlayer.LocalizationObject.LOCATION_PM)
				{
					Main.Instance.myPerfectMan.WearElem(m_elemCreated, false);
				}
			}
			else
			{
				PopupManager.instance.OpenPopup("popup_item_created", new object[1]{m_elemCreated});
			}
		}
		else if(m_elemCreated.itemModel.IsFood())
		{
			// Food goes to the fridge only under the same three conditions used for the log; any
			// other case is marked undefined and a popup is shown instead.
			if(_objectLocalization == WSRequestDataPlayer.LocalizationObject.LOCATION_STOCKER
			   && m_elemCreated.itemModel.stockable
			   && Main.Instance.Player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.FRIDGE) )
			{
				Main.Instance.Player.AddElemToFridge(m_elemCreated, true);
				_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_STOCKER;
			}
			else
			{
				_objectLocalization = WSRequestDataPlayer.LocalizationObject.LOCATION_UNDEFINED;
				PopupManager.instance.OpenPopup("popup_item_created", new object[1]{m_elemCreated});
			}
		}
		else
		{
			// Create Object OnScene
			Main.Instance.CreateOnScene(m_elemCreated, true, false);
		}
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// A pick made earlier, e.g. by GetGainItemId, is reused. It is not cleared afterwards, so
		// repeated applications create the same item until the parameters are reloaded.
		if (m_ItemToGain == null)
		{
			ComputeItemToCreate();
		}
		m_elemCreated = null;
		if ( m_ItemToGain != null ) {
			// Each application builds a new ElementModel in NORMAL state at Element.DEFAULT_POS;
			// MoveNewItem places it later.
			m_elemCreated = new ElementModel(ItemModel.GetItemModel(m_ItemToGain.m_itemId), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
			if (m_elemCreated != null && m_ItemToGain.m_isAppearAnim) {
				m_elemCreated.SetAppearAnimTag(m_ItemToGain.m_appearAnimTag);
			}
		}
		return true;
	}
}
