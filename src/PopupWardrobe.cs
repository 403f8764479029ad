/*
 * Runs a wardrobe popup that shows the player's owned items of one category as a horizontally
 * scrolling grid of buttons, previews them on a temporary copy of the character, and lets the
 * player keep, gift, trash or sell them. InitPopupWardrobe stores the context and loads the asset;
 * InitPopup then builds the character render plane and wires the buttons before showing the top
 * category. ShowCategory fetches the category list and has ShowObjectToShow rebuild the grid,
 * while item clicks change only TempPlayerInfo through WearTempElement, and CheckAllBtn refreshes
 * the selection and worn marks. Save compares the temporary outfit with the real one and, if they
 * differ, queues a get-dressed command, and ClosePopup resets the character from the player. When
 * a given mission has been added, a tutorial mode registers five triggers and updates them every
 * frame from Update.
 */
using UnityEngine;
using MelviFen.Unity;
using System.Collections.Generic;

public class PopupWardrobe : PopupBase
{
  private const ScrollOrientation SCROLL_ORIENTATION = ScrollOrientation.Horizontal;

  private const bool SCROLL_TOUCH = true;

  /// <summary>
  /// Used as the initial capacity of the button lists and as the page step for OnNext and
  /// OnPrevious. ShowObjectToShow still spawns one button per element, not this many.
  /// </summary>
  private const int NB_BTN = 8;

  /// <summary>
  /// Tags of authored item buttons. Item 1 is cloned as the prototype; its distance to item 2 gives
  /// the column step and its distance to item 5 gives the row step.
  /// </summary>
  private const string BTN_ITEM_1 = "btn_item_1";
  private const string BTN_ITEM_2 = "btn_item_2";
  private const string BTN_ITEM_5 = "btn_item_5";


  /// <summary>
  /// One rectangle serves as both the clipping scissor and the touch-scroll area in InitButtons.
  /// </summary>
  private const float SCISSOR_X = -320f;
  private const float SCISSOR_Y = -180f;
  private const float SCISSOR_WIDTH  = 560f;
  private const float SCISSOR_HEIGHT = 350f;

  /// <summary>
  /// Items per column: the grid fills a column top to bottom, then moves one column right.
  /// </summary>
  private const int NB_ROWS = 2;
  private const string TAG_LAYER_SCROLL_ROOT = "layer_clothes";



  //BUTTONS
  private const string BTN_CLOSE = "btn_close";
  private const string BTN_HAT = "btn_hat";
  private const string BTN_GLASSES = "btn_glasses";
  private const string BTN_TOP = "btn_top";
  private const string BTN_PANTS = "btn_pants";
  private const string BTN_SHOES = "btn_shoes";

  private const string BTN_ROTATE_RIGHT = "btn_rotate_right";
  private const string BTN_ROTATE_LEFT = "btn_rotate_left";
  private const string BTN_WEAR = "btn_wear";

  private const string BTN_TRASH = "btn_trash";
  private const string BTN_SELL = "btn_sell";
  private const string BTN_GIFT = "btn_gift";

  private const string BTN_NEXT = "btn_next";
  private const string BTN_PREVIOUS = "btn_previous";

  private const string BTN_ITEM = "btn_item";

  private const string ITEM_TEXT = "txt_clothe_name";


  private const string LAYER_CHECK = "layer_check";

  private const string CATEGORY_NAME = "mc_txt_clothes_category";
   
  private const string HOLDER_ITEM = "clothe";


  /// <summary>
  /// Values are indexes into m_triggerIDList and must follow the order in which InitHackTutorial
  /// adds the triggers.
  /// </summary>
  private enum HACK_TUTO_TRIGGER_ID
  {   
    TSHIRT = 0,
    PANTS = 1,
    TSHIRT_CATEGORY = 2,
    PANTS_CATEGORY = 3,
    BTN_WEAR = 4
  }

  //BUTTON INFORMATIONS
  //positions and movie clips
  private float _xBtn;
  private float _yBtn;
  private float _zBtn;

  /// <summary>
  /// Hidden clone of the first authored item button, parented to the scroll layer; every grid
  /// button is instantiated from it.
  /// </summary>
  private UMovieClipBase _clipBtnPrototype;

  //margin for one gui btn
  private float _xWidthAndMargin;
  private float _yHeightAndMargin;

  private ScrollTouchArea       _scrollTouchArea;
  private UMovieClipLayer       _scrollLayer;
  private ContainerObject       _container;
  private Character3D           _mpmModel;
  private float                 _mpmModelRotationSpeed;
  private Camera                _editCamera;
  private GameObject            _plane;
  private Character             _character;
  private GUIButton[]           _buttons;
  private UMovieClipText        _categoryText;
  private List<ObjectPreview>   _listObject;   //list of the objects instantiated
  private List<ElementModel>    _listElem;     //list of clothes
  private List<GUIButton>       _itemBtn;      //list of the objects clicable
  private List<UMovieClipBase[]>_listText;     //list of tha texts for each line


  /// <summary>
  /// ShowObjectToShow assigns element i = _displayIndex + j to the j-th spawned button and hides
  /// buttons once i passes the end. With 10 elements and index 8, it spawns 10 buttons, gives
  /// elements 8 and 9 to the first two and hides the other eight.
  /// </summary>
  private int                   _displayIndex; //index of the first object to diplay
  private bool                  _giveMode;             //is gift mode activated (else it is wardrobe)

  private ItemModel.ItemType    _currentType;

