using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Consequence : sleep. The PM gains one energy point every "sleep frequency" seconds, a time that
/// depends on the bed used: its sleep level (item level and variation, premium bonus, malus for a
/// seat that is not a bed and for wear and dirt) compared with the player's level gives a night
/// duration between sleep_Duration_Max and sleep_Duration_Min (design curve), spread over the
/// energy gauge. The single parameter ends the activity when the gauge is full (1) or not (0).
/// The statics are also used by shops and tooltips to rate beds (sleep stage 1 to 3, 0 = no bed).
/// </summary>
public class SleepConsequenceModel : ConsequenceModel
{
	private const int SLEEP_STAGE_COUNT = 3;
	private const float DEFAULT_FREQUENCY = 60f;

	// Frequency range of the beds last shown together (see ComputeSleepFrequencyStageGap).
	private static float s_stageFrequencyMin = -1f;
	private static float s_stageFrequencyMax = -1f;

	private bool m_bEndActivity;

	public SleepConsequenceModel()
		: base(CONSEQUENCE_TYPE.SLEEP, 1)
	{
	}

	#region sleep rules
	private static bool IsSleepItem(ItemModel _item)
	{
		return _item != null && ActivityModel.CanUseItem(ActivityModel.SLEEP_ACTIVITY_ID, _item);
	}

	/// <summary>
	/// Sleep level of a bed; _usury and _dirt (0-100, -1 when there is no placed element) lower it.
	/// </summary>
	public static int GetSleepLevel(ItemModel _item, int _usury, int _dirt = -1)
	{
		if (_item == null)
			return 0;
		GDModel gd = GDModel.instance;
		float level = _item.level + _item.GetSleepLevelVariation();
		if (gd != null)
		{
			// A seat that is not a bed (sofa...) sleeps worse.
			if (_item.GetItemType() != ItemModel.ItemType.BED)
				level -= gd.sleepLevel_Malus_ItemType;
			if (_item.isPremium)
				level += gd.sleepLevel_Bonus_Premium_Base + gd.sleepLevel_Bonus_Premium_LevelFactor * _item.level;
			if (_usury > 0)
				level -= gd.sleepLevel_Malus_Usury * _usury / 100f;
			if (_dirt > 0)
				level -= gd.sleepLevel_Malus_Dirt * _dirt / 100f;
		}
		return Mathf.Max(0, Mathf.RoundToInt(level));
	}

	/// <summary>
	/// Seconds per energy point on a bed for a player level; _sleepLevel overrides the item's own
	/// level (a placed element's level, lowered by its state), -1 to use the item's.
	/// </summary>
	public static float GetSleepFrequency(ItemModel _item, int _playerLevel, float _sleepLevel = -1f)
	{
		GDModel gd = GDModel.instance;
		if (_item == null || gd == null)
			return 0f;
		int playerLevel = Mathf.Max(1, _playerLevel);
		float sleepLevel = (_sleepLevel >= 0f) ? _sleepLevel : GetSleepLevel(_item, -1);

		// 0 = bed far below the player's level, 1 = bed at or above it.
		float quality = Mathf.Clamp01(sleepLevel / playerLevel);
		if (gd.sleep_Curve_Factor > 0f)
			quality = Mathf.Pow(quality, gd.sleep_Curve_Factor);
		float durationMax = Mathf.Max(gd.sleep_Duration_Max, gd.sleep_Duration_Min);
		float duration = Mathf.Lerp(durationMax, gd.sleep_Duration_Min, quality);

		int energyMax = gd.GetGaugeMax(GDConst.GAUGES.ENERGY, playerLevel);
		float frequency = (energyMax > 0) ? duration / energyMax : duration;
		if (frequency <= 0f)
			frequency = DEFAULT_FREQUENCY;
		return Mathf.Max(frequency, gd.sleep_Frequency_Min);
	}

	/// <summary>Frequency on a placed element, its wear and dirt included; 0 without a bed.</summary>
	public static float GetSleepFrequency(Element _elem, int _playerLevel)
	{
		if (_elem == null || _elem.itemModel == null)
			return 0f;
		int usury = _elem.itemModel.breakable ? _elem.GetCurrentUsury() : -1;
		int dirt = _elem.itemModel.dirty ? _elem.GetCurrentDirt() : -1;
		return GetSleepFrequency(_elem.itemModel, _playerLevel, GetSleepLevel(_elem.itemModel, usury, dirt));
	}

