/*
 * Shows the popup for a disaster of type fire, flood or roaches, and lets the player either handle
 * it or pay for a rescue. InitPopupDisaster keeps the Disaster and starts loading the asset.
 * InitPopup then chooses text ids from the disaster type and an icon from the rescue type, and
 * wires the buttons with their prices. It also starts loading a character texture, which LoadedPnj
 * turns into a textured plane once it arrives. Every close goes through the overridden ClosePopup,
 * which calls Play on the disaster before the base close.
 */
using System;
using MelviFen.Unity;
using UnityEngine;

public class PopupDisaster : PopupBase
{
        #region CONST
        protected const string POPUP_NAME = "PopupDisaster";
        
        private const string BTN_CLOSE = "btn_close";
		private const string BTN_FIX = "btn_fix";
        private const string BTN_RESCUE = "btn_rescue";

        private const string LAYER_ICON_FIRE = "layer_cursor_fix_fire";
        private const string LAYER_ICON_FLOOD = "layer_cursor_fix_flood";
        private const string LAYER_ICON_ROACH = "layer_cursor_fix_roach";
        #endregion
        
        #region PNJ
        private GameObject _planePnj;
        #endregion
        /// <summary>
        /// Set only when InitPopupDisaster receives a non-null disaster. InitPopup, InitButton,
        /// InitPNJ and both button handlers all dereference it.
        /// </summary>
        private Disaster m_disaster;
        
        #region PUBLIC_METHODS
        public PopupDisaster ()
        :base(GUIManager.GUI_ELEM_TYPE.POPUP_DISASTER)
        {}
        
        /// <summary>
        /// A null disaster closes the popup without loading the asset. _typePopup is assigned
        /// before that check, so it is set even on the early close.
        /// </summary>
        public void InitPopupDisaster(Transform parent, Disaster disaster)
        {
            _typePopup = "popup_disaster";

            if (disaster == null)
            {
                ClosePopup();
                return;
            }
            m_disaster = disaster;
            gameObject.name = POPUP_NAME;
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector3.zero;

            LoadPopupAsset("popup_event/", "INTERFACE_POPUP_EVENT_mc_disaster_popup", PopupBase.LoadMode.EmbeddedThenRemote);
        }
        
        public override void OnDestroy()
        {
            guiMovieClip = null;
            base.OnDestroy();
        }
        #endregion
        
