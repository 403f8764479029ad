using UnityEngine;

/// <summary>
/// Consequence : Change Skill
/// </summary>
public class SkillConsequenceModel : ConsequenceModel
{
    private int skillEvolution = 0;
    private GDConst.SKILLS skillID;
    private bool bFinishActivity;
    private bool haveSkillStageChange;
    private int stageSkill;
    private int skillValue;

    public SkillConsequenceModel()
        : base(CONSEQUENCE_TYPE.SKILL, 4)
    {

    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return this.getSkillEvolution() + " " + this.getSkillId();
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        this.skillEvolution = int.Parse(_strParamsList[0]);
        this.skillID = (GDConst.SKILLS)int.Parse(_strParamsList[1]);
        this.m_frequency = float.Parse(_strParamsList[2], System.Globalization.CultureInfo.InvariantCulture);

        // Any non-zero value turns on ending the activity.
        this.bFinishActivity = int.Parse(_strParamsList[3]) == 0 ? false : true;

        return true;
    }

    public int getSkillEvolution()
    {
        return this.skillEvolution;
    }

    public GDConst.SKILLS getSkillId()
    {
        return this.skillID;
    }

    protected override void CheckEndActivity(Character perfectman)
    {
        if (this.bFinishActivity)
        {
            // Exact float equality: this fires only when the ratio is exactly 1.
            if (perfectman.PlayerInfo.getSkillTotalRatio(this.skillID) == 1f)
            {
                perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MAX);
            }
        }
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        // Counts as a mission either from a mission consequence or from an activity flagged as a
        // mission.
        bool isMission = this.consequenceCategory == CONSEQUENCE_CATEGORY.MISSION ||
                (this.activity != null && this.activity.isMission);
        // Returning true while skills are disabled reports success without changing anything.
        if (m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY &&
            !MissionsManager.Instance.IsActivitySkillEnabled())
        {
            return true;
        }

        // The last argument is true only for one-shot activity consequences, those with a
        // frequency of 0.
        perfectman.ImproveSkillPlayer(isMission, this.skillID, Mathf.RoundToInt(this.skillEvolution * percent), this.m_frequency == 0f && this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY);

        // Stage data is kept here so SendConsequenceToWS can log a stage change afterwards; apply
        // must run before send.
        haveSkillStageChange = perfectman.PlayerInfo.CalculateSkillStage(false);
        stageSkill= perfectman.PlayerInfo.getSkillStage(skillID);
        skillValue= perfectman.PlayerInfo.GetSkillPlayer(skillID, true);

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
        ActionLoggerManager.instance.AddAction(new ConsequenceAddSkill(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        (int)this.skillID,
                                                                        Main.Instance.Player.GetSkillPlayer(this.skillID, true)));

        if(haveSkillStageChange)
        {
            ActionLoggerManager.instance.AddAction(new SkillStageLog(skillID, stageSkill, skillValue));
        }
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string ends = (this.bFinishActivity) ? "1" : "0";

        string strParams = this.skillEvolution.ToString()
            + ";" + ((int)this.skillID).ToString()
            + ";" + this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + ";" + ends;

        return strParams;
    }
}
