/*
 * Sets up the generic shop popup for a single building shop. The constructor passes the build
 * popup GUI type to the base, and the overrides supply fixed names, asset names, a localized title
 * and the visibility flags. InitPopup runs the base setup, then stores "popup_build_shop" with
 * Main as the popup to reopen and in _typePopup. InitBtnLayers sets up only the five known
 * subcategory buttons it receives.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupShopBuild : PopupShopGeneric
{
	#region Private Constants
	
	// GUI component constants
	private const string BTN_SUBCAT_BUILD_WINDOW		= "btn_build_window";
	private const string BTN_SUBCAT_BUILD_DOOR			= "btn_build_door";
	private const string BTN_SUBCAT_BUILD_WALLPAPER		= "btn_build_wallpaper";
	private const string BTN_SUBCAT_BUILD_FLOOR			= "btn_build_floor";
	private const string BTN_SUBCAT_BUILD_ROOM			= "btn_build_room";
	
	// Text constants
	private const string TXT_KEY_POPUP_TITLE	= "txt_shopdescription_works";
	private const string ROOM_TXT_KEY 			= "txt_room_category";
	private const string FLOOR_TXT_KEY 			= "txt_floor_category";
	private const string WALLPAPER_TXT_KEY 		= "txt_wallpaper_category";
	private const string WINDOW_TXT_KEY 		= "txt_windows_category";
	private const string DOOR_TXT_KEY 			= "txt_door_category";
	private const string VARIOUS_TXT_KEY 		= "txt_various_category";
	
	#endregion

	#region Public Methods

	public PopupShopBuild() : base(GUIManager.GUI_ELEM_TYPE.POPUP_BUILD_SHOP)
	{	
	}
	
	protected override void InitPopup ()
	{
		base.InitPopup();
		// The base setup runs first. The same literal is returned by GetGameobjectName, so a
		// rename has to change all three uses together.
		Main.Instance.SetPopupToReopen("popup_build_shop");
		_typePopup = "popup_build_shop";
	}
	
	#endregion
	#region Protected Methods
	
	protected override string GetPopupTile ()
	{
		return UTextManager.GetText(TXT_KEY_POPUP_TITLE);
	}
	
	protected override string GetShopName(ShopModel.TYPE_SHOP2 shop)
	{
		// Returns an empty name for every shop type; this popup adds only the build shop and hides
		// the shop selector.
		return string.Empty;
	}
	
	protected override string GetGameobjectName ()
	{
		return "popup_build_shop";
	}
	
	protected override string GetAssetName ()
	{
		return "INTERFACE_POPUP_SHOP_mc_furniture_shop";
	}
	
	protected override string GetPnjAssetName ()
	{
		return "pnj_popup_build_01";
	}
	
	protected override bool IsBtnAllVisible ()
	{
		return true;
	}
	
	protected override bool IsShopSelectorVisible ()
	{
		return false;
	}
	
	protected override void InitShopLayers ()
	{
		// SHOP_BUILD is the only shop registered, and it is paired with the inherited
		// LAYER_BTN_BUILD layer name.
		AddShop(ShopModel.TYPE_SHOP2.SHOP_BUILD, LAYER_BTN_BUILD);
	}
	
	protected override void InitBtnLayers(GUIButton[] btnsLayer)
	{
		foreach (GUIButton btnTmp in btnsLayer)
		{
			// Buttons are matched by exact buttonName, and unlisted names fall to the default
			// untouched. Each known button is set up as a subcategory button and given an index:
			// room 0, floor 1, wallpaper 2, door 3, window 4.
			switch (btnTmp.buttonName)
			{
				case BTN_SUBCAT_BUILD_WINDOW: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 4);
				break;
				case BTN_SUBCAT_BUILD_DOOR:   	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_BUILD_WALLPAPER:
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_BUILD_FLOOR:  	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_BUILD_ROOM: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				default: break;
			}
		}
	}

	#endregion
}
