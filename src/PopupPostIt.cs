/*
 * Shows a post-it popup for the current scenario when its popup model is of the POSTIT type,
 * filling in the note text, the player's perfect man name and the prices on the accept and refuse
 * buttons. InitPopupPostIt checks the scenario and loads the asset, and InitPopup starts the
 * BEGINNING state, binds the buttons and writes the texts. Each button handler stores a result and
 * calls Close, which plays the ENDING state and starts a timer set to that state's animation
 * length. Update counts the timer down. When it runs out, Update calls the scenario's DoNothing,
 * Refuse or Accept and then closes the popup, so the scenario gets the result only after the
 * closing animation.
 */
using UnityEngine;

public class PopupPostIt : PopupBase
{
	private enum POPUP_STATE
	{
		BEGINNING,
		ENDING
	}

	protected const string			POPUP_NAME		= "PostIt";
	private static readonly string[] POPUP_STATE_NAME = { "beginning", "ending" };

	// Button in SWF
	private const string BTN_CLOSE = "btn_close";
	private const string BTN_ACCEPT = "btn_outing";
	private const string BTN_REFUSE = "btn_noouting";

	// Layer in SWF
	private const string LAYER_BTN_CLOSE = "layer_btn_close";
	private const string LAYER_BTN_ACCEPT = "layer_btn_outing";
	private const string LAYER_BTN_REFUSE = "layer_btn_noouting";
	private const string LAYER_BTN_SEARCH = "layer_btn_search_pm";

	// text tag in the SWF
	private const string TXT_NOTE = "mc_txt_note_popup";
	private const string TXT_NAME = "layer_txt_pm_name";
	protected static readonly string LAYER_MOOD_MORE = "layer_mood_more";
	protected static readonly string LAYER_MOOD_LESS = "layer_mood_less";
	protected static readonly string LAYER_ENERGY = "layer_energy";
	protected static readonly string LAYER_HUNGRY = "layer_hungry";
	protected static readonly string LAYER_LOVE = "layer_love_point";
	protected static readonly string LAYER_MONEY = "layer_coin";
	/// <summary>
	/// Every icon a price can show; SetPrice makes at most one of them visible and hides the rest.
	/// </summary>
	protected static readonly string[] LAYER_GAIN = { LAYER_MONEY, LAYER_LOVE, LAYER_MOOD_LESS, LAYER_MOOD_MORE, LAYER_ENERGY, LAYER_HUNGRY };

	bool _toSendOnClose = false;
	private Scenario _scenario = null;
	private ScenarioPopupModel _scenarioPopup = null;
	/// <summary>
	/// Update reads this only when the close timer runs out, so a click during the ending animation
	/// replaces the result of an earlier click.
	/// </summary>
	private Scenario.RESULT_TYPE _resultType = Scenario.RESULT_TYPE.DO_NOTHING;
	private bool _isClosing = false;
	/// <summary>
	/// Seconds left of the ENDING animation, counted down in Update.
	/// </summary>
	private float _closeTimer = 0;

	public PopupPostIt() : base(GUIManager.GUI_ELEM_TYPE.POPUP_POSTIT) { }

	public void InitPopupPostIt(Transform parent)
	{
		_typePopup = "popup_postit";

		// POPUP_POSTIT
		this.gameObject.name = POPUP_NAME;

		// initialisation : position
		this.gameObject.transform.parent = parent;
		this.gameObject.transform.localPosition = Vector3.zero;

		string path = "INTERFACE_POPUP_EVENT_mc_note_popup";

		_scenario = ScenarioManager.instance.currentScenario;
		// A missing scenario, model or popup, or a popup of another type, closes the popup at once
		// without loading any asset.
		if(_scenario == null || _scenario.model == null || _scenario.model.scenarioPopup == null || _scenario.model.scenarioPopup.popupType != ScenarioPopupModel.POPUP_TYPE.POSTIT)
		{
			ClosePopup();
			return;
		}

		_scenarioPopup = _scenario.model.scenarioPopup;

		// dialog popup is added (view in BOTTOM Layout)
		LoadPopupAsset("popup_event/", path);
	}

	public override void OnDestroy()
	{
		guiMovieClip = null;
		base.OnDestroy();
	}

	#region "Notify"

