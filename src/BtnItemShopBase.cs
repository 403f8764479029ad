using UnityEngine;

using System.Collections.Generic;
using MelviFen.Unity;

/*
=============================================================================
Base button of a shop popup
=============================================================================
*/

public class BtnItemShopBase
{
    #region MEMBER

    protected static PopupBase m_PopupParent = null;

    protected static Transform m_btnTransformParent = null;

    protected static UMovieClipBase m_clipBtnPrototype = null;

    protected static List<GUIButton> m_guiButtonList = new List<GUIButton>();

    protected static int m_buttonIdx = 0;

    protected static float m_visibleLimitXMin = 0;

    protected static float m_visibleLimitXMax = 0;

    protected static float m_visibleLimitYMin = 0;

    protected static float m_visibleLimitYMax = 0;

    protected static float m_btnWidth = 0;

    protected static float m_btnHeight = 0;

    protected static CallBackBtnMethod m_CallBackBtnUp = null;

    protected static CallBackBtnMethod m_CallBackBtnOver = null;

    protected GameObject m_gameObject = null;

    protected GUIButton m_button = null;

    protected System.Object				m_extraInfo		= null;

    protected ItemModel m_itemModel = null;

    protected bool m_enable = false;

    protected bool m_isSelected = false;
    protected bool m_isPossess = false;

    protected ObjectPreview m_itemPreview = null;

    protected bool		m_CheckItemLevel	= true;

    protected string m_strItemHolderName = "skin_item"; // name of the holder object in item preview
    #endregion

    #region PUBLIC METHODES

    //! \brief Create the holder object of the button under the button parent
    public BtnItemShopBase(ItemModel _itemModel)
    {
        // The holder object stays in place for the item's whole life, while the GUIButton is
        // attached to it and detached as it scrolls in and out of view. At this point the derived
        // constructor body has not run, so m_strItemHolderName still holds the base value. This is
        // harmless because m_button is null and UpdateBtnItemInfo returns at once.
        m_gameObject = new GameObject();
        m_gameObject.transform.parent = m_btnTransformParent;
        m_gameObject.transform.localPosition = Vector3.zero;

        SetItemModel(_itemModel);
        // Disabling releases any button and clears the selected state, so a new instance starts
        // hidden until Update finds it inside the visible area.
        EnableBtn(false);
    }

    public static void SetPopupParent(PopupBase _PopupBase)
    {
        m_PopupParent = _PopupBase;
    }

    //! \brief Set transform for item buttons
    //! \param _transformParent Transform of parent control
    public static void SetBtnParent(Transform _transformParent)
    {
        m_btnTransformParent = _transformParent;
    }

    // \brief set movie clip for item button
    //! \param clipBtnPrototype movie clip
    public static void SetMCBtnPrototype(UMovieClipBase _clipBtnPrototype)
    {
        m_clipBtnPrototype = _clipBtnPrototype;
    }

	public static void SetCallBackBtnUp(CallBackBtnMethod _CallBackBtnUp)
    {
        m_CallBackBtnUp = _CallBackBtnUp;
    }

	public static void SetCallBackBtnOver(CallBackBtnMethod _CallBackBtnOver)
    {
        m_CallBackBtnOver = _CallBackBtnOver;
    }

    /// <summary>
    /// The area spans from one button width left of the first button to columnCount widths right of
    /// it, and from rowCount heights below it to one height above. For example, xFirst 100, width
    /// 50 and 4 columns give x from 50 to 300. yFirst 200, height 40 and 3 rows give y from 80 to
    /// 240.
    /// </summary>
    public static void SetVisibleLimit(float _xFirstBtn, float _yFirstBtn, float _btnWidth, float _btnHeigth, float _columnCount, float _rowCount)
    {
        //! \brief Set visible valid area to be referred when updating button visibility

        m_visibleLimitXMin = _xFirstBtn - _btnWidth;
        m_visibleLimitXMax = _xFirstBtn + (_btnWidth * (_columnCount - 0));
        m_btnWidth = _btnWidth;

        m_visibleLimitYMin = _yFirstBtn - (_btnHeigth * (_rowCount - 0));
        m_visibleLimitYMax = _yFirstBtn + _btnHeigth;
        m_btnHeight = _btnHeigth;
    }

