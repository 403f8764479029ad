/*
 * Sends a reset request to "game/resetgdplayer/". Building it clears the action logger, flags the
 * application as closing and opens the service-error popup, and either reply then resynchronises
 * the game.
 */
using UnityEngine;

public class WSRequestDropPlayer : WSRequestModel
{
	private string m_mail;
	private string m_message;

	public WSRequestDropPlayer() : base("game/resetgdplayer/", string.Empty, null, true)
	{
		ActionLoggerManager.instance.ClearAll();
		ActionLoggerManager.instance.isApplicationClosing = true;
		PopupManager.instance.OpenPopup("popup_service_error", new object[0]);
	}

	public override void ReceiveResult(string result)
	{
		Main.Instance.ResynchGame();
		base.ReceiveResult(result);
	}

	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		// The error path resynchronises exactly like the success path, before the base handler
		// runs.
		Main.Instance.ResynchGame();
		base.ReceiveError(errorType, errorCode, result);
	}
}
