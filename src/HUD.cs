/*
 * Creates a header and a footer component, each on its own new GameObject, and passes HUD requests
 * on to one or the other. The constructor gives both components the parent transform and player
 * model, and only then calls Main.Instance.CheckCleanButton. Gain pop-up positions come from the
 * header for money, XP, energy and love points, and from the footer for any other gain type. Most
 * footer-only calls do nothing when the footer is null, but Freeze, the footer state calls,
 * MallBtn and ShowPerfectManWish use it without a check.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD
{

	protected HUDHeader	 		_hudHeader;
	protected HUDFooter2 		_hudFooter;
    public HUD(Transform parent, PlayerModel playerModel)
    {
		// Both GameObjects are created without a parent; the parent transform reaches each
		// component only through SetParam.
		GameObject HeaderGo = new GameObject();
		GameObject FooterGo = new GameObject();
		
		_hudHeader = HeaderGo.AddComponent<HUDHeader>();
		_hudFooter = FooterGo.AddComponent<HUDFooter2>();
        // The footer receives its parameters before the header.
        _hudFooter.SetParam(parent, playerModel);
		_hudHeader.SetParam(parent, playerModel);
		// This runs only after both components have had SetParam called on them.
		Main.Instance.CheckCleanButton();
	}
	
	public HUDFooter2 hudFooter { get { return _hudFooter; }}
	
    public void Init()
    {
        _hudHeader.Init();
    }
		
	public void SetPlayer(PlayerModel player)
    {
        if (_hudFooter != null) _hudFooter.SetPlayer(player);
    }
	
    public void RefreshFriend()
    {
		if(_hudFooter != null)
		{
        	_hudFooter.RefreshFriend();
		}
    }
	
	/// <summary>
	/// Both switch branches overwrite ret, so the header default is never what gets returned.
	/// </summary>
	public Vector3 GetPosPop(CharacterConstants.TYPE_GAINS type)
	{
		Vector3 ret = HUDHeader.HEADER_POSITION;
		
		switch (type)
		{
			case CharacterConstants.TYPE_GAINS.MONEY:
			case CharacterConstants.TYPE_GAINS.XP:
			case CharacterConstants.TYPE_GAINS.ENERGY:
			case CharacterConstants.TYPE_GAINS.LOVE_POINTS:
			{
				ret = _hudHeader.GetPosPop(type);
				break;
			}
			// Any TYPE_GAINS value other than the four above goes to the footer.
			default:
			{
				ret = _hudFooter.GetPosPop(type);
				break;
			}
		}
		return ret;
	}
	
    public void UpdateFullScreen()
    {
        _hudHeader.UpdateFullScreen();
        _hudFooter.UpdateScreen();
    }

    public void UpdateHud()
    {
        if (_hudHeader != null)
        {
            _hudHeader.UpdateHeader();
        }

        if (_hudFooter != null)
        {
            _hudFooter.UpdateFooter();
        }
    }

    /// <summary>
    /// The love animation lives on the header, but the call is skipped when the footer is null.
    /// </summary>
    public void EnableLoveAnim(bool bEnable)
    {
        if (_hudFooter != null)
        {
            if (bEnable)
            {
                _hudHeader.StartLoveAnim();
            }
            else
            {
                _hudHeader.StopLoveAnim();
            }
        }
    }

    public void SetFooterState(HUDFooter2.FooterState state, object param = null)
    {
        _hudFooter.SetState(state, param);
    }

    public HUDFooter2.FooterState GetFooterState()
    {
        return _hudFooter.GetState();
    }

    /// <summary>
    /// The order is the same in both directions: footer first, then header.
    /// </summary>
    public void Freeze(bool freeze = true)
    {
		if(freeze)
		{
        	_hudFooter.Freeze();
			_hudHeader.Freeze();
		}
		else
		{
			_hudFooter.UnFreeze();
			_hudHeader.UnFreeze();
		}

    }
	
    public void ShowPause(bool bShow = true)
    {
        _hudHeader.ShowPause(bShow);
    }
	
	public GameObject MallBtn { get { return _hudFooter.MallBtn;}}
	
	public void UpdateGUIMission()
	{
		_hudHeader.UpdateGUIMission();
	}
	
	/// <summary>
	/// Only the first entry of toUpdate is shown; an empty list does nothing.
	/// </summary>
	public void UpdateAchievement(List<MissionPlayerInfo> toUpdate)
    {
		if (toUpdate.Count > 0)
		{
			_hudHeader.NotifyAchievement(toUpdate[0]);
		}
    }
	
	/// <summary>
	/// The footer only gets the flag, while the header also gets the visited player, which is null
	/// unless the caller passes one.
	/// </summary>
	public void VisitFriend(bool state, PlayerModel playerVisited = null)
	{
		if(_hudFooter != null)
		{
			_hudFooter.FooterVisitFriend(state);
		}
		
		if(_hudHeader != null)
		{
			_hudHeader.HeaderVisitFriend(state,playerVisited);   
		}
	}
	
	public void HideDisasterButton()
	{
		if (_hudFooter != null)
			_hudFooter.HideDisasterButton();
	}
	
	public void ShowDisasterButton(DisasterModel.RESCUE_TYPE type, int cost)
	{
		if (_hudFooter != null)
			_hudFooter.ShowDisasterButton(type, cost);
	}
	
	public void HideCleanButton()
	{
		if (_hudFooter != null)
			_hudFooter.HideCleanButton();		
	}
	
	public void ShowCleanButton()
	{
		if (_hudFooter != null)
			_hudFooter.ShowCleanButton();
	}
	
	public void HideShopButton()
	{
		if (_hudFooter != null)
			_hudFooter.HideShopButton();		
	}
	
	public void ShowShopButton()
	{
		if (_hudFooter != null)
			_hudFooter.ShowShopButton();
	}
	
	public void HideFriendsButton()
	{
		if (_hudFooter != null)
			_hudFooter.HideFriendsButton();		
	}
	
	public void ShowFriendsButton()
	{
		if (_hudFooter != null)
			_hudFooter.ShowFriendsButton();
	}
	
	public void UpdatePictureUrl(string idAsk, string url)
	{
		if (_hudFooter != null)
			_hudFooter.UpdatePictureUrl(idAsk, url);
	}
	
	public void UpdateInfoPlayer(string idAsk, string name)
	{
		if (_hudFooter != null)
			_hudFooter.UpdateInfoPlayer(idAsk, name);
	}
	
	public void OnInviteFriend(string _friendIdPlatform)
    {
		if (_hudFooter != null)
        	_hudFooter.OnInviteFriend(_friendIdPlatform);
    }

	/// <summary>
	/// The ItemModel and ElementModel overloads both call the footer directly, with no null check.
	/// </summary>
	public void ShowPerfectManWish(ItemModel modelToShow, bool _fromMission = false)
	{
		_hudFooter.ShowPerfectManWish(modelToShow, _fromMission);	
	}

	public void ShowPerfectManWish(ElementModel modelToShow, bool _fromMission = false)
	{
		_hudFooter.ShowPerfectManWish(modelToShow, _fromMission);	
	}
}
