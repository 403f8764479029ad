/*
 * Gives the character experience points. SpecificInitParams reads an amount and a frequency, and
 * SpecificApplyConsequence scales the amount by the percent it is given and passes it to PopGains.
 * SendConsequenceToWS then logs the player's resulting xp, and GetStringParams writes the two
 * values back in the order they are read.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// Consequence : Add xp
/// </summary>
public class AddXPConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Signed xp amount per application, read from the first parameter.
    /// </summary>
    private int xpEvolution;

    /// <summary>
    /// The 2 passed to the base matches the two values SpecificInitParams reads and GetStringParams
    /// writes.
    /// </summary>
    public AddXPConsequenceModel()
        : base(CONSEQUENCE_TYPE.ADD_XP, 2)
    {

    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "+" + this.getXps() + " xp";
    }

    public int getXps()
    {
        return this.xpEvolution;
    }


    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        this.xpEvolution = int.Parse(_strParamsList[0]);
        // Parsed with the invariant culture, so a value such as 2.5 reads the same whatever the
        // device locale.
        this.m_frequency = float.Parse(_strParamsList[1], CultureInfo.InvariantCulture);

        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        Const.SGainInfo gainInfos = new Const.SGainInfo(Const.GAINFROM.ADD_XP_CONSEQUENCE,
                                                     this.consequenceCategory.ToString(),
                                                     string.Empty, string.Empty);

        // The amount is rounded, so 15 xp at percent 0.4 gives 6. The last flag is true only for
        // an activity consequence with frequency 0.
        perfectman.PopGains(gainInfos,
                            CharacterConstants.TYPE_GAINS.XP,
                            Mathf.RoundToInt(this.xpEvolution * percent),
                            this.m_frequency == 0f && this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY); 

        return true;
    }
    ///<inheritdoc />
    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        // Logs the player's total xp after the gain, not the amount added.
        ActionLoggerManager.instance.AddAction(new ConsequenceAddXp(m_consequenceCategory,
                                                                    fromId,
                                                                    consequenceId,
                                                                    (int)progress,
                                                                    Main.Instance.Player.xp));
    }

    ///<inheritdoc />
    public override string GetStringParams()
    {
        // The frequency is written in the invariant format that SpecificInitParams reads.
        string strParams = this.xpEvolution.ToString()
                            + ";" + this.m_frequency.ToString(CultureInfo.InvariantCulture);

        return strParams;
    }
}
