/*
 * Ends the tutorial: it resets the time gauges to now, runs the missions' day change, clears the
 * AI-disabled and tutorial states, records the resulting state bits and reports that the tutorial
 * is finished. It takes no parameters.
 */
using UnityEngine;

public class StopTutorialConsequenceModel : ConsequenceModel
{
	private string TitleKey;
	private int bitSet;

	public StopTutorialConsequenceModel () : base (CONSEQUENCE_TYPE.STOP_TUTO, 0)
	{
	}

	public override string GetInfosForExportExcel ()
	{
		return "stop tutorial";
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		perfectman.PlayerInfo.InitAllTimeGaugesToCurrentTime();
		MissionsManager.Instance.OnChangeDay();
		perfectman.PlayerInfo.SetState(PMState.TYPE.IADISABLE, false);
		perfectman.PlayerInfo.SetState(PMState.TYPE.TUTORIAL, false);
		// Read after both states are cleared, so the web-service log carries the post-tutorial
		// bits along with the current usury and dirt times.
		bitSet = perfectman.PlayerInfo.GetBitStatesData();
		AppsFlyerUtil.trackTutorialFinished();
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceStopTuto(m_consequenceCategory, fromId, consequenceId, (int)progress, bitSet, Main.Instance.UsuryTime, Main.Instance.DirtTime));
	}
	
	// Called to initialize the model with its params
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		return true;
	}
}
