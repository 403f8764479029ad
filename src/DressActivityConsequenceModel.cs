/// <summary>
/// Queues one of two follow-up activities depending on whether the character is dressed.
/// </summary>
public class DressActivityConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Never used in the shown code.
    /// </summary>
    int activityDressedIndex;
    int activityUnDressedIndex;

    /// <summary>
    /// Both default to 1 until SpecificInitParams reads them.
    /// </summary>
    uint activityDressedId = 1;
    uint activityUnDressedId = 1;
    bool dress;

    public DressActivityConsequenceModel()
        : base(CONSEQUENCE_TYPE.DRESS_ACTIVITY, 2)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "DressActivity";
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
        activityDressedId = uint.Parse(_strParamsList[0]);
        activityUnDressedId = uint.Parse(_strParamsList[1]);

        return true;
    }

    protected override bool SpecificApplyInitConsequence(Character perfectman)
    {
        // Stops the character from walking to the interaction element before the follow-up starts.
        perfectman.activityController.moveToInteractionElement = false;
        return false;
    }

    /// <summary>
    /// Apply the consequence
    /// </summary>
    /// <param name="perfectman">PM reference</param>
    /// <returns>true if something has changed, false otherwise</returns>
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        // The branch taken is stored in dress so SendConsequenceToWS logs the matching activity
        // id; apply must run before send.
        if (perfectman.IsDressed())
        {
            dress = true;
            Activity _activity = new Activity(activityDressedId);
            _activity.isMission = (this.m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION);
            // Keeps the current behaviour type so the ongoing idle or animation state is not
            // changed.
            perfectman.aiController.SetNextBehavior(perfectman.aiController.currentBehavior.behaviorID, _activity);
        }
        else
        {
            dress = false;
            Activity _activity = new Activity(activityUnDressedId);
            _activity.isMission = (this.m_consequenceCategory == CONSEQUENCE_CATEGORY.MISSION);
            perfectman.aiController.SetNextBehavior(perfectman.aiController.currentBehavior.behaviorID, _activity);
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
        if(dress)
        {
            ActionLoggerManager.instance.AddAction(new ConsequenceDressActivity(m_consequenceCategory,
                                                                                fromId,
                                                                                consequenceId,
                                                                                (int)progress,
                                                                                activityDressedId));
        }
        else
        {
            ActionLoggerManager.instance.AddAction(new ConsequenceDressActivity(m_consequenceCategory,
                                                                                fromId,
                                                                                consequenceId,
                                                                                (int)progress,
                                                                                activityUnDressedId));
        }
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams = this.activityDressedId.ToString()+ ";" + this.activityUnDressedId.ToString();
        return strParams;
    }
}
