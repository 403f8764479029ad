/*
 * Builds and fills the level-up popup. InitPopupLevelUp stores the new level and the character,
 * places the object under a parent and requests the popup asset. InitPopup then wires the buttons,
 * writes the title texts and collects the tagged unlock buttons into _listBtn. From there
 * InitHolders, DisplayItems and CheckAllBtn work on matching indices of _listBtn, _holders,
 * _holdersText and _displayedObjects. GetListToShow chooses which items of the new level are
 * shown, CreateCharacterPortrait puts the character's portrait camera image onto a plane, and
 * InitLevelUpGauges writes the gauge bonus texts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopUpLevelUp : PopupBase
{
#region VARIABLES

	protected override void InitPopup()
	{
		// Layer 11 is also given to the item previews in DisplayItems and to the portrait plane,
		// so all these parts share one render layer.
		Utils.SetLayerRecursively(gameObject, 11);
		guiMovieClip.SetWrapMode(WrapMode.Once);
		InitButton();
		Utils.SetClipText(guiMovieClip, MC_TXT_TITLE_LVL_UP, UTextManager.GetText("txt_mc_txt_title_levelup"), Utils.TextFlag.None);
		Utils.SetClipText(guiMovieClip, MC_TXT_TITLE_COUNT_LVL_UP, _level.ToString(), Utils.TextFlag.None);
		
		UMovieClipBase layerPm = guiMovieClip.FindByName("layer_pm");
		layerPm.gameObject.SetActive(false);
		

		// create holders
		_listBtn = new List<UMovieClip>();
		UMovieClip btn = null;
		string tag;
		for (int i = 0; i < NB_BTN_UNLOCK; i++)
		{
			// The tag gets a two-digit suffix: i = 0 gives BTN_UNLOCK_ITEM + "01". Buttons that
			// are not found are skipped, so _listBtn can end up shorter than NB_BTN_UNLOCK.
			tag = BTN_UNLOCK_ITEM +  ((i + 1 < 10) ? "0" : string.Empty) + (i + 1).ToString();
			btn = guiMovieClip.FindByTag(tag) as UMovieClip;
			if (btn != null)
			{
				_listBtn.Add(btn);
			}
		}

		// InitHolders reads _listBtn, so it must run after the loop above, and DisplayItems needs
		// the holders it builds.
		InitHolders();
		StartCoroutine(CreateCharacterPortrait());
		CheckAllBtn();
		DisplayItems();
		InitLevelUpGauges();
	}

	/// <summary>
	/// Attaches the level-share object; ClosePopup clears it again before the base close runs.
	/// </summary>
	protected override void InitShare()
	{
		base.InitShare();
		m_shareOG = new OpenGraphWinLevel(_level, false);
	}

	public override void ClosePopup()
	{
		m_shareOG = null;
		base.ClosePopup();
	}

	/// <summary>
	/// Takes one holder per button by HOLDER_ITEM tag and that holder's text components, kept at
	/// the same index as the button. Holders from index _capacity upward are then hidden.
	/// </summary>
	private void InitHolders()
	{
		if (guiMovieClip == null)
			return;

		_holders = new List<UMovieClipBase>();	
		foreach (UMovieClip btn in _listBtn)
		{
			_holders.Add(btn.FindByTag(HOLDER_ITEM));
		}

		_holdersText = new List<UMovieClipText[]>(_holders.Count);
		foreach (UMovieClipBase holder in _holders)
		{
			_holdersText.Add(holder.GetComponentsInChildren<UMovieClipText>());
		}

		int nbHolders = _holders.Count;
		if (_capacity > nbHolders) // prevent incoherence between params set in inspector 
			return;
		
		// With _capacity 3 and three holders this loop does not run; with five holders, holders 3
		// and 4 are hidden.
		for (int i = _capacity ; i < nbHolders ; i++)
		{
			_holders[i].Visible = false;		
		}
	}

	/// <summary>
	/// Fills the item slots from GetListToShow. LAYER_UNBLOCKED_ITEM + 1 is string concatenation,
	/// giving the name ending in "01". One item shows layer 01 only, two items show 01 and 03, and
	/// any other count, zero included, shows all three.
	/// </summary>
	private void DisplayItems()
	{
		if (_holders == null)
			return;

		int sizeHolders = _holders.Count;
		GUIButton gui;
		UMovieClipBase holder;
		UMovieClipText[] txtHolder;
		UMovieClipBase btn;
		int firstIndexItemTolook = 0;		
		
		// Get items and sort by price
		ItemModel item;
		List<ItemModel> listModelItems = GetListToShow();
		int nbItems = 0;
		if(listModelItems != null)
		{
			nbItems = listModelItems.Count;
			if(nbItems == 1)
			{
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 1).Visible = true;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 2).Visible = false;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 3).Visible = false;
			}
			else if(nbItems == 2)
			{
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 1).Visible = true;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 2).Visible = false;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 3).Visible = true;
			}
			else {
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 1).Visible = true;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 2).Visible = true;
				guiMovieClip.GetLayer(LAYER_UNBLOCKED_ITEM + 3).Visible = true;
			}
				
			// i walks the item list while firstIndexItemTolook walks holders and buttons. With two
			// items, the extra step at the end of the body puts them in slots 0 and 2: i = 0 uses
			// slot 0, the index becomes 1 and then 2, so i = 1 uses slot 2. This matches layers 01
			// and 03.
			for (int i = 0 ; i < _capacity && i < nbItems && firstIndexItemTolook < sizeHolders && firstIndexItemTolook < _capacity; ++i, ++firstIndexItemTolook)
			{
				holder = _holders[firstIndexItemTolook] ;
				txtHolder = _holdersText[firstIndexItemTolook];
				btn = _listBtn[firstIndexItemTolook];
				item = (ItemModel)listModelItems[i];

				holder.Visible = true;
				// Each preview is appended in slot order, and CheckAllBtn pairs _displayedObjects
				// with _listBtn by that position.
				_displayedObjects.Add(ObjectFactory.instance.createObjectPreview(item, holder.gameObject, 40.0f, 11));

				foreach (UMovieClipText txt in txtHolder)
				{
					if (txt != null)
					{
						// Every text under the holder shows "Item " plus the id; id 42 gives "Item
						// 42".
						txt.SetText("Item " + item.id);
					}
				}


				// Item Price
				UMovieClipBase[] pricesTxt = (btn as UMovieClip).FindAllByTag(PRICE_TXT_TAG);
				
				foreach(UMovieClipBase tfPrice in pricesTxt) 
				{
						tfPrice.SetOutlineText(true, PRICE_OUTLINE_COLOR, 1.0f);

						UMovieClipText[] priceTxts = tfPrice.GetComponentsInChildren<UMovieClipText>(true);
						foreach (UMovieClipText priceTxt in priceTxts)
						{
							if (priceTxt != null)
							{
								// A coin price above zero wins and shows the coin icon. Otherwise
								// a love price above zero shows the love icon. When both are zero,
								// neither the text nor the icon layers are changed.
								if (item.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE) > 0)
								{
									priceTxt.SetText(item.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE).ToString());
									(btn as UMovieClip).GetLayer(LAYER_COINS_PRICE).Visible = true;
									(btn as UMovieClip).GetLayer(LAYER_LOVE_PRICE).Visible = false;
									
								}
								else if (item.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE) > 0)
								{
									priceTxt.SetText(item.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE).ToString());
									(btn as UMovieClip).GetLayer(LAYER_COINS_PRICE).Visible = false;
									(btn as UMovieClip).GetLayer(LAYER_LOVE_PRICE).Visible = true;
								}
							}
						}
				}

				
				// show item infos on itemA rollover
				gui = holder.GetComponent<GUIButton>();
				if (gui != null)
				{
					// The button carries the item as its parameter, and it is locked in its "on"
					// state only when it shows _selectedItem.
					gui.Param(item);
					gui.LockState = "on";
					if (_selectedItem != null && item.id == _selectedItem.id)
					{
						gui.LockButton();
					}
					else
					{
						gui.UnlockButton();
					}
				}

					if(nbItems == 2 )
					{
						firstIndexItemTolook += 1;
					}
			}

		}
		
		// Leftover holders are hidden only when the slot index equals the item count. One item
		// ends at 1 and hides holders 1 onward. Zero items end at 0 and hide them all. Two items
		// end at 4, so nothing is hidden here.
		if(firstIndexItemTolook == nbItems)
		{
			for (int i = nbItems; i <= sizeHolders - 1 ; i++)
			{
				_holders[i].Visible = false;
			}
		}
		
	}

	/// <summary>
	/// Coroutine: waits delay seconds, then plays the clip.
	/// </summary>
	IEnumerator PlayIn(UMovieClip mc, float delay)
	{
		yield return new WaitForSeconds(delay);
		mc.Play();
	}

	/// <summary>
	/// After the delay it sets the button clip's state and hides its "layer_selected" child. A null
	/// button ends the coroutine at once, without waiting.
	/// </summary>
	IEnumerator ChangeStateIn(GUIButton button, int stateID, float delay)
	{
		if (button == null)
			yield break;
		yield return new WaitForSeconds(delay);
		UMovieClip clip = button.GetMovieClip();

		if (clip != null)
		{
			clip.SetState(stateID);
		}

		Transform layerSelected = button.transform.FindChild("layer_selected");
		if (layerSelected != null)
		{
			layerSelected.gameObject.SetActive(false);
		}
		else
		{
			Debug.Log("Layer not found");
		}

	}

	/// <summary>
	/// Runs only when a character is set, no plane exists yet and the popup clip is present. The
	/// plane is built under the "pm" clip with an unlit transparent shader. It is textured with the
	/// target texture of the character's portrait camera, so it shows whatever that camera renders.
	/// </summary>
	IEnumerator CreateCharacterPortrait()
	{
		if (_perfectMan != null && _portraitPlane == null && guiMovieClip != null)
		{
			// Yielding a plain value resumes the coroutine on the next frame, so this polls once
			// per frame until the model is loaded.
			while (!_perfectMan.isLoaded || _perfectMan.modelInterface == null)
				yield return false;
			
			UMovieClipBase pmAvatarClip = guiMovieClip.FindByTag(PM);
			if (pmAvatarClip == null)
				yield break;
			
			if (_portraitPlane == null)
			{
				_portraitPlane = new GameObject(PORTRAIT_PLANE_NAME);
				_portraitPlane.transform.parent = pmAvatarClip.transform;
				_portraitPlane.transform.localPosition = POS_PM;
				_portraitPlane.layer = 11;

				Renderer[] renderers = pmAvatarClip.transform.GetComponentsInChildren<Renderer>(true);
				foreach (Renderer currentRenderer in renderers)
				{
					// The clip's own renderers are switched off so only the plane's texture is
					// drawn in its place.
					currentRenderer.enabled = false;
				}

				MeshFilter meshFil = _portraitPlane.AddComponent<MeshFilter>();
				meshFil.mesh = ObjectFactory.instance.createPlane(PORTRAIT_PLANE_SIZE);
				
				_portraitPlane.AddComponent<MeshRenderer>();
				_portraitPlane.renderer.material.shader = Shader.Find("Unlit/Transparent");
			}
			
			_portraitPlane.renderer.material.SetTexture("_MainTex", _perfectMan.modelInterface.cameraPortrait.targetTexture);
			guiMovieClip.GetLayer("layer_pm").Visible = true;
		}
	}

	/// <summary>
	/// Pairs each preview with the button at the same position. The selected item keeps "on" for
	/// both rollover and rollout, and the others get "rollover" and "off". RollOut applies the
	/// rollout state at once. This needs _listBtn to have at least as many entries as
	/// _displayedObjects.
	/// </summary>
	private void CheckAllBtn()
	{
		
		bool isSelected;
		GUIButton buttonScr;		
		
		int cpt = 0;
		foreach (ObjectPreview objPrev in _displayedObjects)
		{
			isSelected = false;
		
			buttonScr = _listBtn[cpt].GetComponent<GUIButton>();
			
			if (_selectedItem != null && objPrev.elemModel.id == _selectedItem.id)
			{
				isSelected = true;
			}
			
			if (isSelected)
			{
				buttonScr.RollOverName = "on";
				buttonScr.RollOutName = "on";
				buttonScr.RollOut();
			}
			else
			{
				buttonScr.RollOutName = "off";
				buttonScr.RollOverName = "rollover";
				buttonScr.RollOut();
			}

			cpt ++;
		}
	}
	
	/// <summary>
	/// Keeps items of the current level that have a shop entry and sorts them by love price
	/// descending, then by coin price descending. Love/coin pairs (5,10), (0,20), (5,30) sort to
	/// (5,30), (5,10), (0,20). It then takes the first item of each itemTypeId up to _capacity and
	/// fills any free places from the rest in sorted order. Types A, A, B give A1, B, A2.
	/// </summary>
	private List<ItemModel> GetListToShow()
	{
		List<ItemModel> allItems = ItemModel.GetListItems();
		List<ItemModel> itemsPrices = new List<ItemModel>();
		List<ItemModel> newItems = new  List<ItemModel>();

		// filter level items
		foreach(ItemModel item in allItems)
		{
			if (item.level == _level && ShopModel.GetShopItem(item.id) != null)
						itemsPrices.Add(item);
		}

		// sort by price
		itemsPrices.Sort((x,y)=>{
			if (x.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE) != y.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE))
			{
				return y.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE) - x.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
			}
			
			return y.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE) - x.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
		});

        // re-sort items to avoid duplicate categories
		List<ItemModel> _itemsFiltered = new  List<ItemModel>(itemsPrices);
		
		foreach(ItemModel item in _itemsFiltered)
		{
			if(!newItems.Exists(delegate(ItemModel obj) { return obj.itemTypeId == item.itemTypeId; }))
			{
				newItems.Add(item);
				itemsPrices.Remove(item);
			}

			if (newItems.Count == _capacity)
			{
				break;
			}
		}

		while(newItems.Count < _capacity && itemsPrices.Count > 0)
		{
			newItems.Add(itemsPrices[0]);
			itemsPrices.RemoveAt(0);
		}
		
		return newItems;
	}

	/// <summary>
	/// Coroutine: waits time seconds, then runs DisplayItems again.
	/// </summary>
	IEnumerator WaitForDisplay(float time)
	{
		yield return new WaitForSeconds(time);
		DisplayItems();
	}

	/// <summary>
	/// Makes both gauge clips play once, then replaces "[value]" in each localized text with a
	/// maximum upgrade value: index 0 for happiness and index 1 for energy. A text containing
	/// "[value]" with value 5 gets "5" in its place.
	/// </summary>
	private void InitLevelUpGauges()
	{
		UMovieClip happinessMC = guiMovieClip.FindByTag(MC_LVL_UP_HAPPINESS) as UMovieClip;
		if (happinessMC != null)
		{
			Utils.SetWrapAnimationRecursively(happinessMC.gameObject, WrapMode.Once);
		}

		UMovieClip energyMC = guiMovieClip.FindByTag(MC_LVL_UP_ENERGY) as UMovieClip;
		if (energyMC != null)
		{
			Utils.SetWrapAnimationRecursively(energyMC.gameObject, WrapMode.Once);
		}

		uint value = GDModel.instance.gaugesLevelUpMaxUpgrade[0];
		string txt = UTextManager.GetText("txt_levelup_gauge_happiness");
		txt = txt.Replace("[value]", value.ToString());
		
		Utils.SetClipText(guiMovieClip, MC_TXT_LVL_UP_HAPPINESS, txt, Utils.TextFlag.None);

		value = GDModel.instance.gaugesLevelUpMaxUpgrade[1];
		txt = UTextManager.GetText("txt_levelup_gauge_energy");
		txt = txt.Replace("[value]", value.ToString());
		
		Utils.SetClipText(guiMovieClip, MC_TXT_LVL_UP_ENERGY, txt, Utils.TextFlag.None);
	}

	#region BUTTONS

	private bool OnBtnClosePopup(System.Object obj)
	{
		ClosePopup();
		return true;
	}

	private bool OnBtnItem(System.Object obj)
	{	
		return true;
	}

	#endregion
#endregion
#region MEMBERS

	/// <summary>
	/// Searches inactive children as well, gives each button the root clip, and attaches callbacks
	/// by exact buttonName. Names that match neither case get no callback.
	/// </summary>
	protected void InitButton()
	{
		GUIButton[] guiButtons = graphicView.GetComponentsInChildren<GUIButton>(true);// true : to find inactive children gameObject

		foreach (GUIButton g in guiButtons)
		{
			g.rootMovieClip = guiMovieClip;
			switch (g.buttonName)
			{
				case BTN_CLOSE:
					g.SetCallBack(guiType, OnBtnClosePopup, null, null, null, null, null);
					break;			
					
				case BTN_UNLOCK_ITEM:
					g.SetCallBack(guiType, OnBtnItem, null, null, null, null, null);
					g.LockState = "on";
					break;
			}
		}
	}

	/// <summary>
	/// Registers the popup with the base class under the POPUP_LEVEL_UP type.
	/// </summary>
	public PopUpLevelUp() : base(GUIManager.GUI_ELEM_TYPE.POPUP_LEVEL_UP)
	{

	}
	
	/// <summary>
	/// Sets _level and _perfectMan before requesting the asset; InitPopup, InitShare and
	/// GetListToShow all read them. The popup sits at the parent's local origin.
	/// </summary>
	public void InitPopupLevelUp(Transform parent, Character perfectMan, int newLevel)
	{
		_level 		= newLevel;
		_typePopup 	= "popup_level_up";

		_perfectMan = perfectMan;
		gameObject.name = POPUP_NAME;
		gameObject.transform.parent	= parent;
		gameObject.transform.localPosition = Vector3.zero;

		LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_level_up_popup", LoadMode.EmbeddedThenRemote);
	}

	/// <summary>
	/// Drops the clip and button references after the base cleanup.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		guiMovieClip =  null;
		_listBtn = null;
	}

	/// <summary>
	/// Plays the level-up sound effect after the base show.
	/// </summary>
	public override void Show()
	{
		base.Show();
		
		SoundManager.Instance.PlaySFX("music_gain_level", false);
	}	

	protected const string POPUP_NAME = "LevelUpPopup";

	// button close txt_btn_return_title
	const string BTN_CLOSE					= "btn_close";

	// button's holder name in fla
	const string BTN_UNLOCK_ITEM			= "btn_unblocked_item_";	
	
	// holder's name in btn of fla
	const string HOLDER_ITEM				= "skin_item";	

	// price's name
	const string PRICE_TXT_TAG				= "txt_nbr_price_item";

	// item name text field
	const string NAMEITEM_TXT_TAG			= "txt_item_name";
	
	// item block or not
	const string  LAYER_UNBLOCKED_ITEM		= "layer_btn_unblocked_item_0";

	const string  LAYER_COINS_PRICE			= "layer_coin_icon";	
	
	const string  LAYER_LOVE_PRICE			= "layer_love_point";	

	const string MC_TXT_TITLE_COUNT_LVL_UP		= "mc_txt_title_count_levelup";

	const string MC_TXT_TITLE_LVL_UP		= "mc_txt_title_levelup";

	const string MC_TXT_LEVEL_UP			= "mc_txt_levelup";
	
	const string MC_TXT_LVL_UP_HAPPINESS	= "mc_txt_more_mood";
	const string MC_LVL_UP_HAPPINESS		= "mc_more_mood";
	
	const string MC_TXT_LVL_UP_ENERGY		= "mc_txt_more_energy";
	const string MC_LVL_UP_ENERGY			= "mc_more_energy";
	
	const string ANIM_PANEL					= "anim_panel";
	
	const string CONFETTIS					= "anim_confettis";

	const string PM							= "pm";

	readonly static Vector3 POS_PM = new Vector3(0.0f, 15.0f, 0.0f);

		
	const string PORTRAIT_PLANE_NAME = "PerfectManPlane";
	const float PORTRAIT_PLANE_SIZE = 110.0f;
	
	readonly static Color PRICE_OUTLINE_COLOR = Color.white;

	
	/// <summary>
	/// Number of unlock buttons searched by tag in InitPopup.
	/// </summary>
	const int NB_BTN_UNLOCK = 3;


	UMovieClipText		_title;
	UMovieClipText		_levelTxt;
	List<UMovieClipBase>	_holders = new List<UMovieClipBase>();
	List<UMovieClipText[]>	_holdersText = new List<UMovieClipText[]>();

	List<ObjectPreview> _displayedObjects = new List<ObjectPreview>();

	List<UMovieClip>	_listBtn;
	ItemModel 	_selectedItem;
	/// <summary>
	/// Upper bound on items chosen by GetListToShow, on visible holders and on the slots filled by
	/// DisplayItems.
	/// </summary>
	int _capacity = 3;

	int _level;

	Character 	_perfectMan;
	GameObject 	_portraitPlane;
#endregion
}