  /// <summary>
  /// Set through LockWearBtn, also every frame by the tutorial, and read by OnCheckWear.
  /// </summary>
  private bool                  m_isWearLocked;


  private bool                  m_hackTutoEnabled;
  private bool                  m_hackTutoHasTshirt;

  private GUIButton             m_hackTuto_btnPantsCategory;

 
  private ElementModel _elementClicked;
  /// <summary>
  /// The setter also toggles the sell button on the item's IsSellable. Setting null leaves the sell
  /// button's visibility unchanged.
  /// </summary>
  private ElementModel _elemClicked
  {
    get
    {
      return _elementClicked;
    }
    set
    {
      _elementClicked = value;
      if  (_btnSell != null && _elementClicked != null) 
      {
        if (_elementClicked.IsSellable())
        {
          _btnSell.GetMovieClip().Visible = true;
        }
        else
        {
           _btnSell.GetMovieClip().Visible = false;
        }
      }
      
    }
    
  }
  private GUIButton _btnSell;

  private int m_itemsLayer;

  /// <summary>
  /// Pairs a layer tag with a clip name plus an origin offset. Nothing changes the origin after
  /// construction, so it stays at 0.
  /// </summary>
  private struct FLASH_ITEM_LAYER
  {
    public string Layer;
    public string MovieClip;
    public float originPosY;
    public float originPosX;
    public FLASH_ITEM_LAYER(string l, string m)
    {
        Layer = l;
        MovieClip = m;
        originPosY = 0;
        originPosX = 0;
    }
  }

  private FLASH_ITEM_LAYER FLASH_ITEM_LAYER_ROOT = new FLASH_ITEM_LAYER(TAG_LAYER_SCROLL_ROOT, BTN_ITEM);

  /// <summary>
  /// Stays null unless InitHackTutorial enabled the tutorial; ClosePopup and ManageHackTutorial
  /// both check for that.
  /// </summary>
  private List<int> m_triggerIDList;
  private static Dictionary<string, int> pm;

  public PopupWardrobe() : base(GUIManager.GUI_ELEM_TYPE.POPUP_WARDROBE)
  {
  }

  /// <summary>
  /// giveMode switches the popup to gifting: OnCheckItem then allows only giftable items, and the
  /// wear, trash and sell checks return false.
  /// </summary>
  public void InitPopupWardrobe(Transform parentPopup, ContainerObject container, bool giveMode)
  {
    
    _container = container;

    _character = Main.Instance.myPerfectMan;
    _giveMode = giveMode;
    name = "popup_wardrobe";
    _typePopup = "popup_wardrobe";
    transform.parent = parentPopup;
    transform.localPosition = PopupConstants.POPUP_POSITION;
    _mpmModelRotationSpeed = 0;
    // Render layer applied to every spawned item button and its preview.
    m_itemsLayer = 18;
    LoadPopupAsset("popup_game/", "INTERFACE_POPUP_GAME_mc_dressing_popup", LoadMode.EmbeddedThenRemote);
  }

  /// <summary>
  /// The rotate buttons set the speed to +2, -2 or 0. Rotate takes degrees per call, so a held
  /// button turns the model 2 degrees every frame.
  /// </summary>
  public void Update()
  {
    if (_mpmModelRotationSpeed != 0)
    {
      _mpmModel.transform.Rotate(Vector3.up, _mpmModelRotationSpeed);
    }

    ManageHackTutorial();
  }

  public override void Show()
  {
    base.Show();

    SoundManager.Instance.PlaySFX("open_wardrobe", false);

    _character.isTryingCloth = true;
    _character.WearCurrentClothesSets(false, false);
  }

  /// <summary>
  /// Steps run in order: _listObject, _categoryText and the temporary player must exist before
  /// ShowCategory, which clears previews, writes the category text and reads TempPlayerInfo.
  /// </summary>
  protected override void InitPopup()
  {
    Utils.SetLayerRecursively(this.gameObject, 11);
      
    _listObject = new List<ObjectPreview>(NB_BTN);
    InitCharacterView();
    InitButtons();

    _character.InitTempPlayer(true);

    _categoryText = guiMovieClip.FindByTag(CATEGORY_NAME).GetComponentInChildren<UMovieClipText>();

    InitHackTutorial();
    ShowCategory(ItemModel.ItemType.CLOTH_OBJECT_TOP);
  }

  private void InitButtons()
  {
    // Passing true also collects buttons on inactive objects.
    _buttons = guiMovieClip.GetComponentsInChildren<GUIButton>(true);
    _scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);

    _itemBtn = new List<GUIButton>(NB_BTN);
    _listText = new List<UMovieClipBase[]>(NB_BTN);

    string buttonName;

