/*
 * Logs an eat consequence together with a snapshot of the player's gauges and shape. When a player
 * exists, the constructor reads five gauge values and timers plus the shape percent and shape
 * time. It also raises object-use and corpulence objective events. Serialize writes the shared
 * header and then a "gauges" list: one entry per gauge, followed by one extra entry for the shape.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsequenceEat : ActionLog {
    private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
    private uint _fromId;
    private int _indiceConsequence;
    private int _progress;

    private uint _foodInstanceId;

    /// <summary>
    /// Indexed by gauge number, 0 to 4, which is cast to GDConst.GAUGES when read.
    /// </summary>
    private int[] gaugeValues;
    private float[] gaugeTime;

    private int indexShape;
    private int shapeTime;
    private int shapePercent;

    public ConsequenceEat(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress, ElementModel foodElemModel) {
        _from = from;
        _fromId = fromId;
        _indiceConsequence = indiceConsequence;
        _progress = progress;
        // foodElemModel is dereferenced here and is also passed to the object-use event below.
        _foodInstanceId = foodElemModel.id;

        if (Main.Instance.Player != null) {
            int nbGauges = 5;
            gaugeValues = new int[nbGauges];
            gaugeTime = new float[nbGauges];

            for (int i = 0; i < nbGauges; i++) {
                gaugeValues[i] = Main.Instance.Player.GetGauge((GDConst.GAUGES)i);
                gaugeTime[i] = Main.Instance.Player.GetGaugeTimer((GDConst.GAUGES)i);
            }

            // The cast truncates, so a shape value of 42.9 is stored as 42.
            shapePercent = (int)Main.Instance.Player.ShapeValue;
            // Rounds down, so a ratio of 3.7 becomes 3.
            shapeTime = Mathf.FloorToInt(Main.Instance.Player.m_lastTimeRatio);
        } else {
            Debug.LogError("Player null when tying GaugeLog");
        }

        AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.OBJECT_USE, foodElemModel));
        AddObjectivesInfoList(MissionsManager.Instance.ManageObjectiveEvent(MissionsConstants.Objectif.CORPULENCE));
    }

    public override void Serialize(JSONOutStream outStream) {
        outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_EAT)
            .Content("from", (int)_from)
            .Content("from_id", (int)_fromId)
            .Content("consequence_pos", _indiceConsequence)
            .Content("progress", _progress)
            .Content("foodInstanceId", _foodInstanceId)
            .List("gauges");

        int i = 0;
        foreach (int value in gaugeValues) {
            outStream.Start(string.Empty);
            outStream.Content("type", i);
            outStream.Content("value", value);
            // gaugeTime shares its index with gaugeValues, so entry i pairs the value and timer of
            // the same gauge.
            outStream.Content("time", gaugeTime[i]);
            i++;
            outStream.End();
        }

        // After the loop i equals the gauge count, so the shape entry gets type 5, one past the
        // last gauge.
        outStream.Start(string.Empty);
        outStream.Content("type", i);
        outStream.Content("value", shapePercent);
        outStream.Content("time", shapeTime);
        // Read from the player at serialization time, unlike the other shape values captured in
        // the constructor.
        outStream.Content("extra", (int)Main.Instance.Player.shapeType);
        outStream.End();

        // Closes the "gauges" list.
        outStream.End();
    }

    /// <summary>
    /// Maps orientation names to numbers. Any other name falls back to 0, the same as BACK1.
    /// </summary>
    private int GetOrientationValue(string orientation) {
        if (orientation == "FRONT1")
            return 3;
        else if (orientation == "FRONT2")
            return 2;
        else if (orientation == "BACK1")
            return 0;
        else if (orientation == "BACK2")
            return 1;
        else
            return 0;
    }
}
