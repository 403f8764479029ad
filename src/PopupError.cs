/*
 * Shows an error message in an immediate-mode GUI window drawn over the game rather than from a
 * loaded asset, so InitPopupError marks the popup ready itself. When Main.Instance exists, the
 * message is prefixed with debug data: player id, name, data version and current game time. When a
 * batch id is given and the player has the GD force flag outside production, extra buttons open
 * back-office pages for that player and batch in a browser window. ClosePopup runs the caller's
 * callback before the base close.
 */
using UnityEngine;

public class PopupError : PopupBase {

	private const int WIDTH = 500;
	private const int HEIGHT = 300;

	private string m_errorMessage;
	private string m_errorButton;
    private System.Action m_CallBackClose;
	private int m_batchId;
	
	private Rect m_windowsRect;
	private GUIStyle m_guiStyle;
	private Vector2 m_position;
	
	public PopupError():base(GUIManager.GUI_ELEM_TYPE.NONE) {
		_typePopup = "popup_error";
	}

    public void InitPopupError(Transform parent, string errorButton, string errorMessage, System.Action callBackClose, int batchId = -1) {
		transform.parent = parent;
		m_errorMessage = errorMessage;
		m_errorButton = errorButton;
        m_CallBackClose = callBackClose;
		m_batchId = batchId;

		m_position = Vector2.zero;
		// Centres a 500 by 300 window; on a 1280 by 720 screen it starts at (390, 210).
		m_windowsRect = new Rect(Screen.width/2 - WIDTH/2, Screen.height/2 - HEIGHT/2, WIDTH, HEIGHT);
		m_guiStyle = new GUIStyle();	
		m_guiStyle.normal.textColor = Color.blue;
		
		if(Main.Instance != null){
			string debugInfo = string.Empty;
			
			// ActualTime is taken as seconds and scaled to 100-nanosecond ticks, then offset from
			// Const.EPOCH: 60 becomes 600,000,000 ticks, one minute after EPOCH.
			long ticks = ((long)Main.Instance.ActualTime) * (long)System.Math.Pow(10, 7);
			System.DateTime dtFrom = new System.DateTime(ticks  + Const.EPOCH.Ticks);
			
			if(Main.Instance.Player != null){
				if(Main.Instance.Player.uniqueIdPlayer != null){
					debugInfo = debugInfo + "Id player : " + Main.Instance.Player.uniqueIdPlayer + " ";
				}
				if(Main.Instance.Player.perfectManName != null){
					debugInfo = debugInfo + "Name : " + Main.Instance.Player.perfectManName + " ";
				}
				debugInfo = debugInfo + "Client : C1.1.4 MetaDataVersion : " + Const.META_DATA_VERSION + "\n";
				debugInfo = debugInfo + "Data : " + dtFrom.ToLocalTime().ToString() +"\n";
			}
			
			m_errorMessage = debugInfo + m_errorMessage;
		}
		
		// There is no asset to load, so the popup is marked ready here.
		m_bPopupAssetReady = true;	
	}
	
	protected override void InitPopup(){
	    
	}
	
	private void OnGUI(){
		if (m_visible){
			// GUI.Window returns the moved rectangle, so storing it keeps the window where the
			// user drags it; the window id is fixed at 2.
			m_windowsRect = GUI.Window (2, m_windowsRect, ViewAddPlane, "Error");
		}
	}
	
	protected void ViewAddPlane(int windowsId){
		m_position = GUILayout.BeginScrollView(m_position, m_guiStyle);
		GUILayout.TextArea(m_errorMessage, GUILayout.MinHeight (225f));
		GUILayout.EndScrollView();
	
		// An empty button label shows no close button, leaving the popup to be closed by code.
		if (m_errorButton != string.Empty && GUILayout.Button(m_errorButton, GUILayout.MinHeight (30f))){
			ClosePopup();
		}
	
		// The back-office buttons need a batch id, a player with IsGDForceEnabled and a non-PROD
		// config; configs other than DEV and PP leave both format strings empty.
		if(m_batchId != -1 && Main.Instance.Player != null && Main.Instance.Player.IsGDForceEnabled())
		{
			Utils.PRODCONFIG prodConfig = Utils.GetProdConfig();
			if(prodConfig != Utils.PRODCONFIG.PROD)
			{
				string urlError = string.Empty;
				string urlSnapShot = string.Empty;
				
				if(prodConfig == Utils.PRODCONFIG.DEV)
				{
					urlError = Const.URL_DEV_BACKOFFICE_ERROR;
					urlSnapShot = Const.URL_DEV_BACKOFFICE_SNAPSHOT;
				}
				else if(prodConfig == Utils.PRODCONFIG.PP)
				{
					urlError = Const.URL_PP_BACKOFFICE_ERROR;
					urlSnapShot = Const.URL_PP_BACKOFFICE_SNAPSHOT;
				}

				if(GUILayout.Button("Goto Backoffice Error", GUILayout.MinHeight (30f)))
				{
					// The format string takes the player id as {0} and the batch id as {1}.
					string matchStrError = string.Format(urlError, Main.Instance.Player.uniqueIdPlayer, m_batchId);
					Log.Print(matchStrError, -1);
					Application.ExternalEval("window.open('" + EscapeJs(matchStrError) +"','Error" + " playerId=" + EscapeJs(Main.Instance.Player.uniqueIdPlayer) + " batchId=" + m_batchId + "')");
				}
				
				if(GUILayout.Button("Goto Backoffice Snapshot", GUILayout.MinHeight (30f)))
				{
					string matchStrSnapshot = string.Format(urlSnapShot, Main.Instance.Player.uniqueIdPlayer, m_batchId);
					Log.Print(matchStrSnapshot, -1);
					Application.ExternalEval("window.open('" + EscapeJs(matchStrSnapshot) +"','Snapshot" + " playerId=" + EscapeJs(Main.Instance.Player.uniqueIdPlayer) + " batchId=" + m_batchId + "')");
				}
			}
		}
	}

	/// <summary>
	/// Backslashes are doubled first, so the backslashes added for quotes and line breaks are not
	/// doubled again; the result can sit inside a single-quoted JavaScript string.
	/// </summary>
	private static string EscapeJs(object value){
		string text = (value == null) ? string.Empty : value.ToString();
		return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}
	
	public override void ClosePopup() {
    	if(m_CallBackClose != null) {
            m_CallBackClose();
		}
		
        base.ClosePopup();
	}

}
