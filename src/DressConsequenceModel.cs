using System.Collections.Generic;

/// <summary>
/// Consequence : Wear or not the clothes
/// </summary>
public class DressConsequenceModel : ConsequenceModel
{
    private bool _dressed;
    private uint _clothID;
    /// <summary>
    /// Never read or written in the shown code.
    /// </summary>
    private bool _done;

    public DressConsequenceModel()
        : base(CONSEQUENCE_TYPE.DRESS, 2)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return (this._dressed ? "D" : "Und") + "ress PM with cloth #" + this._clothID;
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // Any non-zero value means dress; 0 means undress.
        this._dressed = int.Parse(_strParamsList[0]) == 0 ? false : true;
        this._clothID = uint.Parse(_strParamsList[1]);

        return true;
    }

    /// <summary>
    /// Apply the dress consequence
    /// </summary>
    /// <param name="perfectman">PM reference</param>
    /// <returns>true if something has changed, false otherwise</returns>
    protected override bool SpecificApplyConsequence(Character perfectman, float percent)
    {
        // Undressing does nothing when the character is already undressed.
        if (!_dressed && perfectman.IsDressed())
        {
            perfectman.RemoveAllClothes(false);
        }
        else if (_dressed)
        {
            ClothSetInfosActivityParam clothSetParam = null;
            if (activity != null)
            {
                clothSetParam = (ClothSetInfosActivityParam)activity.GetParamType(ActivityConsequenceParam.TYPE.CLOTHSET_INFO);
            }

            // A clothes-set parameter on the activity takes priority over the cloth id.
            if (clothSetParam != null)
            {
                perfectman.WearClothesSetsByCode(clothSetParam.clothesSetsHashCode);
                perfectman.PlayerInfo.LearnCurrentClothesSets();
            }
            else if (_clothID <= 0)
            {
                GDConst.GET_DRESSED_RESULT result = GDConst.GET_DRESSED_RESULT.SUCCESS;
                if (perfectman.activityController.currentActivity.activityResult.resultType == ActivityModel.RESULT_TYPE.FAILURE)
                {
                    result = GDConst.GET_DRESSED_RESULT.FAIL;
                }
                // The activity may be null; only store the result when one is attached.
                var isNewClothesSets = perfectman.GetDressed(result);
                if (activity != null)
                {
                    activity.isNewClothesSets = isNewClothesSets;
                }
            }
            else
            {
                ElementModel clothElem = perfectman.PlayerInfo.GetWardrobeClothbyItemId(_clothID);
                perfectman.WearElem(clothElem, false);
            }
        }

        return true;
    }

    /// <summary>
    /// Set specific params on deserialisation / excel import
    /// </summary>
    /// <param name="param">param to set</param>
    public override void SetSpecificExteriorParam(object param)
    {
        // The object must be a boxed uint, or the unboxing cast throws.
        this._clothID = (uint)param;
    }

    /// <summary>
    /// Send consequence informations to Web Server
    /// </summary>
    /// <param name="fromId">id of the base which create the consequence (activity, element, ...)</param>
    /// <param name="consequenceId">order of the consequence in the list</param>
    /// <param name="progress">time left in consequence (if 0, no time -> final consequence of the base)</param>
    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        Dictionary<uint, uint> sendedCurrentClothesSets =
                                Main.Instance.Player.currentClothesSets;

        // Passed by ref, so the logger gets the player's live dictionary instead of a copy.
        ActionLoggerManager.instance.AddAction(new ConsequenceDress(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        ref sendedCurrentClothesSets));

    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string ends = (this._dressed) ? "1" : "0";

        string strParams = ends
                            + ";" + this._clothID.ToString()
                            ;
        return strParams;
    }
}
