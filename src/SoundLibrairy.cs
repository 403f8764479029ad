/*
 * Maps a GUI element type and a button name to the name of a sound, as a string; an empty string
 * means no sound. The single instance is created lazily through Instance. Button-up lookups switch
 * first on the menu type and then on the button name, and most unmatched buttons fall back to
 * "click". The appearance shop also needs an int category in infoSupp. Button-down lookups return
 * an empty string for every input.
 */
using UnityEngine;
using GUI_ELEM_TYPE = GUIManager.GUI_ELEM_TYPE;

public class SoundLibrairy {

	private static SoundLibrairy _instance;

	//	singleton
	public static SoundLibrairy Instance {
		get {
			// The instance is created on first access and reused afterwards.
			if (_instance == null)
				_instance = new SoundLibrairy(); 

			return _instance;                                                                             
		}                                                          
	}

	//	constructeur, initialise le singleton
	public SoundLibrairy () {

		// The constructor is public, so another instance can still be built; this only logs an
		// error and leaves _instance unchanged.
		if (_instance != null) {
			Debug.LogError(string.Empty);
		}

	}

	/// <summary>
	/// Gets the sound for button up.
	/// </summary>
	/// <returns>The sound for button up.</returns>
	/// <param name="menu">Menu.</param>
	/// <param name="btnName">Button name.</param>
	/// <param name="infoSupp">Info supp, Request by name.</param>
	public string GetSoundForBtnUp(GUI_ELEM_TYPE menu, string btnName, object infoSupp) {

		string sound = string.Empty;
		// An empty button name skips every mapping and returns an empty string.
		if (btnName != string.Empty) {
			switch(menu) {
			case GUI_ELEM_TYPE.HEADER_HUD :
				switch(btnName) {
				case "btn_more_money": 	sound = "more_virtual_money"; 	break;
				case "btn_mailbox":		sound = "open_mailbox"; 		break;
				default: sound = "option_buttons";
					break;
				}
				break;

			// All footer types share one mapping: only btn_mall gets its own sound.
			case GUI_ELEM_TYPE.FOOTER_HUD :
			case GUI_ELEM_TYPE.FOOTER_BUDDY :
			case GUI_ELEM_TYPE.FOOTER_BUILD_SHOP:
			case GUI_ELEM_TYPE.FOOTER_FURNITURE_SHOP:
			case GUI_ELEM_TYPE.FOOTER_KIT_SHOP:
			case GUI_ELEM_TYPE.FOOTER_NEW_SHOP:
			case GUI_ELEM_TYPE.FOOTER_SKILL_SHOP:
				switch(btnName) {
				case "btn_mall": 	sound = "open_shop_list"; 	break;
				default: sound = "click";
					break;
				}
				break;

			// Whatever the button, this branch ends by assigning "click".
			case GUI_ELEM_TYPE.POPUP_MAIL_BOX :
				switch(btnName) {
				case "btn_close": sound = "click"; 	break;
				}
				sound = "click";
				break;

			case GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP :
				switch(btnName) {
				case "btn_close": 	sound = "close_circle_shop"; 	break;
				default: sound = "click";
					break;
				}
				break;

			case GUI_ELEM_TYPE.POPUP_FEEDING_SHOP :
			switch(btnName) {
				case "btn_category_fastfood": 
				case "btn_category_light": 
				case "btn_category_energy": sound = "onglets_food"; break;
				case "btn_gift": 			sound = "give_food"; 	break;
				case "btn_close": 			sound = "door_shop"; 	break;
				default: 					sound = "click";		break;
				}
				break;

			case GUI_ELEM_TYPE.POPUP_BUY_CLOTH_SHOP :
				switch(btnName) {
					case "btn_hat": 
					case "btn_glasses": 
					case "btn_pants": 
					case "btn_top": 		
					case "btn_shoes": 			sound = "give_food"; 	break;
					case "btn_gift": 			sound = "onglets_food"; break;
					case "btn_close": 			sound = "door_shop"; 	break;
					default: 					sound = "click";		break;
				}
				break;

			// infoSupp must hold a boxed int, because the cast throws for any other type. Category
			// 0 covers the hair and beard buttons, and any other value covers the face buttons.
			// For example, btn_beard gives onglets_food with 0 but click with 1. With null, an
			// error is logged and the result is empty.
			case GUI_ELEM_TYPE.POPUP_BUY_APPEARENCE_SHOP :
				if (infoSupp != null) {
					int category = (int) infoSupp;
					if (category == 0) {
						switch(btnName) {
							case "btn_color":		sound = "give_food"; 	break;
							case "btn_hair":
							case "btn_beard": 		sound = "onglets_food"; break;
							default: 				sound = "click";		break;
						}
					} else {
						switch(btnName) {
							case "btn_color":		sound = "give_food"; 	break;
							case "btn_head":
							case "btn_mouth": 
							case "btn_eyes":
							case "btn_nose":
							case "btn_ear": 		sound = "onglets_food"; break;
							default: 				sound = "click";		break;
						}
					}
				} else {
					Debug.LogError("infosupp unknown for btn " + btnName + " in " + menu.ToString() );
				}
				break;

			case GUI_ELEM_TYPE.CURSOR_CIRCLE :
				sound = "click"; 
				break;
			
			// Any menu type not listed above gets "click".
			default:
				sound = "click";
				break;
			}
		}

		return sound;
	}

	/// <summary>
	/// The switch has only a default case, so every call returns an empty string.
	/// </summary>
	public string GetSoundForBtnDown(GUI_ELEM_TYPE menu, string btnName, object infoSupp) {
		string sound = string.Empty;

		switch(menu) {

		default: sound = string.Empty;
			break;
		}

		return sound;
	}
}
