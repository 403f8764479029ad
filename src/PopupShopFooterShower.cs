/*
 * Drives the shop button bar found by tag inside a given clip. InitButtons gives every GUIButton
 * in the bar OnEnterShop as its action and CheckShopButton as its check, and sets each known
 * button's Param to the popup it opens. The men-in-grey button instead asks for confirmation
 * through a generic popup. Callers put popup names in shopsToGreyOut to make CheckShopButton
 * return false for those buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelviFen.Unity;

public class PopupShopFooterShower {

    private const float FOOTER_SHOP_HEIGHT  = 35f;
    private const string FOOTER_SHOP_TAG    = "btn_barre_btnshop";
    private const string FOOTER_SHOP_LAYER  = "layer_barre_btnshop";
    
    private UMovieClip m_baseClip;
    private UMovieClip m_baseBarClip;

    /// <summary>
    /// Holds popup names, which are compared with each button's Param in CheckShopButton.
    /// </summary>
    public List<string> shopsToGreyOut = new List<string>();

	/// <summary>
	/// If the clip is null or the tagged bar is missing, only an error is logged; InitButtons then
	/// depends on m_baseBarClip, so it needs a valid bar.
	/// </summary>
	public PopupShopFooterShower(UMovieClip baseClip) {
        if(baseClip != null) {
		    m_baseClip = baseClip;
            m_baseBarClip = m_baseClip.FindByTag(FOOTER_SHOP_TAG) as UMovieClip;
        }
		if(m_baseClip == null || m_baseBarClip == null) {
			Debug.LogError("Invalid base clip or layer not found.");
		}
	}
	
	public void InitButtons() {
        GUIButton[] buttons = m_baseBarClip.gameObject.GetComponentsInChildren<GUIButton>(true);
		foreach (GUIButton b in buttons) {
			// Every button first gets the shop callbacks; the men-in-grey case below replaces
			// them, and unknown names keep these callbacks with no Param set here.
			b.SetCallBack(GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP, new CallBackBtnMethod(OnEnterShop), new CallBackBtnMethod(CheckShopButton), null, null, null, null);

			switch (b.buttonName) {
			case "btn_new":		b.Param("popup_credits");			break;
			case "btn_surgery":	b.Param("popup_buy_surgery");		break;
			case "btn_meningrey":
				b.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, new CallBackBtnMethod(MenInGrey), new CallBackBtnMethod(CheckShopButton), null, null, null, null);
				
				break;
			case "btn_build":	b.Param("popup_build_shop");		break;
			case "btn_clothes":	b.Param("popup_buy_wardrobe");		break;
			case "btn_feeding":	b.Param("popup_feeding");			break;
			case "btn_furnitures":	b.Param("popup_furnitures_shop");	break;
			case "btn_hairstyle":	b.Param("popup_buy_hair");			break;
			}
		}
	}


	/// <summary>
	/// Closes whatever popup is open first, so shops replace each other instead of stacking. A null
	/// or empty name only closes the open popup.
	/// </summary>
	bool OnEnterShop(object _obj) {
	    PopupManager.instance.CloseCurrentPopup();
		string popup = (string)_obj;
		if (!string.IsNullOrEmpty(popup)) {
			if (popup == "popup_credits") {
                // The credits shop opens with FILTER_LOVE when the player has a promo coin, and
                // with FILTER_ALL otherwise.
                PopupManager.instance.OpenPopup(popup, Main.Instance.Player, (Main.Instance.Player.GetCurrencyData().HasPromoCoin()) ? (PopupBuyCredits.FILTER.FILTER_LOVE) : (PopupBuyCredits.FILTER.FILTER_ALL), null, null);
			} else {
				PopupManager.instance.OpenPopup(popup);
			}
		}
		return true;
	}



	/// <summary>
	/// Opens a confirmation popup; only its OK callback calls CallMenInGrey, and cancel just
	/// returns true.
	/// </summary>
	bool MenInGrey(object _obj) {
		CallBackBtnMethod okCb = new CallBackBtnMethod(delegate(object paramobj) {
			Main.Instance.CallMenInGrey();	return true;
		});
		CallBackBtnMethod cancelCb = new CallBackBtnMethod(delegate(object paramobj) {		return true;	});

		PopupManager.instance.OpenPopup("popup_gen", "txt_men_in_grey_confirm", null, okCb, cancelCb);
		return true;
	}


    /// <summary>
    /// Returns false when the button's popup name is in shopsToGreyOut; the parameter is cast to
    /// string.
    /// </summary>
    public bool CheckShopButton(object _shop) {
        return !shopsToGreyOut.Contains((string)_shop);
    }
}
