/*
 * Sells energy packs for in-game money through a popup with four pack buttons and a Buy button.
 * InitPopupEnergy places the popup and loads its asset, unless the player is at a friend's place,
 * where it closes at once. InitPopup then wires the buttons and writes each pack's price and
 * quantity. Picking a pack stores its number (1 to 4) in _selectedBtnEnergy and unlocks Buy. Buy
 * checks the player's money for that pack and, if there is enough, ApplyBuyPack grants the energy,
 * takes the money and closes. The price and quantity pairs are written in InitPopup, OnBtnBuy and
 * ApplyBuyPack, and must stay equal so the shown price is the one charged.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupEnergy : PopupBase {

	// --------------------------------------------------------------------------
	// consts
	protected const string		POPUP_NAME		= "EnergyPopup";

	// --------------------------------------------------------------------------
	// members

	private const string BTN_CLOSE 				= "btn_close";

	private const string BTN_ENERGIE_ITEM_01 	= "btn_energy_item_01";
	private const string BTN_ENERGIE_ITEM_02 	= "btn_energy_item_02";
	private const string BTN_ENERGIE_ITEM_03 	= "btn_energy_item_03";
	private const string BTN_ENERGIE_ITEM_04 	= "btn_energy_item_04";

	private const string BTN_BUY 				= "btn_buy";

	/// <summary>
	/// Number of the picked pack, 1 to 4, matching the Param given to each pack button; 0 means
	/// none picked yet, and Buy stays locked in that state.
	/// </summary>
	private int _selectedBtnEnergy = 0;

	public PopupEnergy() : base(GUIManager.GUI_ELEM_TYPE.POPUP_ENERGY) {
	}
	
	private static readonly Color PRICE_OUTLINE_COLOR = Color.white;
	
	private UMovieClipText	_title;
	
	public void InitPopupEnergy( WWW bundle,  Transform parent , string nameAsset ){

		// Stays true when the popup closes after a purchase; in this class only the close button
		// sets it to false before closing.
		m_isValidateOnClose = true;
		
		_typePopup = "popup_energy";
		gameObject.name = POPUP_NAME;
		gameObject.transform.parent = parent;
		
		gameObject.transform.localPosition = Vector3.zero;

		// At a friend's place the popup closes and no asset is requested.
		if(Main.Instance.IsFriendPlace){
			ClosePopup();
		}
		else{
			LoadPopupAsset ("popup_event/", nameAsset , LoadMode.EmbeddedThenRemote);
		}
	}
	
	public override void OnDestroy(){
		base.OnDestroy();

		guiMovieClip 			= null;
	}
	
    protected override void InitPopup() {
		Utils.SetLayerRecursively(gameObject, 11);
		Utils.SetWrapAnimationRecursively(gameObject, WrapMode.Once);

		InitButton ();

		_title = this.guiMovieClip.FindByTag ("txt_title_energy").GetComponentInChildren<UMovieClipText>();

		// Each call writes one pack's price and quantity on its button; these pairs must match the
		// switch in ApplyBuyPack, e.g. pack 3 shows 450 and 5.
		InitButtonTexts( this.guiMovieClip.FindByTag (BTN_ENERGIE_ITEM_01) as UMovieClip, 100, 1);
		InitButtonTexts( this.guiMovieClip.FindByTag (BTN_ENERGIE_ITEM_02) as UMovieClip, 200, 2);
		InitButtonTexts( this.guiMovieClip.FindByTag (BTN_ENERGIE_ITEM_03) as UMovieClip, 450, 5);
		InitButtonTexts( this.guiMovieClip.FindByTag (BTN_ENERGIE_ITEM_04) as UMovieClip, 800, 10);

    }

	protected void InitButton(){
		// Passing true includes inactive buttons, so buttons hidden at this moment are wired too.
		GUIButton[] buttons = graphicView.GetComponentsInChildren<GUIButton>(true);
		if(buttons == null || buttons.Length == 0){
			Debug.LogError("La popup energy n'a pas de boutons !!! Elle est donc detruite pour ne pas bloquer le jeu");
		}

		foreach(GUIButton b in buttons){
			b.rootMovieClip = guiMovieClip;
			
			switch(b.buttonName){
			case BTN_BUY:
				// Buy starts locked and is unlocked by OnBtnEnergy, so a purchase needs a pack
				// picked first.
				b.SetCallBack(guiType, new CallBackBtnMethod(OnBtnBuy));
				_buttonBuy = b;
				b.LockButton();
				break;
				
			case BTN_CLOSE:
				b.SetCallBack(guiType, new CallBackBtnMethod(OnBtnClosePopup));
				break;

			case BTN_ENERGIE_ITEM_01:
				// Each pack button carries its pack number as Param, which OnBtnEnergy and
				// IsButtonLocked receive as their object argument; IsButtonLocked is passed as the
				// lock check for these buttons.
				b.LockState = "on";
				b.Param(1);
				b.SetCallBack(guiType,  new CallBackBtnMethod(OnBtnEnergy), IsButtonLocked);
				break;
				
			case BTN_ENERGIE_ITEM_02:
				b.LockState = "on";
				b.Param(2);
				b.SetCallBack(guiType,  new CallBackBtnMethod(OnBtnEnergy), IsButtonLocked);
				break;

			case BTN_ENERGIE_ITEM_03:
				b.LockState = "on";
				b.Param(3);
				b.SetCallBack(guiType,  new CallBackBtnMethod(OnBtnEnergy), IsButtonLocked);
				break;

			case BTN_ENERGIE_ITEM_04:
				b.LockState = "on";
				b.Param(4);
				b.SetCallBack(guiType,  new CallBackBtnMethod(OnBtnEnergy), IsButtonLocked);
				break;
			}

		}

}
	
	private GUIButton _buttonBuy;

	private bool OnBtnClosePopup(object obj){
		m_isValidateOnClose = false;
		ClosePopup();
		return true;
	}
	
	private bool OnBtnBuy(object obj){

		int pricePack = 0;
		int energyReceive = 0;
		switch(_selectedBtnEnergy){
		case 1:
			pricePack = 100;
			energyReceive = 1;
			break;
		case 2:
			pricePack = 200;
			energyReceive = 2;
			break;
		case 3:
			pricePack = 450;
			energyReceive = 5;
			break;
		case 4:
			pricePack = 800;
			energyReceive = 10;
			break;
		}

		// The money check uses pricePack with a second amount of 0; when it fails nothing is
		// bought, the popup stays open and the handler still returns true.
		if(Main.Instance.CheckEnoughMoney(Main.Instance.Player, pricePack , 0, true)) {
			ApplyBuyPack(_selectedBtnEnergy);
		}
	    
		return true;

	}

	/// <summary>
	/// Grants and charges pack _PackId, e.g. 4 gives 10 energy for 800; an id outside 1 to 4 leaves
	/// both at 0. The gain is logged with POPUP_ENERGY as source and the pack id as text, the money
	/// is taken after the gain, and the popup closes with m_isValidateOnClose still true.
	/// </summary>
	private bool ApplyBuyPack(int _PackId){

		int pricePack = 0;
		int energyReceive = 0;
		switch(_PackId){
		case 1:
			pricePack = 100;
			energyReceive = 1;
			break;
		case 2:
			pricePack = 200;
			energyReceive = 2;
			break;
		case 3:
			pricePack = 450;
			energyReceive = 5;
			break;
		case 4:
			pricePack = 800;
			energyReceive = 10;
			break;
		}

		Main.Instance.myPerfectMan.PopGains( new Const.SGainInfo( Const.GAINFROM.POPUP_ENERGY 
                                                                  , _PackId.ToString() ) 
                                                                    , CharacterConstants.TYPE_GAINS.ENERGY 
                                                                    , energyReceive );
	    Main.Instance.ConsumMoneyAndLovePoint(Main.Instance.Player, pricePack , 0);
		
		ClosePopup();
		
		return true;
	}
	
	private bool OnBtnEnergy(object obj){
		// The cast assumes the button's Param stored an int.
		int index = (int)obj;
		_buttonBuy.UnlockButton();
		_selectedBtnEnergy = index;

		return true;
	}
	
	/// <summary>
	/// Returns true for every pack button except the picked one, so at most one pack reports
	/// unlocked; before any pick (0) all four report locked.
	/// </summary>
	private bool IsButtonLocked(object param) {
		int index = (int)param;
		return (index != _selectedBtnEnergy);
	}

	/// <summary>
	/// Writes quantity into every text under clips tagged mc_txt_event_popup1, and price into those
	/// under txt_nbr_price_item with a white outline of width 1, inactive texts included. A clip
	/// that is not a UMovieClip arrives as null from the as cast and is skipped.
	/// </summary>
	private void InitButtonTexts( UMovieClip clip , uint price , uint quantity ){
		
		if(clip == null){
			return;
		}

		UMovieClipBase[] listMovieClipInGFX = clip.FindAllByTag ( "mc_txt_event_popup1" );
		if(listMovieClipInGFX != null){
			foreach( UMovieClipBase mc in listMovieClipInGFX){
				UMovieClipText[] Txts = mc.GetComponentsInChildren<UMovieClipText> (true);
				if (Txts != null){
					foreach( UMovieClipText currTxt in Txts){
						if(currTxt != null){
							currTxt.SetText(quantity.ToString());
						}
					}
				}
			}
		}

		UMovieClipBase[] listMovieClipInGFXPriceTxt = clip.FindAllByTag ( "txt_nbr_price_item" );
		if(listMovieClipInGFXPriceTxt != null){
			foreach( UMovieClipBase mc in listMovieClipInGFXPriceTxt){
				UMovieClipText[] Txts = mc.GetComponentsInChildren<UMovieClipText> (true);
				if (Txts != null){
					foreach( UMovieClipText currTxt in Txts){
						if(currTxt != null){
							currTxt.SetText(price.ToString());
							currTxt.SetOutlineText(true, PRICE_OUTLINE_COLOR, 1f);
						}
					}
				}
			}
		}
	}
	
}