    //! \brief Set visible valid area to be referred when updating button visibility
    public static void SetVisibleLimit(float _xFirstBtn, float _yFirstBtn, float _btnWidth, float _btnHeigth, Rect _rcWorldClip)
    {
        // The scroll offsets shift the clip rect into button-position space. For example, with a
        // clip from x 0 to 400, xFirst 20 and width 50, scrollLeft is 20 and x runs from -30 to
        // 420.
        float scrollLeft = _xFirstBtn - _rcWorldClip.xMin;
        float scrollTop = _rcWorldClip.yMax - _yFirstBtn;

        m_visibleLimitXMin = _rcWorldClip.xMin - _btnWidth + scrollLeft;
        m_visibleLimitXMax = _rcWorldClip.xMax + scrollLeft;
        m_btnWidth = _btnWidth;

        m_visibleLimitYMin = _rcWorldClip.yMin - scrollTop;
        m_visibleLimitYMax = _rcWorldClip.yMax + _btnHeigth - scrollTop;
        m_btnHeight = _btnHeigth;
    }

    /// <summary>
    /// This only clears pooled buttons. Buttons still held by instances are not in the list until
    /// ReleaseButton returns them.
    /// </summary>
    public static void Release()
    {
        //! \brief Call before switching the type of item that is displayed in shop such skins, goods, furnitures etc.

        m_PopupParent = null;
        m_btnTransformParent = null;
        m_clipBtnPrototype = null;

        if (m_guiButtonList != null)
        {
            foreach (GUIButton guiButton in m_guiButtonList)
            {
                Object.Destroy(guiButton.gameObject);
            }
            m_guiButtonList.Clear();
        }

        // Restarting the counter means new buttons are named again from btn_shop_0.
        m_buttonIdx = 0;

        m_CallBackBtnUp = null;
        m_CallBackBtnOver = null;
    }

    //! \brief Create button of shop base
    public GUIButton CreateButton()
    {
        GUIButton guiButton = null;

        // The pool is used last-in, first-out. A button taken from it keeps the callbacks it was
        // given when it was first created.
        if (m_guiButtonList != null // If the list is not null and has a queue
          && m_guiButtonList.Count > 0)
        {
            int iIdx = m_guiButtonList.Count - 1;
            guiButton = m_guiButtonList[iIdx];
            m_guiButtonList.RemoveAt(iIdx);
        }

        // A new button is made only when the pool is empty. m_PopupParent must be set by then,
        // because its guiType is read below.
        if (guiButton == null && m_clipBtnPrototype != null)
        {
            UMovieClipBase clipDupe = Object.Instantiate(m_clipBtnPrototype) as UMovieClipBase;
            Utils.SetLayerRecursively(clipDupe.gameObject, 18 /* gui layer */);
            guiButton = clipDupe.GetComponent<GUIButton>();

            // Names are unique only among the buttons created since the last Release.
            guiButton.buttonName = "btn_shop_" + m_buttonIdx.ToString();
            ++m_buttonIdx;

            guiButton.SetCallBack(m_PopupParent.guiType,
                                  new CallBackBtnMethod(OnBtnUp),
                                  new CallBackBtnMethod(OnBtnCheck),
                                  null,
                                  null,
                                  new CallBackBtnMethod(OnBtnOver),
                                  null);
        }

        // A pooled button was hidden and reparented by ReleaseButton, so it is attached to this
        // holder again and shown.
        if (guiButton != null)
        {
            UMovieClipBase clip = guiButton.GetComponent<UMovieClipBase>();
            clip.transform.parent = m_gameObject.transform;
            clip.transform.localPosition = Vector3.zero;
            clip.Visible = true;
        }

        return (guiButton);
    }