	protected override void InitPopup()
	{
		Utils.SetLayerRecursively(this.gameObject, 11);
		Utils.SetWrapAnimationRecursively(this.gameObject, WrapMode.Once);
		SetPopupState(POPUP_STATE.BEGINNING);
		_toSendOnClose = false;

		// Init button
		InitButton();

		SetTexts();
	}

	private void SetTexts()
	{
		if(_scenarioPopup != null)
		{
			// Every text under every note clip gets the same popup text; this step is skipped when
			// no popup model was stored.
			MelviFen.Unity.UMovieClipBase[] textClips = guiMovieClip.FindAllByTag(TXT_NOTE);
			if(textClips != null)
			{
				foreach(MelviFen.Unity.UMovieClipBase textClip in textClips)
				{
					MelviFen.Unity.UMovieClipText[] txts = textClip.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
					if(txts != null)
					{
						foreach(MelviFen.Unity.UMovieClipText txt in txts)
						{
							if(txt != null)
							{
								txt.SetText(_scenarioPopup.texte);
							}
						}
					}
				}
			}
		}

		// The player's name is written only into the beginning state's clip.
		MelviFen.Unity.UMovieClipLayer textLayer = (guiMovieClip.FindByTag("mc_note_popup_beginning") as MelviFen.Unity.UMovieClip).GetLayer(TXT_NAME);
		if(textLayer != null)
		{
			MelviFen.Unity.UMovieClipText[] txts = textLayer.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
			if(txts != null)
			{
				foreach(MelviFen.Unity.UMovieClipText txt in txts)
				{
					if(txt != null)
					{
						txt.SetText(Main.Instance.GetScenePlayer().perfectManName);
					}
				}
			}
		}
	}

