/*
 * Builds and drives one row of the mailbox popup from a MailInfo. SetPopupMailBox must run before
 * any row is built: it stores the shared popup, whose guiType the constructor uses to wire the
 * button callbacks, and it creates the shared love-box placeholder. The constructor finds the row
 * button and, except for missions, the checkbox, picks the background by mail type and writes the
 * sender label, level and message through UpdateMailInfo. LoadPreviewOnTheFly creates the item
 * previews and the avatar later, DestroyPanelMail frees them, and a tap on the row goes back to
 * the popup through OnOpenPanelMail.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using MelviFen.Unity;

public class PanelMail
{
	const string LAYER_XP_TXT = "layer_mc_txt_nbr_xp_buddy";
	const string LAYER_XP_ICON = "layer_xp_icon";
	
	const string BUTTON_CHECKBOX = "btn_checkbox";
	const string BUTTON_PANEL = "btn_mailbox_message";
	const string LAYER_CHECKBOX = "layer_btn_chekbox";
	const string LAYER_PROTOTYPE = "layer_messages";

	const string TXT_MESSAGE = "mc_txt_mailbox";

    const float DECAL_Z_ELEM = 2790;

    const string MC_MAIL_ELEM = "holder_item";
    const string LAYER_MAIL_DEFAULT_PICTURE = "layer_default";
	
	const string LAYER_PANEL_BG_NORMAL = "layer_grph_bg_normal";
	const string LAYER_PANEL_BG_MISSION = "layer_grph_bg_mission";
	const string LAYER_PANEL_BG_REQUEST = "layer_grph_bg_request";
	
	const string MC_TXT_SENDER_NAME = "mc_txt_from_name";
	const string MC_TXT_SENDER_LEVEL = "txt_nbr_xp_buddy";
    const string MC_SENDER_SNAPSHOT = "buddy_avatar";
    /// <summary>
    /// Passed to AvatarDesc when the sender is a player.
    /// </summary>
    const float SNAPSHOT_SIZE = 35;

	/// <summary>
	/// Static and shared by every row; set by SetPopupMailBox.
	/// </summary>
	private static PopupMailBox m_PopupMailBox;
	/// <summary>
	/// Shown in place of an unopened love box's contents; it is built once and reused by every row.
	/// </summary>
	private static ElementModel m_defaultElementModelLoveBox;

    MelviFen.Unity.UMovieClipBase m_mc;
	
	// Clip find by tag referenced by function
	GUIButton m_buttonMailPanel;
	GUIButton m_buttonCheckbox;
	
	
	//Item Info
	MailInfo m_mailInfo;
	/// <summary>
	/// One full 3D element per item holder, only for items that qualify in DisplayMailElementModel.
	/// </summary>
	List<Element> m_elemPreviewList;
    /// <summary>
    /// One preview per item holder, freed by FreePreviews.
    /// </summary>
    List<ObjectPreview> m_itemPreviewList;
    List<GameObject> m_GObjSenderSnapshotList;

    // Sender snapshot texture
    private Texture2D m_senderSnapShotTexture;

	//--------------------------------------------------------------


    public PanelMail(MailInfo _mailInfo, MelviFen.Unity.UMovieClipBase _mc)
    {
		m_mc = _mc;
		m_mailInfo = _mailInfo;

		//Mail Panel Button
        UMovieClipBase temp;
        // The cast assumes the row clip is a UMovieClip; any other clip type throws
        // InvalidCastException here.
        UMovieClip mc = (UMovieClip)m_mc;
        temp = mc.FindByTag(BUTTON_PANEL);
		// The background, text and preview steps below all go through m_buttonMailPanel, so they
		// rely on this tag being found.
		if(temp != null)
		{
			m_buttonMailPanel = temp.GetComponent<GUIButton>();
			// Reads m_PopupMailBox.guiType, so SetPopupMailBox must have run before any row is
			// built.
			m_buttonMailPanel.SetCallBack(m_PopupMailBox.guiType, OnBtnUp, null, null, null, null, null);
			m_buttonMailPanel.PosCollider = new Vector3(20,0,0);
		}

		//Mail CheckBox Button
		if(m_mailInfo.type == MailInfo.TYPE.MISSION)
		{
			Utils.SetClipLayerVisible(mc, LAYER_CHECKBOX, false);
		}
		else
		{	           
            temp = mc.FindByTag(BUTTON_CHECKBOX);
		    if(temp != null)
		    {
			    m_buttonCheckbox = temp.GetComponent<GUIButton>();
				m_buttonCheckbox.SetCallBack(m_PopupMailBox.guiType, OnBtnCheckbox, null, null, null, null, null);
			    
			    // Togglable, so each tap flips the state that IsSelected reads.
			    m_buttonCheckbox.togglable = true;
		    }
        }

		//Enable/Disable Panel Background according to Type
		((UMovieClipLayer)m_buttonMailPanel.GetMovieClip().GetLayer(LAYER_PANEL_BG_NORMAL)).Visible = (_mailInfo.type == MailInfo.TYPE.ENERGY || _mailInfo.type == MailInfo.TYPE.GIFT || _mailInfo.type == MailInfo.TYPE.BACKOFFICE_GIFT);
		((UMovieClipLayer)m_buttonMailPanel.GetMovieClip().GetLayer(LAYER_PANEL_BG_MISSION)).Visible = (_mailInfo.type == MailInfo.TYPE.MISSION);
		((UMovieClipLayer)m_buttonMailPanel.GetMovieClip().GetLayer(LAYER_PANEL_BG_REQUEST)).Visible = (_mailInfo.type == MailInfo.TYPE.INVITE_ENERGY || _mailInfo.type == MailInfo.TYPE.INVITE_GIFT);
		
        // Only text is set here; the heavier previews and avatar wait for LoadPreviewOnTheFly.
        UpdateMailInfo();
	}
	
	
	/// <summary>
	/// Item 1265 is looked up on every call, but the placeholder is built only on the first call;
	/// later calls only replace the popup.
	/// </summary>
	public static void SetPopupMailBox(PopupMailBox _PopupMailBox)
	{
        m_PopupMailBox = _PopupMailBox;

        ItemModel itemModel = ItemModel.GetItemModel(1265u);
        if (m_defaultElementModelLoveBox == null)
        {
            m_defaultElementModelLoveBox = new ElementModel(0, itemModel, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
        }
	}
	
	public static GameObject GetPanelGameObject()
	{	
		return m_PopupMailBox.gameObject;
	}
	
	public static void InitBarPrototype(MelviFen.Unity.UMovieClipBase _mc)
	{       
		// Into the template's layer, which the popup hides: the prototype neither shows nor takes a tap,
		// and every row cloned from it is shown or hidden by SetVisible.
		_mc.transform.parent = m_PopupMailBox.guiMovieClip.GetLayer(LAYER_PROTOTYPE).transform;
	}

    /// <summary>
    /// Order matters: the row is hidden and its previews freed while m_mc is still set. Afterwards
    /// m_mc is null, so SetVisible, IsVisible and SetPosition can no longer be used on this row.
    /// </summary>
    public void DestroyPanelMail()
    {
        SetVisible(false);
        FreePreviews();

        // free temp snapshots
        if (m_GObjSenderSnapshotList != null)
        {
            for (int i = 0; i < m_GObjSenderSnapshotList.Count; i++)
            {
                GameObject.Destroy(m_GObjSenderSnapshotList[i]);
            }
        }

        // DestroyImmediate with allowDestroyingAssets set to true removes the texture at once, not
        // at the end of the frame.
        UnityEngine.Object.DestroyImmediate(m_senderSnapShotTexture, true);

        m_buttonMailPanel = null;
        m_mc = null;
    }

    /// <summary>
    /// The lists are cleared but kept, so a second call finds them empty and does nothing.
    /// </summary>
    private void FreePreviews()
    {
        if (m_elemPreviewList != null)
        {
            for (int i = 0; i < m_elemPreviewList.Count; i++)
            {
                GameObject.Destroy(m_elemPreviewList[i].gameObject);
            }
            m_elemPreviewList.Clear();
        }

        if (m_itemPreviewList != null)
        {
            for (int i = 0; i < m_itemPreviewList.Count; i++)
            {
                GameObject.Destroy(m_itemPreviewList[i].gameObject);
            }
            m_itemPreviewList.Clear();
        }
    }

	public GUIButton GetGUIButton()
	{
		return m_buttonMailPanel;
	}
	
	public MailInfo GetMailInfo()
	{
		return m_mailInfo;
	}
	
	public void SetVisible(bool _visible)
	{
		m_mc.Visible = _visible;
	}
	
	public bool IsVisible()
	{
		return m_mc.Visible;
	}
	
	public bool IsSelectable()
	{
		return m_buttonCheckbox != null;
	}
	
	public bool IsSelected()
	{
		if(m_buttonCheckbox == null)
		{
            return false;
		}
		return m_buttonCheckbox.IsToggled();
	}
	
	public void Select(bool _state)
	{
		// Uses Unity's object truth test, which is also false for a destroyed component.
		if(m_buttonCheckbox)
		{
			m_buttonCheckbox.SetToggle(_state);
		}
	}
	
	public void SetPosition(Vector3 _pos)
	{
		m_mc.transform.position = _pos;
	}

	//Callbacks Impl -------------------------------------------------------------
	private bool OnBtnUp(object _param)
	{
		m_PopupMailBox.OnOpenPanelMail(this);
		return true;
	}
	
	private bool OnBtnCheckbox(object _param)
	{
		// Nothing else happens on a checkbox tap; selection is read later through IsSelected.
		return true;
	}

	//Mail Info Methods------------------------------------------------------------
	private void UpdateMailInfo()
	{
		// The label becomes "name, date", or just the date when there is no name. A date that is
		// empty or fails to parse leaves only the name.
		string senderLabel = GetSenderName();

        if (!string.IsNullOrEmpty(m_mailInfo.date))
        {
            DateTime dt;
			
			// Little hack to use device locale and still c# string
			CultureInfo localeInfo;
			try {
				// Device locales use '_', which .NET rejects, so "fr_FR" becomes "fr-FR". A name
				// .NET does not know throws and falls back to the invariant culture.
				localeInfo = new System.Globalization.CultureInfo(LocaleHelper.GetLocale().Replace('_', '-'));
			}
			catch(Exception) {
				localeInfo = System.Globalization.CultureInfo.InvariantCulture;
			}

            // The stored format is a fixed "yyMMdd" (two-digit year, month, day), so it is parsed
            // with the invariant culture. Only the display uses the device locale, as a short date
            // ("d").
            if (DateTime.TryParseExact(m_mailInfo.date, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                if (!string.IsNullOrEmpty(senderLabel))
                {
                    senderLabel += ", ";
                }
                senderLabel += dt.ToString("d", localeInfo);
            }
		}

		//Sender
		SetTxtSenderName(senderLabel);
		SetTxtSenderLevel(GetSenderLevel());
		EnableLevelInfo(IsSenderLevel());

		//Message
        SetTxtMailMessage(GetMailMessage());
  	}

    /// <summary>
    /// Can run more than once: DisplayMailElementModel frees the earlier previews before creating
    /// new ones.
    /// </summary>
    public void LoadPreviewOnTheFly()
    {
        // Not instanciate at loadMail for performance purpose
        DisplayMailElementModel(GetMailElementModel());
        DisplaySenderSnapShot();
    }

	private void SetTxtSenderName(string _senderName)
	{
        Utils.SetClipText(m_buttonMailPanel.GetMovieClip(), MC_TXT_SENDER_NAME, _senderName, Utils.TextFlag.None);
	}
	
	private void SetTxtMailMessage(string _mailMessage)
	{
        Utils.SetClipText(m_buttonMailPanel.GetMovieClip(), TXT_MESSAGE, _mailMessage, Utils.TextFlag.Autofit);
	}
	
	private void EnableLevelInfo(bool _enable)
	{
        UMovieClip buttonMC = m_buttonMailPanel.GetMovieClip();
        Utils.SetClipLayerVisible(buttonMC, LAYER_XP_ICON, _enable);
        Utils.SetClipLayerVisible(buttonMC, LAYER_XP_TXT, _enable);

        // Besides hiding the layers, each level text clip's text children, including inactive
        // ones, are switched directly.
        UMovieClipBase[] levelTxtClip = buttonMC.FindAllByTag(MC_TXT_SENDER_LEVEL);
        if (levelTxtClip != null)
        {
            foreach (UMovieClipBase mcBase in levelTxtClip)
            {
                if (mcBase == null) continue;

                UMovieClipText[] textArray = mcBase.GetComponentsInChildren<UMovieClipText>(true);
                if (textArray != null)
                {
                    foreach (UMovieClipText text in textArray)
                    {
                        if (text != null)
                        {
                            text.Visible = _enable;
                        }
                    }
                }
            }
        }
    }
	
	private void SetTxtSenderLevel(int _SenderLevel)
	{
		if(m_buttonMailPanel == null)
		{
			Debug.LogError("PanelGUIButton is null "+_SenderLevel);
			return;
		}
		
	    UMovieClip clipBtn = m_buttonMailPanel.GetMovieClip();
	    if(clipBtn == null)
	    {
	        Debug.LogError("clip PanelGUIButton is null");
	        return;
	    }
        
        UMovieClipBase[] temp = clipBtn.FindAllByTag(MC_TXT_SENDER_LEVEL);

		string strLevelSender = string.Empty;
		// A level of 0 or less, which includes the case with no sender model, leaves the text
		// empty.
		if(_SenderLevel>0)
		{
			strLevelSender = _SenderLevel.ToString();
		}

		Utils.SetTabClipText(temp, strLevelSender);
	}
	
	/// <summary>
	/// Controls whether the level icon and text are shown; false when there is no sender player.
	/// </summary>
	public bool IsSenderLevel()
	{
		bool bret = false;
		if(m_mailInfo.senderPlayerModel != null)
		{
			bret = m_mailInfo.senderPlayerModel.HavePerfectManGame();
		}
		return bret;
	}
	
	public int GetSenderLevel()
	{
		int senderLevel = 0;
		if(m_mailInfo.senderPlayerModel != null)
		{
			senderLevel = m_mailInfo.senderPlayerModel.level;
		}
        
        return senderLevel;
    }

	public void OnFacebookUpdatePlayerInfo(string _idAsk, string _name)
	{
		// Only the row whose sender has a matching platform id takes the name and rebuilds its
		// label.
		if(m_mailInfo.senderPlayerModel != null && m_mailInfo.senderPlayerModel.idPlateform == _idAsk)
		{
			m_mailInfo.senderPlayerModel.facebookName = _name;
			UpdateMailInfo();
			SetTxtSenderLevel(GetSenderLevel());
		}
	}
	
	/// <summary>
	/// Order of choice: IsCapucine uses perfectManName; otherwise a non-empty facebookName;
	/// otherwise a Facebook player triggers a friend-info request and gets an empty name until
	/// OnFacebookUpdatePlayerInfo supplies one. A mail with no sender model uses the non-player
	/// name.
	/// </summary>
	public string GetSenderName()
	{
		string strBack = string.Empty;
		if(m_mailInfo.senderPlayerModel != null)
		{
            if (m_mailInfo.senderPlayerModel.IsCapucine)
            {
				strBack = m_mailInfo.senderPlayerModel.perfectManName;
            }
            else if (m_mailInfo.senderPlayerModel.facebookName != string.Empty)
			{
				strBack = m_mailInfo.senderPlayerModel.facebookName;
			}
			else if(m_mailInfo.senderPlayerModel.plateformType == PlayerModel.PlateformFromType.FACEBOOK)
			{
				FacebookUtilSDK.GetFriendInfo(m_mailInfo.senderPlayerModel.idPlateform);
			}
			else
			{
				strBack = string.Empty;
			}
		}
		else
		{
			strBack = m_mailInfo.senderPnjName;
		}
		return strBack;
	}
	
	/// <summary>
	/// An empty or null message falls back to localized text: item 1234 gets the invite-gift text,
	/// and anything else (including no element) gets the gift text.
	/// </summary>
	public string GetMailMessage()
	{
        string messageBack = m_mailInfo.message;
        if (string.IsNullOrEmpty(messageBack))
		{
			if(m_mailInfo.elemModel != null && m_mailInfo.elemModel.itemModel.id == 1234u)
			{
                messageBack = MelviFen.Unity.UTextManager.GetText("txt_item_invite_gift");
			}
			else
			{
                messageBack = MelviFen.Unity.UTextManager.GetText("txt_item_gift");
			}
		}
		
		return messageBack;
	}
	
	/// <summary>
	/// Returns the real element unless the mail is an unopened love box, which shows the shared
	/// placeholder.
	/// </summary>
	public ElementModel GetMailElementModel()
	{
		if(m_mailInfo.isLoveBox == false || m_mailInfo.isLoveBox && m_mailInfo.isLoveBoxOpened)
		{
			return m_mailInfo.elemModel;
		}
        return m_defaultElementModelLoveBox;
	}
	
	private void DisplayMailElementModel(ElementModel _elemModel)
	{
        // Frees the old previews only when both lists exist, which skips the first call. Fresh
        // lists are made either way.
        if (m_elemPreviewList != null && m_itemPreviewList != null)
        {
            FreePreviews();
        }

        m_elemPreviewList = new List<Element>();
        m_itemPreviewList = new List<ObjectPreview>();

        // With no element, or no row button, the default picture layer is shown instead and both
        // lists stay empty.
        if (_elemModel != null && m_buttonMailPanel != null)
		{
			ShowDefaultElemPicture(false);

            UMovieClipBase[] itemHolders = m_buttonMailPanel.GetMovieClip().FindAllByTag(MC_MAIL_ELEM);
            if (itemHolders != null)
            {
                for (int i = 0; i < itemHolders.Length; i++)
                {
                    UMovieClipBase itemHolder = itemHolders[i];
                 

                    // Every layer in the holder is hidden so the preview replaces the holder's own
                    // art.
                    UMovieClipLayer[] temp = itemHolder.gameObject.GetComponentsInChildren<UMovieClipLayer>(true);
                    if (temp != null)
                    {
                        for (int j = 0; j < temp.Length; j++)
                        {
                            temp[j].Visible = false;
                        }
                    }

                    Vector3 pos = itemHolder.transform.position;
                    pos.z = DECAL_Z_ELEM;
                    // The preview is created with size 40 on layer 18, then placed under the
                    // holder at its local origin.
                    ObjectPreview preview = ObjectFactory.instance.createObjectPreview(_elemModel, itemHolder.gameObject, true, 40 /* size */, 18);
		            if(preview != null)
		            {
                        m_itemPreviewList.Add(preview);
			            preview.transform.parent = itemHolder.transform;
                        preview.transform.localPosition = Vector3.zero;
			            Utils.SetLayerRecursively(preview.gameObject, 18);
		            }

                    // Show the item directly without preview
                    if (!_elemModel.itemModel.IsCloth() && !_elemModel.itemModel.IsFood() && _elemModel.itemModel.itemTypeId != 400u)
                    {
                        Element elem = ObjectFactory.instance.createObject(_elemModel, itemHolder.gameObject.transform, true);
		                if(elem != null)
		                {
                            m_elemPreviewList.Add(elem);
			                elem.LoadOrUnloadAsset(true);
                            pos.z--;
			                elem.transform.parent = itemHolder.transform;
			                elem.transform.localScale = Vector3.one;
			                elem.transform.localPosition = Vector3.zero;
			                elem.SetVisible(preview == null); // Hide the item's model if preview has found
			                elem.SetLayerObject(18);
		                }
                    }
                }
            }
            else
            {
                Log.Error("PanelMail::DisplayMailElementModel() - itemHolder == null", 8);
            }
		}
		else
		{
	        ShowDefaultElemPicture(true);
		}
	}
	
	/// <summary>
	/// A player sender gets an avatar built from its model at SNAPSHOT_SIZE. Otherwise a non-empty
	/// non-player vignette is used, and with neither no avatar is made.
	/// </summary>
	private void DisplaySenderSnapShot()
	{
        if (m_mailInfo.senderPlayerModel != null)
        {
            AvatarHelper.createAvatar(m_buttonMailPanel.GetMovieClip(), new AvatarDesc(m_mailInfo.senderPlayerModel, SNAPSHOT_SIZE, true));
        }
        else if (m_mailInfo.senderPnjVignette != string.Empty)
        {
            AvatarHelper.createAvatar(m_buttonMailPanel.GetMovieClip(), new AvatarDesc(m_mailInfo.senderPnjVignette, true));
        }
	}
	
	private void ShowDefaultElemPicture(bool _enable)
	{
		if(m_buttonMailPanel == null)
		{
			Debug.LogError("Button is null for EnbaleXPInfo "+_enable);
			return;
		}
		
        UMovieClip clip = m_buttonMailPanel.GetMovieClip();
        if (clip == null)
        {
            Debug.LogError("clipBtn is null");
            return;
        }
        // A missing default-picture layer is ignored, not logged.
        UMovieClipLayer defaultPictureLayer = m_buttonMailPanel.GetMovieClip().GetLayer(LAYER_MAIL_DEFAULT_PICTURE);
		if(defaultPictureLayer != null)
		{
			defaultPictureLayer.Visible = _enable;
		}
	}
}
