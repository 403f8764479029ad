/*
 * Base for shop popups that keeps the money and love point counters in sync with the main player.
 * The constructor subscribes to EventUpdateLoveAndCredit, whose handler only sets a flag, and
 * Update redraws the counters on its next call, so several events in a row cost one redraw.
 * InitMoneyInfos wires every "more money" and "more love" button to the credits popup with the
 * matching filter and forces a first draw. The listener is removed both on close and on destroy.
 */
using UnityEngine;
using MelviFen.Unity;

public class PopupShopBase : PopupBase
{
	protected const string BTN_MORE_MONEY = "btn_more_money";
	protected const string BTN_MORE_LOVE = "btn_more_love";
	protected const string LOVE_TEXT = "txt_nbr_love_points";
	protected const string MONEY_CLIP = "money";
	protected const string MONEY_TEXT = "txt_nbr_money";
	
	/// <summary>
	/// Set by OnUpdateLoveAndCredit and cleared at the end of UpdateMoneyInfos.
	/// </summary>
	protected bool m_isMoneyInfosNeedUpdate = false;
	
	public PopupShopBase(GUIManager.GUI_ELEM_TYPE elemType) : base(elemType)
    {
		EventManager.Instance.AddListener<EventUpdateLoveAndCredit>(OnUpdateLoveAndCredit);
    }
	
	override public void OnDestroy()
	{
		EventManager.Instance.RemoveListener<EventUpdateLoveAndCredit>(OnUpdateLoveAndCredit);
		base.OnDestroy();
	}
	
	override public void ClosePopup()
	{
		EventManager.Instance.RemoveListener<EventUpdateLoveAndCredit>(OnUpdateLoveAndCredit);
		base.ClosePopup();
	}

	public virtual void Update()
	{
		UpdateMoneyInfos();
	}
	
	/// <summary>
	/// Returns null when Main or its player does not exist yet.
	/// </summary>
	public PlayerModel GetMainPlayer()
	{
		PlayerModel model = null;
		if(Main.Instance != null && Main.Instance.Player != null)
		{
			model = Main.Instance.Player;
		}
		
		return model;
	}
	

	protected override void InitPopup()
	{}
	
	protected void InitMoneyInfos()
	{
        if(guiMovieClip == null) //Can happen when the popup is closed too fast.
        {
            return;
        }
        
		// Several buttons can share a tag, and each one gets the callback.
		MelviFen.Unity.UMovieClipBase[] objs = guiMovieClip.FindAllByTag(BTN_MORE_MONEY);
		if(objs != null)
		{
			foreach(MelviFen.Unity.UMovieClipBase b in objs)
			{
				GUIButton btn = b.GetComponent<GUIButton>();
				btn.SetCallBack(guiType, OnNeedMoreMoney);
			}
		}
		
		objs = guiMovieClip.FindAllByTag(BTN_MORE_LOVE);
		if(objs != null)
		{
			foreach(MelviFen.Unity.UMovieClipBase b in objs)
			{
				GUIButton btn = b.GetComponent<GUIButton>();
				btn.SetCallBack(guiType, OnNeedMoreLove);
			}
		}
		
		UpdateMoneyInfos(true);
	}
	
	protected void UpdateMoneyInfos(bool _force = false)
	{
		// _force bypasses the flag, as in the first draw from InitMoneyInfos.
		if(!_force && !m_isMoneyInfosNeedUpdate) return;
        
        if(guiMovieClip == null) //Can happen when the popup is closed too fast.
        {
            return;
        }
        
		// update money/credit
		MelviFen.Unity.UMovieClip mcMoney = guiMovieClip.FindVisibleByTag(MONEY_CLIP) as MelviFen.Unity.UMovieClip;
		if(mcMoney != null)
		{
			Utils.SetWrapAnimationRecursively(mcMoney.gameObject, WrapMode.Once);
			MelviFen.Unity.UMovieClipBase[] objsMoney = mcMoney.FindAllByTag(MONEY_TEXT);
			string money = Main.Instance.Player.Money.ToString();
			if(objsMoney != null)
			{
				foreach(MelviFen.Unity.UMovieClipBase b in objsMoney)
				{
					b.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR, 1.0f);
					MelviFen.Unity.UMovieClipText text = b.GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
					if(text != null)
					{
						text.color = Color.blue;
						text.color = Color.white;
						text.SetText(money);
					}
				}
			}
		}
		
		MelviFen.Unity.UMovieClipBase[] objsLove = guiMovieClip.FindAllByName(LOVE_TEXT);
		string love = Main.Instance.Player.LovePoints.ToString();
		foreach(MelviFen.Unity.UMovieClipBase b in objsLove)
		{
			b.SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR, 1.0f);
			MelviFen.Unity.UMovieClipText textLove = b.GetComponentInChildren<MelviFen.Unity.UMovieClipText>();
			if(textLove != null)
			{
				textLove.SetText(love);
			}
		}
		
		m_isMoneyInfosNeedUpdate = false;
	}
	
	private bool OnNeedMoreMoney(object param)
	{
		PopupManager.instance.OpenPopup("popup_credits", new object[] { Main.Instance.Player,  PopupBuyCredits.FILTER.FILTER_COIN});
		return true;
	}
	
	private bool OnNeedMoreLove(object param)
	{
		PopupManager.instance.OpenPopup("popup_credits", new object[] { Main.Instance.Player,  PopupBuyCredits.FILTER.FILTER_LOVE});
		return true;
	}
	
	/// <summary>
	/// Only events for the main player mark the counters dirty; null events are ignored.
	/// </summary>
	public void OnUpdateLoveAndCredit(EventUpdateLoveAndCredit _eventUpdateLoveAndCredit)
	{
		if(_eventUpdateLoveAndCredit != null
			&& GetMainPlayer() == _eventUpdateLoveAndCredit.GetPlayer())
		{
			m_isMoneyInfosNeedUpdate = true;
		}
	}
}
