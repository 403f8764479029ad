using UnityEngine;

/// <summary>
/// Consequence : open a dialog popup (mission and scenario steps). The single parameter is the
/// popup name (popup_dialog, popup_chalkboard, popup_flyer, popup_apearence, popup_name); the
/// popup's own "PopupDialogParams" child node is read by the popup class into m_extraParams.
/// </summary>
public class OpenPopupConsequenceModel : ConsequenceModel
{
	private string m_popupName = string.Empty;

	/// <summary>Parameters of the popup, of the PopupDialogParams type of the popup class.</summary>
	public object m_extraParams = null;

	public OpenPopupConsequenceModel()
		: base(CONSEQUENCE_TYPE.OPEN_POPUP, 1)
	{
	}

	public override string GetInfosForExportExcel()
	{
		return "open popup " + m_popupName;
	}

	protected override bool SpecificInitParams(string[] _strParamsList)
	{
		m_popupName = _strParamsList[0].Trim();
		return m_popupName != string.Empty;
	}

	/// <summary>Reads the params, then lets the popup class read its own extra node.</summary>
	public override void DeserializeParam(XMLNode consequenceNode)
	{
		base.DeserializeParam(consequenceNode);
		switch (m_popupName)
		{
		case PopupConstants.POPUP_DIALOG:
			PopupDialog.DeserializeParam(consequenceNode, this);
			break;
		case PopupConstants.POPUP_CHALKBOARD:
			PopupChalkboard.DeserializeParam(consequenceNode, this);
			break;
		case PopupConstants.POPUP_FLYER:
			PopupFlyer.DeserializeParam(consequenceNode, this);
			break;
		case PopupConstants.POPUP_APPEARANCE:
			PopupAppearance.DeserializeParam(consequenceNode, this);
			break;
		case PopupConstants.POPUP_NAME:
			PopupName.DeserializeParam(consequenceNode, this);
			break;
		}
	}

	protected override bool SpecificApplyConsequence(Character perfectman, float percent = 1f)
	{
		if (PopupManager.instance == null || m_popupName == string.Empty)
			return false;

		PopupBase popup = null;
		switch (m_popupName)
		{
		case PopupConstants.POPUP_APPEARANCE:
			if (!(m_extraParams is PopupAppearance.PopupDialogParams))
				m_extraParams = PopupAppearance.PopupDialogParams.GetDefault();
			popup = PopupManager.instance.OpenPopup(m_popupName, m_extraParams, perfectman, true);
			break;
		case PopupConstants.POPUP_NAME:
			if (!(m_extraParams is PopupName.PopupDialogParams))
				m_extraParams = PopupName.PopupDialogParams.GetDefault();
			popup = PopupManager.instance.OpenPopup(m_popupName, m_extraParams, perfectman.PlayerInfo);
			break;
		default:
			if (m_extraParams == null)
			{
				Log.Error("OpenPopupConsequenceModel : no PopupDialogParams for " + m_popupName);
				return false;
			}
			popup = PopupManager.instance.OpenPopup(m_popupName, m_extraParams);
			break;
		}
		return popup != null;
	}

	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceOpenPopup(m_consequenceCategory, fromId, consequenceId, (int)progress));
	}

	public override string GetStringParams()
	{
		return m_popupName;
	}
}
