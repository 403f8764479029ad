using UnityEngine;

/// <summary>
/// Consequence : Change dirt level
/// </summary>
public class DirtConsequenceModel : ConsequenceModel
{
    private int dirtEvolution;
    /// <summary>
    /// Only dirty-capable items are valid; apply does not check this flag.
    /// </summary>
    private bool isValidElement;

    public DirtConsequenceModel()
        : base(CONSEQUENCE_TYPE.DIRT, 2)
    {

    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "dirt " + this.GetItemInfo();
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

        return "?";
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        dirtEvolution = int.Parse(_strParamsList[0]);
        this.m_frequency = float.Parse(_strParamsList[1], System.Globalization.CultureInfo.InvariantCulture);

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
        // Items that cannot get dirty leave the consequence inactive.
        if (elem.itemModel.dirty == false)
        {
            return false;    // only for dirtys items
        }
        this.isValidElement = true;

        // Always returns false; isValidElement is the only result.
        return false;    // disable init
    }

    protected override void CheckEndActivity(Character perfectman)
    {
        Element elem = this.activity.elemUsed;
        // Dirt is bounded from 0 to 100: cleaning stops at 0 and soiling at 100.
        if (this.dirtEvolution < 0 && elem!=null && elem.GetCurrentDirt() <=0)
        {
            perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MIN);
        }
        else if (this.dirtEvolution > 0 && elem!=null && elem.GetCurrentDirt() >= 100)
        {
            perfectman.activityController.FinishActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_LIMIT_MAX);
        }
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        Element elem = activity.elemUsed;

        if (elem != null) 
            elem.SetDirt(elem.GetCurrentDirt() + Mathf.RoundToInt(dirtEvolution * percent), Main.Instance.DirtTime);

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
        Element elem = activity.elemUsed;

        if (elem != null)
        {
            ConsequenceSetItemDirt consequenceSetItemDirt = new ConsequenceSetItemDirt(
                m_consequenceCategory,
                fromId,
                consequenceId,
                (int)progress,
                elem.ElemModel.lastValueDirt);

            ActionLoggerManager.instance.AddAction(consequenceSetItemDirt);
        }
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams = this.dirtEvolution.ToString() + ";" + this.m_frequency.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return strParams;
    }
}
