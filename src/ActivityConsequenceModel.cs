/// <summary>
/// Consequence : Launch an activity
/// </summary>
public class ActivityConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Never assigned in the shown code.
    /// </summary>
    private int m_activityIndex;
    private uint m_activityId = 0;

    public ActivityConsequenceModel()
        : base(CONSEQUENCE_TYPE.ACTIVITY, 1)
    {
        // Defaults to 1 until SpecificInitParams reads the real id.
        m_activityId = 1;
        // Marked as a reconnection consequence.
        this.m_isReconnexionConsequence = true;
    }

    public uint GetActivityID()
    {
        return m_activityId;
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "launch activity " + (this.activity == null ? "? " : this.activity.ToString());
    }

    ///<inheritdoc />
    public override bool IsFriendConsequence()
    {
        return true;
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        m_activityId = uint.Parse(_strParamsList[0]);

        return true;
    }

    /// <summary>
    /// Apply the launch activity consequence
    /// </summary>
    /// <param name="perfectman">PM reference</param>
    /// <returns>true if something has changed, false otherwise</returns>
    protected override bool SpecificApplyConsequence(Character perfectman, float percent)
    {
        // Relaunching the activity that owns this consequence is skipped but still reported as a
        // change.
        if (this.activity != null && this.m_activityId == this.activity.Id)
        {
            return true;
        }

        // Non-activity sources start the activity as a fresh DO_SOMETHING behaviour.
        BehaviorModel.BEHAVIORS type = BehaviorModel.BEHAVIORS.DO_SOMETHING;

        if (this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY)
        {
            // don't change state of current idle / anim
            type = perfectman.aiController.currentBehavior.behaviorID;
        }

        Activity activity = new Activity(m_activityId);
        activity.isMission = (this.m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION);

        perfectman.aiController.SetNextBehavior(type, activity);  
        // Mission and element sources end the current behaviour so the queued one starts now;
        // activity sources wait for it to finish.
        if (this.m_consequenceCategory != CONSEQUENCE_CATEGORY.ACTIVITY)
        {
            perfectman.aiController.EndBehavior(false);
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
        ActionLoggerManager.instance.AddAction(new ConsequenceActivity(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        this.m_activityId));
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams = this.m_activityId.ToString();
        return strParams;
    }
}