        #region PROTECTED_METHODS
        protected override void InitPopup()
        {		
                Utils.SetLayerRecursively(gameObject, 11);
                Utils.SetWrapAnimationRecursively(gameObject, UnityEngine.WrapMode.Once);
				
				InitButton();
				InitPNJ();
				
				string textPopup = string.Empty;
        		string rescuePopup = string.Empty;
				string labelButton = string.Empty;
				// Each disaster type maps to three text ids: the body text, the rescue button
				// label and the fix button label. Any other type leaves all three empty, and they
				// are passed with UseTextID.
				if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.FIRE)
				{
					textPopup = "txt_popup_disaster_fire";
					rescuePopup = "txt_popup_disaster_rescue_fire";
					labelButton = "txt_popup_disaster_manage_fire";
					
				}
				else
				if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.FLOOD)
				{
					textPopup = "txt_popup_disaster_flood";
					rescuePopup = "txt_popup_disaster_rescue_flood";
					labelButton = "txt_popup_disaster_manage_flood";
				}
				else
				if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.ROACHS)
				{
					textPopup = "txt_popup_disaster_roachs";
					rescuePopup = "txt_popup_disaster_rescue_roachs";
					labelButton = "txt_popup_disaster_manage_roachs";
				}
				Utils.SetClipText(guiMovieClip, "mc_txt_event_talk2", textPopup,Utils.TextFlag.UseTextID);
				Utils.SetClipText(guiMovieClip, "mc_txt_btn_rescue",rescuePopup,Utils.TextFlag.UseTextID);
        		Utils.SetClipText(guiMovieClip, "mc_txt_btn_fix",labelButton,Utils.TextFlag.UseTextID);

	            bool flagIconActive = false;
	            bool flagFloodActive = false;
	            bool flagRoachActive = false;

	            // The icon is chosen by rescue type, not by disaster type. At most one flag is
	            // set, and an unknown rescue type hides all three icons.
	            if (m_disaster.model.m_rescueType == DisasterModel.RESCUE_TYPE.FIREMAN)
	        	{
	        	    flagIconActive = true;		
	            }
	            else if (m_disaster.model.m_rescueType == DisasterModel.RESCUE_TYPE.PLUMBER)
	            {
	                flagFloodActive = true;
	            }
	            else if (m_disaster.model.m_rescueType == DisasterModel.RESCUE_TYPE.EXTERMINATOR)
	            {
	                flagRoachActive = true;									
	            }	        		                        

                // FindAllByName returns every clip with that name, so each copy of an icon across
                // the buttons is updated.
                UMovieClipBase[] list = guiMovieClip.FindAllByName(LAYER_ICON_FIRE);
                foreach (UMovieClipBase movieClip in list)
                {
                    movieClip.Visible = flagIconActive;
                }
                list = guiMovieClip.FindAllByName(LAYER_ICON_FLOOD);
                foreach (UMovieClipBase movieClip in list)
                {
                    movieClip.Visible = flagFloodActive;
                }

                list = guiMovieClip.FindAllByName(LAYER_ICON_ROACH);
                foreach (UMovieClipBase movieClip in list)
                {
                    movieClip.Visible = flagRoachActive;
                }
                 
        }
        
        /// <summary>
        /// Every close path ends here, including the early exit in InitPopupDisaster. Play runs
        /// only when a disaster was stored, so that early exit skips it.
        /// </summary>
        public override void ClosePopup ()
        {
            if (m_disaster != null)
            {
                m_disaster.Play();
            }
            base.ClosePopup();
        }
        #endregion
        
        
        #region PRIVATE_METHODS
	protected void InitButton()
	{
		// Inactive buttons are included, and each one gets guiMovieClip as its root clip before
		// its callback is set.
		GUIButton[] list = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
		foreach(GUIButton btn in list)
		{
            btn.rootMovieClip = guiMovieClip;
                switch (btn.buttonName)
                {
                case BTN_CLOSE:
                    // The close button shares OnBtnFix with the fix button, so closing also calls
                    // Play on the disaster.
                    btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnFix), null, null, null, null, null);
                    break;
				case BTN_FIX:
					// A price of 0 makes SetPrice hide the price text and the coin icon on the fix
					// button.
					SetPrice(guiMovieClip.FindByTag(BTN_FIX) as UMovieClip, 0);
				    btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnFix), null, null, null, null, null);
				    break;
                case BTN_RESCUE:
                    // The rescue button shows the model's m_rescuePrice next to the coin icon,
                    // unless that price is 0.
                    SetPrice(guiMovieClip.FindByTag(BTN_RESCUE) as UMovieClip, m_disaster.model.m_rescuePrice);
                    btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnRescue), null, null, null, null, null);
                    break;
                }                      
		}
    }

	private bool OnBtnFix(object obj)
	{	
		m_disaster.Play();
		ClosePopup();
		return true;
	}
	

	private bool OnBtnRescue(object obj)
	{	
		// Rescue's result decides the outcome. On true the popup closes; on false it stays open
		// and the no-money popup is opened.
		if (m_disaster.Rescue())
		{
			ClosePopup();
		}
		else
		{
			PopupManager.instance.OpenPopup("popup_no_money",PopupNoMoney.MODE.ADD,true,true);
		}
		return true;
	}
	
        /// <summary>
        /// A null clip is ignored. For a non-zero price, every price text shows the number and the
        /// coin layers are visible; for 0, both are hidden. The hunger, energy, mood and love
        /// layers are hidden in either case. Example: a price of 150 shows "150" with the coin
        /// icon.
        /// </summary>
        private void SetPrice(UMovieClip clip, int price)
        {
            if (clip == null)
            {
	            return;
            }
			
            //Mise à jour du prix si présent
            UMovieClipBase[] textPriceList = clip.FindAllByTag("mc_txt_nbr_gain");
            foreach (UMovieClipBase tf in textPriceList)
            {
                UMovieClipText[] txtComponentsList = tf.GetComponentsInChildren<UMovieClipText>(true);
                foreach (UMovieClipText txt in txtComponentsList)
                {
                    if (txt != null)
                    {
                        if (price != 0)
                        {
                            txt.SetText(price.ToString());
                        }
                        else
                        {
                            txt.Visible=false;
                        }
                    }
                }
            }
			
            //Change le cursor si présent
            UMovieClipBase[] objMoney = clip.FindAllByName("layer_coin");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = (price != 0); 
            }

            objMoney = clip.FindAllByName("layer_hungry");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = false;
            }
            objMoney = clip.FindAllByName("layer_energy");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = false;
            }
            objMoney = clip.FindAllByName("layer_mood_less");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = false;
            }
            objMoney = clip.FindAllByName("layer_mood_more");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = false;
            }
            objMoney = clip.FindAllByName("layer_love_point");
            foreach (UMovieClipBase cloud in objMoney)
            {
                cloud.Visible = false;
            }
        }
        
        /// <summary>
        /// Every UMovieClipLayer below mClip, inactive ones included, is hidden except those whose
        /// name equals _layerName exactly. A null clip is ignored.
        /// </summary>
        public void SetVisibleLayer(UMovieClipBase mClip, string _layerName = "")
        {
            if (mClip != null)
            {
                UMovieClipLayer[] lay = mClip.GetComponentsInChildren<UMovieClipLayer>(true);
                foreach (UMovieClipLayer clip in lay)
                {
                    clip.Visible = (clip.name == _layerName);
                }
            }
        }

        //BEGIN - PNJ
        private void InitPNJ()
        {
            string clipName = "pm";
            // The plane goes under the clip tagged "pm" and stays inactive until LoadedPnj has
            // given it a mesh and a texture.
            _planePnj = new GameObject("pnj");
            _planePnj.transform.parent = guiMovieClip.FindByTag(clipName).transform;
            
            _planePnj.layer = 11;
            _planePnj.transform.localPosition = Vector3.zero;
            _planePnj.AddComponent<MeshRenderer>();
            _planePnj.renderer.material.shader = Shader.Find("Unlit/Transparent");
            _planePnj.SetActive(false);
            string pnjName = "pnj_popup_build_01";
            // Only fire picks its own portrait; flood, roaches and any other type keep the default
            // name.
            if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.FIRE)
            {
                pnjName = "pnj_popup_fireman_01";
            }
            else if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.FLOOD)
            {
                pnjName = "pnj_popup_build_01";
            }
            else if (m_disaster.model.disasterType == DisasterModel.DISASTER_TYPE.ROACHS)
            {
                pnjName = "pnj_popup_build_01";
            }
            // The loader is added to the popup's own object and calls LoadedPnj when the texture
            // is ready.
            ObjectLoader loaderObject = gameObject.AddComponent<ObjectLoader>();
            
            loaderObject.SetParams(ObjectFactory.instance.GetTexturePng(("pnj/android/"), pnjName), String.Empty, typeof(Texture), LoadedPnj);
        }
        
        private void LoadedPnj(ObjectLoader loader)
        {
            Texture2D tex2D = loader.TextureNonReadable;
            MeshFilter meshFil = _planePnj.AddComponent<MeshFilter>();
            // The plane is built from half the larger texture side, then its x scale is set to
            // width divided by height. Example: a 256 by 512 texture gives createPlane(256) and an
            // x scale of 0.5.
            meshFil.mesh = ObjectFactory.instance.createPlane(Mathf.Max(tex2D.height, tex2D.width) / 2);
            _planePnj.renderer.material.SetTexture("_MainTex", tex2D);
            float x = tex2D.width;
            float y = tex2D.height;
        
            _planePnj.transform.localScale = new Vector3(x / y, 1, 1);
            
            _planePnj.SetActive(true);
        }
        //END - PNJ
        #endregion
}
