/*
 * Describes the dialog shown for a scenario: its kind, which buttons appear, the price type and
 * amount for accept and refuse, and localised text. The constructor is protected, so instances
 * come from the CreatePopupModel factories. The XML one reads a popup node and hands the choice of
 * instance to the type-based one.
 */
using UnityEngine;


public class ScenarioPopupModel
{
    public enum POPUP_TYPE
    {
        OBJECT = 0,
        POSTIT = 1
    }

    /// <summary>
    /// Order matches descriptionPriceType, and values are read from XML as ints.
    /// </summary>
    public enum PRICE_TYPE
    {
        MONEY = 0,
        LOVE,
        HAPINESS,
        ENERGY,
        HUNGRY
    }

    public static string[] descriptionPopupType = new string[]
    {
        "Objet",              // POPUP_TYPE.OBJECT,
        "Post-It",           // POPUP_TYPE.POSTIT,
    };

    public static string[] descriptionPriceType = new string[]
    {
        "Argent",              //PRICE_TYPE.MONEY=0
        "Amour",               //PRICE_TYPE.LOVE
        "Bonheur",
        "Energy",
        "Faim",               //PRICE_TYPE.HUNGRY
    };

    public POPUP_TYPE popupType;

    public string textKey = string.Empty;
    public string texte = "";

    public bool isCloseButton = true;
    public bool isAcceptButton = true;
    public bool isRefuseButton = true;

    public PRICE_TYPE acceptPriceType = PRICE_TYPE.MONEY;
    public PRICE_TYPE refusePriceType = PRICE_TYPE.MONEY;

    public int acceptPrice = 0;
    public int refusePrice = 0;

    protected ScenarioPopupModel(POPUP_TYPE popType)
    {
        popupType = popType;
    }

    /// <summary>
    /// Returns null for a null node, a missing popupType or a type other than OBJECT and POSTIT.
    /// After that, every listed attribute must parse as an integer; any value above 0 shows a
    /// button, so 0 or a negative value hides it.
    /// </summary>
    public static ScenarioPopupModel CreatePopupModel(XMLNode node)
    {
        ScenarioPopupModel result = null;
        if (node != null && node.attributes.ContainsKey("popupType"))
        {
            POPUP_TYPE popUpType = (POPUP_TYPE)(int.Parse(node.attributes["popupType"]));
            result = CreatePopupModel(popUpType);
            if (result != null)
            {
                result.isCloseButton = int.Parse(node.attributes["isCloseButton"]) > 0 ? true : false;
                result.isAcceptButton = int.Parse(node.attributes["isAcceptButton"]) > 0 ? true : false;
                result.isRefuseButton = int.Parse(node.attributes["isRefuseButton"]) > 0 ? true : false;

                result.acceptPriceType = (PRICE_TYPE)(int.Parse(node.attributes["acceptPriceType"]));
                result.refusePriceType = (PRICE_TYPE)(int.Parse(node.attributes["refusePriceType"]));

                result.acceptPrice = int.Parse(node.attributes["acceptPrice"]);
                result.refusePrice = int.Parse(node.attributes["refusePrice"]);

                // Both lookups use the same helper with the text child and lang attribute; texte
                // passes the current language code and textKey passes the literal key.
                result.texte = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
                result.textKey = Utils.GetXMLNodeContentAttributeKey(node, "text", "lang", "key");
            }
        }
        return result;
    }

    /// <summary>
    /// Both known types produce a plain ScenarioPopupModel that differs only in popupType, and any
    /// other value cast into the enum yields null.
    /// </summary>
    public static ScenarioPopupModel CreatePopupModel(POPUP_TYPE newType = POPUP_TYPE.OBJECT)
    {
        ScenarioPopupModel result = null;

        if (newType == POPUP_TYPE.OBJECT)
        {
            result = new ScenarioPopupModel(newType);
        }
        else if (newType == POPUP_TYPE.POSTIT)
        {
            result = new ScenarioPopupModel(newType);
        }

        return result;
    }
}
