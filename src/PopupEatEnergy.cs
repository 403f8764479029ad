/*
 * Shows a popup about a food or other element, alongside a portrait of the player's character.
 * InitPopupEatEnergy stores the element and loads the named asset, unless
 * Main.Instance.IsFriendPlace is true or no element was given. InitPopup then wires the close
 * button, places a preview of the element and starts a coroutine. That coroutine waits until the
 * character has loaded, then textures a portrait plane. OnDestroy destroys whichever preview
 * InitItemView created.
 */
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;
using UnityEngine;

public class PopupEatEnergy : PopupBase
{
        #region CONST
        protected const string POPUP_NAME = "EatEnergyPopup";
        
        private const string BTN_CLOSE = "btn_close";
        
        protected static readonly string LAYER_ITEM = "layer_item";
        protected static readonly string LAYER_PM = "layer_pm";

        /// <summary>
        /// World z given to the preview object; the createObject branch lowers it by one more unit.
        /// </summary>
        private const float DECAL_Z_ELEM = 2790.0f;
        private const string PORTRAIT_PLANE_NAME = "PerfectManPlane";
        private const float PORTRAIT_PLANE_SIZE = 20f;
        private static readonly Vector3 POS_PM = new Vector3(0.0f, 8f, 0f);
        #endregion
        #region PRIVATE
        private ElementModel _foodElem;
        private ObjectPreview _previewItem;
        private Element _elemPreview;
        private GameObject _portraitPlane;
        #endregion
        #region PUBLIC_METHODS
        public PopupEatEnergy ()
        :base(GUIManager.GUI_ELEM_TYPE.POPUP_ENERGY)
        {}
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Either preview may be null, depending on the branch InitItemView took.
            Destroy(_previewItem);
            Destroy(_elemPreview);
            _foodElem = null;
            guiMovieClip = null;
        }
        
        public void InitPopupEatEnergy(WWW bundle,Transform parent, string nameAsset, ElementModel foodElem)
        {
            m_isValidateOnClose = true;
            _typePopup = "popup_eat_energy";
            _foodElem = foodElem;
            gameObject.name = POPUP_NAME;
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector3.zero;

            // The asset is requested only when not in a friend place and an element exists;
            // otherwise the popup closes before any loading.
            if (Main.Instance.IsFriendPlace || _foodElem == null)
            {
                ClosePopup();
                return;
            }

            LoadPopupAsset("popup_event/", nameAsset, PopupBase.LoadMode.EmbeddedThenRemote);
        }
        #endregion
        
        #region PROTECTED_METHODS
        protected override void InitPopup()
        {		
            Utils.SetLayerRecursively(gameObject, 11);
            Utils.SetWrapAnimationRecursively(gameObject, UnityEngine.WrapMode.Once);
            
            InitButton();
            InitItemView();
            StartCoroutine(InitCharacterView());
        }
        
        protected void InitButton()
        {
            GUIButton[] list = graphicView.GetComponentsInChildren<GUIButton>();
            foreach (GUIButton btn in list)
            {
                btn.rootMovieClip = guiMovieClip;
                switch (btn.buttonName)
                {
                case BTN_CLOSE:
					btn.SetCallBack(guiType, OnBtnClosePopup);
                    break;
                }
            }
        }

		private bool OnBtnClosePopup(object obj)
		{
			ClosePopup();
			return true;
		}

        private void InitItemView()
        {
            //Add preview objects		
            UMovieClipBase mc = guiMovieClip.GetLayer(LAYER_ITEM);		
            // The preview is positioned at the clip tagged "item", but at the fixed depth
            // DECAL_Z_ELEM.
            Vector3 position = guiMovieClip.FindByTag("item").transform.position;
            position.z = DECAL_Z_ELEM;
            
            if (_foodElem != null)
            {
                // Clothing, head accessories, hats and food get an ObjectPreview of size 40. Every
                // other type is built as a full Element under graphicView, then given layer 11,
                // unit scale and a loaded asset.
                switch ((ItemModel.ItemType)_foodElem.itemModel.itemTypeId)
                {
                    case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                    case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                    case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                    case ItemModel.ItemType.ACCESSORY_HEAD:
                    case ItemModel.ItemType.HAT_TYPE:
                    case ItemModel.ItemType.FOOD:
                        _previewItem = ObjectFactory.instance.createObjectPreview(_foodElem, graphicView, true, 40f, 11);
                        if (_previewItem != null)
                        {
                            _previewItem.transform.position = position;
                        }

                        break;
                    default:
                        _elemPreview = ObjectFactory.instance.createObject(_foodElem, graphicView.transform, true);
                        if (_elemPreview != null)
                        {
                            position.z --;
                            _elemPreview.transform.position = position;
                            _elemPreview.transform.localScale = Vector3.one;
                            _elemPreview.SetLayerObject(11);
                            _elemPreview.LoadOrUnloadAsset(true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing if there is no character, a portrait already exists or guiMovieClip is
        /// null. Otherwise it yields each frame until the character reports isLoaded and has a
        /// modelInterface.
        /// </summary>
        protected IEnumerator InitCharacterView()
        {
            if (Main.Instance.myPerfectMan != null && _portraitPlane == null && guiMovieClip != null)
            {	
                while(!Main.Instance.myPerfectMan.isLoaded || Main.Instance.myPerfectMan.modelInterface == null)
                {
                    yield return false;
                }
                UMovieClipBase pmAvatarClip = guiMovieClip.FindByTag("pm");
                if (pmAvatarClip == null) 
                    yield break;

                if (_portraitPlane == null)
                {
                    _portraitPlane = new GameObject(PORTRAIT_PLANE_NAME);
                    _portraitPlane.transform.parent = pmAvatarClip.transform;
                    _portraitPlane.transform.localPosition = POS_PM;
                    _portraitPlane.layer = 11;
                    // Renderers already under the pm clip are turned off so only the portrait
                    // plane shows there.
                    foreach (Renderer currentRenderer in pmAvatarClip.transform.GetComponentsInChildren<Renderer>(true))
                    {
                        currentRenderer.enabled = false;
                    }
                    MeshFilter meshFil = _portraitPlane.AddComponent<MeshFilter>();
                    meshFil.mesh = ObjectFactory.instance.createPlane(PORTRAIT_PLANE_SIZE);
                    _portraitPlane.AddComponent<MeshRenderer>();
                    _portraitPlane.renderer.material.shader = Shader.Find("Unlit/Transparent");
                }

                // The plane uses the portrait camera's target texture, so it shows whatever that
                // camera renders into it.
                _portraitPlane.renderer.material.SetTexture("_MainTex", Main.Instance.myPerfectMan.modelInterface.cameraPortrait.targetTexture);

                // The pm layer is made visible only after the texture has been assigned.
                guiMovieClip.GetLayer("layer_pm").Visible = true;
            }
        }
        #endregion
}
