/*
 * Parses one popupRule XML node into the settings a ScenarioPopupLauncher uses. These are the rule
 * id, the menu whose closings are counted, how many closings within what interval trigger a
 * scenario, and the candidate scenario ids. Every attribute is optional and falls back to the
 * constructor defaults.
 */
using UnityEngine;
using System.Collections.Generic;


public class ScenarioPopupRuleModel
{
    public const string TAG_NODE = "popupRule";
    const string TAG_ID = "id";
    const string TAG_MENU = "menu";
    const string TAG_COUNT = "count";
    const string TAG_INTERVAL = "interval";
    const string TAG_SCENARIO_IDS = "scenario_ids";

    public int id;
    public GUIManager.GUI_ELEM_TYPE menu;
    public int displaysCount;
    public int displaysInterval;
    public List<uint> scenarioIDList;

    /// <summary>
    /// The defaults are id -1, menu NONE, count 0 (a launcher never triggers with it), interval 0
    /// and an empty id list.
    /// </summary>
    public ScenarioPopupRuleModel()
    {
        this.menu = GUIManager.GUI_ELEM_TYPE.NONE;
        this.id = -1;
        this.displaysCount = 0;
        this.displaysInterval = 0;
        this.scenarioIDList = new List<uint>();
    }

    private static readonly char[] PARAMS_SEPARATOR = new char[] {';'};
    public static ScenarioPopupRuleModel CreateScenarioPopupRule(XMLNode node)
    {
        ScenarioPopupRuleModel result = null;

        // Returns null for a null node or any tag other than popupRule.
        if (node != null && node.tag == TAG_NODE)
        {
            result = new ScenarioPopupRuleModel();
            if (node.attributes.ContainsKey(TAG_ID))
            {
                result.id = int.Parse(node.attributes[TAG_ID]);
            }
            if (node.attributes.ContainsKey(TAG_MENU))
            {
                result.menu = (GUIManager.GUI_ELEM_TYPE)(int.Parse(node.attributes[TAG_MENU]));
            }
            if (node.attributes.ContainsKey(TAG_COUNT))
            {
                result.displaysCount = int.Parse(node.attributes[TAG_COUNT]);
            }
            if (node.attributes.ContainsKey(TAG_INTERVAL))
            {
                result.displaysInterval = int.Parse(node.attributes[TAG_INTERVAL]);
            }
            if (node.attributes.ContainsKey(TAG_SCENARIO_IDS))
            {
                string scenarioIdsData = node.attributes[TAG_SCENARIO_IDS];
                // Ids are split on semicolons and empty pieces are dropped, so "4;;7;" yields 4
                // and 7. A non-numeric piece makes uint.Parse throw.
                string[] scenarioIDStrList = scenarioIdsData.Split(PARAMS_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
                if (scenarioIDStrList != null)
                {
                    foreach (string currentScenarioIDStr in scenarioIDStrList)
                    {
                        result.scenarioIDList.Add(uint.Parse(currentScenarioIDStr));
                    }
                }
            }
        }

        return result;
    }
}
