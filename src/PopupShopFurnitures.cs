/*
 * Sets up the generic shop popup for the furniture shop, which registers seven shop entries: six
 * room or theme shops, then SHOP_NONE with an empty layer name. The constructor passes the
 * furniture popup GUI type to the base. InitPopup runs the base setup, then stores
 * "popup_furnitures_shop" as the popup to reopen and in _typePopup. GetShopName maps each shop
 * type to a text key, and InitBtnLayers gives each known subcategory button a fixed index inside
 * its own shop. The other overrides return fixed values, and because IsBtnAllVisible and
 * IsShopSelectorVisible are not overridden here, the base versions decide those.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupShopFurnitures : PopupShopGeneric
{
	#region Private Constants
	
	// GUI component constants
	private const string BTN_SUBCAT_HOBBY_PLANTS 	= "btn_hobby_plants";
	private const string BTN_SUBCAT_HOBBY_PET 		= "btn_hobby_pet";
	private const string BTN_SUBCAT_HOBBY_GAMES 	= "btn_hobby_games";
	private const string BTN_SUBCAT_HOBBY_HIGHTECH 	= "btn_hobby_hightech";
	private const string BTN_SUBCAT_HOBBY_REPAIR 	= "btn_hobby_repair";
	private const string BTN_SUBCAT_HOBBY_SPORT 	= "btn_hobby_sport";
	private const string BTN_SUBCAT_HOBBY_MUSIC 	= "btn_hobby_music";
	private const string BTN_SUBCAT_HOBBY_ART 		= "btn_hobby_art";
	
	private const string BTN_SUBCAT_DECORATION_VARIOUS 	= "btn_decoration_various";
	private const string BTN_SUBCAT_DECORATION_CURTAIN 	= "btn_decoration_curtain";
	private const string BTN_SUBCAT_DECORATION_CARPET 	= "btn_decoration_carpet";
	private const string BTN_SUBCAT_DECORATION_LAMP 	= "btn_decoration_lamp";
	private const string BTN_SUBCAT_DECORATION_PAINTING = "btn_decoration_painting";
	
	private const string BTN_SUBCAT_LIVINGROOM_HIGHTECH = "btn_livingroom_hightech";
	private const string BTN_SUBCAT_LIVINGROOM_DESK 	= "btn_livingroom_desk";
	private const string BTN_SUBCAT_LIVINGROOM_TVSTAND	= "btn_livingroom_tvstand";
	private const string BTN_SUBCAT_LIVINGROOM_LIBRARY 	= "btn_livingroom_library";
	private const string BTN_SUBCAT_LIVINGROOM_CHAIR 	= "btn_livingroom_chair";
	private const string BTN_SUBCAT_LIVINGROOM_TABLE 	= "btn_livingroom_table";
	private const string BTN_SUBCAT_LIVINGROOM_SOFA 	= "btn_livingroom_sofa";
	
	private const string BTN_SUBCAT_BATHROOM_ACCESSORY 	= "btn_bathroom_accessory";
	private const string BTN_SUBCAT_BATHROOM_TOILET 	= "btn_bathroom_toilet";
	private const string BTN_SUBCAT_BATHROOM_SINK 		= "btn_bathroom_sink";
	private const string BTN_SUBCAT_BATHROOM_BATH 		= "btn_bathroom_bath";
	
	private const string BTN_SUBCAT_BEDROOM_TABLE 		= "btn_bedroom_table";
	private const string BTN_SUBCAT_BEDROOM_CHEST 		= "btn_bedroom_chest";
	private const string BTN_SUBCAT_BEDROOM_WARDROBE 	= "btn_bedroom_wardrobe";
	private const string BTN_SUBCAT_BEDROOM_BED 		= "btn_bedroom_bed";
	
	private const string BTN_SUBCAT_KITCHEN_ACCESSORY 	= "btn_kitchen_accessory";
	private const string BTN_SUBCAT_KITCHEN_APPLIANCE 	= "btn_kitchen_appliance";
	private const string BTN_SUBCAT_KITCHEN_CHEST 		= "btn_kitchen_chest";
	private const string BTN_SUBCAT_KITCHEN_CHAIR 		= "btn_kitchen_chair";
	private const string BTN_SUBCAT_KITCHEN_TABLE 		= "btn_kitchen_table";
	
	// Text constants
    private const string TXT_KEY_POPUP_TITLE	= "txt_shopdescription_furniture";
	private const string BED_TXT_KEY 		= "txt_category_bed";
	private const string SOFA_TXT_KEY 		= "txt_category_sofa";
	private const string SANITARY_TXT_KEY 	= "txt_category_sanitary";
	private const string HOBBIES_TXT_KEY 	= "txt_category_hobbies";
	private const string GAMES_TXT_KEY 		= "txt_category_hightech";
	private const string DECORATIONS_TXT_KEY 	= "txt_category_decoration";
	private const string CUISINE_TXT_KEY 	= "txt_category_kitchen";
	private const string ALL_TXT_KEY 		= "txt_category_all";
	
	#endregion

	#region Public Methods

	public PopupShopFurnitures() : base(GUIManager.GUI_ELEM_TYPE.POPUP_FURNITURES_SHOP)
	{	
	}
	
	protected override void InitPopup ()
	{
		base.InitPopup();
		// The base setup runs before the popup name is recorded for reopening.
		Main.Instance.SetPopupToReopen("popup_furnitures_shop");
		_typePopup = "popup_furnitures_shop";
	}
	
	#endregion
	#region Protected Methods
	
	/// <summary>
	/// Returns a text key, not translated text, whereas GetPopupTile passes its key through
	/// UTextManager.GetText. Some keys do not match the shop names: the living room gets the sofa
	/// key, and SHOP_NONE gets the "all" key. A type with no case here, such as SHOP_BUILD, skips
	/// every branch and yields string.Empty.
	/// </summary>
	protected override string GetShopName(ShopModel.TYPE_SHOP2 shop)
	{
		string tmpName = string.Empty;
		switch(shop)
		{
			case ShopModel.TYPE_SHOP2.SHOP_BEDROOM: 	tmpName = BED_TXT_KEY; 		break;
			case ShopModel.TYPE_SHOP2.SHOP_LIVINGROOM: 	tmpName = SOFA_TXT_KEY; 	break;
			case ShopModel.TYPE_SHOP2.SHOP_BATHROOM: 	tmpName = SANITARY_TXT_KEY; 	break;
			case ShopModel.TYPE_SHOP2.SHOP_HOBBY: 		tmpName = HOBBIES_TXT_KEY; 	break;
			case ShopModel.TYPE_SHOP2.SHOP_DECORATION: 	tmpName = DECORATIONS_TXT_KEY; 	break;
			case ShopModel.TYPE_SHOP2.SHOP_KITCHEN: 	tmpName = CUISINE_TXT_KEY; 	break;
			// SHOP_NONE is the entry that InitShopLayers adds with no button layer, and its label
			// is the "all categories" key.
			case ShopModel.TYPE_SHOP2.SHOP_NONE: 		tmpName = ALL_TXT_KEY; 		break;
		}
		
		return tmpName;
	}
	
	/// <summary>
	/// This name matches the string given to SetPopupToReopen and stored in _typePopup in
	/// InitPopup, so the three must stay identical.
	/// </summary>
	protected override string GetGameobjectName ()
	{
		return "popup_furnitures_shop";
	}
	
	protected override string GetPopupTile ()
	{
		return UTextManager.GetText(TXT_KEY_POPUP_TITLE);
	}
	
	protected override string GetAssetName ()
	{
		// This is the same asset name the build popup returns. The two popups differ in the shops
		// and buttons they register, not in this asset.
		return "INTERFACE_POPUP_SHOP_mc_furniture_shop";
	}
	
	protected override string GetPnjAssetName ()
	{
		return "pnj_popup_furniture_01";
	}
	
	/// <summary>
	/// The base receives the shops in this call order. SHOP_NONE comes last with string.Empty
	/// because no button layer belongs to it.
	/// </summary>
	protected override void InitShopLayers ()
	{
		AddShop(ShopModel.TYPE_SHOP2.SHOP_LIVINGROOM, LAYER_BTN_LIVINGROOM);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_HOBBY, LAYER_BTN_HOBBY);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_DECORATION, LAYER_BTN_DECORATION);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_BATHROOM, LAYER_BTN_BATHROOM);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_BEDROOM, LAYER_BTN_BEDROOM);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_KITCHEN, LAYER_BTN_KITCHEN);
		AddShop(ShopModel.TYPE_SHOP2.SHOP_NONE, string.Empty);
	}
	
	protected override void InitBtnLayers(GUIButton[] btnsLayer)
	{
		foreach (GUIButton btnTmp in btnsLayer)
		{
			// Matching is by exact buttonName against the constants above. Any other name hits the
			// default, so it gets neither subcategory setup nor an index.
			switch (btnTmp.buttonName)
			{
				// HOBBY
				case BTN_SUBCAT_HOBBY_PLANTS: 	
					// Each case first prepares the button with InitSubCatBtn and then registers
					// its name with the index through AddBtnSubCatIdx, always in that order.
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 7);
				break;
				case BTN_SUBCAT_HOBBY_PET: 		
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 6);
				break;
				case BTN_SUBCAT_HOBBY_GAMES: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 5);
				break;
				case BTN_SUBCAT_HOBBY_HIGHTECH: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 4);
				break;
				case BTN_SUBCAT_HOBBY_REPAIR: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_HOBBY_SPORT: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_HOBBY_MUSIC: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_HOBBY_ART: 		
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				// DECORATION
				case BTN_SUBCAT_DECORATION_VARIOUS: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 4);
				break;
				case BTN_SUBCAT_DECORATION_CURTAIN: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_DECORATION_CARPET: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_DECORATION_LAMP: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_DECORATION_PAINTING: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				// LIVINGROOM
				case BTN_SUBCAT_LIVINGROOM_HIGHTECH: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 6);
				break;
				case BTN_SUBCAT_LIVINGROOM_DESK: 	
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 5);
				break;
				case BTN_SUBCAT_LIVINGROOM_TVSTAND: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 4);
				break;
				case BTN_SUBCAT_LIVINGROOM_LIBRARY: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_LIVINGROOM_CHAIR: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_LIVINGROOM_TABLE: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_LIVINGROOM_SOFA: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				// BATHROOM
				case BTN_SUBCAT_BATHROOM_ACCESSORY: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_BATHROOM_TOILET: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_BATHROOM_SINK: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_BATHROOM_BATH: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				// BEDROOM
				case BTN_SUBCAT_BEDROOM_TABLE: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_BEDROOM_CHEST: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_BEDROOM_WARDROBE: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_BEDROOM_BED: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;
				// KITCHEN
				case BTN_SUBCAT_KITCHEN_ACCESSORY: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 4);
				break;
				case BTN_SUBCAT_KITCHEN_APPLIANCE: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 3);
				break;
				case BTN_SUBCAT_KITCHEN_CHEST: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 2);
				break;
				case BTN_SUBCAT_KITCHEN_CHAIR: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 1);
				break;
				case BTN_SUBCAT_KITCHEN_TABLE: 
					InitSubCatBtn(btnTmp); 
					AddBtnSubCatIdx(btnTmp.buttonName, 0);
				break;

				// Buttons from the shop layers that are not subcategory buttons end up here and
				// are left as they are.
				default: break;
			}
		}
	}
	#endregion
}