	/// <summary>
	/// Init button
	/// </summary>
	protected void InitButton()
	{
		GUIButton[] btns = graphicView.GetComponentsInChildren<GUIButton>(true);

		// State 0 is BEGINNING; its clip holds the accept, refuse and search layers, whose
		// visibility is set from the model flags.
		GameObject gameObjectState = Utils.GetGameObjectMCStateInt(guiMovieClip, 0);
		MelviFen.Unity.UMovieClip stateClip = null;

		if(gameObjectState != null)
		{
			stateClip = gameObjectState.GetComponentInChildren<MelviFen.Unity.UMovieClip>();
		}

		if(_scenarioPopup != null && stateClip != null)
		{
			stateClip.GetLayer(LAYER_BTN_ACCEPT).Visible = _scenarioPopup.isAcceptButton;
			stateClip.GetLayer(LAYER_BTN_REFUSE).Visible = _scenarioPopup.isRefuseButton;
			stateClip.GetLayer(LAYER_BTN_SEARCH).Visible = false;
		}

		foreach(GUIButton btn in btns)
		{
			btn.rootMovieClip = guiMovieClip;

			// A button whose name matches no case gets no callback; the accept and refuse names
			// are also used as tags in the state clip to find where their price goes.
			switch(btn.buttonName)
			{
				case BTN_CLOSE:
					btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnClosePopup), null, null, null, null, null);
					break;

				case BTN_ACCEPT:
					if(stateClip != null)
					{
						SetPrice(stateClip.FindByTag(BTN_ACCEPT) as MelviFen.Unity.UMovieClip, _scenarioPopup.acceptPrice, _scenarioPopup.acceptPriceType);
					}
					btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnAccept), null, null, null, null, null);
					break;

				case BTN_REFUSE:
					if(stateClip != null)
					{
						SetPrice(stateClip.FindByTag(BTN_REFUSE) as MelviFen.Unity.UMovieClip, _scenarioPopup.refusePrice, _scenarioPopup.refusePriceType);
					}
					btn.SetCallBack(guiType, new CallBackBtnMethod(OnBtnRefuse), null, null, null, null, null);
					break;
			}
		}
	}

	private bool OnBtnClosePopup(object obj)
	{
		// A plain close makes Update call DoNothing on the scenario.
		_resultType = Scenario.RESULT_TYPE.DO_NOTHING;
		_toSendOnClose = false;
		Close();
		return true;
	}

	private bool OnBtnRefuse(object obj)
	{
		_toSendOnClose = true;
		_resultType = Scenario.RESULT_TYPE.REFUSE;
		Close();
		//Open fin
		SetPopupState(POPUP_STATE.ENDING);
		return true;
	}

	private bool OnBtnAccept(object obj)
	{
		_toSendOnClose = true;
		_resultType = Scenario.RESULT_TYPE.ACCEPT;
		Close();
		return true;
	}

	private void SetPrice(MelviFen.Unity.UMovieClip clip, int price, ScenarioPopupModel.PRICE_TYPE priceType)
	{
		if(clip == null)
		{
			return;
		}

		MelviFen.Unity.UMovieClipBase[] mcs = clip.FindAllByTag("mc_txt_nbr_gain");

		foreach(MelviFen.Unity.UMovieClipBase mc in mcs)
		{
			MelviFen.Unity.UMovieClipText[] txts = mc.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
			// Only the first text of each number clip gets the outline.
			txts[0].SetOutlineText(true, Const.DEFAULT_TEXT_OUTLINE_COLOR);
			foreach(MelviFen.Unity.UMovieClipText txt in txts)
			{
				if(txt != null)
				{
					// A zero price hides the number instead of showing 0.
					if(price != 0)
					{
						txt.SetText(price.ToString());
					}
					else
					{
						txt.Visible = false;
					}
				}
			}
		}

		string layer = string.Empty;
		// With a zero price, or a price type not listed below, layer stays empty and the loop
		// after the switch hides every gain icon.
		if(price != 0)
		{
			switch(priceType)
			{
				case ScenarioPopupModel.PRICE_TYPE.ENERGY:
					layer = LAYER_ENERGY;
					break;
				case ScenarioPopupModel.PRICE_TYPE.MONEY:
					layer = LAYER_MONEY;
					break;
				case ScenarioPopupModel.PRICE_TYPE.HUNGRY:
					layer = LAYER_HUNGRY;
					break;
				case ScenarioPopupModel.PRICE_TYPE.LOVE:
					layer = LAYER_LOVE;
					break;
				case ScenarioPopupModel.PRICE_TYPE.HAPINESS:
					// For example, HAPINESS at -5 shows layer_mood_less and at 5 shows
					// layer_mood_more; a zero price never reaches this switch.
					if(price < 0)
					{
						layer = LAYER_MOOD_LESS;
					}
					else
					{
						layer = LAYER_MOOD_MORE;
					}
					break;
			}
		}

		foreach(string gainLayer in LAYER_GAIN)
		{
			bool visible = false;
			if(gainLayer == layer)
			{
				visible = true;
			}

			// Clips are matched by name, not tag, and every clip with that name is set.
			MelviFen.Unity.UMovieClipBase[] mcsGainVisible = clip.FindAllByName(gainLayer);
			foreach(MelviFen.Unity.UMovieClipBase mc in mcsGainVisible)
			{
				mc.Visible = visible;
			}
		}
	}

	private void SetPopupState(POPUP_STATE popState)
	{
		// The enum order gives the state index: BEGINNING is 0 and ENDING is 1. Stop and Rewind
		// before Play restart the animation from its first frame, even if that state is already
		// playing.
		guiMovieClip.SetState((int)popState);
		guiMovieClip.Stop();
		guiMovieClip.Rewind();
		guiMovieClip.Play();
	}

	private void Close()
	{
		// Because of this guard, a second click while closing does not restart the animation or
		// reset the timer.
		if(!_isClosing)
		{
			_isClosing = true;
			SetPopupState(POPUP_STATE.ENDING);
			// State 1 is ENDING, so the timer lasts as long as the animation just started; for
			// example, a 0.8 s animation ends the popup after about 48 frames at 60 fps.
			_closeTimer = Utils.GetMCStateAnimationTimeInt(guiMovieClip, 1);
		}
	}
	#endregion

	#region "MONOBEHAVIOUR"

	void Update()
	{
		if(_isClosing)
		{
			_closeTimer -= Time.deltaTime;
			if(_closeTimer <= 0)
			{
				// The flag is cleared first so the result is sent only once.
				_isClosing = false;
				// Without a scenario the popup still closes, but no result is sent.
				if(_scenario != null)
				{
					if(_resultType == Scenario.RESULT_TYPE.DO_NOTHING)
					{
						_scenario.DoNothing();
					}
					else if(_resultType == Scenario.RESULT_TYPE.REFUSE)
					{
						_scenario.Refuse();
					}
					else if(_resultType == Scenario.RESULT_TYPE.ACCEPT)
					{
						_scenario.Accept();
					}
				}
				ClosePopup();
			}
		}
	}

	#endregion

}
