/*
 * Watches one popup rule and starts a scenario once the rule's menu has been dismissed enough
 * times within a time window. OnPopupDestroy records the game time of each dismissal without
 * validation and forgets them all on a validation. Update drops timestamps older than the interval
 * and picks a weighted random scenario from the rule's list when the count is reached. It then
 * keeps trying to start that scenario through ScenarioManager until this succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ScenarioPopupLauncher
{
    /// Param to run this instance
    ScenarioPopupRuleModel m_popupRule;

    /// Saved show time for this popup
    Queue<float> showTimeQueue = new Queue<float>();
    /// <summary>
    /// Chosen scenario id not yet started, or -1; it survives between Update calls so a refused
    /// start is retried.
    /// </summary>
    int m_scenarioIDToStart = -1;

    //#### Methods ####
    public ScenarioPopupLauncher(ScenarioPopupRuleModel popupRule)
    {
        m_popupRule = popupRule;
    }

    public void OnPopupDestroy(GUIManager.GUI_ELEM_TYPE menuType, bool isValidate)
    {
        if (m_popupRule == null)
            return;

        if (menuType == m_popupRule.menu)
        {
            if (isValidate)
            {
                showTimeQueue.Clear();
            }
            else
            {
                showTimeQueue.Enqueue(Main.Instance.gameTime);
            }
        }
    }

    public void Update()
    {
        if (m_popupRule == null || Main.Instance.isGamePaused || Main.Instance.IsFriendPlace)
            return;

        // update showing time list
        bool isGoodPopupShowTime = false;
        // Oldest times sit at the front. Example with interval 60: dismissals at 10, 40 and 65 all
        // count at time 65, but at time 75 the one at 10 is 65 seconds old and is dropped.
        while (!isGoodPopupShowTime)
        {
            if (showTimeQueue.Count > 0)
            {
                float showTime = showTimeQueue.Peek();
                float displayPopupSecond = Main.Instance.gameTime - showTime;
                if (displayPopupSecond > m_popupRule.displaysInterval)
                {
                    // remove old popup display
                    showTimeQueue.Dequeue();
                }
                else
                {
                    // end loop
                    isGoodPopupShowTime = true;
                }
            }
            else
            {
                // end loop
                isGoodPopupShowTime = true;
            }
        }
        // A displaysCount below 1 disables triggering. With a count of 3, the third recent
        // dismissal triggers a pick and empties the queue.
        if (showTimeQueue.Count >= m_popupRule.displaysCount && m_popupRule.displaysCount >= 1)
        {
            showTimeQueue.Clear();
            // use random to select scenario from stacked popups
            if (m_popupRule.scenarioIDList != null && m_popupRule.scenarioIDList.Count > 0)
            {
                int randScenarioIDIndex = ScenarioModel.GetRndIndex(m_popupRule.scenarioIDList);
                if (randScenarioIDIndex >= 0)
                {
                    m_scenarioIDToStart = (int)m_popupRule.scenarioIDList[randScenarioIDIndex];
                }
            }
        }
        // try start pre-chosen scenario
        if (m_scenarioIDToStart >= 0 && ScenarioManager.instance.StartScenario((uint)m_scenarioIDToStart, m_popupRule.id))
        {
            m_scenarioIDToStart = -1;
        }
    }
}
