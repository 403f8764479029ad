/// <summary>
/// Consequence : Add a state to PM's object
/// </summary>
public class PMStateConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Saved as the int value of the enum, so renumbering the enum changes saved data.
    /// </summary>
    private PMState.TYPE _pmState;
    private bool _enable;

    public PMStateConsequenceModel()
        : base(CONSEQUENCE_TYPE.PM_STATE, 2)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return " pmstate " + this.GetStringParams();
    }
    

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        _pmState = (PMState.TYPE)int.Parse(_strParamsList[0]);
        int enable = int.Parse(_strParamsList[1]);
        _enable = false;
        // Only exactly 1 enables the state; any other value disables it.
        if (enable == 1)
        {
            _enable = true;
        }

        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        perfectman.aiController.SetPMState(_pmState, _enable, false);
        // Disabling AI resets every time-based gauge to the current time, so the paused period is
        // not charged later.
        if (_pmState == PMState.TYPE.IADISABLE)
        {
            perfectman.PlayerInfo.InitAllTimeGaugesToCurrentTime();
        }

        return true;
    }

    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        // Logs the player's full state bitfield rather than just the state changed here.
        ActionLoggerManager.instance.AddAction(new ConsequenceSetPMState(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        Main.Instance.Player.GetBitStatesData()));
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        int boolean = 0;
        if (this._enable)
        {
            boolean = 1;
        }
        string strParams = ((int)_pmState).ToString() + ";"
                            + boolean.ToString();
        return strParams;
    }
}
