/*
 * Drives one furniture button in a shop popup, building on the pooled button lifecycle of
 * BtnItemShopBase. UpdateBtnItemInfo is the entry point. It runs once InitButton has attached a
 * pooled button, or when EnableBtn(true) finds one already attached, and it returns at once while
 * m_button is null. It first resets triggers and parameters, then writes the name and level texts,
 * the price, the fun, sleep-energy and skill gauges and the panel tint, then loads the preview,
 * unlocks the button and reapplies the selected and possessed states. Each gauge helper also
 * checks m_button itself, so it can be called alone.
 */
using UnityEngine;

using MelviFen.Unity;

/*
=============================================================================
FurnitureShop button of a shop popup
=============================================================================
*/

public class BtnFurnitureShop : BtnItemShopBase
{
    #region CONST
	
    protected const string HOLDER_ITEM = "content_shop";
    
    private const string MC_LVL_TXT = "txt_nbr_xp";

    private const string PRICE_TXT_TAG = "txt_nbr_price_item";
	
	private const string MC_ICON_SKILL = "mc_skill";
	private const string MC_ICON_FUN = "mc_mood";
	private const string MC_ICON_ENERGY = "mc_energy";

    private const string LAYER_LOVE_POINT = "layer_love_point";
	private const string LAYER_COINS = "layer_coin_icon";
	private const string LAYER_HAPPINESS = "layer_mood_icon";
	private const string LAYER_SKILL = "layer_skill_icon";
    private const string LAYER_XP_ICON = "layer_xp_icon";
    private const string LAYER_FREE = "layer_free";
	private const string LAYER_BONUS_SKILL = "layer_gauge_bonus";
    protected const string LAYER_ICON_ENERGY = "layer_energy_icon";
    protected const string LAYER_ICON_REPAIR = "layer_repair";
    protected const string LAYER_ICON_ART = "layer_art";
    protected const string LAYER_ICON_COOK = "layer_cook";
    protected const string LAYER_ICON_SPORT = "layer_sport";
    protected const string LAYER_ICON_FASHION = "layer_fashion";
    protected const string LAYER_ICON_NATURE = "layer_nature";
    protected const string LAYER_ICON_CLEANNESS = "layer_clean";
    protected const string LAYER_ICON_GENIOUS = "layer_ingenious";
	
    protected const string LAYER_COLOR_DEFAULT = "layer_panel_default";
    protected const string LAYER_COLOR_INSIDE = "layer_panel_item_color_inside";
    protected const string LAYER_COLOR_OUTLINE = "layer_panel_item_color_outlined";
    protected const string LAYER_COLOR_PLAIN = "layer_panel_item_plain";
	
    protected const string		LAYER_SELECTED		= "layer_selected";

    protected static readonly Color COLOR_PREMIUM_OUTLINE = new Color32(245, 225, 135, 255);
    protected static readonly Color COLOR_PREMIUM_INSIDE = new Color32(255, 250, 185, 255);
    protected static readonly Color COLOR_FUN_OUTLINE = new Color32(155, 225, 105, 255);
    protected static readonly Color COLOR_FUN_INSIDE = new Color32(230, 255, 200, 255);
    protected static readonly Color COLOR_SKILL_OUTLINE = new Color32(205, 135, 255, 255);
    protected static readonly Color COLOR_SKILL_INSIDE = new Color32(250, 215, 255, 255);	
	

    #endregion

    #region METHODES

	public BtnFurnitureShop(ItemModel _itemModel) : base(_itemModel)
    {
        // The base constructor has already called SetItemModel and EnableBtn(false) with m_button
        // still null, so nothing is drawn yet. Setting the holder name here puts it in place
        // before InitButton attaches a button and LoadPreview places the preview on this tag.
        m_strItemHolderName = HOLDER_ITEM; // change item preview position
    }

