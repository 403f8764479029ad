/*
 * Shows the full-authentification popup: it parents itself, takes the standard popup position and
 * loads a fixed asset, embedded first and then remote; once loaded, InitPopup moves the whole
 * hierarchy to layer 11.
 */
using UnityEngine;

public class PopupFullAuthentification : PopupBase {
    
    public PopupFullAuthentification():base(GUIManager.GUI_ELEM_TYPE.NONE){

    }

    public void InitPopupFullAuthentification(Transform parent)
    {
        transform.parent = parent;
        transform.localPosition = PopupConstants.POPUP_POSITION;
        name = "popup_full_authentification";
        _typePopup = "popup_full_authentification";
        LoadPopupAsset("popup_event_embedded/", "INTERFACE_POPUP_EVENT_mc_full_authentification", LoadMode.EmbeddedThenRemote);
    }
    
	protected override void InitPopup(){
        Utils.SetLayerRecursively(gameObject, 11);
    }


}
