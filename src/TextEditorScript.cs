using MelviFen.Unity;

/// <summary>
/// Looks up a text id in a given language through the game's text table (UTextManager), which serves the
/// current language; another language is served by switching the table to it for the lookup and back.
/// Returns an empty string for an empty id.
/// </summary>
public class TextEditorScript
{
	protected static TextEditorScript m_instance;

	public static TextEditorScript Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new TextEditorScript();
			}
			return m_instance;
		}
	}

	public string GetTextByLanguage(string textId, Const.LANGUAGE language)
	{
		if (string.IsNullOrEmpty(textId))
		{
			return string.Empty;
		}

		if (language == Const.CURRENT_LANG)
		{
			return UTextManager.GetText(textId);
		}

		UTextManager.SetLanguage(Const.languagesDiminutif[(int)language]);
		string text = UTextManager.GetText(textId);
		UTextManager.SetLanguage(Const.languagesDiminutif[(int)Const.CURRENT_LANG]);
		return text;
	}
}
