/*
 * Activity holds the runtime state of one activity instance built from an ActivityModel. That
 * state covers its progress through ACTIVITY_STATES, loop timing, the elements involved, the
 * accumulated energy cost and consequence parameters grouped by type. FindBestTool and the GetAnim
 * family look things up in the model's animation tables with the same fallback order:
 * product-specific entries, then entries for the interacted item or the PM case, then
 * defaultAnims. FindBestTool reads productID and elemForInteraction and sets the tool element, so
 * those fields should be set before calling it. GetAnim(usedAnim) then reads the tool id from that
 * result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Activity {
	private uint m_Id;

	public PlayerModel player;

	public uint productID;

	public ItemModel productModelToCreateForResult;
	public uint itemQualityToCreate;

	public Element elemUsed;			// Objet qui joue le rôle d'"outil" pour faire l'activité
	public Element elemForInteraction;	// Objet sur lequel l'outil est appliqué
	private Element	m_usedToolElem;

	public bool			isProduct;
	public bool			isNewClothesSets;
	public bool         disableRequirement;

	public bool		teleportPM;
	public bool     run;
	public bool     isMission;

	public int      loopCount;
	public float    loopTimeRemaining;
	public int      deltaTimeLoopCount;
	/// <summary>
	/// States in the order an activity normally advances, from waiting and moving through the loop
	/// to the result.
	/// </summary>
	public enum ACTIVITY_STATES {
		NULL,
		WAIT_ITEM_LOADING,
		MOVING,
		BEGIN,
		LOOP,  // When just loop this state is triggered
		LOOP_ENDING, // When it's the end of the loop time, this state next
		END_ACTIVITY,  // When the animation is fully-completed
		RESULT
	}
	public float                    loopTimerInit;
	public float                    loopDuration;
	public float                    loopAnimEndDuration;        // Duration to be applied for next state
	public float                    loopAnimEndTimer;

	public float                    activityEstimatedMaxDuration = 0f;  // Estimated total duration of activity 
	public float                    loopEstimatedDuration = 0f;

	public AnimationModel			usedItemAnimsInfos;
	public AnimationModel           interactionItemAnimsInfos;
	public bool						usePM;
	public WSConst.ActivityBreakType    breakType;
	public ActivityModel.ResultInfo forceResult;

	public ACTIVITY_STATES          state;
	public ActivityModel.ResultInfo activityResult;
	public bool						useCharacter;


	public bool isActivityRunning
	{
		get {
			// True from BEGIN onward, RESULT included, so only the preparatory states count as not
			// running.
			return state != ACTIVITY_STATES.NULL && state != ACTIVITY_STATES.MOVING && state != ACTIVITY_STATES.WAIT_ITEM_LOADING;
		}
	}

	public bool isActivityEnding
	{
		get {
			return state == ACTIVITY_STATES.END_ACTIVITY || state == ACTIVITY_STATES.LOOP_ENDING || state == ACTIVITY_STATES.RESULT;
		}
	}

	public bool isActivityOnLoop
	{
		get { return state == ACTIVITY_STATES.LOOP; }
	}

	public uint skill
	{
		get {
				return m_activityModel.skill;
		}
	}


	private int m_energyCost = 0;

	private ActivityModel m_activityModel;

	public ActivityModel model
	{
		get {
			return m_activityModel;
		}
	}


	/// <summary>
	/// Consequence parameters keyed by type; each list keeps insertion order, which GetParamType
	/// relies on to return the first one added.
	/// </summary>
	private Dictionary<ActivityConsequenceParam.TYPE, List<ActivityConsequenceParam>> m_activityParamList = new Dictionary<ActivityConsequenceParam.TYPE, List<ActivityConsequenceParam>>();

	public int GetEnergyCost()
	{
		return m_energyCost;
	}

	/// <summary>
	/// Without an argument each call adds one point; the total only grows and is read back through
	/// GetEnergyCost.
	/// </summary>
	public void AddEnergyCost(int _energyCost = 1)
	{
		m_energyCost += _energyCost;
	}

	// -------------------------------------------------------------------------

	public Activity(uint _activityID) {
		disableRequirement = false;
		m_Id = _activityID;
		m_activityModel = ActivityModel.GetActivityModel(_activityID);
		// The field initializer for isPMAction runs before this body, so a new Activity ends up
		// with isPMAction false.
		isPMAction = false;
		m_energyCost = 0;
		usePM = false;
		breakType = WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN;
		forceResult = null;
		loopTimerInit = -1;
		teleportPM = false;
		run = false;
		isMission = false;
		activityEstimatedMaxDuration = 0f;
		loopEstimatedDuration = 0f;
		state = ACTIVITY_STATES.NULL;
		activityResult = null;
		useCharacter = false;
		interactionItemAnimsInfos = null;
		usedItemAnimsInfos = null;
		m_activityParamList.Clear();
		productID = 0;
		elemUsed = null;
		elemForInteraction = null;
		isProduct = false;
		productModelToCreateForResult = null;
		// Created items default to quality 100 unless a caller overrides it.
		itemQualityToCreate = 100;
		isNewClothesSets = false;
	}

	public uint Id {
		get { return m_Id; }
	}

	public uint usedToolId
	{
		// Reports 0 when no tool was found, which GetAnim treats as no tool and so skips
		// tool-specific tables.
		get { return ((m_usedToolElem == null ? 0 : m_usedToolElem.itemId)); }
	}

	public Element usedToolElem
	{
		get { return m_usedToolElem; }
	}

	// -------------------------------------------------------------------------

	public void FindBestTool()
	{
		// Cleared first so a tool from an earlier search does not survive when none is found now.
		m_usedToolElem = null;

		ActivityModel.ActivityAnims bestActivityAnim = null;

		// Search in all productInfoList models if the relation.
		if (this.productID != 0 && model.productInfoList != null && model.productInfoList.ContainsKey(productID)) 
		{
			Dictionary<uint, ActivityModel.ActivityAnims> productionItemModelList = model.productInfoList[productID];
			// With no interaction element, the product table is looked up with key 0, the same key
			// GetPMAnim uses for the PM case.
			uint interactedItemId = 0;
			if (elemForInteraction != null)
				interactedItemId = elemForInteraction.itemId;
			if (productionItemModelList != null && productionItemModelList.ContainsKey(interactedItemId) && productionItemModelList[interactedItemId] != null) 
			{
				bestActivityAnim = productionItemModelList[interactedItemId];
			}
		}
		if (bestActivityAnim == null) {
			// If an interaction element exists but has no entry in usedItemAnimList, PM anims are
			// not tried and the search falls through to defaultAnims.
			if ((elemForInteraction != null)) {
				if (model.usedItemAnimList.ContainsKey(elemForInteraction.itemId)) {
					bestActivityAnim = model.usedItemAnimList[elemForInteraction.itemId];
				}
			} else {
				bestActivityAnim = model.perfectManUsedAnims;
			}
		}
		if (bestActivityAnim == null)
		{
			bestActivityAnim = model.defaultAnims; // could be NULL
		}

		if (bestActivityAnim != null) {
			// Candidates are only tool ids that have an item model and a non-null anim entry in
			// the chosen set.
			List<ItemModel>	toolsItemModel = new List<ItemModel>(bestActivityAnim.toolsActivityAnimsList.Keys.Count);
			foreach (uint toolId in bestActivityAnim.toolsActivityAnimsList.Keys) {
				ItemModel toolItemModel = ItemModel.GetItemModel(toolId);
				if (toolItemModel != null && bestActivityAnim.toolsActivityAnimsList [toolId] != null) {
					toolsItemModel.Add (toolItemModel);
				}
			}
			// Orders tools by descending skillStage, then descending level. For example, A(stage
			// 2, level 1), B(stage 2, level 3) and C(stage 1, level 9) sort as B, A, C.
			toolsItemModel.Sort((ItemModel item1, ItemModel item2) => {
				if (item2.skillStage != item1.skillStage)
					return (item2.skillStage - item1.skillStage);
				return (item2.level - item1.level);
			});
			foreach (ItemModel toolModel in toolsItemModel) {
				// The first sorted tool present on the grid wins. If none is present,
				// m_usedToolElem stays null.
				Element elem = Main.Instance.FindElementOnGridByItemId (toolModel.id);
				if (elem != null) {
					m_usedToolElem = elem;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns an animation tag, or -1 when none applies. The element-specific or PM lookup comes
	/// first, then defaultAnims, where a tool-specific tag is preferred over the general tag.
	/// </summary>
	public int GetAnim (ActivityModel.ACTIVITY_ANIM usedAnim, Element elem, uint usedToolId = 0)
	{
		int anim = -1;

		if (elem != null) {
			// First, specific search with product
			anim = GetUsedItemAnim (elem.itemModel.id, usedAnim, usedToolId);
			if (anim != -1) {
				return anim;
			}
		} else {
			anim = GetPMAnim (usedAnim, usedToolId);
			if (anim != -1) {
				return anim;
			}
		}

		// Reached only when the first lookup gave -1, because both branches above return
		// otherwise.
		if (anim == -1 && model.defaultAnims != null)
		{
			if (usedToolId > 0 && model.defaultAnims.toolsActivityAnimsList.ContainsKey(usedToolId) && model.defaultAnims.toolsActivityAnimsList[usedToolId] != null)
			{
				anim = model.defaultAnims.toolsActivityAnimsList[usedToolId].animTags[(int)usedAnim];
			}
			// Example: a tool id with no entry in defaultAnims leaves anim at -1, so the general
			// default tag for usedAnim is used.
			if (anim == -1)
			{
				anim = model.defaultAnims.animTags[(int)usedAnim];
			}
			return anim;
		}
		return -1;
	}

	public int GetAnim (ActivityModel.ACTIVITY_ANIM usedAnim)
	{
		// Uses the interaction element and the tool chosen by FindBestTool, so the result depends
		// on FindBestTool having run.
		return GetAnim (usedAnim, elemForInteraction, usedToolId);
	}

	public int GetPMAnim(ActivityModel.ACTIVITY_ANIM usedAnim, uint usedToolItemId)
	{
		// First, specific search with product
		if (productID != 0 && model.productInfoList != null && model.productInfoList.ContainsKey(productID)) 
		{
			Dictionary<uint, ActivityModel.ActivityAnims> productionItemModelList = model.productInfoList [productID];
			if (productionItemModelList != null && productionItemModelList.ContainsKey(0) && productionItemModelList[0] != null) 
			{
				// A -1 product tag is not final; lookup continues with the PM anims below.
				int anim = productionItemModelList[0].animTags[(int)usedAnim];
				if (anim != -1) {
					return anim;
				}
			}
		}

		if (model.perfectManUsedAnims != null)
		{
			// A tool-specific PM entry is returned as it is, even when its tag is -1. Otherwise
			// the general PM tag is returned from the block that follows.
			if (usedToolItemId > 0 && model.perfectManUsedAnims.toolsActivityAnimsList.ContainsKey(usedToolItemId) && model.perfectManUsedAnims.toolsActivityAnimsList[usedToolItemId] != null)
				return model.perfectManUsedAnims.toolsActivityAnimsList[usedToolItemId].animTags[(int)usedAnim];
			{
				return model.perfectManUsedAnims.animTags[(int)usedAnim];
			}
		}
		return -1;
	}

	public int GetUsedItemAnim(uint usedItemId, ActivityModel.ACTIVITY_ANIM usedAnim, uint usedToolItemId)
	{
		// First, specific search with product
		if (productID != 0 && model.productInfoList != null && model.productInfoList.ContainsKey(productID)) 
		{
			Dictionary<uint, ActivityModel.ActivityAnims> productionItemModelList = model.productInfoList [productID];
			if (productionItemModelList != null && productionItemModelList.ContainsKey(usedItemId) && productionItemModelList[usedItemId] != null) 
			{
				int anim = productionItemModelList[usedItemId].animTags[(int)usedAnim];
				if (anim != -1) {
					return anim;
				}
			}
		}

		// Same pattern as GetPMAnim, but keyed by the used item's id instead of key 0.
		if (model.usedItemAnimList.ContainsKey(usedItemId) && model.usedItemAnimList[usedItemId] != null)
		{
			// A tool-specific tag, -1 included, is returned without trying the item's general tag.
			if (usedToolItemId > 0 && model.usedItemAnimList[usedItemId].toolsActivityAnimsList.ContainsKey(usedToolItemId) && model.usedItemAnimList[usedItemId].toolsActivityAnimsList[usedToolItemId] != null) {
				return model.usedItemAnimList[usedItemId].toolsActivityAnimsList[usedToolItemId].animTags[(int)usedAnim];
			}
			else {
				return model.usedItemAnimList[usedItemId].animTags[(int)usedAnim];
			}
		}
		return -1;
	}

	// -------------------------------------------------------------------------

	public void	SetRandItemToCreate()
	{
		// With productID at 0, every product-specific lookup above is skipped.
		productID = 0;
	}


	public void		AddParamList(List<ActivityConsequenceParam> activityParamList)
	{
		if (activityParamList != null)
		{
			foreach (ActivityConsequenceParam activityParam in activityParamList)
			{
				AddParam(activityParam);
			}
		}
	}

	/// <summary>
	/// Null parameters are ignored, and the list for a type is created on first use.
	/// </summary>
	public void		AddParam(ActivityConsequenceParam activityParam)
	{
		if (activityParam == null)
			return;
		if (!m_activityParamList.ContainsKey(activityParam.Type))
		{
			m_activityParamList.Add(activityParam.Type, new List<ActivityConsequenceParam>());
		}
		m_activityParamList[activityParam.Type].Add(activityParam);
	}

	public List<ActivityConsequenceParam> GetParamTypeList(ActivityConsequenceParam.TYPE paramType)
	{
		if (m_activityParamList == null)
			return null;

		if (m_activityParamList.ContainsKey(paramType))
		{
			return m_activityParamList[paramType];
		}
		return null;
	}

	public ActivityConsequenceParam GetParamType(ActivityConsequenceParam.TYPE paramType)
	{
		if (m_activityParamList == null)
			return null;

		// Only the first parameter added for the type is returned, even when several share it.
		if (m_activityParamList.ContainsKey(paramType) && m_activityParamList[paramType].Count > 0)
		{
			return m_activityParamList[paramType][0];
		}
		return null;
	}

	public bool isPMAction = true;
}
