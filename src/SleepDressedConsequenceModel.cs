/*
 * Adds sickness to a character that is dressed while this consequence runs, and logs the sickness
 * gauge together with whether the character was dressed. The frequency comes from game data rather
 * than from parameters.
 */
using UnityEngine;

public class SleepDressedConsequenceModel : ConsequenceModel
{
    private int dress = 0;

    public SleepDressedConsequenceModel()
        : base(CONSEQUENCE_TYPE.SLEEP_DRESSED, 0)
    {
        
    }

    public override string GetInfosForExportExcel()
    {
        return "Sleep dressed";
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // The parameter list is ignored, matching the 0 passed to the base and the empty string
        // from GetStringParams.
        this.m_frequency = GDModel.instance.sick_sleepingDressedSicknessGainFrequency;
        return true;
    }

    protected override bool SpecificApplyConsequence(Character perfectman, float percent)
    {
        // A frequency of zero or less from game data disables the consequence, and the method
        // returns false.
        if (m_frequency > 0f)
        {
            if (perfectman.IsDressed())
            {
                dress = 1;

                // percent is truncated, so 2.7 adds 2 and anything below 1 adds nothing. Inside
                // this branch the frequency is above zero, so the third argument is false.
                perfectman.evolveGaugeWithNotification(GDConst.GAUGES.SICKNESS, (int)percent, (this.m_frequency == 0f && this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY), false);
            }
            else
            {
                dress = 0;
            }

            return true;
        }
        return false;
    }

    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        if (Main.Instance != null)
        {
            PlayerModel model = Main.Instance.Player;

            if (model != null)
            {
                // dress reports the state seen by the last apply.
                ActionLoggerManager.instance.AddAction(new ConsequenceSleepDressed(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        model.GetGauge(GDConst.GAUGES.SICKNESS),
                                                                        model.GetGaugeTimer(GDConst.GAUGES.SICKNESS),
                                                                        dress));
            }
        }
    }
    
    public override string GetStringParams()
    {
        return string.Empty;
    }
}
