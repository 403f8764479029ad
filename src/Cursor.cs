/*
 * Draws a software mouse cursor on the GUI camera and hosts two pop-up rings around scene
 * elements: an action menu and a purchase confirmation. GetInstance lazily builds the single
 * cursor and a walk target from prefabs under the "GUI" object. Each frame, Update clamps the
 * cursor to the screen and keeps any open ring scaled and following its element. ShowChoiceCircle
 * and AskConfirmBuy build a ring and wire its buttons to OnCircleBtnUp, OnBtnAccept, OnBtnRefuse
 * or OnBtnBuyAndGive. Those handlers end in CloseChoiceCircle, which destroys the ring and resets
 * the shared fields _elemSelected, _modelToBuy and _btnCircle. Animation requests go through
 * SetAnimState, which remembers the last request so it can be replayed after a lock or while the
 * cursor is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelviFen.Unity;

public class Cursor : MonoBehaviour
{	
	/// <summary>
	/// Added to the mouse's world point in Update. Only z is nonzero (20), so it moves the cursor
	/// in depth only.
	/// </summary>
	protected static readonly Vector3 MOUSE_LAG = new Vector3(0f, -0f, 20f);
	protected static readonly Vector3 COLLIDER_CIRCLE = new Vector3(150,150,0);
	protected static readonly Vector3 COLLIDER_BTN = new Vector3(20,20,0);
	/// <summary>
	/// Layer name suffixes inside the sell/trash icon. ShowLayer shows the one matching the chosen
	/// possibility and hides the other.
	/// </summary>
	private static readonly string[] TAB_SELL_TRASH = new string[2] {"trash","sell"};
	/// <summary>
	/// Layer name suffixes inside the generic icon. Any possibility without its own case in
	/// ShowChoiceCircle picks its layer from here. A possibility absent from this list leaves every
	/// layer of that icon hidden.
	/// </summary>
	private static readonly string[] TAB_GENERIQUE = new string[15] {"eat","use_sew","water","use_music","play","wash","use_gen","use_sport","use_paint","use_cook","use_pet","open","sleep","drink","craft"};
	/// <summary>
	/// Values run from 1 to 9 and are appended to LAYER_FCT, MC_FCT and TXT_FCT to build clip
	/// names. For example, Sell_Trash = 6 gives "layer_fct_6" and "mc_fct_6".
	/// </summary>
	public enum CursorsState {Generique = 0+1, Clean= 1+1, Store = 2+1, Move = 3+1, Rotate = 4+1, Sell_Trash = 5+1, Repair = 6+1, Gift=7+1, StoreFridge=8+1};
	
	public const string LAYER_FCT = "layer_fct_";
	public const string LAYER_BASE = "layer_";
	public const string LAYER_CIRCLE = "layer_circle";
	public const string LAYER_FORBIDDEN = "layer_interdit";	
	public const string MC_FCT = "mc_fct_";
	public const string TXT_FCT = "mc_txt_fct_";
	public const string LAYER_LOVE_POINT = "layer_love_point";
	public const string LAYER_COIN_ICON = "layer_coin_icon";
	public const string LAYER_PRICE = "layer_price";
	public const string LAYER_TXT_TOOLTIP = "mc_txt_tooltip"; 
	public const string LAYER_PANEL_TOOLTIP = "layer_panel_tooltip"; 
	public const string MC_TXT_PRICE_ITEM = "mc_txt_nbr_price_item";
	
	/// <summary>
	/// Initial ring scale, and also a factor in Update's zoom-following scale, 380 /
	/// orthographicSize * 1.3. An orthographic size of 380 gives 1.3, and a size of 190 gives 2.6.
	/// </summary>
	private const float ZOOM_CIRCLE = 1.3f;

	/// <summary>
	/// The single instance, created and returned by GetInstance.
	/// </summary>
	private static Cursor	_cursor;
	private UMovieClip 	    _movieClip;
	/// <summary>
	/// The ring currently open, whether choice or confirmation. Non-null means a ring is shown;
	/// IsCircleShow and Update read it this way.
	/// </summary>
	private GameObject		    _circle = null;// la belle verte
	/// <summary>
	/// True while the purchase confirmation ring is open. It stops Update from following
	/// _elemSelected, and the accept and refuse handlers reset it.
	/// </summary>
	private bool			    _askConfirm = false;
	/// <summary>
	/// CloseChoiceCircle destroys every clip in this list and then empties it. Start must create it
	/// before any close runs.
	/// </summary>
	private List<UMovieClip> 	_iconsList;
	private GUIButton			_btnCircle;

	// for delayed action with a check
	private Element							_elemSelected = null;
	/// <summary>
	/// World point the confirmation ring follows. It is set to Vector3.zero for wall and ground
	/// models, and Update treats zero as "do not move".
	/// </summary>
	private Vector3 						_positionToBuy = Vector3.zero;
	private ElementModel 					_modelToBuy = null;
	/// <summary>
	/// While true, ShowChoiceCircle refuses to open a ring.
	/// </summary>
	private bool							_edition = false;
	/// <summary>
	/// Offset added to the cursor position in Update and removed again by GetDecaledScreenPosition.
	/// </summary>
	private Vector3							_decalCursor = Vector3.zero;
	private bool							_isMouseOnScreen = false;
	private bool							_showForbidden = false;
	private UMovieClipLayer 				_layerForbidden = null;

	/// <summary>
	/// While true, SetAnimState ignores requests that are not forced. m_logicState and m_logicLoop
	/// still record the last request so LockAnimState(false) can replay it.
	/// </summary>
	private bool							m_isAnimLocked = false;
	private string							m_logicState;
	private bool							m_logicLoop;

	//Widget User Interface. A function is assigned by the player to each Btn
	private CallBackBtnMethod			_onAcceptBuy;
	private CallBackBtnMethod			_onRefuseBuy;

	/// <summary>
	/// Set by ShowCursor and HideCursor. SetAnimState changes no clip while it is false.
	/// </summary>
	private bool						m_isCursorVisible = false;

	//Target for walker during tuto
	private GameObject					m_mcTarget = null;

	// Singleton
	public static Cursor Instance{get{return GetInstance();}}
	/// <summary>
	/// Resets interaction state, caches the movie clip and its forbidden layer, registers with the
	/// camera's CameraBehaviour, shows the cursor and hides the system pointer.
	/// </summary>
	private void Start (){
		_edition = false;
		_askConfirm=false;
		_onAcceptBuy = null;
		_onRefuseBuy = null;
		_decalCursor = Vector3.zero;
		_movieClip = GetComponent<UMovieClip>();	
		_layerForbidden = _movieClip.GetLayer(LAYER_FORBIDDEN);
		// Applies the current Forbidden flag to the layer just fetched.
		UpdateForbidden();
		
		_iconsList = new List<UMovieClip>();
		CameraBehaviour cb = Camera.main.GetComponent<CameraBehaviour>();
		if(cb!=null)
			cb.SetCursor(this);

		ShowCursor();
		// Hides the operating-system pointer so only this object marks the mouse.
		Screen.showCursor = false;
	}

	//
	private void Update(){
		// The cursor is not moved while the mouse is over GUI.
		if(Main.isMouseOverGUI())
			return;

		
		// Camera.allCameras[1] is used as the GUI camera below. With fewer than two cameras that
		// index does not exist, so the frame is skipped.
		if(Camera.allCameras.Length<2)
			return;

		Vector3 mouse = Vector3.zero; 
		
		//Ne pas afficher le curseur Hologram si souris en dehors de l'écran
		Vector3 realpos = Input.mousePosition;
		// The x test uses >= Screen.width but the y test uses > Screen.height, so a y exactly
		// equal to the height still counts as on screen.
		if(realpos.x<0 || realpos.x>=Screen.width 
		   || realpos.y<0 || realpos.y>Screen.height)
		{
			SetMouseOnScreen(false);
		}
		else
		{
			SetMouseOnScreen(true);
			// Converts to GUI world space, adds the lag and decal offsets, then goes back to
			// screen space so the offset position can be clamped in pixels.
			mouse = Camera.allCameras[1].ScreenToWorldPoint(realpos);
			mouse += MOUSE_LAG; 
			mouse += _decalCursor; 
			Vector3 pos2 = Camera.allCameras[1].WorldToScreenPoint(mouse);

			// The margin is zero normally. While the picking context holds an object it is one
			// eighth of half the smaller screen side; on 960x640, k = 320 and the margin is 40.
			float m_MouseCheckSize=0.0f;
			
			if (Main.Instance.pickingContext != null && Main.Instance.pickingContext.IsHoldingObject())
			{
				float k=Mathf.Min(Screen.width, Screen.height)*0.5f; //GUI Size
				m_MouseCheckSize=k/8.0f;
			}
			// x is kept in [margin, width-1-margin], and y in [0, height-1-margin] with no margin
			// at the bottom. On 960 wide with margin 40, x = 10 becomes 40 and x = 950 becomes
			// 919.
			if(pos2.x<m_MouseCheckSize)
				pos2.x=m_MouseCheckSize;
			else if(pos2.x>=Screen.width-m_MouseCheckSize)
				pos2.x = Screen.width-1-m_MouseCheckSize;
				
			if(pos2.y<0)
				pos2.y=0;
			else if(pos2.y>Screen.height-m_MouseCheckSize)
				pos2.y = Screen.height-1-m_MouseCheckSize;

			// The clamped screen point goes back through the same camera to place the cursor.
			Vector3 pos22 =Camera.allCameras[1].ScreenToWorldPoint(pos2);
			transform.position = pos22;
			
		}
		
		// POST UPDATE		
		if (_circle != null) {
			float sc = 380f / Camera.main.orthographicSize * ZOOM_CIRCLE;
			_circle.transform.localScale = new Vector3(sc,sc,1);
			// belle verte
			
			if (_elemSelected.itemModel.itemTypeId == (uint)ItemModel.ItemType.CURRENCY_EARNER)//Coin
            {
				return;
			}
            else if (_elemSelected != null && !_askConfirm) {
				_circle.transform.position = GetPositionCircle(_elemSelected.transform.position,_elemSelected.ElemModel);
			} else if (_modelToBuy != null && _modelToBuy.itemModel.itemTypeId != (uint)ItemModel.ItemType.WALL_TYPE
		           		&& _modelToBuy.itemModel.itemTypeId != (uint)ItemModel.ItemType.GROUND_TYPE
		           		&& _positionToBuy != Vector3.zero) {
				_circle.transform.position = GetPositionCircle(_positionToBuy,_modelToBuy);
			}
			
			// Called every frame while a ring is open. SetAnimState only restarts the clip when
			// the state name changes, so repeating it does not restart the animation.
			SetUseObjectCursor();
		}
	}
	
	//
	protected static Cursor GetInstance()
	{
		if(_cursor == null)
		{
			// récupérer container pour le placer dans le gui
			GameObject container = GameObject.Find("GUI");
			if(container == null){
				Log.Error(string.Format("GameObject \"{0}\" not found in scene", "GUI"));
				return null;
			}
			
			Object prefab = Resources.Load("Models/960x640/cursor/INTERFACE__CURSOR_mc_cursor");
			
			if(prefab == null){
				Log.Error(string.Format("Cursor resource \"{0}\" not found", "Models/960x640/cursor/INTERFACE__CURSOR_mc_cursor"));
				return null;
			}
			
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.name = "Cursor";

			// attacher script, et mettre a jour "_cursor"
			_cursor = obj.AddComponent<Cursor>();
			_cursor.tag = "Cursor";
			
			// mettre dans le container
			obj.transform.parent = container.transform;

			//--- TARGET ---
			Object targetPrefab = Resources.Load("Models/960x640/cursor/INTERFACE__CURSOR_mc_mc_target");
			if(targetPrefab == null){
				Log.Error(string.Format("Cursor resource \"{0}\" not found", "Models/960x640/cursor/INTERFACE__CURSOR_mc_mc_target"));
				return null;
			}

			_cursor.m_mcTarget = Instantiate(targetPrefab) as GameObject;
			_cursor.m_mcTarget.name = "Target";

			// mettre dans le container
			_cursor.m_mcTarget.transform.parent = container.transform;
			Utils.SetLayerRecursively(_cursor.m_mcTarget, 19);

			// The walk target starts hidden until ShowTarget is called.
			_cursor.HideTarget();
		}
		
		return _cursor;
	}

	/// <summary>
	/// Polls every 0.1 s, always waiting at least once because of the do-while, until no animation
	/// under the cursor is playing. Then it returns to the regular cursor.
	/// </summary>
	protected IEnumerator WaitForEndOfAnimationToSetRegularCursor()
	{
		do
		{
			yield return new WaitForSeconds(0.1f);
		} while( Utils.isPlayingRecursively(_movieClip.gameObject) );

		SetRegularCursor();
	}
	
	/// <summary>
	/// Maps the disaster type and the cut-down flag to a "fix_" state name, for example FLOOD with
	/// _isOnCutDown gives "fix_flood_on". It is forced so it plays even while locked. Other types
	/// leave the name empty and nothing changes.
	/// </summary>
	public void SetFixDisaster(DisasterModel.DISASTER_TYPE type, bool _isOnCutDown = false, bool _loop = true)
	{
		string sState = string.Empty;
		if(type == DisasterModel.DISASTER_TYPE.FIRE)
		{
			if(_isOnCutDown)
				sState = "fix_fire_on";
			else
				sState = "fix_fire";
		}
		else if(type == DisasterModel.DISASTER_TYPE.FLOOD)
		{
			if(_isOnCutDown)
				sState = "fix_flood_on";
			else
				sState = "fix_flood";
		}
		else if(type == DisasterModel.DISASTER_TYPE.ROACHS)
		{
			if(_isOnCutDown)
				sState = "fix_roach_on";
			else
				sState = "fix_roach";
		}
		
		if(sState != string.Empty)
			SetAnimState(sState, _loop, true);
	}

	/// <summary>
	/// Plays "move" once and then starts the return to "regular2". Any later SetAnimState that
	/// changes state calls StopAllCoroutines and cancels that return.
	/// </summary>
	public void SetMoveCursor()
	{
		SetAnimState("move", false);
		StartCoroutine( WaitForEndOfAnimationToSetRegularCursor() );
	}
	
	public void SetStoreItemCursor()
	{
		SetAnimState("store", false);
	}
	
	public void SetMoveItemCursor()
	{
		SetAnimState("move_item", false);
	}
	
	/// <summary>
	/// Besides looping "regular2", this clears the forbidden overlay.
	/// </summary>
	public void SetRegularCursor()
	{
		SetAnimState("regular2", true);
		Forbidden = false;
	}

	public void SetUseObjectCursor()
	{
		SetAnimState("regular", false);
	}

	public void SetGrabObjectCursor()
	{
		SetAnimState("grab", false);
	}

	public void SetGrabPMCursor()
	{
		SetAnimState("grab_pm", false);
	}

	public void SetRotateCursor()
	{
		SetAnimState("rotate", false);
	}
	
	public void SetReleasePMCursor()
	{
		SetAnimState("release_pm", false);
	}
	
	public void SetShakeCursor()
	{
		SetAnimState("shake",true);
	}
	
	public void SetChangeWallpaperCursor()
	{
		SetAnimState("change_wallpaper",true);
	}
	
	/// <summary>
	/// The request is stored before the early return, so a request skipped because the cursor is
	/// hidden or locked is still what LockAnimState(false) replays. On a real state change it stops
	/// this component's coroutines, which cancels a pending return to the regular cursor. It then
	/// sets the wrap mode on the whole clip hierarchy.
	/// </summary>
	private void SetAnimState(string state, bool loop = true, bool force = false)
	{
		m_logicState = state;
		m_logicLoop = loop;
		
		if(!m_isCursorVisible || (m_isAnimLocked && !force))
			return;
		
		if(state != _movieClip.CurrentStateName)
		{
			StopAllCoroutines();
			_movieClip.SetState(state);
			if(loop)
				Utils.SetWrapAnimationRecursively(_movieClip.gameObject,WrapMode.Loop);
			else
				Utils.SetWrapAnimationRecursively(_movieClip.gameObject,WrapMode.Once);
		}
	}
	
	/// <summary>
	/// Locking leaves the current clip playing. Unlocking replays the last requested state without
	/// force, so it only applies if the cursor is visible.
	/// </summary>
	public void LockAnimState( bool _locked = true )
	{
		m_isAnimLocked = _locked;
		
		// On classic cursor validation : back to closest logic state
		if(!_locked)
			SetAnimState(m_logicState, m_logicLoop);
	}
	
	public bool isAnimStateLocked()
	{
		return (m_isAnimLocked);
	}
	
	/// <summary>
	/// Converts a scene position to a GUI-camera point for placing a ring. Rooms use their quarter
	/// position. Ground, wall and decor sit at the cursor with z + 1. Other types are converted
	/// only if already bought or a container, otherwise the raw world position is kept. A null
	/// model always converts. z is then replaced by parentGUI's z + 800 in every case.
	/// </summary>
	private Vector3 GetPositionCircle(Vector3 worldPosition,ElementModel elemLink = null)
	{
		Vector3 screenPosition = new Vector3(worldPosition.x, worldPosition.y, worldPosition.z);

		if (elemLink != null)
		{
			switch ((ItemModel.ItemType)elemLink.itemModel.itemTypeId)
			{
				case ItemModel.ItemType.ROOM:
				screenPosition = Camera.allCameras[1].ScreenToWorldPoint( Main.Instance.mainCamera.WorldToScreenPoint( Utils.getWorldPositionFromQuarter(elemLink.position) ));
					break;
				case ItemModel.ItemType.GROUND_TYPE:
				case ItemModel.ItemType.WALL_TYPE:
				case ItemModel.ItemType.DECOR:
					screenPosition = new Vector3(transform.position.x,transform.position.y,transform.position.z+1.0f);
					break;
				default:
					if (!elemLink.yetToBuy || elemLink.itemModel.isContainer)
					{
						screenPosition = Camera.allCameras[1].ScreenToWorldPoint( Main.Instance.mainCamera.WorldToScreenPoint(screenPosition) );
					}
					// le curseur doit suivre et se mettre au centre de l'objet
					break;
			}
		} else {
			screenPosition = Camera.allCameras[1].ScreenToWorldPoint( Main.Instance.mainCamera.WorldToScreenPoint (screenPosition) );
		}

		screenPosition.z = Main.Instance.parentGUI.position.z + 800f;
		return screenPosition;
	}
	
	//
	public void ShowChoiceCircle(Element elem) {
		if(elem == null || _edition || !InteractionManager.Instance.IsEnabled(elem, InteractionsModel.Type.ActionRing))
			return;
		
		// The trigger fires before any ring is built, so it fires even if the ring is closed below
		// for having no visible layer.
		TriggerManager.instance.OnPressed(elem.gameObject);

		Main t_main = Main.Instance;
		
		string[] possibilities = elem.GetPossibilities();
		
		_elemSelected = elem;
		// instantié  le cercle
		Object prefab = Resources.Load("Models/960x640/cursor/INTERFACE__CURSOR_mc_cursor_deployment");

		_circle = Instantiate(prefab) as GameObject;
		// le mettre dans le container
		_circle.transform.parent = t_main.parentGUI;
		
		// le positionner sur la target et la scale
		_circle.transform.position = GetPositionCircle(_elemSelected.transform.position,elem.ElemModel);
		
		// Set once here; Update replaces it from the zoom formula on later frames.
		_circle.transform.localScale = new Vector3(ZOOM_CIRCLE , ZOOM_CIRCLE , 1f);
		
		// il faut récupérer les layers pour les cacher
		UMovieClip mcCircle = _circle.GetComponent<UMovieClip>();
		
		Utils.SetLayerRecursively(_circle, 11);
		
		Utils.SetWrapAnimationRecursively(_circle, WrapMode.Once);
		
		// A click on the ring's background calls OnCircleBtnUp with "layer_circle", which only
		// closes the ring.
		_btnCircle = mcCircle.GetLayer(LAYER_CIRCLE).gameObject.AddComponent<GUIButton>();
		
		_btnCircle.Param(LAYER_CIRCLE);
		
		_btnCircle.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnCircleBtnUp);

		// cacher tous les layers
		foreach (CursorsState poss  in System.Enum.GetValues(typeof(CursorsState))) {

			string nameLayer = LAYER_FCT + (int) poss;
			
			UMovieClipLayer laymc = mcCircle.GetLayer(nameLayer);
			laymc.Visible = false;
		}
		UMovieClip icon = null;
		
		// montrer les layers nécéssaires
		foreach(string possible in possibilities)
		{		
			string[] tabLayer = null;
			
			string label;
			CursorsState state;
			string tagFindBtn;
			
			// "sell" and "trash" share one icon and differ only by inner layer. Any unlisted
			// possibility falls to the generic icon.
			switch (possible)
			{
				case "clean":
					label = LAYER_FCT + (int)CursorsState.Clean;
					state = Cursor.CursorsState.Clean;
					tagFindBtn = MC_FCT + (int)CursorsState.Clean;
					break;
				case "repair":
					label = LAYER_FCT + (int)CursorsState.Repair;
					state = Cursor.CursorsState.Repair;
					tagFindBtn = MC_FCT + (int)CursorsState.Repair;
					
					break;
				case "sell":
				case "trash": 
					label = LAYER_FCT + (int)CursorsState.Sell_Trash;
					state = Cursor.CursorsState.Sell_Trash;
					tagFindBtn = MC_FCT + (int)CursorsState.Sell_Trash;
					tabLayer = TAB_SELL_TRASH;
					break;
				case "move_item":
					label = LAYER_FCT + (int)CursorsState.Move;
					state = Cursor.CursorsState.Move;
					tagFindBtn = MC_FCT + (int)CursorsState.Move;
					break;
				case "store":
					label = LAYER_FCT + (int)CursorsState.Store;
					state = Cursor.CursorsState.Store;
					tagFindBtn = MC_FCT + (int)CursorsState.Store;
					break;
				case "fridge":
					label = LAYER_FCT + (int)CursorsState.StoreFridge;
					state = Cursor.CursorsState.StoreFridge;
					tagFindBtn = MC_FCT + (int)CursorsState.StoreFridge;
					break;
				case "rotate":
					label = LAYER_FCT + (int)CursorsState.Rotate;
					state = Cursor.CursorsState.Rotate;
					tagFindBtn = MC_FCT + (int)CursorsState.Rotate;
					break;
				case "gift":
					label = LAYER_FCT + (int)CursorsState.Gift;
					state = Cursor.CursorsState.Gift;
					tagFindBtn = MC_FCT + (int)CursorsState.Gift;
					break;
				default:
					label = LAYER_FCT + (int)CursorsState.Generique;
					state = Cursor.CursorsState.Generique;
					tagFindBtn = MC_FCT + (int)CursorsState.Generique;
					tabLayer = TAB_GENERIQUE;
					break;


			}
				
			UMovieClipLayer laymc = mcCircle.GetLayer(label);

			// c'est cette layer qu'il faut montrer
			laymc.Visible = GUIManager.Instance.IsBtnLock(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, tagFindBtn) != "invisible";
			
			icon = mcCircle.FindByTag(tagFindBtn) as UMovieClip;
			if(tabLayer != null)
				ShowLayer(icon, tabLayer, possible);

			// The button parameter is the raw possibility string, which OnCircleBtnUp switches on.
			SetButtonIcon(icon, possible);
			SetTextIcon(icon, possible, ((int)state).ToString());
		}
		

		// If no function layer is visible the ring is closed at once. Closing also clears
		// _elemSelected, so the camera framing block below is skipped.
		bool displayOne = false;
		// on teste si au moins 1 des 3 layers est visible
		foreach (CursorsState poss in System.Enum.GetValues(typeof(CursorsState))) {
			displayOne = displayOne || mcCircle.GetLayer(LAYER_FCT + (int)poss).Visible;
		}
		
		if(!displayOne)
		{
			CloseChoiceCircle();
		}
		else
		{
			SoundManager.Instance.PlaySFX("open_selection_wheel", false);
		}

		// adapter la taille du circle au cadre de l'écran
		if(_circle != null && _elemSelected != null)
		{
			CameraBehaviour cb = Camera.main.GetComponent<CameraBehaviour>();
			if (cb != null)
			{
				bool bFound = false;
				Vector3 vInter = Vector3.zero;
				Vector3 bufferOffscreenPos = Camera.main.WorldToScreenPoint (_elemSelected.transform.position);
				Vector3 bufferCheckScreenPos = bufferOffscreenPos;
				Vector3 posOffscreen = _elemSelected.transform.position;
				posOffscreen.x += 150f;
				posOffscreen.y += 150f;
				posOffscreen = Camera.main.WorldToScreenPoint (posOffscreen);
				posOffscreen -= bufferCheckScreenPos;
				float radiusValue = posOffscreen.magnitude;
				
				if (radiusValue > Screen.width*0.5f || radiusValue > Screen.height*0.5f)
					radiusValue = Mathf.Min (Screen.width, Screen.height)*0.5f;
				
				Vector3 vCenter = new Vector3 (Screen.width*0.5f, Screen.height*0.5f, 0);
				bufferCheckScreenPos.z = 0;
				
				Vector3 center = vCenter - bufferCheckScreenPos;
				Vector3 dir = center.normalized;
				
				if(Mathf.Abs(center.x)>(Screen.width*0.5f)-(radiusValue) && Mathf.Abs(dir.x)>0)
				{
					float distd=(Mathf.Abs(center.x)-((Screen.width*0.5f)-(radiusValue)));
					float dista=Mathf.Abs(distd)/Mathf.Abs(dir.x);
					vInter = (dir*(dista))+bufferCheckScreenPos;
					
					bufferCheckScreenPos=vInter;
					center =  vCenter - bufferCheckScreenPos;
					bFound=true;
				}
				
				if(Mathf.Abs(center.y)>(Screen.height*0.5f)-(radiusValue))
				{
					float distd=(Mathf.Abs(center.y)-((Screen.height*0.5f)-(radiusValue)));
					float dista=Mathf.Abs(distd)/Mathf.Abs(dir.y);
					vInter = (dir*(dista))+bufferCheckScreenPos;
					bFound=true;
				}
				if (bFound)
				{
					Vector3 result = vCenter-vInter+bufferOffscreenPos;
					Vector3 constworldpoint = Camera.main.ScreenToWorldPoint (result);
					cb.GoTo(constworldpoint.x, constworldpoint.y);
				}
			}
			
			// Gives the ring's GUICircle component the clip it manages.
			GUICircle circleGUI = _circle.AddComponent<GUICircle>();
			
			circleGUI.guiMovieClip = mcCircle;
		}
	}

	/// <summary>
	/// Waits for the ring's longest animation, then assigns OnCircleBtnUp to the background button
	/// again.
	/// </summary>
	IEnumerator CallbackInDelay()
	{
		yield return new WaitForSeconds(Utils.GetBiggestAnimationTime(_circle));

		_btnCircle.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnCircleBtnUp);
		// donner une 2eme chance avec un delai
		yield return null;
	}
	
	//
	public void AskConfirmBuy(Element graphicElem, ElementModel modelToBuy , CallBackBtnMethod OnConfirmBuy , CallBackBtnMethod OnAnnullBuy) {
		// Used for layer visibility below, where !TRUE means false.
		const bool TRUE = true;
		_askConfirm = true;
		_elemSelected = graphicElem;
				
		// mettre le curseur au dessus de l'élément
		Vector3 circlePosition = _elemSelected.transform.position;

		Object prefab = Resources.Load("Models/960x640/cursor/INTERFACE__CURSOR_mc_cursor_confirmation_item");
		
		_circle = Instantiate(prefab) as GameObject;
		// le mettre dans le container
		_circle.transform.parent = Main.Instance.parentGUI;
		_circle.transform.position = GetPositionCircle(circlePosition,modelToBuy);
		_circle.transform.localScale = new Vector3(ZOOM_CIRCLE , ZOOM_CIRCLE , 1f);

		_circle.AddComponent<GUICircle>();
				
		Utils.SetLayerRecursively(_circle, 11);
		Utils.SetWrapAnimationRecursively(_circle, WrapMode.Once);
		
		
		// les deux btn appelle une fonction elle_même appelée sur un popup si accepté et fait l'action
		_modelToBuy = modelToBuy;
		
		// Walls and ground get a zero position, so Update leaves their ring in place.
		if (modelToBuy.itemModel.itemTypeId != (uint)ItemModel.ItemType.WALL_TYPE
		    && modelToBuy.itemModel.itemTypeId != (uint)ItemModel.ItemType.GROUND_TYPE)
		{
			_positionToBuy = circlePosition;
		}
		else
		{
			_positionToBuy = Vector3.zero;	
		}

		UMovieClip mcCircle = _circle.GetComponent<UMovieClip>();
		
		// Tag numbers follow CursorsState: 8 is Gift, 5 is Rotate and 4 is Move.
		UMovieClip UICircleAccept = mcCircle.FindByTag(MC_FCT + "accept") as UMovieClip;
		UMovieClip UIcircleRefuse = mcCircle.FindByTag(MC_FCT + "refuse") as UMovieClip;
		UMovieClip UICircleGift = mcCircle.FindByTag(MC_FCT + 8) as UMovieClip;
		UMovieClip UICircleRotate = mcCircle.FindByTag(MC_FCT + 5) as UMovieClip;
		UMovieClip UICircleMove = mcCircle.FindByTag(MC_FCT + 4) as UMovieClip;
		// Textes
		GUIButton btnScript = UICircleAccept.gameObject.AddComponent<GUIButton>() as GUIButton;
		GUIButton btnScript2 = UIcircleRefuse.gameObject.AddComponent<GUIButton>() as GUIButton;
		GUIButton btnScript3 = UICircleGift.gameObject.AddComponent<GUIButton>() as GUIButton;

		btnScript.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnBtnAccept);
		btnScript2.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnBtnRefuse);
		
		// Si l'objet est giftable
		if(_modelToBuy.IsGiftable())
		{
			btnScript3.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnBtnBuyAndGive);
			SetTextIcon(UICircleGift, "gift", 8.ToString());
			btnScript3.Param(modelToBuy);
		}
		else// Sinon on cache le bouton gift
		{
			string nameLayer = LAYER_FCT + 8.ToString();
			Utils.SetClipLayerVisible(mcCircle, nameLayer , false);
		}
		// Both labels are looked up under the "refuse" text tag; the text ids differ by textType.
		SetTextIcon(UICircleAccept, "accept", "refuse");
		SetTextIcon(UIcircleRefuse, "refuse", "refuse");
		
		SetButtonIcon(UICircleRotate, "rotate");
		SetTextIcon(UICircleRotate, "rotate", 5.ToString());
		
		SetButtonIcon(UICircleMove, "move_item");
		SetTextIcon(UICircleMove, "move_item", 4.ToString());
		
		UMovieClipLayer t_layerRotate = mcCircle.GetLayer(LAYER_FCT + 5);
		UMovieClipLayer t_layerMove = mcCircle.GetLayer(LAYER_FCT + 4);
		
		/* Bug : container ghost => rotation not display
		 *	- Cause : reference returned null at this place.
		 *    So there can be a problem with the order of the function call.
		 */
		bool _isContainer =	_modelToBuy != null ? _modelToBuy.itemModel.isContainer : false;
		
		// On est obligé de le faire deux fois car c'est un CB et qu'il en faut deux
		string[] tabState = graphicElem.GetPossibilities();
		
		// Array.IndexOf returns -1 when the possibility is absent.
		bool canRotate = System.Array.IndexOf(tabState, "rotate") != -1 && !_isContainer;
		bool canMove = System.Array.IndexOf(tabState, "move_item") != -1 && !_isContainer;
		t_layerRotate.Visible = canRotate;
		t_layerMove.Visible = canMove;
		
		_onAcceptBuy = OnConfirmBuy;
		_onRefuseBuy = OnAnnullBuy;
		
		// The model is the parameter both callbacks receive.
		btnScript.Param(modelToBuy);
		btnScript2.Param(modelToBuy);
		
		// Closing through the background leaves _elemSelected set with _modelToBuy non-null.
		// CloseChoiceCircle then calls the refuse callback with null, or destroys the preview and
		// unpauses if there is none.
		_btnCircle = mcCircle.GetLayer(LAYER_CIRCLE).gameObject.AddComponent<GUIButton>() as GUIButton;
		
		_btnCircle.Param(LAYER_CIRCLE);
		
		_btnCircle.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnCircleBtnUp);

		if (_elemSelected != null )
		{
			if (!_elemSelected.itemModel.isLovePrice)
			{
				mcCircle.GetLayer(LAYER_COIN_ICON).Visible = true;
				mcCircle.GetLayer(LAYER_LOVE_POINT).Visible = !TRUE;
			}
			else
			{
				mcCircle.GetLayer(LAYER_COIN_ICON).Visible = !TRUE;
				mcCircle.GetLayer(LAYER_LOVE_POINT).Visible = TRUE;
			}
			mcCircle.GetLayer(LAYER_PRICE).Visible = TRUE;
			mcCircle.GetLayer(LAYER_TXT_TOOLTIP).Visible = TRUE; 
			mcCircle.GetLayer(LAYER_PANEL_TOOLTIP).Visible = TRUE; 

			// update price
			int price = _elemSelected.itemModel.GetPrice(false);
			UMovieClip txtPrice = mcCircle.FindByTag(MC_TXT_PRICE_ITEM) as UMovieClip;
			UMovieClipText[] arrayMCText = txtPrice.GetComponentsInChildren<UMovieClipText>(true);
			foreach(var mcText in arrayMCText)
			{
				mcText.SetText(price.ToString());
			}
		}
		else
		{
			mcCircle.GetLayer(LAYER_COIN_ICON).Visible = !TRUE;
			mcCircle.GetLayer(LAYER_LOVE_POINT).Visible = !TRUE;
			mcCircle.GetLayer(LAYER_PRICE).Visible = !TRUE;
			mcCircle.GetLayer(LAYER_TXT_TOOLTIP).Visible = !TRUE; 
			mcCircle.GetLayer(LAYER_PANEL_TOOLTIP).Visible = !TRUE;
		}
		
		GUICircle circleGUI = _circle.AddComponent<GUICircle>();
		
		circleGUI.guiMovieClip = mcCircle;
	}
	
	//
	private bool OnBtnAccept(object param)
	{
		if(_onAcceptBuy != null) 
		{
			FacebookUtilSDK.PostOpenGraphOnWall(new OpenGraphBuyObject(_elemSelected.itemModel,false));

			_onAcceptBuy(param);
		}
		
		_askConfirm = false;
		_elemSelected = null;

		CloseChoiceCircle();

		return true;
	}
	
	//
	private bool OnBtnRefuse(object param)
	{
		if(_onRefuseBuy != null)
		{
			_onRefuseBuy(param);
			_elemSelected = null;
		}
					
		// _elemSelected is cleared once the refuse callback has run, so CloseChoiceCircle does
		// not call it a second time.
		_askConfirm = false;
				
		// With no refuse callback, _elemSelected stays set, so CloseChoiceCircle destroys the
		// preview element and unpauses the game.
		CloseChoiceCircle();

		return true;
	}
	
	/// <summary>
	/// The parameter is the ElementModel set by Param. With enough money it sends a shop gift and
	/// closes later in OnBuyAndGiveValidation; otherwise it goes straight down the refuse path.
	/// </summary>
	private bool OnBtnBuyAndGive(object param)
	{
		// Test if you have enough coins
		ElementModel model = param as ElementModel;
		uint id = model.itemModel.id;
		if(Main.Instance.CheckEnoughMoney(model.itemModel))
		{
			WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_SHOP,false,false,id,ShopModel.GetShopItem(id).TypeShop,OnBuyAndGiveValidation);
		}
		else
		{
			// Doesn't have enough cash 
			OnBtnRefuse(param);
		}
		
		return true;
	}

	private void OnBuyAndGiveValidation( SGiftResultData giftResultData )
	{
		// Whatever the gift result, the ring is closed through the refuse path, with the selected
		// element as the parameter.
		OnBtnRefuse(_elemSelected);
	}
	
	/// <summary>
	/// Wires a clickable icon to OnCircleBtnUp, passing the possibility string. A null icon is
	/// skipped.
	/// </summary>
	private void SetButtonIcon( UMovieClip iconBtn ,string possible)
	{		
		if(iconBtn != null)
		{
			GUIButton btnScript = iconBtn.gameObject.AddComponent<GUIButton>();
			
			btnScript.SetCallBack(GUIManager.GUI_ELEM_TYPE.CURSOR_CIRCLE, OnCircleBtnUp);
			
			btnScript.Param(possible);
		}	
	}
	
	/// <summary>
	/// Finds the text clip tagged TXT_FCT + textTag, sets the label id and outline on each of its
	/// texts, and attaches a top tooltip. An unlisted textType leaves both ids empty. "store" and
	/// "fridge" reuse the "open" tooltip text.
	/// </summary>
	private void SetTextIcon( UMovieClip iconBtn, string textType, string textTag)
	{
		// récupérer les layer du toolTip pour les déplacer
		UMovieClipText[] arrayMCText = (iconBtn.FindByTag(TXT_FCT + textTag) as UMovieClip).GetComponentsInChildren<UMovieClipText>(true);
		
		// ajouter le comportement/script du toolTip
		ToolTipLauncher toolTip = iconBtn.gameObject.AddComponent<ToolTipLauncher>();
		
		string textToGet = string.Empty;
		string id0 = string.Empty;
		
		GUIManager.TOOLTIP tType = GUIManager.TOOLTIP.ToolTip1Top;
		
		switch(textType)
		{
			case "sleep" :
			
			id0 = "txt_cursor_sleep";
			textToGet = "txt_tooltip_cursor_sleep";
			break;
			
			case "eat" :
			
			id0 = "txt_cursor_eat";
			textToGet = "txt_tooltip_cursor_eat";
			break;
			
			case "drink" :
			
			id0 = "txt_cursor_drink";
			textToGet = "txt_tooltip_cursor_drink";
			break;

			case "craft" :
			
			id0 = "txt_cursor_craft";
			textToGet = "txt_tooltip_cursor_craft";
			break;

			case "play" :
			
			id0 = "txt_cursor_play";
			textToGet = "txt_tooltip_cursor_play";
			break;
			
			case "wash" :
			
			id0 = "txt_cursor_wash";
			textToGet = "txt_tooltip_cursor_wash";
			break;
			
			case "use_gen" :
			
			id0 = "txt_cursor_use";
			textToGet = "txt_tooltip_cursor_use";
			break;

			case "use_sport" :
			
			id0 = "txt_cursor_sport";
			textToGet = "txt_tooltip_cursor_sport";
			break;

			case "use_paint" :
			
			id0 = "txt_cursor_paint";
			textToGet = "txt_tooltip_cursor_paint";
			break;

			case "use_cook" :
			
			id0 = "txt_cursor_cook";
			textToGet = "txt_tooltip_cursor_cook";
			break;

			case "use_music" :
			
			id0 = "txt_cursor_music";
			textToGet = "txt_tooltip_cursor_music";
			break;

			case "use_pet" :
			
			id0 = "txt_cursor_pet";
			textToGet = "txt_tooltip_cursor_pet";
			break;

			case "water" :
			
			id0 = "txt_cursor_water";
			textToGet = "txt_tooltip_cursor_water";
			break;

			case "use_sew" :
			
			id0 = "txt_cursor_sew";
			textToGet = "txt_tooltip_cursor_sew";
			break;

			case "sell" :
			
			id0 = "txt_cursor_sell";
			textToGet = "txt_tooltip_cursor_sell";
			break;
			case "trash":
			
			id0 = "txt_cursor_trash";
			textToGet = "txt_tooltip_cursor_trash";
			break;

			case "clean":
			
			id0 = "txt_cursor_clean";
			textToGet = "txt_tooltip_cursor_clean";
			break;

			case "move_item":

			id0 = "txt_cursor_move";
			textToGet = "txt_tooltip_cursor_move";
			break;

			case "repair":
			
			id0 = "txt_cursor_repair";
			textToGet = "txt_tooltip_cursor_repair";
			break;
			
			case "open":
			
			id0 = "txt_cursor_open";
			textToGet = "txt_tooltip_cursor_open";
			break;

			case "store":
			
			id0 = "txt_cursor_store";
			textToGet = "txt_tooltip_cursor_open";
			break;

			case "fridge":
			
			id0 = "txt_cursor_store_fridge";
			textToGet = "txt_tooltip_cursor_open";
			break;

			case "rotate":
			
			id0 = "txt_cursor_rotate";
			textToGet = "txt_tooltip_cursor_rotate";
			break;

			case "gift":
			
			id0 = "txt_cursor_gift";
			textToGet = "txt_tooltip_cursor_gift";
			break;

			case "accept":
			
			id0 = "txt_cursor_accept";
			textToGet = "txt_tooltip_cursor_accept";
			break;
		
			case "refuse":
			
			id0 = "txt_cursor_refuse";
			textToGet = "txt_tooltip_cursor_refuse";
			break;
		}		
		// Change text
		foreach(var mcText in arrayMCText)
		{
			mcText.textId = id0;
			mcText.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
		}
			
		// Change ToolTip
		toolTip.SetParameters(tType, -1f, -1f, new ToolTip.ToolTipParameters(textToGet));		
	}
	
	//
	private void ShowLayer(UMovieClip iconBtn,string[] layerTab, string possible)
	{
		if(iconBtn != null)
		{			
			foreach(var i in layerTab)
			{
				UMovieClipLayer laymc = iconBtn.GetLayer(LAYER_BASE + i);
				
				// c'est cette layer qu'il faut montrer
				laymc.Visible = possible == i; 			
			}
		}
	}
	
	//
	public bool CloseChoiceCircle()
	{
		bool hasClosed = false;
		
		if(_circle != null)
		{
			Destroy(_circle);
			_circle = null;
			hasClosed = true;
		}
		
		//
		foreach (var i in _iconsList) {
			Destroy(i.gameObject);
		}
		
		_iconsList.Clear();
		
		GUIManager.Instance.HideToolTip( GUIManager.TOOLTIP.TotalToolTip, null );

		if(_btnCircle != null)
		{
			_btnCircle.DestroyCollider();
			_btnCircle = null;
		}

		if(_elemSelected != null){
			
			if(_modelToBuy == null)
			{
				StandardObject t_obj = _elemSelected as StandardObject;
				if(t_obj != null)
				{
					if(!t_obj.ElemModel.isStocked)
						t_obj.SetRotationMode(false);
				}
			}
			else
			{
				if(_onRefuseBuy!=null)
				{
					_onRefuseBuy(null);
				}
				else
				{
					Destroy(_elemSelected.gameObject);
					Main.Instance.PauseGame(false);
				}
			}
		}
		_modelToBuy = null;
		_elemSelected = null;
		return hasClosed;
	}
	
	/// <summary>
	/// Handles every ring button. The parameter is a possibility string or "layer_circle". With no
	/// selected element nothing runs but the ring still closes. "rotate" keeps it open so repeated
	/// clicks keep rotating.
	/// </summary>
	private bool OnCircleBtnUp(object param)
	{
		bool closeTheMenu = true;
		if(_elemSelected != null )
		{
			string s_input = System.Convert.ToString(param);
			Main t_main = Main.Instance;
			
			if (t_main == null)
				return true;
			
			switch(s_input)
			{
				case "move_item":
					t_main.PauseGame(false);
					t_main.SetEditionMode(true);
					t_main.pickingContext.DragAndDropElement(_elemSelected,_elemSelected.itemModel);
					// Cleared before closing so CloseChoiceCircle does not turn off rotation mode
					// on the element now being dragged.
					_elemSelected = null;
					break;
				case "clean":
						bool cleaned = t_main.myPerfectMan.CleanElement(_elemSelected);
						// The follow-up call runs only when CleanElement returns true.
						if(cleaned)
						{
							HoneyTracksUtil.CleanObject(HoneyTracksUtil.GetHoneyTrackItemName(_elemSelected.itemModel.id),HoneyTracksUtil.PARAM_PLAYER_LEVEL,1);
						}
					break;
				case "repair":
						bool repaired = t_main.myPerfectMan.RepairElement(_elemSelected);
						if(repaired)
						{
							HoneyTracksUtil.RepairObject(HoneyTracksUtil.GetHoneyTrackItemName(_elemSelected.itemModel.id),HoneyTracksUtil.PARAM_PLAYER_LEVEL,1);
						}
					break;
				case "store":
					t_main.StoreObject(_elemSelected);
					break;
				
				case "fridge":
					t_main.StoreFood(_elemSelected);
					break;
				case "sell":
					// The popup calls this with the element it was given and sells it through
					// TrashSellObject.
					CallBackBtnMethod functionBox1 = delegate(object cbparam){
						if (Main.Instance != null)
							Main.Instance.TrashSellObject(cbparam as Element);
					       return true;
					};
					PopupManager.instance.OpenPopup("popup_confirm_buy_sell", new object[]{functionBox1, null, "txt_popup_sell_item_confirm" , false, _elemSelected, false, true} );
					break;
				case "trash":
					
					CallBackBtnMethod t_functionBox = delegate(object cbparam){
						if (Main.Instance != null)
							Main.Instance.TrashSellObject(cbparam as Element);
					       return true;
					};
					CallBackBtnMethod t_CbParam1 = delegate(object cbparam){
					       return true;
					};
					// The second delegate is the cancel action and does nothing.
					PopupManager.instance.OpenPopup("popup_gen", new object[]{"txt_popup_trah_item_confirm", _elemSelected , t_functionBox , t_CbParam1} );
					break;
				case "gift":
					CallBackBtnMethod functionBox3 = (cbparam) =>
					{
						Element ptr = cbparam as Element;
						WSManager.Instance.SendGift(Const.TYPE_GIFT.ELEMENT_ON_SCENE,false,false,ptr.ElemModel,null,null);
						return true;
					};
					PopupManager.instance.OpenPopup("popup_confirm_buy_sell", new object[]{functionBox3, null, "txt_popup_gift_item_confirm" , false, _elemSelected, true, false} );
					break;
				case "open":
					if(_elemSelected.itemModel.isContainer)
					{
						(_elemSelected as ContainerObject).showPopup();
					}
					break;
				case "duplic":
					// Creates a copy with id 0 at the default position, facing "front1", with the
					// source's saved width and height.
					ElementModel elem = new ElementModel(0, _elemSelected.itemModel, Element.DEFAULT_POS, "front1");
				
					elem.width = _elemSelected.ElemModel.WidthToSave;
					elem.height = _elemSelected.ElemModel.HeightToSave;

					t_main.CreateOnScene(elem);
					break;
				case "rotate":
					closeTheMenu = false;
	            	// Rooms, standard objects and outside objects each rotate their own way.
	            	// Standard objects also enter rotation mode, which CloseChoiceCircle later
	            	// turns off unless stocked.
	            	if (_elemSelected.itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM)
	            	{
						(_elemSelected as RoomEdition).Rotate();
	            	}
					else if (_elemSelected is StandardObject)
					{
						StandardObject t_obj = _elemSelected as StandardObject;
						if(t_obj!=null)
						{
							t_obj.SetRotationMode(true);
							t_obj.rotate();
						}
					}
					else
					if(_elemSelected is OutsideObject)
					{
						OutsideObject t_obj = _elemSelected as OutsideObject;
						if(t_obj!=null)
						{
							t_obj.rotate();
						}
					}
					
					break;
				case "layer_circle":
					closeTheMenu=true;
					break;
				/**
				 * Cas par défaut : on a affaire à une activité
				 */
				default:
					// chercher l'activité
					List<uint> activitiesTab = ActivityModel.getActivityLaunchable(_elemSelected.ElemModel,true);
					if(activitiesTab.Count == 1)
					{
						PopupActionsList.executeActivity(_elemSelected , ActivityModel.GetActivityModel(activitiesTab[0]) , false);
					}
					else if(activitiesTab.Count >= 2)
					{
						PopupManager.instance.OpenPopup("popup_actions_list", new object[]{_elemSelected});
					}break;
			}
		}
		
		if(closeTheMenu)
			CloseChoiceCircle();

		return true;
	}
	public void SetEditionMode(bool p_edition){

		_edition = p_edition;
	}
	
	public bool IsCircleShow{
		get{
			return _circle != null;
		}
	}
	
	public void SetDecal(Vector3 decal){
		_decalCursor = decal;
	}
	
	/// <summary>
	/// Includes the decal offset; GetDecaledScreenPosition subtracts it first.
	/// </summary>
	public Vector3 GetScreenPosition(){
		
		Vector3 fcursor=transform.position;
		Vector3 result = GUIManager.Instance.GUICamera.WorldToScreenPoint(fcursor);
		return result;
	}

	public Vector3 GetDecaledScreenPosition()
	{
		Vector3 fcursor= transform.position - _decalCursor;
		Vector3 result = GUIManager.Instance.GUICamera.WorldToScreenPoint(fcursor);
		return result;
	}
	
	
	public bool isMouseOnScreen
	{
		get { return _isMouseOnScreen; }
	}
	
	public Element elemSelected {
		get {
			return _elemSelected;
		}
	}

	/// <summary>
	/// Setting this immediately updates the forbidden layer's visibility.
	/// </summary>
	public bool Forbidden
	{
		get
		{
			return _showForbidden;
		}		
		set
		{
			_showForbidden = value;
			UpdateForbidden();
		}
	}
	
	private void UpdateForbidden()
	{
		if(_layerForbidden != null)
		{
			_layerForbidden.Visible = _showForbidden;
		}
	}
	
	void OnGUI()
	{
    }
	
	/// <summary>
	/// Called every frame from Update. Leaving the screen always hides the cursor; coming back only
	/// calls _ShowCursor if ShowCursor was the last request.
	/// </summary>
	private void SetMouseOnScreen(bool _mouseOnScreen)
	{
		_isMouseOnScreen = _mouseOnScreen;
		
		if(_isMouseOnScreen && m_isCursorVisible)
			_ShowCursor();
		else if(!_isMouseOnScreen)
			_HideCursor();
	}
	
	public void ShowCursor()
	{		
		m_isCursorVisible = true;
		_ShowCursor();
	}
	
	public void HideCursor()
	{
		m_isCursorVisible = false;
		_HideCursor();
	}
	
	/// <summary>
	/// Hides by shrinking to zero scale, so the object keeps running Update.
	/// </summary>
	private void _HideCursor()
	{
		gameObject.transform.localScale = Vector3.zero;
	}
	
	private void _ShowCursor()
	{
		_HideCursor();
	}
	
	public bool IsCursorVisible()
	{
		return (m_isCursorVisible);
	}

	/// <summary>
	/// Projects a world point through the main camera into the GUI camera's space, at a fixed depth
	/// of 20.
	/// </summary>
	public void ShowTarget(Vector3 _pos)
	{
		// Can happen in editor after script updates
		if(m_mcTarget == null)
			return;
		
		m_mcTarget.SetActive(true);
		
		var screenPos = Camera.main.WorldToScreenPoint(_pos);
		screenPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(screenPos);
		screenPos.z = 20.0f;
		m_mcTarget.transform.position = screenPos;
	}
	
	public void HideTarget()
	{
		// Can happen in editor after script updates
		if(m_mcTarget == null)
			return;
		
		// Deactivating the object leaves its position as it was.
		m_mcTarget.SetActive(false);
	}

}
