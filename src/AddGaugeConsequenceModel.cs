using UnityEngine;

/// <summary>
/// Consequence : Change gauge
/// </summary>
public class AddGaugeConsequenceModel : ConsequenceModel
{
    public int gaugeEvolution;
    public GDConst.GAUGES gaugeID;
    public bool bEndActivity;

    public AddGaugeConsequenceModel()
        : base(CONSEQUENCE_TYPE.ADD_GAUGE, 4)
    {

    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "+" + gaugeEvolution + " " + gaugeID.ToString();
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // Fields are read by position: evolution, gauge id, frequency, end flag; GetStringParams
        // writes them back in this same order.
        gaugeEvolution = int.Parse(_strParamsList[0]);
        gaugeID = (GDConst.GAUGES)int.Parse(_strParamsList[1]);
        this.m_frequency = float.Parse(_strParamsList[2], System.Globalization.CultureInfo.InvariantCulture);
        // Any non-zero value enables ending the activity, not just 1.
        this.bEndActivity = int.Parse(_strParamsList[3]) == 0 ? false : true;
        return true;
    }

    protected override void CheckEndActivity(Character perfectman)
    {
        // Ends the activity once the gauge reaches the limit it is moving toward: full for gains,
        // empty for losses.
        if (this.bEndActivity)
        {
            var ratio = perfectman.PlayerInfo.getGaugeRatio(gaugeID);
            // A zero evolution counts as a gain here, so it can end the activity on a full gauge.
            if (this.gaugeEvolution >= 0 && ratio >= 1f)
            {
                perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MAX);
            }
            else if (this.gaugeEvolution < 0 && ratio <= 0f)
            {
                perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MIN);
            }
        }
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent)
    {
        // Defaults to 1 so the amount is unchanged unless the sick energy rule below applies.
        float factor = 1f;
        // Only energy losses from activities are scaled while sick; missions and gains are never
        // affected.
        if (gaugeID == GDConst.GAUGES.ENERGY && 
            this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && gaugeEvolution < 0 &&
            perfectman.PlayerInfo.GetState(PMState.TYPE.SICK))
        {
            factor = GDModel.instance.sick_energyLossFactor;
        }

        // don't decrease gauge in tutorial
        if (this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && gaugeEvolution < 0 &&
            perfectman.PlayerInfo.IsTutorial())
        {
            return false;
        }

        // FloorToInt rounds toward negative infinity: -5 * 0.5 gives -2.5, which floors to -3, so
        // partial losses round up in size while partial gains round down.
        int gaugeApply = Mathf.FloorToInt(gaugeEvolution * percent * factor);

        perfectman.evolveGaugeWithNotification(gaugeID, gaugeApply, false, false);
        if (gaugeID==GDConst.GAUGES.ENERGY)
        {
            if (gaugeApply>0 && consequenceCategory == CONSEQUENCE_CATEGORY.MISSION)
            {
                HoneyTracksUtil.EnergyBarReceived_Mission(gaugeApply);
            }
            // The cost is recorded as a positive amount, so a gaugeApply of -3 adds 3.
            if (gaugeApply<0 && consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY)
            {
                perfectman.activityController.AddEnergyCost(-gaugeApply);
            }
        }
        
        return true;
    }

    /// <summary>
    /// Send consequence informations to Web Server
    /// </summary>
    /// <param name="fromId">id of the base which create the consequence (activity, element, ...)</param>
    /// <param name="consequenceId">order of the consequence in the list</param>
    /// <param name="progress">time left in consequence (if 0, no time -> final consequence of the base)</param>
    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        ActionLoggerManager.instance.AddAction(new ConsequenceAddGauge(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        (int)gaugeID,
                                                                        Main.Instance.Player.GetGauge(gaugeID)));
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string ends = (this.bEndActivity) ? "1" : "0";

        // Frequency uses the invariant float format, as does float.Parse when loading.
        string strParams = this.gaugeEvolution.ToString()
                            + ";" + ((int)this.gaugeID).ToString()
                            + ";" + this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + ";" + ends;

        return strParams;
    }

    protected override void SpecificPermanentLoopConsequence()
    {
        if (gaugeID==GDConst.GAUGES.ENERGY)
        {
            // Passes the time left before the next tick, the frequency minus the timer value so
            // far.
            Main.Instance.myPerfectMan.activityController.FxTimer.SetEnergyTimer(m_frequency - m_nextLoopTimer);
        }

        base.SpecificPermanentLoopConsequence();
    }
    /// <summary>
    /// Returns -1 when no finish time can be computed, e.g. no end flag, zero evolution or no
    /// frequency.
    /// </summary>
    public override float GetTimeToFinish(PlayerModel _player, bool _isPmAction)
    {
        if (_isPmAction && this.ConsequencePM != null)
        {
            return this.ConsequencePM.GetTimeToFinish(_player, true);
        }

        float timeToFinish = -1;

        if (this.IsActive && _player != null && this.bEndActivity && this.gaugeEvolution != 0 && this.m_frequency > 0f)
        {
            var playerValue = _player.GetGauge(this.gaugeID);

            if (this.gaugeEvolution > 0)
            {
                // For gains the distance is measured up to the max; for losses it is the current
                // value down to zero.
                playerValue = (int)_player.GetGaugeMax(this.gaugeID) - playerValue;
            }
            int gEvolution = Mathf.Abs(this.gaugeEvolution);
            // Rounds up so a partial final step counts: 25 left with steps of 10 gives 3 steps, so
            // with frequency 3 the result is 9.
            int countGaugePass = Mathf.CeilToInt((float)playerValue / gEvolution);
            timeToFinish = countGaugePass * this.m_frequency;
        }          

        return timeToFinish;
    }
}
