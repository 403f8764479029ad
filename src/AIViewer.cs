/*
 * Draws a debug overlay for one game character: a draggable Unity IMGUI window, shown only while
 * the player's GD force mode is on, plus a few fixed buttons at the screen's corners. Start caches
 * the sibling AIController, ActivityController and Character components and copies current money,
 * XP, level and love points into edit fields. OnGUI draws the corner buttons and calls View for
 * the window body each GUI event. Typed values stay in private fields until a Force button copies
 * them into PlayerInfo, usually with an ActionLoggerManager log entry. The static instance and
 * mouse-over flag let other code ask through isMouseOver whether the pointer is over this UI.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AIViewer : MonoBehaviour
{
	protected const string LABEL_SETTINGS_SEPARATION = "--------------------------------------------";
	protected const int WINDOW_WIDTH = 300;
	protected const int WINDOW_HEIGHT = 500;

	/// <summary>
	/// Set in Start and cleared in OnDestroy, so isMouseOver returns false once no viewer exists.
	/// </summary>
	public static AIViewer instance = null;

	/// <summary>
	/// Components on the same GameObject, fetched once in Start; every GUI method dereferences them
	/// without null checks, so the object must carry all three.
	/// </summary>
	private AIController aiController;
	private ActivityController activityController;
	private Character character;

	/// <summary>
	/// Window position and size, reassigned from GUI.Window each event so a drag persists; Start
	/// sets it to the right edge, WINDOW_WIDTH wide and the full screen height.
	/// </summary>
	private Rect windowRect;
	private GUIStyle resultStyle;
	/// <summary>
	/// Static, so it is shared by all viewers; Start resets it to the top.
	/// </summary>
	private static Vector2 scrollPosition;

	// values used to save gauge settings, without modifying actual player gauge until the button is pushed
	private int[] gaugeValues = new int [5];
	/// <summary>
	/// Indexed by casting a GDConst.GAUGES value to int, so the length 5 matches the gauge loop in
	/// View; entries start at zero, not at the player's values.
	/// </summary>
	private int[] gaugeMaxValues = new int [5];

	// values used to save skills settings, without modifying actual player skills until the button is pushed
	private int[] skillValues = new int [8];

	/// <summary>
	/// Edit buffers for the Force buttons; Start copies credits, xp, level and lovePoints from
	/// PlayerInfo so the text fields open on current values.
	/// </summary>
	private int credits;
	private int xp;
	private int level;
	private int lovePoints;
	private int behaviorID;

	private int indexActivity = 0;
	private bool activityRequirement = false;

	/// <summary>
	/// Values typed for the day, usury and dirt Force buttons; View keeps each at 1 or more after
	/// parsing.
	/// </summary>
	private int forceDay = 1;
	private int ForceUsury = 1;
	private int ForceDirt = 1;

	// mouse over window
	private static bool m_isMouseOver = false;

	/// <summary>
	/// Seconds left before the "Confirm Reset" button turns back into "Reset player"; used only
	/// while confirmReset is true.
	/// </summary>
	private float confirmResetTimer = 0f;
	private bool confirmReset = false;

	/// <summary>
	/// Runs once before the first GUI pass; the component lookups must succeed here because OnGUI
	/// and View use them every event.
	/// </summary>
	private void Start ()
	{
		JSCommunication.disableHoneyTracks();
		instance = this;

		scrollPosition = Vector2.zero;
		this.aiController = base.gameObject.GetComponent<AIController> ();
		this.activityController = base.gameObject.GetComponent<ActivityController> ();
		this.character = base.gameObject.GetComponent<Character> ();

		// Screen size is read once here, so a later resolution change does not move the window.
		this.windowRect = new Rect (Screen.width - WINDOW_WIDTH, 0, WINDOW_WIDTH, Screen.height);

		this.resultStyle = new GUIStyle ();
		this.resultStyle.normal.textColor = Color.blue;

		this.credits = this.character.PlayerInfo.Money;
		this.xp = this.character.PlayerInfo.xp;
		this.level = this.character.PlayerInfo.level;
		this.lovePoints = this.character.PlayerInfo.LovePoints;
	}

	/// <summary>
	/// Unity calls this several times per frame, once per GUI event, so every button check and the
	/// mouse-over reset happen per event, not per frame.
	/// </summary>
	private void OnGUI()
	{
		// Cleared on each event and set again only by a button press here, so the flag marks a
		// click in the current event rather than a sticky state.
		m_isMouseOver = false;

		if (Main.Instance.Player.IsGDForceEnabled())
		{
			// 567 is the fixed window ID that IMGUI uses to track this window; View draws its
			// contents.
			this.windowRect = GUI.Window(567, this.windowRect, this.View, "AI Viewer (P)");
		}

		Vector3 position = Vector3.zero;
		position.y = 0;
		position.x = 0;

		float buttonOffsetX = 20;
		float buttonOffsetY = 20;
		float buttonHeight = 20;
		float buttonWidth = 100;

		// Missions
		if ( GUIMissionAdd.instance == null )
		{
			// Vertically centred on buttonOffsetY: 20 - 20 / 2 puts the top edge at y = 10.
			Rect buttonRect = new Rect(position.x + buttonOffsetX, position.y + buttonOffsetY - buttonHeight / 2, buttonWidth, buttonHeight);
			if (GUI.Button(buttonRect, "Missions"))
			{
				m_isMouseOver = true;
				// Adding the component makes GUIMissionAdd.instance non-null, which hides this
				// button until that panel goes away.
				gameObject.AddComponent<GUIMissionAdd>();
			}
		}

		// Moves the lower button group 75 pixels above the bottom edge of the screen.
		position.y = Screen.height - 75;
		// Clean all
		Rect cleanAllButtonRect = new Rect(position.x + 20, position.y + 20 - 20 / 2, 100, 20);
		// The click is only read when the player is not at a friend's place and force mode is on,
		// because && stops evaluation before GUI.Button is reached.
		if (!Main.Instance.IsFriendPlace && Main.Instance.Player.IsGDForceEnabled() && GUI.Button(cleanAllButtonRect, "Clean All"))
		{
			m_isMouseOver = true;

			// - stop missions
			MissionsManager.Instance.RemoveAllMissions(true);

			// - stop scenarios
			ScenarioManager.instance.StopScenario();

			// - stop disaster
			Disaster disaster = DisasterManager.instance.currentDisaster;
			if (disaster != null)
			{
				disaster.End(false);
			}

			// - destroy pm generated wastes
			List<Element> wastes = new List<Element>();
			// Collects every waste element into a local list first; the loop then destroys each
			// removable one and logs a CleanWasteLog for it.
			wastes.AddRange(Main.Instance.FindElementListByItemType<ItemModel.ItemTypeWastes>());
			foreach (Element wasteElement in wastes)
			{
				if (wasteElement.IsRemovable())
				{
					uint elemId = wasteElement.ElemModel.id;
					wasteElement.ElemModel.DestroyElemModel();
					ActionLoggerManager.instance.AddAction(new CleanWasteLog(wasteElement.ElemModel));
				}
			}

			// - activity abort
			activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);

			// - ai reset
			aiController.getBoredTimer = GDModel.instance.bored_getBoredDuration;

			// - pm states
			character.aiController.GDForcePMState(PMState.TYPE.OUT, false);
			character.aiController.GDForcePMState(PMState.TYPE.IADISABLE, false);
			character.aiController.GDForcePMState(PMState.TYPE.HURT, false);
			character.aiController.GDForcePMState(PMState.TYPE.SICK, false);
			character.aiController.GDForcePMState(PMState.TYPE.DIRTY, false);
			character.aiController.GDForcePMState(PMState.TYPE.CLOTHES_DIRTY, false);
			character.aiController.GDForcePMState(PMState.TYPE.BORED, false);
			character.aiController.GDForcePMState(PMState.TYPE.HUNGRY, false);
			character.aiController.GDForcePMState(PMState.TYPE.STRONG, false);
			character.aiController.GDForcePMState(PMState.TYPE.TUTORIAL, false);
			character.SetVisible(true);
			// - gauges
			character.PlayerInfo.SetGauge(GDConst.GAUGES.HAPPINESS, (int)character.PlayerInfo.GetGaugeMax(GDConst.GAUGES.HAPPINESS), 0);
			character.PlayerInfo.SetGauge(GDConst.GAUGES.ENERGY, (int)character.PlayerInfo.GetGaugeMax(GDConst.GAUGES.ENERGY), 0);
			character.PlayerInfo.SetGauge(GDConst.GAUGES.HUNGER, (int)character.PlayerInfo.GetGaugeMax(GDConst.GAUGES.HUNGER), 0);
			character.PlayerInfo.SetGauge(GDConst.GAUGES.SICKNESS, 0, 0);
			character.PlayerInfo.SetGauge(GDConst.GAUGES.CLEANNESS, (int)character.PlayerInfo.GetGaugeMax(GDConst.GAUGES.CLEANNESS), 0);
			ActionLoggerManager.instance.AddAction(new GDForceGaugesLog());

			// - cardboard
			Main.Instance.RemoveAllCardboards();

			// - UI reset
			GUIManager.Instance.Reset();
			PopupManager.instance.CloseAllPopup();
		}

		// Reset player
		position.y += cleanAllButtonRect.height + 15;
		buttonWidth = 100;
		Rect resetPlayerButtonRect = new Rect(position.x + 20, position.y + 20 - 20 / 2, buttonWidth, 20);
		// Two-step reset: the first click arms a 3 second confirmation window and only a click on
		// "Confirm Reset" sends the drop-player request.
		if (confirmReset == false)
		{
			if (GUI.Button(resetPlayerButtonRect, "Reset player"))
			{
				// display confirmation
				confirmReset = true;
				confirmResetTimer = 3;
				m_isMouseOver = true;
			}
		}
		else
		{
			// confirmation
			if (GUI.Button(resetPlayerButtonRect, "Confirm Reset"))
			{
				m_isMouseOver = true;

				WSRequestDropPlayer request = new WSRequestDropPlayer();
				request.PostRequest();
			}

			// Counts down by frame time on each GUI event while armed; once below zero the plain
			// "Reset player" button returns.
			confirmResetTimer -= Time.deltaTime;
			if (confirmResetTimer < 0)
			{
				confirmReset = false;
			}
		}
	}

	/// <summary>
	/// Tears down the mission panel this viewer opened, clears the static state and hides the
	/// cursor.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(GUIMissionAdd.instance);
		instance = null;
		m_isMouseOver = false;
		Screen.showCursor = false;
	}

	/// <summary>
	/// Returns false when no viewer exists; otherwise true if the window rectangle contains
	/// Input.mousePosition or a button was pressed in this GUI event.
	/// </summary>
	public static bool isMouseOver()
	{
		if ( instance == null )
			return false;

		return instance.windowRect.Contains( Input.mousePosition ) || m_isMouseOver;
	}

	/// <summary>
	/// Window body drawn by GUI.Window; everything sits inside one scroll view so the long settings
	/// list fits the screen-height window.
	/// </summary>
	protected void View(int windowID)
	{
		// Shows the system cursor only while isMouseOver reports the pointer over this UI.
		Screen.showCursor = isMouseOver();
		GUILayout.Label ("                  DEBUG");
		GUILayout.Space (5);

		scrollPosition = GUILayout.BeginScrollView(scrollPosition);

		// * Server time
		GUILayout.Label(AIViewer.LABEL_SETTINGS_SEPARATION);
		GUILayout.Space (5);
		GUILayout.BeginHorizontal ();
		GUILayout.Label("Server time : " + Main.Instance.ActualTime.ToString("F3"));
		GUILayout.EndHorizontal ();
		GUILayout.Space (5);

		// *** PLAYER ***
		GUILayout.BeginHorizontal ();
		int lCurrentDay = character.PlayerInfo.dayPlay;
		GUILayout.Label("Day " + lCurrentDay);
		if (GUILayout.Button("Next", GUILayout.Height(20), GUILayout.MaxWidth(75)))
		{
			// "Next" moves the played day forward by one from the current value; "Force" jumps
			// straight to the typed forceDay.
			this.character.PlayerInfo.ForceDayPlayed(this.character.PlayerInfo.dayPlay + 1);
		}
		if (GUILayout.Button("Force", GUILayout.Height(20), GUILayout.MaxWidth(55)))
		{
			this.character.PlayerInfo.ForceDayPlayed(forceDay);
			GUI.FocusControl(string.Empty);
		}
		// The field is re-read on every event, and values under 1 are clamped so a forced day is
		// never zero or negative.
		forceDay = int.Parse(GUILayout.TextField(forceDay.ToString(), GUILayout.Width(50)));
		if (forceDay < 1)
			forceDay = 1;
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal ();
		float UsuryTime = character.PlayerInfo.UsuryTime;
		GUILayout.Label("Usury " + UsuryTime.ToString("F3"));
		if (GUILayout.Button("Force", GUILayout.Height(20), GUILayout.MaxWidth(55)))
		{
			character.PlayerInfo.UsuryTime = int.Parse(GUILayout.TextField(ForceUsury.ToString(), GUILayout.Width(50)));
			GUI.FocusControl(string.Empty);
		}
		// ForceUsury and ForceDirt are kept at 1 or more in the same way as forceDay.
		ForceUsury = int.Parse(GUILayout.TextField(ForceUsury.ToString(), GUILayout.Width(50)));
		if (ForceUsury < 1)
			ForceUsury = 1;
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal ();
		float DirtTime = character.PlayerInfo.DirtTime;
		GUILayout.Label("Dirt " + DirtTime.ToString("F3"));
		if (GUILayout.Button("Force", GUILayout.Height(20), GUILayout.MaxWidth(55)))
		{
			character.PlayerInfo.DirtTime = int.Parse(GUILayout.TextField(ForceDirt.ToString(), GUILayout.Width(50)));
			GUI.FocusControl(string.Empty);
		}
		ForceDirt = int.Parse(GUILayout.TextField(ForceDirt.ToString(), GUILayout.Width(50)));
		if (ForceDirt < 1)
			ForceDirt = 1;
		GUILayout.EndHorizontal();

		// - IA
		GUILayout.Label ("" + AIViewer.LABEL_SETTINGS_SEPARATION);
		// The toggle shows AI as active when the IADISABLE state is off, so the new value is
		// inverted back into IADISABLE when the box changes.
		bool lLastIA = !this.character.PlayerInfo.GetState(PMState.TYPE.IADISABLE);
		bool lNewIA = GUILayout.Toggle(lLastIA, " IA Active");
		if (lLastIA != lNewIA)
			this.character.aiController.GDForcePMState(PMState.TYPE.IADISABLE, !lNewIA);

		// - Disaster info
		Disaster disaster = DisasterManager.instance.currentDisaster;
		if (disaster != null)
		{
			GUILayout.Label ("" + AIViewer.LABEL_SETTINGS_SEPARATION);
			// The disaster type enum value is used as an index into the name table.
			string disasterType = DisasterModel.strDisasterTypeNames[(int)disaster.model.disasterType];
			GUILayout.Space (10);
			GUILayout.Label ("!!! DISASTER : " + disasterType + " !!!");
			if (GUILayout.Button ("Stop", GUILayout.Height (20), GUILayout.Width (60)))
			{
				disaster.End (false);
			}
			GUILayout.Label ("State\t: " + disaster.state.ToString());
			GUILayout.Label ("Source time left\t: " + disaster.sourceTimeLeft.ToString("F3"));
			GUILayout.Label ("Disaster count\t\t: " + disaster.disasterObjectCount.ToString());
			GUILayout.Label ("Spawn remaining\t: " + disaster.emissionRemaining.ToString());
			GUILayout.Label ("" + AIViewer.LABEL_SETTINGS_SEPARATION);
		}

		// - behavior and activity
		string behaviorName = "None";
		if (this.aiController.currentBehavior != null )
			behaviorName = this.aiController.currentBehavior.behaviorID.ToString();
		GUILayout.Space (10);
		GUILayout.Label ("Behavior : " + behaviorName);

		// Decision and boredom timers are only listed while the behavior is DO_NOTHING.
		if (this.aiController.currentBehavior != null && this.aiController.currentBehavior.behaviorID == BehaviorModel.BEHAVIORS.DO_NOTHING)
		{
			GUILayout.Label ("Decision Timer : " + this.aiController.decisionTimer.ToString("F3"));
			GUILayout.Label ("Get Bored Timer : " + this.aiController.getBoredTimer.ToString("F3"));
		}

		string activityName = "None";
		bool activityIsctive = false;
		if (this.activityController.currentActivityModel != null)
		{
			activityIsctive = true;
			// Shows the activity name with its state in parentheses; the detail block below is
			// only drawn when a current activity model exists.
			activityName = this.activityController.currentActivityModel.name + "( " + this.activityController.activityState.ToString() + " )";
		}
		GUILayout.Space (10);
		GUILayout.Label ("Activity : " + activityName);

		if (activityIsctive)
		{
			GUILayout.Label ("Timer : " + this.activityController.currentActivity.loopTimeRemaining.ToString("F3"));
			GUILayout.Label ("Result : " + this.activityController.currentActivity.activityResult.resultType.ToString() + " (" + this.activityController.currentActivity.activityResult.indexResult.ToString() + ")");

			// Falls back to "PM" when the activity uses no element; otherwise shows the first item
			// name and the element id.
			string usedName = "PM";
			if (this.activityController.currentActivity.elemUsed != null)
			{
				usedName = this.activityController.currentActivity.elemUsed.itemModel.names[0] + " (" + this.activityController.currentActivity.elemUsed.id + ")";
			}
			GUILayout.Label ("Used : " + usedName);

			if (this.activityController.currentActivity.productModelToCreateForResult != null)
			{
				ItemModel product = this.activityController.currentActivity.productModelToCreateForResult;
				GUILayout.Label ("Product : " + product.names[0] + " (" + product.id + ")");
			}
		}

		// Disaster management
		GUILayout.Label (AIViewer.LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Disaster");
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("Fire", GUILayout.ExpandWidth (false)))
		{
			// Each button stops the current disaster before starting the chosen type, so only one
			// disaster runs at a time.
			DisasterManager.instance.StopDisaster ();
			DisasterManager.instance.StartDisasterType (DisasterModel.DISASTER_TYPE.FIRE, true, true);
		}
		if (GUILayout.Button ("Water", GUILayout.ExpandWidth (false)))
		{
			DisasterManager.instance.StopDisaster ();
			DisasterManager.instance.StartDisasterType (DisasterModel.DISASTER_TYPE.FLOOD, true, true);
		}
		if (GUILayout.Button ("Cockroachs", GUILayout.ExpandWidth (false)))
		{
			DisasterManager.instance.StopDisaster ();
			DisasterManager.instance.StartDisasterType (DisasterModel.DISASTER_TYPE.ROACHS, true, true);
		}
		GUILayout.EndHorizontal ();

		// shape
		GUILayout.Label("" + LABEL_SETTINGS_SEPARATION);
		string shapeType = this.character.ModelCharac.shapeType.ToString();
		// Shown as a whole percentage, truncated by the int cast: a ratio of 0.456 displays as 45.
		int shapeRatio = (int)(this.character.ModelCharac.shapeRatio * 100);
		GUILayout.Label("Fatness : " + shapeType + " " + shapeRatio.ToString());

		GUILayout.BeginHorizontal();
		// RepeatButton reports true on each event while held, so holding it keeps evolving the
		// shape by 5 and logs a gauge entry each time.
		if (GUILayout.RepeatButton ("Slim", GUILayout.ExpandWidth (false)))
		{
			character.PlayerInfo.EvolveShape(CharacterConstants.SHAPE_TYPE.SKINNY, 5);
			ActionLoggerManager.instance.AddAction(new GDForceGaugesLog());
		}
		if (GUILayout.RepeatButton ("Become fat", GUILayout.ExpandWidth (false)))
		{
			character.PlayerInfo.EvolveShape(CharacterConstants.SHAPE_TYPE.FAT, 5);
			ActionLoggerManager.instance.AddAction(new GDForceGaugesLog());
		}
		if (GUILayout.RepeatButton ("Muscle", GUILayout.ExpandWidth (false)))
		{
			character.PlayerInfo.EvolveShape(CharacterConstants.SHAPE_TYPE.STRONG, 5);
			ActionLoggerManager.instance.AddAction(new GDForceGaugesLog());
		}
		GUILayout.EndHorizontal();

		// - perfect man states
		GUILayout.Label ("" + LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Perfect Man states :");

		// Lists every value of the PMState.TYPE enum, marking types that Const reports as not
		// enabled with " (Unactive)".
		foreach (PMState.TYPE pmState in Enum.GetValues(typeof(PMState.TYPE)))
		{
			GUILayout.BeginHorizontal ();
			string label = pmState.ToString();
			bool enabled = this.character.PlayerInfo.GetState(pmState);
			if (!Const.IsPMStateEnabled(pmState))
			{
				label += " (Unactive)";
			}

			if (label == "BOOST" && enabled)
			{
				// Remaining boost time is duration minus elapsed, floored at zero: duration 60,
				// start 100, game time 130 gives 60 - 30 = 30.
				label += " timer:" + (Mathf.Max(0, this.character.PlayerInfo.m_boostDuration - Mathf.Max(0, Main.Instance.gameTime - this.character.PlayerInfo.m_boostStartTime))).ToString("F0");
			}

			bool check = GUILayout.Toggle(enabled, label);

			// GDForcePMState is only called when the user changes the toggle, not on every redraw.
			if (enabled != check)
				this.character.aiController.GDForcePMState (pmState, check);
			GUILayout.EndHorizontal ();
		}

		// - gauges

		GUILayout.Label ("" + LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Player attributes :");

		GUILayout.Space(5);
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Credits");
		GUILayout.Space(10);
		GUILayout.FlexibleSpace ();
		GUILayout.Label (this.character.PlayerInfo.Money.ToString());
		if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
		{
			this.character.PlayerInfo.Money = this.credits;
			ActionLoggerManager.instance.AddAction(new GDForceCreditsLog(this.character.PlayerInfo.Money));
			// Dropping keyboard focus lets the text field stop editing so it shows the stored
			// value.
			GUI.FocusControl(string.Empty);
		}
		// TryParse writes 0 into credits when the text is not a whole number.
		int.TryParse(GUILayout.TextField(this.credits.ToString(), GUILayout.Width(50)), out this.credits);
		GUILayout.EndHorizontal ();

		GUILayout.Space(5);
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Love Points");
		GUILayout.Space(10);
		GUILayout.FlexibleSpace ();
		GUILayout.Label (this.character.PlayerInfo.LovePoints.ToString());
		if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
		{
			this.character.PlayerInfo.LovePoints = this.lovePoints;
			ActionLoggerManager.instance.AddAction(new GDForceLoveLog(this.character.PlayerInfo.LovePoints));
			GUI.FocusControl(string.Empty);
		}
		this.lovePoints = int.Parse(GUILayout.TextField(this.lovePoints.ToString(), GUILayout.Width(50)));
		GUILayout.EndHorizontal ();

		GUILayout.Space(5);
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Level");
		GUILayout.Space(10);
		GUILayout.FlexibleSpace ();
		GUILayout.Label (this.character.PlayerInfo.level.ToString());
		// Level forcing is offered only when the XP table has entries, since the target XP comes
		// from it.
		if (GDModel.instance.XPTable.Count > 0)
		{
			if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
			{
				// Level 1 maps to 0 XP; higher levels use XPTable[level - 1], so level 3 takes
				// XPTable[2].
				if (this.level < 1)
					this.level = 1;

				//get the xp necessary to the next level
				int lNewXp = 0;
				if (level == 1)
					lNewXp = 0;
				else
					lNewXp = GDModel.instance.XPTable[this.level - 1];

				ActionLoggerManager.instance.AddAction(new GDForceXPLog(lNewXp));

				GUI.FocusControl(string.Empty);
				this.character.PlayerInfo.xp = lNewXp;
				// After writing the XP, raises a level-up event and opens the level-up popup for
				// the typed level.
				EventManager.Instance.Raise(new EventLevelUp(this.character.PlayerInfo));
				PopupManager.instance.OpenPopup("popup_level_up", this.character, this.level);
			}
			this.level = int.Parse(GUILayout.TextField(this.level.ToString(), GUILayout.Width(50)));
			// Caps the typed level at the table size: with 10 entries, typing 12 gives 10, which
			// reads XPTable[9] on the next Force.
			if (this.level > 1 && this.level >= GDModel.instance.XPTable.Count)
				this.level = GDModel.instance.XPTable.Count;
		}
		GUILayout.EndHorizontal ();

		GUILayout.Space(5);
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("XP");
		GUILayout.Space(10);
		GUILayout.FlexibleSpace ();
		GUILayout.Label (this.character.PlayerInfo.xp.ToString());
		if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
		{
			ActionLoggerManager.instance.AddAction(new GDForceXPLog(this.xp));
			this.character.PlayerInfo.xp = this.xp;
			GUI.FocusControl(string.Empty);
		}
		this.xp = int.Parse(GUILayout.TextField(this.xp.ToString(), GUILayout.Width(50)));
		GUILayout.EndHorizontal ();

		GUILayout.Label ("" + LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Gauges :");

		// Walks gauge IDs 0 to 4, matching the gaugeValues length, and leaves HUNGER off the list.
		for (int idx = 0; idx < 5; ++idx)
		{
			GDConst.GAUGES gaugeID = (GDConst.GAUGES)idx;

			if ( gaugeID == GDConst.GAUGES.HUNGER )
				continue;

			GUILayout.BeginHorizontal ();
			GUILayout.Label (gaugeID.ToString());
			GUILayout.Space(10);
			GUILayout.FlexibleSpace ();
			GUILayout.Label (this.character.PlayerInfo.GetGauge(gaugeID).ToString("0.00"));

			int curVal = this.gaugeValues[(int)gaugeID];
			if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
			{
				int oldVal = this.character.PlayerInfo.GetGauge(gaugeID);
				// Forcing applies the difference between the typed and current values through the
				// notifying gauge update: current 40 and typed 70 gives +30.
				int deltaVal = curVal - oldVal;
				if ( deltaVal <= 0 )
					character.evolveGaugeWithNotification(gaugeID, deltaVal);
				else
					character.evolveGaugeWithNotification(gaugeID, deltaVal);
				ActionLoggerManager.instance.AddAction(new GDForceGaugesLog());
				GUI.FocusControl(string.Empty);
			}
			int.TryParse(GUILayout.TextField(curVal.ToString(), GUILayout.Width(50)), out this.gaugeValues[(int)gaugeID]);
			GUILayout.EndHorizontal ();

			// Only ENERGY and HAPPINESS get a second row for forcing the gauge maximum, which is
			// cast to uint before it is stored.
			if ( gaugeID == GDConst.GAUGES.ENERGY || gaugeID == GDConst.GAUGES.HAPPINESS )
			{
				GUILayout.BeginHorizontal ();
				GUILayout.Space(20);
				GUILayout.FlexibleSpace ();
				GUILayout.Label ("Max: " + this.character.PlayerInfo.GetGaugeMax(gaugeID).ToString("0.00"));
				int curValMax = this.gaugeMaxValues[(int)gaugeID];
				if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
				{
					this.character.PlayerInfo.SetGaugeMax(gaugeID, (uint)curValMax, true);
					GUI.FocusControl(string.Empty);
				}
				int.TryParse(GUILayout.TextField(curValMax.ToString(), GUILayout.Width(50)), out this.gaugeMaxValues[(int)gaugeID]);
				GUILayout.EndHorizontal ();
			}
		}

		// - skills

		GUILayout.Label ("" + LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Skills :");

		// Walks skill IDs 0 to 7, matching skillValues; each label comes from a description table
		// indexed by the skill ID.
		for (int idx = 0; idx < 8; ++idx)
		{
			GDConst.SKILLS skillID = (GDConst.SKILLS)idx;

			GUILayout.Space(5);

			GUILayout.BeginHorizontal ();
			GUILayout.Label (GDConst.skillsDescriptionHoneyTracks[(int)skillID]);
			GUILayout.FlexibleSpace ();
			GUILayout.Label (this.character.PlayerInfo.GetSkillPlayer(skillID, true).ToString());

			if (GUILayout.Button ("Force", GUILayout.Height (20), GUILayout.Width (60)))
			{
				// SetSkillPlayer returns whether the skill stage changed, and in that case a
				// second entry logs the new stage with the skill value.
				bool stageChanged = this.character.PlayerInfo.SetSkillPlayer(skillID, this.skillValues[(int)skillID], false);
				ActionLoggerManager.instance.AddAction( new GDForceSkillLog((int)skillID, this.character.PlayerInfo.GetSkillPlayer(skillID, true)) );
				if (stageChanged)
					ActionLoggerManager.instance.AddAction( new SkillStageLog(skillID, this.character.PlayerInfo.getSkillStage(skillID), this.character.PlayerInfo.GetSkillPlayer(skillID, true)) );
				GUI.FocusControl(string.Empty);
			}
			this.skillValues[(int)skillID] = int.Parse(GUILayout.TextField(this.skillValues[(int)skillID].ToString(), GUILayout.Width(50)));
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace ();
			// The second row shows stage, item bonus and total for the skill as read from
			// PlayerInfo.
			GUILayout.Label ("lvl:" + this.character.PlayerInfo.getSkillStage(skillID).ToString() +
			" Bonus:" + this.character.PlayerInfo.GetSkillBonusItem(skillID).ToString() +
			" Total:" + this.character.PlayerInfo.getSkillTotal(skillID).ToString());
			GUILayout.EndHorizontal ();
		}

		// - wastes friend
		GUILayout.Space(10);
		GUILayout.Label ("" + LABEL_SETTINGS_SEPARATION);
		GUILayout.Label ("Friends wastes");
		GUILayout.BeginHorizontal ();
		// Shows the love gains from cleaning friends' waste counted in the 24-hour window against
		// the configured maximum; Reset clears the count.
		GUILayout.Label ("Gain love within 24 hours: " + this.character.PlayerInfo.GetCleanFriendLoveGainCount() + "/" + GDModel.instance.friend_CleanGainLoveMax);
		if ( GUILayout.Button ("Reset", GUILayout.Height (20), GUILayout.Width (60)))
		{
			this.character.PlayerInfo.GDResetCleanFriendLoveGain();
		}
		GUILayout.EndHorizontal ();

		// - Debug line
		GUILayout.Space(10);
		GUILayout.Label("" + LABEL_SETTINGS_SEPARATION);
		// As with the pause toggle below, the previous state is compared with the toggle result so
		// the setter runs only when clicked.
		bool lLast = Main.Instance.IsDebugGridEnable();
		bool lNew = GUILayout.Toggle(Main.Instance.IsDebugGridEnable(), " Debug Grid");
		if (lLast != lNew)
			Main.Instance.DebugGrid(lNew);

		// Pause
		GUILayout.Space(10);
		GUILayout.Label("" + LABEL_SETTINGS_SEPARATION);
		bool lLastPause = Main.Instance.isGamePaused;
		bool lNewPause = GUILayout.Toggle(Main.Instance.isGamePaused, " Pause");
		if (lLastPause != lNewPause)
			Main.Instance.PauseGame(lNewPause);

		GUILayout.Space(20);
		// Closes the scroll view opened at the top of View; the Begin and End calls must stay
		// paired.
		GUILayout.EndScrollView ();
	}
}
