using UnityEngine;

/// <summary>
/// Consequence : Change gauge
/// </summary>
public class ShapeConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Stored as an int in saves, so the enum order must stay stable.
    /// </summary>
    CharacterConstants.SHAPE_TYPE shapeType;
    /// <summary>
    /// Despite the export text "to N%", this is passed to EvolveShape as a change, scaled by
    /// percent.
    /// </summary>
    int shapeRatio;
    
    public ShapeConsequenceModel()
        : base(CONSEQUENCE_TYPE.SHAPE, 2)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "set PM " + shapeType.ToString() + " to " + shapeRatio +"%";
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        shapeType = (CharacterConstants.SHAPE_TYPE)int.Parse(_strParamsList[0]);
        shapeRatio = int.Parse(_strParamsList[1]);
        return true;
    }

    /// <summary>
    /// Apply the consequence
    /// </summary>
    /// <param name="perfectman">PM reference</param>
    /// <returns>true if something has changed, false otherwise</returns>
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        // Halves round to the even value: 3 * 0.5 = 1.5 gives 2.
        perfectman.PlayerInfo.EvolveShape(shapeType, Mathf.RoundToInt(shapeRatio * percent), false);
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
        ActionLoggerManager.instance.AddAction(new ConsequenceShape(m_consequenceCategory,
                                                                        fromId,
                                                                        consequenceId,
                                                                        (int)progress,
                                                                        (int)Main.Instance.Player.shapeType,
                                                                        (int)Main.Instance.Player.ShapeValue));
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams = ((int)shapeType).ToString()
                            + ";" + shapeRatio.ToString();
        return strParams;
    }
}
