/*
 * Drives one generic item button in a shop popup, using the pooled button lifecycle of
 * BtnItemShopBase. UpdateBtnItemInfo runs once a pooled button is attached. It resets triggers and
 * parameters, loads the preview, unlocks the button, applies possession and selection, and then
 * writes the name, level and price texts. Possession is shown by a check layer. Selection is shown
 * by changing the button's rollover and rollout animation names rather than by a layer.
 */
using UnityEngine;

using MelviFen.Unity;

/*
=============================================================================
Item button of a shop popup
=============================================================================
*/

public class BtnItemShop : BtnItemShopBase
{
    #region CONST

    private const string HOLDER_ITEM			= "skin_item";

    private const string MC_LVL_TXT				= "txt_nbr_xp";

    private const string PRICE_TXT_TAG			= "txt_nbr_price_item";
	
	private const string LAYER_LOVE_POINT		= "layer_love_point";
	private const string LAYER_COINS			= "layer_coin_icon";

    private const string LAYER_CHECK			= "layer_check";

    #endregion

    #region METHODES

    public BtnItemShop(ItemModel _itemModel) : base(_itemModel)
	{
        m_strItemHolderName = HOLDER_ITEM; // change item preview position
    }

	/// <summary>
	/// The coin and love-point icons are mutually exclusive, and there is no free layer, so a price
	/// of 0 simply reads "0".
	/// </summary>
	public override void SetPriceTxt(int _price, bool _isLove)
    {
        if (m_button == null)
        {
            return;
        }

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();
        Utils.SetClipLayerVisible(mcBtn, LAYER_COINS, !_isLove);
        Utils.SetClipLayerVisible(mcBtn, LAYER_LOVE_POINT, _isLove);
        Utils.SetClipText(mcBtn, PRICE_TXT_TAG, _price.ToString(), Utils.TextFlag.None);
    }
	
	protected override void UpdateBtnItemInfo()
    {
        if (m_button == null)
        {
            return;
        }

        TriggerManager.instance.DestroyTriggers(m_gameObject);
        TriggerManager.instance.OnItemPreviewCreated(m_itemModel, m_gameObject, TriggerManager.ItemContextFlag.Shop);

        m_button.Param(m_itemModel);
        m_button.SetExtraInformation(m_extraInfo);

        LoadPreview(); // add preview
        m_button.UnlockButton(); // unlock

        UpdatePossess();
        UpdateSelected();

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();

        // The display name goes into every text, inactive ones included. The level tag's texts are
        // overwritten just after, and only when the tag exists.
        UMovieClipText[] nameTxtList = mcBtn.GetComponentsInChildren<UMovieClipText>(true);
        foreach (UMovieClipText nameTxt in nameTxtList)
        {
            if (nameTxt != null)
            {
                nameTxt.SetText(m_itemModel.getDisplayName());
            }
        }

        // set item level
        UMovieClipBase liveTag = mcBtn.FindByTag(MC_LVL_TXT);
        if (liveTag != null)
        {
            UMovieClipText[] txtObject = liveTag.GetComponentsInChildren<UMovieClipText>(true);
            if (txtObject != null)
        {
            foreach (UMovieClipText item in txtObject)
                {
                    item.SetText(m_itemModel.level.ToString());
            }
        }
        }

        UpdatePriceTxt();
    }

    protected override void UpdatePossess()
    {
        if (m_button == null)
        {
            return;
        }

        // When the button has no check layer, possession is simply not displayed.
        UMovieClipLayer checkLayer = m_button.GetMovieClip().GetLayer(LAYER_CHECK);
        if (checkLayer != null)
        {
            checkLayer.Visible = m_isPossess;
        }

        // This check layer may be null, so it is checked here as well.
        if (m_isPossess && checkLayer != null)
        {
            checkLayer.Visible = m_isPossess;
        }
    }

    protected override void UpdateSelected()
    {
        if (m_button == null)
        {
            return;
        }

        // When selected, both names are "on", so hovering keeps the selected look. Calling RollOut
        // right away applies the new out state without waiting for the pointer to move.
        if (m_isSelected)
        {
            m_button.RollOverName = "on";
            m_button.RollOutName = "on";
        }
        else
        {
            m_button.RollOutName = "off";
            m_button.RollOverName = "rollover";
        }
        m_button.RollOut();
    }

    #region PUBLIC
    /// <summary>
    /// The value reaches the button only through UpdateBtnItemInfo, so it takes effect on the next
    /// refresh, when a button is attached, re-enabled or given a new item model.
    /// </summary>
    public void SetExtraInformation(System.Object _extraInfo)
    {
        m_extraInfo = _extraInfo;
    }
    #endregion

    #endregion
}