	/// <summary>
	/// The coin and love-point icons are mutually exclusive. The free layer appears only at price
	/// 0, and the text is still written, so a free item shows "0" under that layer.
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
        Utils.SetClipText(mcBtn, PRICE_TXT_TAG, _price.ToString() , Utils.TextFlag.None);
        Utils.SetClipLayerVisible(mcBtn, LAYER_FREE, _price == 0);
    }

	protected override void UpdateBtnItemInfo()
    {
        if (m_button == null)
        {
            return;
        }

        // The holder's triggers are cleared before the ones for the current model are registered
        // in the shop context, because the same holder is refreshed each time a pooled button is
        // attached.
        TriggerManager.instance.DestroyTriggers(m_gameObject);
        TriggerManager.instance.OnItemPreviewCreated(m_itemModel, m_gameObject, TriggerManager.ItemContextFlag.Shop);

        m_button.Param(m_itemModel);
        m_button.SetExtraInformation(m_extraInfo);

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();

        // Every text in the button, inactive ones included, first gets the display name. The level
        // loop below then overwrites the texts under the level tag.
        UMovieClipText[] nameTxtList = m_button.GetComponentsInChildren<UMovieClipText>(true);
        foreach (UMovieClipText nameTxt in nameTxtList)
        {
            if (nameTxt != null)
            {
                nameTxt.SetText(m_itemModel.getDisplayName());
            }
        }

        // set item level
        UMovieClipText[] txtObject = mcBtn.FindByTag(MC_LVL_TXT).GetComponentsInChildren<UMovieClipText>(true);
        foreach (UMovieClipText item in txtObject)
        {
            item.SetText(m_itemModel.level.ToString());
        }

        // The gauges and the tint are recomputed from the model on every refresh, so a recycled
        // button never keeps the look of the item it showed before.
        UpdatePriceTxt();
        UpdateHappiness();
        UpdateSleepEnergy();
        UpdateSkill();
        UpdateColor();

        // The preview is created only when none exists yet, and it is placed after the button
        // content has been set.
        LoadPreview(); // add preview
        m_button.UnlockButton(); // unlock

        UpdateSelected();
        UpdatePossess();
    }
	
	/// <summary>
	/// The fun layer is shown only for a level above 0, and the icon state is the level minus 1,
	/// kept from 0 to 2. For example, level 1 gives state 0, level 3 gives state 2, and level 5 is
	/// clamped to 2. At level 0 the layer is hidden and the icons are still set to state 0.
	/// </summary>
	public void SetFunLevel(int _funLevel)
    {
        if (m_button == null)
        {
            return;
        }

        UMovieClip parent = m_button.GetComponent<UMovieClip>();

        parent.GetLayer(LAYER_HAPPINESS).Visible = _funLevel > 0;

        UMovieClipBase[] icons = parent.FindAllByTag(MC_ICON_FUN);
        int iconState = Mathf.Clamp(_funLevel - 1, 0, 2);	// state = fun level - 1 (no icon for base fun level)
        foreach (UMovieClipBase icon in icons)
        {
            UMovieClip mcIcon = icon as UMovieClip;
            mcIcon.SetState(iconState);
        }
    }

    /// <summary>
    /// Uses the same scheme as SetFunLevel on the energy layer: stage 0 hides it, and stage 2 gives
    /// icon state 1.
    /// </summary>
    public void SetSleepStage(int _sleepStage)
    {
        if (m_button == null)
        {
            return;
        }

        UMovieClip parent = m_button.GetComponent<UMovieClip>();

        parent.GetLayer(LAYER_ICON_ENERGY).Visible = _sleepStage > 0;

        UMovieClipBase[] icons = parent.FindAllByTag(MC_ICON_ENERGY);
        int iconState = Mathf.Clamp(_sleepStage - 1, 0, 2);	// state = sleep stage - 1
        foreach (UMovieClipBase icon in icons)
        {
            UMovieClip mcIcon = icon as UMovieClip;
            mcIcon.SetState(iconState);
        }
    }

	public void UpdateHappiness()
	{
		// The fun level comes straight from the model, and SetFunLevel decides both visibility and
		// icon state from it.
		int funLevel = m_itemModel.GetFunLevel();
		SetFunLevel(funLevel);
    }

    public void UpdateSleepEnergy()
    {
        // GetSleepStage needs the player's level, so the stage can differ between players for the
        // same item.
        int iSleepStage = GetSleepStage(m_itemModel);
        SetSleepStage(iSleepStage);
    }

	/// <summary>
	/// The skill the item teaches takes priority. NB_SKILLS means it teaches none, and the main
	/// skill bonus is shown instead. The gain count sets the gauge. The bonus gauge layer depends
	/// only on the total skill bonus, so it can be shown while the skill icon is hidden.
	/// </summary>
	public void UpdateSkill()
	{
        if (m_button == null)
        {
            return;
        }

        GDConst.SKILLS skill = m_itemModel.GetLearningSkill();
		if (skill == GDConst.SKILLS.NB_SKILLS)
		{
			skill = m_itemModel.GetMainSkillBonus();
		}

        int count = m_itemModel.GetActivitySkillGainCount();

		SetIconSkillLayer(skill, count);

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();

		Utils.SetClipLayerVisible(mcBtn, LAYER_BONUS_SKILL, (m_itemModel.GetTotalSkillBonus() > 0));
	}
	
	/*
	*  \brief	(Enable/Disable) & Update state of main skill icon linked to a Furniture
	* \param _skill	main skill to display (NB_SKILLS : no skill)
	* \param _iCount number of activity skill gains (from 0 : no icon to 3 : max score)
	*/
    private void SetIconSkillLayer(GDConst.SKILLS _skill = GDConst.SKILLS.NB_SKILLS, int _iCount = 0)
    {
        // The icon shows only when a real skill is given and at least one gain exists. For
        // example, ART with count 2 is visible with state 1, count 5 is clamped to state 2, and
        // count 0 hides the layer whatever the skill.
        bool bVisible = (_skill != GDConst.SKILLS.NB_SKILLS && _iCount > 0) ? true : false;

        if (m_button == null)
        {
            return;
        }

        UMovieClip parent = m_button.GetComponent<UMovieClip>();

        parent.GetLayer(LAYER_SKILL).Visible = bVisible;

        if (bVisible)
        {
            UMovieClipBase[] icons = parent.FindAllByTag(MC_ICON_SKILL);

            int iConState = _iCount - 1;	// state = gain count - 1
            iConState = Mathf.Clamp(iConState, 0, 2);
            foreach (UMovieClipBase icon in icons)
            {
                UMovieClip mcIcon = icon as UMovieClip;
                mcIcon.SetState(iConState);

                // Every enum value is visited for each icon, so only the layer of _skill is shown
                // and the icon layers of all other mapped skills are hidden. This clears whatever
                // skill a recycled button displayed before.
                GDConst.SKILLS[] skillArray 
                    = (GDConst.SKILLS[])System.Enum.GetValues(typeof(GDConst.SKILLS));
                foreach (GDConst.SKILLS skillId in skillArray)
                {
                    SetSkillIconVisible(mcIcon, skillId, skillId == _skill);
                }
            }
        }
    }

    // display skill icon in mc skill
    private void SetSkillIconVisible(UMovieClip _mc, GDConst.SKILLS _skill, bool _visible)
    {
        // Maps a skill to its icon layer name. All layers carrying that name are toggled, and a
        // null search result is skipped.
        string strlayer = string.Empty;
        switch (_skill)
        {
            case GDConst.SKILLS.ART:
                strlayer = LAYER_ICON_ART;
                break;
            case GDConst.SKILLS.CLEANNESS:
                strlayer = LAYER_ICON_CLEANNESS;
                break;
            case GDConst.SKILLS.COOK:
                strlayer = LAYER_ICON_COOK;
                break;
            case GDConst.SKILLS.FASHION:
                strlayer = LAYER_ICON_FASHION;
                break;
            case GDConst.SKILLS.INGENOUS:
                strlayer = LAYER_ICON_GENIOUS;
                break;
            case GDConst.SKILLS.NATURE:
                strlayer = LAYER_ICON_NATURE;
                break;
            case GDConst.SKILLS.BRICOLAGE:
                strlayer = LAYER_ICON_REPAIR;
                break;
            case GDConst.SKILLS.SPORT:
                strlayer = LAYER_ICON_SPORT;
                break;
            default:
                break;
        }

        UMovieClipBase[] layers = _mc.FindAllByName(strlayer);
        if (layers != null)
        {
            foreach (UMovieClipBase layer in layers)
            {
                layer.Visible = _visible;
            }
        }
    }
	
	//! \ brief	set item color from item model
    protected void UpdateColor()
    {
        if (m_button == null)
        {
            return;
        }

        // The category follows a fixed priority: premium, then fun, then skill, then default. A
        // premium item with fun level 2 therefore gets premium colours. An item counts as skill
        // when it has a total bonus above 0 or teaches a skill. A null model stays default.
        ITEM_COLOR_TYPE type = ITEM_COLOR_TYPE.DEFAULT;
        if (m_itemModel != null)
        {
            if (m_itemModel.isPremium)
            {
                type = ITEM_COLOR_TYPE.PREMIUM;
            }
            else if (m_itemModel.GetFunLevel() > 0)
            {
                type = ITEM_COLOR_TYPE.FUN;
            }
            else if (m_itemModel.GetTotalSkillBonus() > 0 || m_itemModel.HasLearningSkill())
            {
                type = ITEM_COLOR_TYPE.SKILL;
            }
        }

        bool isGlowVisible = false;
        Color outerColor = Color.white;
        Color innerColor = Color.white;

        if (type == ITEM_COLOR_TYPE.DEFAULT)
        {
            isGlowVisible = false;
        }
        else if (type == ITEM_COLOR_TYPE.PREMIUM)
        {
            isGlowVisible = true;
            outerColor = COLOR_PREMIUM_OUTLINE;
            innerColor = COLOR_PREMIUM_INSIDE;
        }
        else if (type == ITEM_COLOR_TYPE.FUN)
        {
            isGlowVisible = true;
            outerColor = COLOR_FUN_OUTLINE;
            innerColor = COLOR_FUN_INSIDE;
        }
        else if (type == ITEM_COLOR_TYPE.SKILL)
        {
            isGlowVisible = true;
            outerColor = COLOR_SKILL_OUTLINE;
            innerColor = COLOR_SKILL_INSIDE;
        }

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();

        // The default panel layer and the three coloured layers are shown in exclusion of each
        // other. The colours are pushed only when the coloured layers are visible, and they target
        // the "color_outline" and "color_inside" clips.
        Utils.SetClipLayerVisible(mcBtn, LAYER_COLOR_DEFAULT, !isGlowVisible);
        Utils.SetClipLayerVisible(mcBtn, LAYER_COLOR_PLAIN, isGlowVisible);
        Utils.SetClipLayerVisible(mcBtn, LAYER_COLOR_OUTLINE, isGlowVisible);
        Utils.SetClipLayerVisible(mcBtn, LAYER_COLOR_INSIDE, isGlowVisible);
        if (isGlowVisible)
        {
            Utils.SetClipColor(mcBtn, "color_outline", outerColor);
            Utils.SetClipColor(mcBtn, "color_inside", innerColor);
        }
    }

	/// <summary>
	/// The selected layer mirrors m_isSelected, which SetSelected sets and EnableBtn clears when a
	/// button is disabled.
	/// </summary>
	protected override void UpdateSelected()
    {
        if (m_button == null)
        {
            return;
        }

        UMovieClip mcBtn = m_button.GetComponent<UMovieClip>();
        mcBtn.GetLayer(LAYER_SELECTED).Visible = m_isSelected;
    }

    #region Utils
    /// <summary>
    /// An internal category used only by UpdateColor to choose the pair of panel colours.
    /// </summary>
    private enum ITEM_COLOR_TYPE
    {
        DEFAULT,
        PREMIUM,
        FUN,
        SKILL
    }
	
	/// <summary>
	/// Returns 0 for a null model. With no player, a level of -1 is passed to
	/// SleepConsequenceModel. A stage of 0 makes SetSleepStage hide the energy layer.
	/// </summary>
	protected int GetSleepStage(ItemModel _itemModel)
    {
        int iSleepStage = 0;
        if (_itemModel != null)
        {
            int iPlayerLevel = -1;
            if (Main.Instance.Player != null)
            {
                iPlayerLevel = Main.Instance.Player.level;
            }
            iSleepStage = SleepConsequenceModel.GetSleepStage(_itemModel, iPlayerLevel);
        }
        return iSleepStage;
    }
    #endregion

    #endregion
}