    //! \brief Destroy button GameObject of shop base
    public void DestroyBtnItemShop()
    {
        // The button goes back to the pool before the holder is destroyed, so it is not destroyed
        // with it.
        EnableBtn(false);
        Object.Destroy(m_gameObject);
    }

    //! \brief Get button of shop base
    public GUIButton GetGUIButton()
    {
        return m_button;
    }

    //! \brief Get associated ItemModel of shop base
    public ItemModel GetItemModel()
    {
        return m_itemModel;
    }

    // \brief Set item model
    public void SetItemModel(ItemModel _itemModel)
    {
        m_itemModel = _itemModel;

        string labelName = "No Item";
        if (m_itemModel != null)
        {
            labelName = "btn_Item_" + m_itemModel.id.ToString();
        }

        if (m_gameObject != null)
        {
            m_gameObject.name = labelName;
        }

        // Refreshes the display only if a button is currently attached.
        UpdateBtnItemInfo();
    }

    //! \brief Get associated ItemModel id of shop base
    public uint GetItemModelId()
    {
        uint uItemId = 0;

        if (m_itemModel != null)
        {
            uItemId = m_itemModel.id;
        }

        return uItemId;
    }

    // \brief Set Price Txt
    public void UpdatePriceTxt()
    {
        // The item model must not be null here.
        SetPriceTxt(m_itemModel.GetPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE), m_itemModel.isLovePrice);
    }

    // \brief Set Price Txt, _isLove : _price is love or coin
	public virtual void SetPriceTxt(int _price, bool _isLove)
	{
        if ( m_button == null )
        {
            return;
        }

        // Add specific UI to BtnItemShop or BtnFurnitureShop
    }

    //! \brief Set position of shop base
    public void SetPosition(Vector2 _pos)
    {
        // Z is kept so that only the on-screen position changes.
        m_gameObject.transform.position = new Vector3(_pos.x, _pos.y, m_gameObject.transform.position.z);
    }

    protected virtual void UpdateBtnItemInfo()
    {
        //! \brief Update properties in button of shop base

        if (m_button == null)
        {
            return;
        }

        // Old triggers are destroyed before new ones are created, so that refreshing a reused
        // holder does not stack them.
        TriggerManager.instance.DestroyTriggers(m_gameObject);
        TriggerManager.instance.OnItemPreviewCreated(m_itemModel, m_gameObject, TriggerManager.ItemContextFlag.Shop);

        m_button.Param(m_itemModel);
        m_button.SetExtraInformation(m_extraInfo);

        LoadPreview(); // add preview
        m_button.UnlockButton(); // unlock

        UpdatePossess();
        UpdateSelected();
    }

    protected virtual void UpdateSelected()
    {
    }

    //! \brief Set the selected state and update the button display
    public void SetSelected(bool _isSelected)
    {
        m_isSelected = _isSelected;
        UpdateSelected();
    }
    
    protected virtual void UpdatePossess()
    {
    }

    public void SetPossess(bool _isPossess)
    {
        m_isPossess = _isPossess;
        UpdatePossess();
    }

	public void CheckItemLevel(bool _CheckItemLevel)
	{
        m_CheckItemLevel = _CheckItemLevel;
	}
    
    public void EnableBtn(bool _enable)
    {
        // Disabling always deselects, and so does any change of state. Enabling an already enabled
        // button keeps its selection.
        if (!_enable || m_enable != _enable)
        {
			SetSelected(false);
		}

        m_enable = _enable;
        if (!m_enable)
        {
            ReleaseButton();
        }
        else
        {
            // On enable, the button is not created here. It appears on the next Update if it lies
            // inside the visible area.
            if (m_button != null)
            {
                UpdateBtnItemInfo();
            }
        }
    }

    //! \brief Callback function when the button is released. After checking the item, pass information to the parent popup.
    private bool OnBtnUp(System.Object _param)
    {
        // A click that fails the check, or one with no popup callback set, is swallowed and
        // returns true.
        if (OnBtnCheck(_param))
        {
            if (m_CallBackBtnUp != null)
            {
                return m_CallBackBtnUp(_param);
            }
        }

        return true;
    }

    //! \brief Callback function when scanning input. Check the level of the item.
    protected virtual bool OnBtnCheck(System.Object _obj)
    {
        ItemModel item = _obj as ItemModel;
        if (item == null)
        {
            return false;
    }

        // The buyable-interaction rule applies even when the level check is turned off.
        if (!InteractionManager.Instance.IsEnabled(item, InteractionsModel.Type.ItemBuyable))
        {
            return false;
		}

        if (!m_CheckItemLevel)
        {
            return true;
        }

        // This reads Main.Instance.Player directly, so a player must exist whenever the level
        // check is on.
        return (item.level <= Main.Instance.Player.level);
    }

    //! \brief Callback function when the mouse rolls the button
    private bool OnBtnOver(System.Object obj)
    {
        if (m_CallBackBtnOver != null)
        {
            return m_CallBackBtnOver(obj);
        }

        return true;
    }

	public void Update()
	{
        UpdateVisibility();
	}

    /// <summary>
    /// Only the holder's position is tested against the limits, not the button's extent. This is
    /// why SetVisibleLimit widens the area by one button on the low-x and high-y sides.
    /// </summary>
    public bool IsVisible()
    {
        bool visible = m_enable;

        if (visible) // If the active flag is on
        {
            Vector3 vBtnPos = m_gameObject.transform.position;

            // If out border, flag is off
            if (vBtnPos.x < m_visibleLimitXMin || vBtnPos.x > m_visibleLimitXMax || vBtnPos.y < m_visibleLimitYMin || vBtnPos.y > m_visibleLimitYMax)
            {
                visible = false;
            }
        }

        return visible;
    }

    public void UpdateVisibility()
    {
        if (IsVisible())
        {
            InitButton();
        }
        else
        {
            ReleaseButton();
        }
    }

    /// <summary>
    /// The info is refreshed only when a button is newly attached. A button that is already shown
    /// is left as it is.
    /// </summary>
    public void InitButton()
    {
        if (m_button == null)
        {
            m_button = CreateButton();
            UpdateBtnItemInfo();
        }
    }

    public void ReleaseButton()
    {
        if (m_itemPreview != null)
        {
            // The preview is never pooled. It is rebuilt by LoadPreview each time a button is
            // attached.
            Object.DestroyImmediate(m_itemPreview.gameObject);
            m_itemPreview = null;
        }

        if (m_button != null)
        {
            // The button is parked under the holder's parent, so it survives if this holder is
            // destroyed.
            m_button.transform.parent = m_gameObject.transform.parent;
            m_button.transform.localPosition = Vector3.zero;

            UMovieClipBase clip = m_button.GetComponent<UMovieClipBase>();
            clip.Visible = false;

            m_guiButtonList.Add(m_button);

            m_button = null;
        }

        // Triggers live only while a button is attached.
        TriggerManager.instance.DestroyTriggers(m_gameObject);
    }

    public void UpdatePreview()
    {
        if (m_itemPreview != null)
        {
            // The preview is snapped to the world position of the holder tag in the button clip,
            // which each subclass names through m_strItemHolderName.
            if (m_button != null)
            {
                m_itemPreview.transform.parent = m_button.transform;

                UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();
                m_itemPreview.transform.position = mcBtn.FindByTag(m_strItemHolderName).transform.position;
            }
            else
            {
                // A preview without a button is dropped rather than left floating.
                Object.DestroyImmediate(m_itemPreview.gameObject);
                m_itemPreview = null;
            }
        }
    }

    public void LoadPreview()
    {
        // A preview is only created once per attached button.
        if (m_itemPreview == null && m_button != null)
        {
            m_itemPreview = ObjectFactory.instance.createObjectPreview(m_itemModel, m_button.gameObject, 40 /* preview scale */, 18 /* preview layer */);

            UpdatePreview();
        }
    }
    #endregion
}
