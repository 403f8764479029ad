/// <summary>
/// Consequence : play a sound effect (param: sound key of the SoundManager).
/// </summary>
public class PlaySoundConsequenceModel : ConsequenceModel
{
	/// <summary>
	/// Sound key from the first parameter, trimmed; it stays empty until SpecificInitParams runs.
	/// </summary>
	private string m_soundKey = string.Empty;

	public PlaySoundConsequenceModel()
		: base(CONSEQUENCE_TYPE.PLAY_SOUND, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "play sound " + m_soundKey;
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		// Only the first parameter is read, and a blank or whitespace-only key makes the init
		// fail.
		m_soundKey = _strParamsList[0].Trim();
		return m_soundKey != string.Empty;
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		// Without a SoundManager the consequence counts as not applied; otherwise it reports
		// success whatever PlaySFX does with the key.
		if (SoundManager.Instance == null)
			return false;
		SoundManager.Instance.PlaySFX(m_soundKey);
		return true;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequencePlaySound(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}

	public override string GetStringParams()
	{
		return m_soundKey;
	}
}