    foreach (GUIButton guiButton in _buttons)
    {
      buttonName = guiButton.buttonName;
      // "btn_item" is 8 characters, so "btn_item_1", "btn_item_2" and the like all collapse to
      // BTN_ITEM and reach the same case.
      if ((buttonName.Length > 8)&&(buttonName.Substring(0,8)==BTN_ITEM))
      {
        buttonName = BTN_ITEM;
      }
      switch (buttonName)
      {
        case BTN_HAT:
          // Param stores the category that ShowCategory and OnCheckCategory cast back from their
          // object argument.
          guiButton.Param(ItemModel.ItemType.HAT_TYPE);
          guiButton.SetCallBack(guiType, ShowCategory, OnCheckCategory, null, null, null, null);
          guiButton.LockState = "on";
          break;

        case BTN_GLASSES:
          guiButton.Param(ItemModel.ItemType.ACCESSORY_HEAD);
          guiButton.SetCallBack(guiType, ShowCategory, OnCheckCategory, null, null, null, null);
          guiButton.LockState = "on";
          break;

        case BTN_PANTS:
          // Kept so the tutorial can lock and unlock the pants category in OnCheckCategory.
          m_hackTuto_btnPantsCategory = guiButton;

          guiButton.Param(ItemModel.ItemType.CLOTH_OBJECT_PANTS);
          guiButton.SetCallBack(guiType, ShowCategory, OnCheckCategory, null, null, null, null);
          guiButton.LockState = "on";
          break;

        case BTN_TOP:
          guiButton.Param(ItemModel.ItemType.CLOTH_OBJECT_TOP);
          guiButton.SetCallBack(guiType, ShowCategory, OnCheckCategory, null, null, null, null);
          guiButton.LockState = "on";
          break;

        case BTN_SHOES:
          guiButton.Param(ItemModel.ItemType.CLOTH_OBJECT_SHOES);
          guiButton.SetCallBack(guiType, ShowCategory, OnCheckCategory, null, null, null, null);
          guiButton.LockState = "on";
          break;

        // These authored buttons are registered here, but the first ShowObjectToShow destroys them
        // and replaces them with prototype clones.
        case BTN_ITEM:
          guiButton.SetCallBack(guiType, OnBtnItemClicked, OnCheckItem, null, OnOutBtnItem, OnOverBtnItem, null);
          _itemBtn.Add(guiButton);
          _listText.Add(guiButton.GetMovieClip().FindAllByName(ITEM_TEXT));
          break;

        case BTN_ROTATE_RIGHT:
          // Pressing sets a rotation speed, and OnBtnUpOutRotate resets it to 0.
          guiButton.SetCallBack(guiType, OnBtnUpOutRotate, null, OnBtnRotateRight, OnBtnUpOutRotate, null, null);
          break;

        case BTN_ROTATE_LEFT:
          guiButton.SetCallBack(guiType, OnBtnUpOutRotate, null, OnBtnRotateLeft, OnBtnUpOutRotate, null, null);
          break;

        case BTN_CLOSE:
          guiButton.SetCallBack(guiType, OnClosePopup, null, null, null, null, null);
          break;

        case BTN_WEAR:
          guiButton.SetCallBack(guiType, OnWear, OnCheckWear, null, null, null, null);
          break;

        case BTN_GIFT:
          guiButton.SetCallBack(guiType, OnGift, OnCheckGive, null, null, null, null);
          break;

        case BTN_TRASH:
          guiButton.SetCallBack(guiType, OnTrash, OnCheckTrashSell, null, null, null, null);
          break;

        case BTN_SELL:
          // Kept so the _elemClicked setter can show or hide it.
          _btnSell = guiButton;
          guiButton.SetCallBack(guiType, OnSell, OnCheckTrashSell, null, null, null, null);
          break;

        case BTN_NEXT:
          guiButton.SetCallBack(guiType, OnNext, OnCheckNext, null, null, null, null);
          break;

        case BTN_PREVIOUS:
          guiButton.SetCallBack(guiType, OnPrevious, OnCheckPrevious, null, null, null, null);
          break;
      }
    }
    _scrollLayer = guiMovieClip.GetLayer(TAG_LAYER_SCROLL_ROOT);
    InitScissor(SCISSOR_X, SCISSOR_Y, SCISSOR_WIDTH, SCISSOR_HEIGHT);

    //new scroll touch area class
    Rect rectScroll = new Rect(SCISSOR_X,
                              SCISSOR_Y,
                              SCISSOR_WIDTH,
                              SCISSOR_HEIGHT
                             )
    ;
    // moveLayers receives the scroll offset and applies it to the item layer.
    _scrollTouchArea = ScrollTouchArea.Create(
                                               _scrollLayer.gameObject,
                                               rectScroll,
                                               false,
                                               moveLayers,//the delegate for move
                                               -0.5f
                                             )
    ;            

    //clip button prototype to instantiate
    UMovieClipBase btnItem1 = guiMovieClip.FindByTag(BTN_ITEM_1);
    _clipBtnPrototype = Object.Instantiate(btnItem1, btnItem1.transform.position, btnItem1.transform.rotation) as UMovieClipBase;
    _clipBtnPrototype.transform.parent = _scrollLayer.transform;
    _clipBtnPrototype.gameObject.name = "btn_item_proto";
    _clipBtnPrototype.Visible = false;

