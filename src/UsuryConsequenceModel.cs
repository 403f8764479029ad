using UnityEngine;

/// <summary>
/// Consequence : Wear or not the clothes
/// </summary>
public class UsuryConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Set during init; apply does nothing while it is false.
    /// </summary>
    private bool isValidElement;    // is it an element of item ?
    private int usuryEvolution;
    private bool bFinishActivity;

    public UsuryConsequenceModel()
        : base(CONSEQUENCE_TYPE.USURY, 3)
    {

    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "set usury to " + this.GetItemInfo();
    }

    ///<inheritdoc />
    public override bool IsFriendConsequence()
    {
        return true;
    }

    /// <summary>
    /// Get the item containt if exist --> for infos for debug
    /// </summary>
    /// <returns>"?" or ItemModel toString()</returns>
    private string GetItemInfo()
    {
        if (this.activity != null && this.activity.elemUsed != null &&
            this.activity.elemUsed.itemModel != null)
        {
            return this.activity.elemUsed.itemModel.ToString();
        }

        return  "?";
    }
    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        usuryEvolution = int.Parse(_strParamsList[0]);
        this.m_frequency = float.Parse(_strParamsList[1], System.Globalization.CultureInfo.InvariantCulture);

        // Any non-zero value means finish the activity on reaching the limit.
        this.bFinishActivity = int.Parse(_strParamsList[2]) == 0 ? false : true;

        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyInitConsequence(Character perfectman)
    {
        this.isValidElement = false;

        Element elem = this.activity.elemUsed;
        if (elem == null)
        {
            return false;
        }
        if (elem.itemModel == null)
        {
            return false;
        }
        this.isValidElement = true;

        // Always returns false, even when the element is valid; isValidElement is the only result
        // that matters.
        return false;    // disable init
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float progress)
    {
        if (!this.isValidElement)
        {
            return false;
        }

        Element elem = this.activity.elemUsed;
        // Truncated by the int cast: 3 * 0.5 = 1.5 adds 1.
        var newUsury = usuryEvolution * progress;
        if (elem != null)
        {
            elem.SetUsury(elem.GetCurrentUsury() + (int)newUsury, perfectman.PlayerInfo.UsuryTime, false);
        }

        return true;
    }

    protected override void CheckEndActivity(Character perfectman)
    {
        Element elem = this.activity.elemUsed;
        // Ratios are compared on a 0 to 100 scale; a zero evolution never ends the activity.
        if (this.bFinishActivity && this.usuryEvolution > 0 && (elem.GetCurrentUsuryRatio() >= 100))
        {
            perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MAX);
        }
        else if (this.bFinishActivity && this.usuryEvolution < 0 && (elem.GetCurrentUsuryRatio() <= 0))
        {
            perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MIN);
        }
    }

    /// <summary>
    /// Send consequence informations to Web Server
    /// </summary>
    /// <param name="fromId">id of the base which create the consequence (activity, element, ...)</param>
    /// <param name="consequenceId">order of the consequence in the list</param>
    /// <param name="progress">time left in consequence (if 0, no time -> final consequence of the base)</param>
    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        Element elem = this.activity.elemUsed;
        if (elem != null)
        {
            ConsequenceSetItemUsury consequenceSetItemUsury = new ConsequenceSetItemUsury(
                m_consequenceCategory,
                fromId,
                consequenceId,
                (int)progress,
                elem.GetCurrentUsury());

            ActionLoggerManager.instance.AddAction(consequenceSetItemUsury);
        }
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string ends = (this.bFinishActivity) ? "1" : "0";

        string strParams = this.usuryEvolution.ToString() 
                            + ";" + this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + ";" + ends;
        return strParams;
    }



}