	/// <summary>
	/// Keeps the frequency range of the beds among the items shown together, so that their stages
	/// spread from 1 (slowest) to 3 (fastest).
	/// </summary>
	public static void ComputeSleepFrequencyStageGap(List<ItemModel> _items, int _playerLevel)
	{
		s_stageFrequencyMin = -1f;
		s_stageFrequencyMax = -1f;
		if (_items == null)
			return;
		foreach (ItemModel item in _items)
		{
			if (!IsSleepItem(item))
				continue;
			float frequency = GetSleepFrequency(item, _playerLevel);
			if (frequency <= 0f)
				continue;
			if (s_stageFrequencyMin < 0f || frequency < s_stageFrequencyMin)
				s_stageFrequencyMin = frequency;
			if (s_stageFrequencyMax < 0f || frequency > s_stageFrequencyMax)
				s_stageFrequencyMax = frequency;
		}
	}

	/// <summary>Rating of a bed for a player level: 0 not a bed, 1 to 3 from slow to fast.</summary>
	public static int GetSleepStage(ItemModel _item, int _playerLevel)
	{
		if (!IsSleepItem(_item))
			return 0;
		float frequency = GetSleepFrequency(_item, _playerLevel);
		float ratio;
		if (s_stageFrequencyMin > 0f && s_stageFrequencyMax > s_stageFrequencyMin)
		{
			// Lower frequency = faster sleep = better.
			ratio = Mathf.Clamp01((s_stageFrequencyMax - frequency) / (s_stageFrequencyMax - s_stageFrequencyMin));
		}
		else
		{
			int playerLevel = Mathf.Max(1, _playerLevel);
			ratio = Mathf.Clamp01((float)GetSleepLevel(_item, -1) / playerLevel);
		}
		return 1 + Mathf.Min(SLEEP_STAGE_COUNT - 1, Mathf.FloorToInt(ratio * SLEEP_STAGE_COUNT));
	}
	#endregion

	#region consequence
	public override string GetInfosForExportExcel()
	{
		return "sleep" + (m_bEndActivity ? " until energy full" : string.Empty);
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		m_bEndActivity = int.Parse(_strParamsList[0]) != 0;
		// The real frequency depends on the bed and is set when the activity starts.
		m_frequency = DEFAULT_FREQUENCY;
		return true;
	}

	private float ComputeFrequency(Character perfectman)
	{
		Element bed = (activity != null) ? activity.elemUsed : null;
		float frequency = 0f;
		if (bed != null)
			frequency = GetSleepFrequency(bed, perfectman.PlayerInfo.level);
		return (frequency > 0f) ? frequency : DEFAULT_FREQUENCY;
	}

	protected override bool SpecificApplyInitConsequence(Character perfectman)
	{
		if (m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY)
			m_frequency = ComputeFrequency(perfectman);
		return false;
	}

	/// <summary>One energy point per elapsed frequency step.</summary>
	protected override bool SpecificApplyConsequence(Character perfectman, float percent)
	{
		int gain = Mathf.FloorToInt(percent);
		if (gain <= 0)
			return false;
		perfectman.evolveGaugeWithNotification(GDConst.GAUGES.ENERGY, gain, false, false);
		return true;
	}

	protected override void CheckEndActivity(Character perfectman)
	{
		if (m_bEndActivity && perfectman.PlayerInfo.getGaugeRatio(GDConst.GAUGES.ENERGY) >= 1f)
			perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MAX);
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceSleep(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}

	public override string GetStringParams()
	{
		return m_bEndActivity ? "1" : "0";
	}

	/// <summary>Time to fill the energy gauge on the activity's bed; -1 without an end.</summary>
	public override float GetTimeToFinish(PlayerModel _player, bool _isPmAction)
	{
		if (_isPmAction && ConsequencePM != null)
			return ConsequencePM.GetTimeToFinish(_player, true);
		if (!m_bEndActivity || _player == null)
			return -1f;
		Element bed = (activity != null) ? activity.elemUsed : null;
		float frequency = (bed != null) ? GetSleepFrequency(bed, _player.level) : m_frequency;
		if (frequency <= 0f)
			return -1f;
		int missing = (int)_player.GetGaugeMax(GDConst.GAUGES.ENERGY) - _player.GetGauge(GDConst.GAUGES.ENERGY);
		return Mathf.Max(0, missing) * frequency;
	}
	#endregion
}
