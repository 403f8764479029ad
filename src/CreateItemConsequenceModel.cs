/*
 * Marks the attached activity as producing an item of the configured quality and, for most product
 * types, builds the ElementModel that is handed to the activity controller as the product.
 * SpecificInitParams reads the quality, and SpecificApplyConsequence builds the element and sets
 * its quality cap. SendConsequenceToWS then logs that element with the product id, so it reads the
 * activity's product model when it runs.
 */
using UnityEngine;

public class CreateItemConsequenceModel : ConsequenceModel
{
    /// <summary>
    /// Quality read from the single parameter; it stays 100 until parameters are loaded.
    /// </summary>
    private uint m_itemQualityToCreate = 100;
    private ElementModel elem;

    public CreateItemConsequenceModel()
        : base(CONSEQUENCE_TYPE.CREATE_ITEM, 1)
    {
        
    }

    /// <summary>
    /// Infos for debug in excel export
    /// </summary>
    /// <returns></returns>
    public override string GetInfosForExportExcel()
    {
        return "create " + elem.ToString();
    }

    /// <summary>
    /// Specific parameters initialization (depends on consequence's type)
    /// </summary>
    /// <param name="_strParamsList">strParamsList</param>
    /// <returns>true if parameters are loaded</returns>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        
        m_itemQualityToCreate = uint.Parse(_strParamsList[0]);
        
        return true;
    }

    ///<inheritdoc />
    protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
    {
        bool bChangeIt = false;
        // Without an activity or a product model, nothing is built and the method returns false.
        if (activity != null && activity.productModelToCreateForResult != null)
        {
            if (activity.productModelToCreateForResult != null &&
                activity.productModelToCreateForResult.itemTypeId != 201u && 
                activity.productModelToCreateForResult.itemTypeId != 200u &&
                activity.productModelToCreateForResult.itemTypeId != 202u)
            {
                elem = new ElementModel(activity.productModelToCreateForResult,
                                        Element.DEFAULT_POS,
                                        "front1",
                                        0, ElementModel.ElemState.NORMAL);

                uint elemQualityMax = m_itemQualityToCreate;

                if(activity.skill > 0)
                {
                    // Only a positive skill value is used, and it is shifted down by one to index
                    // SKILLS, so 3 maps to index 2.
                    GDConst.SKILLS skillID = (GDConst.SKILLS)((int)activity.skill - 1);
                    int skillStage = perfectman.PlayerInfo.getSkillStage(skillID);

                    if (skillStage >= GDModel.instance.StageForQualityMin[(int)skillID])
                    {
                        // Once the player's stage in that skill reaches its threshold, the cap is
                        // raised to at least QualityMinAfterStage. With a configured 40 and a
                        // minimum of 60 the cap becomes 60, while 80 stays 80.
                        elemQualityMax = System.Math.Max(elemQualityMax, GDModel.instance.QualityMinAfterStage);
                    }
                }

                elem.SetQualityMax(elemQualityMax);

                perfectman.activityController.m_productElemModel = elem;
            }

            // These two lines run for every product type, including the three type ids that skip
            // element creation above.
            activity.isProduct = true;
            activity.itemQualityToCreate = m_itemQualityToCreate;

            bChangeIt = true;      
        }
        return bChangeIt;
    }

    protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
    {
        ConsequenceCreateItemLog log = new ConsequenceCreateItemLog(
            m_consequenceCategory,
            fromId,
            consequenceId,
            (int)progress,
            this.elem,
            (int)activity.productModelToCreateForResult.id,
            (int)m_itemQualityToCreate);

        ActionLoggerManager.instance.AddAction(log);    
    }

    /// <summary>
    /// Create an array (for saving) with all needed params as a string
    /// </summary>
    /// <returns>array of strings</returns>
    public override string GetStringParams()
    {
        string strParams = this.m_itemQualityToCreate.ToString();
        return strParams;
    }
}
