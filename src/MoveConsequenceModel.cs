using UnityEngine;

/// <summary>
/// Consequence : Move PM
/// </summary>
public class MoveConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Used only for the targeted-move form; random walk ignores it.
    /// </summary>
    private bool m_isRunning;
    private bool m_isRandomWalk = true;
    private Vector2 m_gridPos;

    public MoveConsequenceModel()
        : base(CONSEQUENCE_TYPE.MOVE, 1)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "move PM";
    }

    /// <summary>
    /// Check params inside list
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>True if params are correct, false otherwise</returns>
    protected override bool CheckParams(string[] _strParamsList)
    {
        // Decides the mode from the parameter count: one value means random walk with a frequency,
        // anything else means a targeted move.
        if (_strParamsList.Length == 1)
        {
            m_isRandomWalk = true;
        }
        else
        {
            m_isRandomWalk = false;
        }
        return true;
    }
    
    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // CheckParams must run first, since it sets the mode that decides how the values are read.
        if (m_isRandomWalk)
        {
            this.m_frequency = float.Parse(_strParamsList[0], System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            int isRunning = int.Parse(_strParamsList[0]);
            this.m_isRunning = isRunning > 0;
            
            // Grid coordinates are parsed as floats but saved floored to ints, so fractions do not
            // survive a save.
            m_gridPos.x = float.Parse(_strParamsList[1], System.Globalization.CultureInfo.InvariantCulture);
            m_gridPos.y = float.Parse(_strParamsList[2], System.Globalization.CultureInfo.InvariantCulture);
        }
        


        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyInitConsequence(Character perfectman)
    {
        if (m_isRandomWalk)
        {
            perfectman.activityController.isWalkingArround = true;
        }

        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float progress)
    {
        if (m_isRandomWalk)
        {
            // While walking around, an away character re-checks its surroundings for activities on
            // each tick.
            if (perfectman.PlayerInfo.GetHappinessState() == GDConst.HAPPINESS_STATE.RED)
            {
                perfectman.aiController.CheckEnvirronementForActivities();
            }
        }
        else
        {
            // Issues a go-to command on every apply; with frequency unset this is a one-shot move.
            perfectman.aiController.SetPlayerCommand(new GotoCommand(m_gridPos, m_isRunning));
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
        ActionLoggerManager.instance.AddAction(new ConsequenceWalk(m_consequenceCategory,
                                                                    fromId,
                                                                    consequenceId,
                                                                    (int)progress));
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams;
        if (m_isRandomWalk)
        {
            strParams = this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture); 
        }
        else
        {
            strParams = (m_isRunning? 1 : 0).ToString();
            strParams += ";";
            // FloorToInt rounds toward negative infinity: -1.5 is saved as -2.
            strParams += Mathf.FloorToInt(this.m_gridPos.x).ToString();
            strParams += ";";
            strParams += Mathf.FloorToInt(this.m_gridPos.y).ToString();
        }
        
        return strParams;
    }

    ///<inheritdoc />
    public override bool IsFriendConsequence()
    {
        return true;
    }
}