    //get the margin beetwen to different object
    UMovieClipBase FLASH_btn2 = guiMovieClip.FindByTag(BTN_ITEM_2);
    UMovieClipBase FLASH_btn5 = guiMovieClip.FindByTag(BTN_ITEM_5);
    // Steps are measured in world positions between authored buttons, so the spawned grid
    // reproduces the authored spacing.
    _xWidthAndMargin = FLASH_btn2.transform.position.x - btnItem1.transform.position.x;
    _yHeightAndMargin = FLASH_btn5.transform.position.y - btnItem1.transform.position.y;
  }

  /// <summary>
  /// Although the parameter is named _dy, the offset goes to x because the grid scrolls
  /// horizontally; y and z are kept. An offset of -120 puts the layer at x = 0 + -120.
  /// </summary>
  private void moveLayers(float _dy)
  {
    UMovieClipLayer layerRoot = guiMovieClip.GetLayer(FLASH_ITEM_LAYER_ROOT.Layer);
    Vector3 v = new Vector3(layerRoot.gameObject.transform.localPosition.x,
                            layerRoot.gameObject.transform.localPosition.y,
                            layerRoot.gameObject.transform.localPosition.z);
    v.x = FLASH_ITEM_LAYER_ROOT.originPosX + _dy;
    layerRoot.gameObject.transform.localPosition = v;
  }

  /// <summary>
  /// Removes the tutorial triggers and resets the character from the player, discarding try-ons
  /// that Save did not commit.
  /// </summary>
  public override void ClosePopup()
  {
    if (m_triggerIDList != null)
    {
      foreach (int id in m_triggerIDList)
      {
        TriggerManager.instance.RemoveTrigger(id);
      }
    }

    _character.ResetCharacterFromPlayer(false);

    base.ClosePopup();
  }

  /// <summary>
  /// Clears the container's cleaning flag, destroys the render plane and previews, and returns the
  /// model's popup camera to its state through ReinitPopupCamera.
  /// </summary>
  public override void OnDestroy()
  {
    if(_container!=null)
    {
      _container.isCleaningMod = false;
    }
    base.OnDestroy();

    if (_plane != null)
    {
      GameObject.Destroy(_plane);
    }



    DestroyObjectShow();
    if (_listObject != null)
    {
      _listObject.Clear();
    };
    _listObject = null;
    _listText.Clear();
    _listText = null;
    _listElem = null;
    _mpmModel.ReinitPopupCamera();
    _mpmModel = null;
    _character = null;
    guiMovieClip = null;
    _mpmModel = null;
    _editCamera = null;
  }

  /// <summary>
  /// The model's popup camera renders into its target texture, which is drawn on a 200-unit plane
  /// with an unlit transparent shader. DragRotateInterface on the plane lets dragging rotate the
  /// model.
  /// </summary>
  protected void InitCharacterView()
  {
    _mpmModel = _character.modelInterface;
    _mpmModel.transform.rotation = Quaternion.identity;

    _editCamera = _mpmModel.cameraPopup;
    _editCamera.enabled = true;


    _plane = new GameObject("plane_apparence");
    _plane.transform.parent = this.gameObject.transform;
    _plane.transform.localPosition = PopupConstants.PLANE_POSITION_WARDROBE;
    _plane.layer = 11;

    MeshFilter meshFilter = _plane.AddComponent<MeshFilter>();
    meshFilter.mesh = (ObjectFactory.instance.createPlane(200.0f));

    _plane.AddComponent<MeshRenderer>();
    _plane.renderer.material.SetTexture("_MainTex", _editCamera.targetTexture);
    _plane.renderer.material.shader = Shader.Find("Unlit/Transparent");
    DragRotateInterface drg = _plane.AddComponent<DragRotateInterface>();
    drg.modelToRotate = _mpmModel;

    BoxCollider boxCol = _plane.AddComponent<BoxCollider>();
    // Raises the collider centre by 200 / 4 = 50 units.
    boxCol.center += Vector3.up * 200.0f / 4;
    boxCol.size = new Vector3(200.0f, 200.0f, 1.0f);
  }

  /// <summary>
  /// Rebuilds the whole grid for _listElem. With 5 elements and NB_ROWS 2, buttons land at (x0,y0),
  /// (x0,y0+dy), (x0+dx,y0), (x0+dx,y0+dy), (x0+2dx,y0), and the scroll size is dx * (5/2 + 1) =
  /// 3dx.
  /// </summary>
  private void ShowObjectToShow()
  {
    DestroyObjectShow();
    int nbLine = 0;
    int nbCol  = 0;
    int i = _displayIndex;
    ObjectPreview objectPreview;
    GUIButton btnAdd;
    ElementModel elemModel;

    float FLASH_posX = 0f;
    float FLASH_posY = 0f;
    float FLASH_posZ = 0f;

    float spawnPosY  = 0f;
    float spawnPosX  = 0f;


    FLASH_posX = _clipBtnPrototype.transform.position.x;
    FLASH_posY = _clipBtnPrototype.transform.position.y;
    FLASH_posZ = _clipBtnPrototype.transform.position.z;
    spawnPosY  = FLASH_posY;
    spawnPosX  = FLASH_posX;


    nbLine = 0;
    nbCol = 0;

    // Destroys every button of the previous listing, including the authored ones on the first
    // call.
    foreach (GUIButton button in _itemBtn)
    {
      Destroy(button.gameObject);
    }
    _itemBtn.Clear();
    _listText.Clear();

    for (int j = 0; j < _listElem.Count; j++)
    {
      UMovieClipBase spawned = Object.Instantiate(_clipBtnPrototype) as UMovieClipBase;
      btnAdd = spawned.GetComponent<GUIButton>();
      btnAdd.transform.parent = _scrollLayer.transform;
      btnAdd.transform.position = new Vector3(FLASH_posX,
                                              FLASH_posY,
                                              FLASH_posZ);
      // Names keep the "btn_item" prefix that InitButtons keys on.
      btnAdd.gameObject.name = "btn_item_"+(j+1).ToString();
      btnAdd.SetCallBack(guiType, OnBtnItemClicked, OnCheckItem, null, OnOutBtnItem, OnOverBtnItem, null);
      Utils.SetLayerRecursively(btnAdd.gameObject, m_itemsLayer);
      _itemBtn.Add(btnAdd);
      _listText.Add(btnAdd.GetMovieClip().FindAllByName(ITEM_TEXT));
      if (i >= _listElem.Count)
      {
        btnAdd.Visible = false;
      }
      else
      {
        btnAdd.Visible = true;
        elemModel = _listElem[i];
        // The preview is created on the button and then moved onto the clip tagged as the item
        // holder.
        objectPreview = ObjectFactory.instance.createObjectPreview(elemModel, btnAdd.gameObject, true, 40.0f, m_itemsLayer);
        _listObject.Add(objectPreview);
        btnAdd.Param(elemModel);
        TriggerManager.instance.OnItemPreviewCreated(elemModel.itemModel, btnAdd.gameObject, TriggerManager.ItemContextFlag.Wardrobe);
        objectPreview.transform.position = btnAdd.GetMovieClip().FindByTag(HOLDER_ITEM).transform.position;

        // Shows the first localized name, or an empty text when names are missing or the first one
        // is empty.
        if (elemModel.itemModel.names != null && elemModel.itemModel.names.Length > 0 && elemModel.itemModel.names[0] != string.Empty)
        {
          foreach (UMovieClipText txt in _listText[j])
          {
            txt.SetText(elemModel.itemModel.names[0]);
          }
        }
        else
        {
          foreach (UMovieClipText txt in _listText[j])
          {
            txt.SetText(string.Empty);
          }
        }
      }

      // After NB_ROWS items in a column, y returns to the top and x advances by one column step.
      nbCol += 1;
      FLASH_posY += _yHeightAndMargin;

      if (nbCol>=NB_ROWS)
      {
        nbCol = 0;
        nbLine += 1;
        FLASH_posY = spawnPosY;
        FLASH_posX  += _xWidthAndMargin;
      }
      i++;
    }

    CheckAllBtn();

    // Column count is rounded up, so an odd last item still gets its own column.
    _scrollTouchArea.SetSize(_xWidthAndMargin * (_listElem.Count / NB_ROWS + (_listElem.Count % NB_ROWS == 0 ? 0 : 1)));
    _scrollTouchArea.SetPos(0);
  }
  
  /// <summary>
  /// Destroys only the preview objects; ShowObjectToShow destroys the buttons separately.
  /// </summary>
  private void DestroyObjectShow()
  {
    foreach (ObjectPreview objectPreview in _listObject)
    {
      Destroy(objectPreview.gameObject);
    }

    _listObject.Clear();
  }



  ///////////////////////////////////
  //////////CALLBACK////////////////
  /////////////////////////////////
  private bool ShowCategory(object obj)
  {
    _currentType = (ItemModel.ItemType)obj;
    _displayIndex = 0;
    _listElem = _character.PlayerInfo.GetWardrobeType((uint)_currentType);
    switch (_currentType)
    {
      case ItemModel.ItemType.CLOTH_OBJECT_TOP :
          _categoryText.textId = "txt_top_category";
      break;
      case ItemModel.ItemType.CLOTH_OBJECT_PANTS :
          _categoryText.textId = "txt_pants_category";
      break;
      case ItemModel.ItemType.CLOTH_OBJECT_SHOES :
          _categoryText.textId = "txt_shoes_category";
      break;
      case ItemModel.ItemType.HAT_TYPE :
          _categoryText.textId = "txt_hats_category";
      break;
      case ItemModel.ItemType.ACCESSORY_HEAD :
          _categoryText.textId = "txt_glasses_category";
      break;
    }
    _elemClicked = null;
    ShowObjectToShow();
    return true;
  }
  /// <summary>
  /// Returns false for the current category, so its button cannot be chosen again. With the
  /// tutorial on and no top worn, the pants category is locked and refused; any other check unlocks
  /// it again.
  /// </summary>
  private bool OnCheckCategory(object obj)
  {
    ItemModel.ItemType t = (ItemModel.ItemType)obj;

    if (m_hackTutoEnabled)
    {
      if (t == ItemModel.ItemType.CLOTH_OBJECT_PANTS && !m_hackTutoHasTshirt)
      {
        if (m_hackTuto_btnPantsCategory != null)
        {
          m_hackTuto_btnPantsCategory.LockState = "locked";
        }

        return false;
      }
      else
      {
        if (m_hackTuto_btnPantsCategory != null)
        {
          m_hackTuto_btnPantsCategory.UnlockButton();
          m_hackTuto_btnPantsCategory.UpdateLockState();
          m_hackTuto_btnPantsCategory.LockState = "on";
        }
      }
    }

    return !(_currentType == t);
  }

  /// <summary>
  /// A null parameter comes from a button without an element. Otherwise the element becomes the
  /// selection and is toggled on the temporary outfit before all buttons are refreshed.
  /// </summary>
  private bool OnBtnItemClicked(object obj)
  {
    if (obj == null)
      return true;
    ElementModel elemToWear = obj as ElementModel;
    _elemClicked = obj as ElementModel;
    if (elemToWear != null)
    {
      WearTempElement(elemToWear);
    }
    CheckAllBtn();

    return true;
  }

  /// <summary>
  /// In gift mode only giftable elements are enabled; otherwise every item is.
  /// </summary>
  private bool OnCheckItem(object obj)
  {
    if(obj==null)
      return true;
    if (_giveMode)
    {
      ElementModel elem = obj as ElementModel;
      if (elem!=null)
      {
        return elem.IsGiftable();
      }
    }
    return true;
  }

  /// <summary>
  /// Hover previews only while nothing is selected. Hats and glasses use their own try methods, and
  /// every other type goes through TryCloth.
  /// </summary>
  private bool OnOverBtnItem(object param)
  {
    if (param == null)
      return true;
    if(_elemClicked != null)
      return false;
    ElementModel elemt = param as ElementModel;
    if (elemt != null)
    {
      switch ((ItemModel.ItemType)elemt.itemModel.itemTypeId)
      {
        case ItemModel.ItemType.HAT_TYPE:
        _character.TryHat(elemt.itemModel);
        break;
        case ItemModel.ItemType.ACCESSORY_HEAD:
        _character.TryGlasses(elemt.itemModel);
        break;
        default:
        _character.TryCloth(elemt.itemModel);
        break;
      }
    }
    return true;
  }

  private bool OnOutBtnItem(object param)
  {
    if (param == null)
      return true;
    // Preview removal on roll-out only runs when nothing is selected; with an element selected it
    // returns false and leaves the character as it is.
    if(_elemClicked != null)
    return false;
    ElementModel elemt = param as ElementModel;
    if (elemt != null)
    {
      // Mirrors the type dispatch of OnOverBtnItem, undoing its preview.
      switch ((ItemModel.ItemType)elemt.itemModel.itemTypeId)
      {
        case ItemModel.ItemType.HAT_TYPE:
        _character.RemoveTryHat();
        break;
        case ItemModel.ItemType.ACCESSORY_HEAD:
        _character.RemoveTryGlasses();
        break;
        default:
        _character.RemoveTryCloth(elemt.itemModel);
        break;
      }
    }
    return true;
  }

  /// <summary>
  /// Toggles an element on the temporary outfit. If its id is worn, that type's slot is cleared. It
  /// is worn again only when the looked-up element is a different object from elemToWear, so
  /// clicking a worn item takes it off.
  /// </summary>
  private void WearTempElement(ElementModel elemToWear)
  {
    ElementModel VisibleElemToRemove = null;

    //get the element wear on free player to remove it
    foreach (var idType in _character.TempPlayerInfo.currentClothesSets)
    {
      if (idType.Value == elemToWear.id)
      {
        VisibleElemToRemove = _character.PlayerInfo.GetWardrobeElemId(idType.Value);
        break;
      }
    }
    if (VisibleElemToRemove != null)
    {
      _character.RemoveClothSetType(VisibleElemToRemove.itemModel.itemTypeId, true, true);
    }
    if (VisibleElemToRemove != elemToWear)
    {
      _character.WearElem(elemToWear, true);
    }
  }

  /// <summary>
  /// Same lookup as WearTempElement but removal only, on the temporary outfit; a null element does
  /// nothing.
  /// </summary>
  private void UnWearTempElement(ElementModel elemToRemove)
  {
    if (elemToRemove == null)
      return;
    ElementModel VisibleElemToRemove = null;

    //get the element wear on free player to remove it
    foreach (var idType in _character.TempPlayerInfo.currentClothesSets)
    {
      if (idType.Value == elemToRemove.id)
      {
        VisibleElemToRemove = _character.PlayerInfo.GetWardrobeElemId(idType.Value);
        break;
      }
    }
    if (VisibleElemToRemove != null)
    {
      _character.RemoveClothSetType(VisibleElemToRemove.itemModel.itemTypeId, true, true);
    }
  }



  /// <summary>
  /// Searches the player's real outfit rather than the temporary one and passes false as the first
  /// removal flag.
  /// </summary>
  private void UnWearElement(ElementModel elemToRemove)
  {

    ElementModel VisibleElemToRemove = null;

    //get the element wear on free player to remove it
    foreach (var idType in _character.PlayerInfo.currentClothesSets)
    {
      if (idType.Value == elemToRemove.id)
      {
        VisibleElemToRemove = _character.PlayerInfo.GetWardrobeElemId(idType.Value);
        break;
      }
    }
    if (VisibleElemToRemove != null)
    {
      _character.RemoveClothSetType(VisibleElemToRemove.itemModel.itemTypeId, false, true); 
    }
  }

  /// <summary>
  /// For each button, shows the check layer when its element is worn on the temporary outfit, and
  /// uses "on" roll states for the selected element and "off"/"rollover" for the others. RollOut
  /// applies the chosen state.
  /// </summary>
  private void CheckAllBtn()
  {
    
    foreach (GUIButton button in _itemBtn)
    {
      bool elemClicked = false;
      bool isWearing = false;
      UMovieClipLayer movLayer = button.GetMovieClip().GetLayer(LAYER_CHECK);
      ElementModel elemParam = button.GetParam() as ElementModel;
      if (elemParam != null)
      {
        if(_elemClicked != null && _elemClicked.id == elemParam.id)
        {
          elemClicked = true;
        }
        foreach (uint id in _character.TempPlayerInfo.currentClothesSets.Values)
        {
          if(id==elemParam.id)
          {
            isWearing = true;
            break;
          }
        }
      }
      movLayer.Visible = isWearing;

      // A worn element other than the selection clears the selection. Buttons later in the loop
      // then see no selection.
      if(isWearing && _elemClicked != null && _elemClicked != elemParam)
      {
        _elemClicked = null;
      }
      if(elemClicked) 
        {
          button.RollOutName = "on";
          button.RollOverName = "on";
        }
      else
        {
          button.RollOutName = "off";
          button.RollOverName = "rollover";
        }
      button.RollOut();
    }
  }

  ///----------WEAR-HANGER---------------//

  private bool OnWear(object obj)
  {
    Save(obj);
    ClosePopup();
    return true;
  }

  /// <summary>
  /// Outfits are compared by their clothes-set hash codes. Only when they differ does it queue a
  /// get-dressed activity on the grid wardrobe, carrying the new hash code and a forced success
  /// result; an unchanged outfit sends nothing.
  /// </summary>
  private bool Save(object obj)
  {
    string equipCurrent = _character.TempPlayerInfo.GetCurrentClothesSetsHashCode();
    string equipBase = _character.PlayerInfo.GetCurrentClothesSetsHashCode();
    if (equipBase != equipCurrent)
    {
      List<ActivityConsequenceParam> listParam = new List<ActivityConsequenceParam>();
      ClothSetInfosActivityParam ccaap = new ClothSetInfosActivityParam();
      ccaap.clothesSetsHashCode = equipCurrent;
      listParam.Add(ccaap);
      listParam.Add(new ForceResultInfosActivityParam(ActivityModel.RESULT_TYPE.SUCCESS));

      DoSomethingCommand doSomeCommand = new DoSomethingCommand(ActivityModel.GET_DRESSED_ACTIVITY_ID, Main.Instance.grid.WardRobe, 0, false, false, WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN, listParam);
      Main.Instance.Player.perfectMan.aiController.SetPlayerCommand(doSomeCommand);
    }
    ClosePopup();
    return true;
  }

  /// <summary>
  /// The gift is whatever the temporary outfit holds in the slot keyed by the current category's
  /// type id, not the clicked element. It returns null when that slot is empty.
  /// </summary>
  private ElementModel GetElemToGive()
  {
    Dictionary<uint, uint> dicoEquip = _character.TempPlayerInfo.currentClothesSets;
    if (dicoEquip.ContainsKey((uint)_currentType))
      return _character.PlayerInfo.GetWardrobeElemId(dicoEquip[(uint)_currentType]);
    return null;
  }

  //---------WEAR-----------------//
  private bool OnGift(object obj)
  {
    ElementModel elemToGive = GetElemToGive();
    if (elemToGive != null)
    {
      AskConfirm(elemToGive.itemModel, OnConfirmGift, OnRefuseGift, "txt_popup_gift_item_confirm", true, false);
    }

    return true;
  }

  /// <summary>
  /// Arguments are packed by position into the object array that the confirm popup receives.
  /// </summary>
  private void AskConfirm(ItemModel itemModel, CallBackBtnMethod OnConfirm, CallBackBtnMethod OnRefuse, string message, bool isGift, bool isShowGain = true)
  {
    PopupManager.instance.OpenPopup("popup_confirm_buy_sell", 
                                    new object[] {
                                                   OnConfirm,
                                                   OnRefuse,
                                                   message,
                                                   true,
                                                   new ItemModel[] { itemModel },
                                                   isGift,
                                                   isShowGain
                                                 });
  }

  /// <summary>
  /// Looks up the item again at confirm time, so it gifts what is worn then, and sends it with
  /// OnFacebookGiftValidation as the result callback.
  /// </summary>
  private bool OnConfirmGift(object obj)
  {
    ElementModel elemToGive = GetElemToGive();
    if (elemToGive != null)
    {
      WSManager.Instance.SendGift(Const.TYPE_GIFT.FROM_CONTAINER, false, false, elemToGive, OnFacebookGiftValidation, null);
    }

    return true;
  }

  /// <summary>
  /// After the gift result, takes the item off the temporary outfit, resets the character from the
  /// player and reloads the current category.
  /// </summary>
  private void OnFacebookGiftValidation(SGiftResultData _giftResultData)
  {
    UnWearTempElement(_giftResultData.elementModel);
    _character.ResetCharacterFromPlayer(true);
    ShowCategory(_currentType);
  }

  private bool OnRefuseGift(object obj)
  {
    return true;
  }

  //---------TRASH AND SELL-----------------//
  private bool OnTrash(object obj)
  {
      PopupManager.instance.OpenPopup("popup_gen", new object[] {
                                                                 "txt_popup_trah_item_confirm", 
                                                                 null,
                                                                 new CallBackBtnMethod(OnConfirmTrash),
                                                                 new CallBackBtnMethod(OnAnnulTrash)
                                                                });
    return true;
  }

  private bool OnSell(object obj)
  {
    PopupManager.instance.OpenPopup("popup_gen", new object[] {
                                                                 "txt_popup_sell_item_confirm", 
                                                                 null,
                                                                 new CallBackBtnMethod(OnConfirmTrash),
                                                                 new CallBackBtnMethod(OnAnnulTrash)
                                                                });
    return true;
  }

  /// <summary>
  /// Takes the item off the temporary outfit before trashing or selling it, then off the real
  /// outfit, and finally reloads the list.
  /// </summary>
  private bool OnConfirmTrash(object obj)
  {
    UnWearTempElement(_elemClicked);

    Main.Instance.TrashSellObject(_elemClicked, true, true, false, false);
    UnWearElement(_elemClicked);
    ShowCategory(_currentType);

    return true;
  }

  private bool OnAnnulTrash(object obj)
  {
    return true;
  }

  //---------check wardrobe buttons--------//
  private bool OnCheckTrashSell(object obj)
  {
    if (_giveMode)
      return false;

    if (_elemClicked == null)
      return false;
    if (!_elemClicked.IsSellable() && !_elemClicked.IsTrashable())
      return false;
    return true;
  }

  private bool OnCheckGive(object obj)
  {
    
    return _elemClicked != null && _elemClicked.IsGiftable() ;
  }

  /// <summary>
  /// Disabled in gift mode and while LockWearBtn holds the lock.
  /// </summary>
  private bool OnCheckWear(object obj)
  {    
    return !_giveMode && !m_isWearLocked;
  }
  

  //----OTHER-----//
  private bool OnBtnRotateLeft(object obj)
  {
    if (_mpmModel != null)
    {
      _mpmModelRotationSpeed = 2;
    }
    return true;
  }

  private bool OnBtnRotateRight(object obj)
  {
    if (_mpmModel != null)
    {
      _mpmModelRotationSpeed = -2;
    }
    return true;
  }

  private bool OnBtnUpOutRotate(object obj)
  {
    if (_mpmModel != null)
    {
      _mpmModelRotationSpeed = 0;
    }
    return true;
  }

  private bool OnClosePopup(object obj)
  {
    ClosePopup();
    return true;
  }


  /// <summary>
  /// Steps back a page and clamps at 0, so index 3 becomes max(0, -5) = 0. Returning
  /// OnCheckPrevious reports whether another step back is possible.
  /// </summary>
  private bool OnPrevious(object obj)
  {
    _displayIndex -= NB_BTN;
    _displayIndex = Mathf.Max(0, _displayIndex);
    ShowObjectToShow();
    return OnCheckPrevious(obj);
  }

  private bool OnCheckPrevious(object obj)
  {
    return _displayIndex > 0;
  }

  /// <summary>
  /// Steps forward a page, clamped to the last index. With 10 elements, 0 becomes min(8, 9) = 8,
  /// and OnCheckNext (16 &lt; 10) then reports no further page.
  /// </summary>
  private bool OnNext(object obj)
  {
    _displayIndex += NB_BTN;
    _displayIndex = Mathf.Min(_displayIndex, _listElem.Count - 1);
    ShowObjectToShow();
    return OnCheckNext(obj);
  }

  /// <summary>
  /// With exactly 8 elements at index 0, 8 &lt; 8 is false, so Next is unavailable.
  /// </summary>
  private bool OnCheckNext(object obj)
  {
    return _displayIndex + NB_BTN < _listElem.Count;
  }

  public override void ShowScrollArea(bool _visible)
  {
    if (_scrollLayer != null)
    {
      _scrollLayer.Visible = _visible;
    }
  }

  public void LockWearBtn(bool _isWearLocked)
  {
    m_isWearLocked = _isWearLocked;
  }

  //////////////////////Hack Tutorial////////////////////

  private void ManageHackTutorial()
  {
    if (m_hackTutoEnabled && m_triggerIDList != null)
    {
      m_hackTutoHasTshirt = _character.TempPlayerInfo.IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_TOP);
      bool hasPants = _character.TempPlayerInfo.IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_PANTS);

      TriggerManager.instance.EnableTrigger(m_triggerIDList[(int)HACK_TUTO_TRIGGER_ID.TSHIRT],         !m_hackTutoHasTshirt);
      TriggerManager.instance.EnableTrigger(m_triggerIDList[(int)HACK_TUTO_TRIGGER_ID.PANTS],          !hasPants);
      TriggerManager.instance.EnableTrigger(m_triggerIDList[(int)HACK_TUTO_TRIGGER_ID.TSHIRT_CATEGORY], !m_hackTutoHasTshirt);
      TriggerManager.instance.EnableTrigger(m_triggerIDList[(int)HACK_TUTO_TRIGGER_ID.PANTS_CATEGORY],  !hasPants);
      LockWearBtn(!(m_hackTutoHasTshirt && hasPants));
    }
  }

  /// <summary>
  /// Runs only when the given mission has been added. Triggers must be added in the order of
  /// HACK_TUTO_TRIGGER_ID, because ManageHackTutorial looks them up by those indexes.
  /// </summary>
  private void InitHackTutorial()
  {
    if (!MissionsManager.Instance.IsMissionAdded(17u))
    {
      return;
    }

    m_hackTutoEnabled = true;

    m_triggerIDList = new List<int>();

    //0
    TriggerModel trigger = new TriggerModel();
    trigger.triggerType = TriggerModel.TRIGGER_TYPE.ItemType;
    trigger.itemType = 57; //tshirt
    m_triggerIDList.Add(TriggerManager.instance.AddTrigger(trigger));

    //1
    trigger = new TriggerModel();
    trigger.triggerType = TriggerModel.TRIGGER_TYPE.ItemType;
    trigger.itemType = 58; //pants
    m_triggerIDList.Add(TriggerManager.instance.AddTrigger(trigger));

    //2
    trigger = new TriggerModel();
    // Button triggers name a button of this popup by its constant.
    trigger.triggerType = TriggerModel.TRIGGER_TYPE.Button;
    trigger.buttonMenu = GUIManager.GUI_ELEM_TYPE.POPUP_WARDROBE;
    trigger.buttonName = BTN_TOP;
    m_triggerIDList.Add(TriggerManager.instance.AddTrigger(trigger));

    //3
    trigger = new TriggerModel();
    trigger.triggerType = TriggerModel.TRIGGER_TYPE.Button;
    trigger.buttonMenu = GUIManager.GUI_ELEM_TYPE.POPUP_WARDROBE;
    trigger.buttonName = BTN_PANTS;
    m_triggerIDList.Add(TriggerManager.instance.AddTrigger(trigger));

    //4
    trigger = new TriggerModel();
    trigger.triggerType = TriggerModel.TRIGGER_TYPE.Button;
    trigger.buttonMenu = GUIManager.GUI_ELEM_TYPE.POPUP_WARDROBE;
    trigger.buttonName = BTN_WEAR;
    m_triggerIDList.Add(TriggerManager.instance.AddTrigger(trigger));
  }
}
