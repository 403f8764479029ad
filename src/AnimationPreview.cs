/*
 * An in-game debug window that previews animation sequences, either for a selected editable item
 * or, when nothing is selected, for the PM's own animation set. SetSelectedObject picks the mode
 * and starts a coroutine that either takes the item's loaded AnimationModel or loads an animation
 * XML through an ObjectLoader, ending in OnXmlLoaded or AskEnd. refreshAnimationCombobox then
 * rebuilds the step list, sorted through the nested sAnimTag helper. OnGUI draws the window every
 * GUI pass, and ViewAnimPreview maps the combo row back to a step, opens a tag picker, and on Play
 * queues a PREVIEWANIM state on Main.Instance.myPerfectMan. The static instance lets the tag
 * picker's callback and Refresh reach the live window.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using MelviFen.Unity;
using GD.Utils;

public class AnimationPreview : MonoBehaviour
{
	/// <summary>
	/// Start anchors the window to the right edge at x = Screen.width - 500, with the full screen
	/// height.
	/// </summary>
	protected const int WINDOW_WIDTH = 500;
	protected const int WINDOW_HEIGHT = 500;

	protected const int COMBOBOX_WIDTH = 250;
	protected const int COMBOBOX_HEIGHT = 20;

	protected const int COMBOBOX_X = 10;
	/// <summary>
	/// refreshAnimationCombobox raises the step combo by 50 px in PM mode, so it sits at y 55
	/// instead of 105.
	/// </summary>
	protected const int COMBOBOX_Y = 105;
	
	protected const int COMBOBOXANIM_WIDTH = 250;
	protected const int COMBOBOXANIM_HEIGHT = 400;

    protected const float MAX_ANIM_SLIDER_TIME = 10.0f;

	private const int ITEM_TO_CREATE_TILEX = 5;
	private const int ITEM_TO_CREATE_TILEY = 5;

	private GUIStyle listStyle;
	private bool picked;
	private int listEntry;
	 
	private bool showList;

	/// <summary>
	/// These textures are static, so Start loads them once and later instances reuse them; the
	/// _unlockTex null check guards the load.
	/// </summary>
	static Texture2D _unlockTex = null;
	static Texture2D _lockTex = null;
	static Texture2D _saveTex = null;
	static Texture2D _playTex = null;

	/// <summary>
	/// This flag is true while no object is selected. It picks the PM animation file, the PM label,
	/// and the Return key's test-item creation.
	/// </summary>
	private static bool _mode_animPM = false;
	private static ItemModel _modelItem = null;

	/// <summary>
	/// Start sets this and OnDestroy clears it; isMouseOver, Refresh and CallBackAnimTagSelected
	/// all act only while it is set.
	/// </summary>
	public static AnimationPreview instance = null;

	private string txtButton = "Select Anim";
	private EditableObject _selectedObject = null;
	private List<AnimationModel.AnimElem> _listFrameObjectSequence = null;
	private ObjectLoader _loaderXml = null;
	private float _timer = 0.0f;
	/// <summary>
	/// Holds one open flag per entry, kept parallel by index: refreshItemAnimNames fills one false
	/// per step, and addAnimStep and removeAnimStep insert or remove at the same position as the
	/// element list.
	/// </summary>
	private List<bool> _listAnimOpened = new List<bool>();

    private string _selectObjectOrient = string.Empty;

	private UMovieClip _clip;
	private int _usury = 0;
	private bool _dirt = false;

	Rect windowRect;
	GUIStyle resultStyle;
	GUIStyle comboBoxListStyle = new GUIStyle();
	static Vector2 scrollPosition;
	
	GUIContent[] comboBoxList;
	public ComboBoxDebug comboBoxControl = null;
	private string[] nameStates = null;
	
	AnimationModel currentAnimationModel = null;
	
	// TAG ARRAY
	private class sAnimTag
    {
        public int index;
		public int tag;
		public string name;
		public string animationName;

        /// <summary>
        /// m_sort is cast to this enum, so its default of 0 means TAG.
        /// </summary>
        public enum SORT
        { 
            TAG = 0, 
            TAG_NAME,
            NAME
        }

        public sAnimTag(int _index, int _tag, string _name, string _animationName)
        {
            index = _index;
			tag = _tag;
			name = _name;
			animationName = _animationName;
        }

        /// <summary>
        /// Create must run before Add; it sizes the view to the step count and drops the previous
        /// one.
        /// </summary>
        private static sAnimTag[] arraySort = null;
        public static void Create(int _nb)
        {
            arraySort = new sAnimTag[_nb];
        }

        public static void Add(int _index, sAnimTag _data)
        {
            arraySort[_index] = _data;
        }

        private static SORT curSort;
        /// <summary>
        /// TAG orders by tag id, TAG_NAME by the tag name held in animationName, and any other
        /// value by step name. Array.Sort is not stable, so rows with equal keys may come out in
        /// any order.
        /// </summary>
        public static void Sort(SORT _sort)
        {
            if (arraySort == null)
            {
                return;
            }

            curSort = _sort;
            switch (_sort)
            {
                case SORT.TAG:
                    {
                        Array.Sort(arraySort, delegate(sAnimTag a, sAnimTag b)
                        {
							return a.tag.CompareTo(b.tag);
                        });
                    }
                    break;
				case SORT.TAG_NAME:
					{
						Array.Sort(arraySort, delegate(sAnimTag a, sAnimTag b)
						{
							return a.animationName.CompareTo(b.animationName);
						});
					}
					break;
                default:
                    {

                        Array.Sort(arraySort, delegate(sAnimTag a, sAnimTag b)
                        {
							return a.name.CompareTo(b.name);
                        });
                    }
                    break;
            }
        }
        
		/// <summary>
		/// Wraps the tag name in parentheses, so "hop" gives "(hop)"; a null or empty name gives an
		/// empty string.
		/// </summary>
		public string GetAnimationName()
		{
			if (string.IsNullOrEmpty(animationName) == true)
			{
				return string.Empty;
			}

			return "(" + animationName + ")";
		}
        /// <summary>
        /// Builds the combo row text with the tag right-aligned in six characters. For example, tag
        /// 12, tag name "walk" and step "go" give "    12 : walk   ( go )".
        /// </summary>
        public static string GetData(int _index)
        {
            return arraySort[_index].tag.ToString().PadLeft(6) + " : " + arraySort[_index].animationName + "   ( " + arraySort[_index].name + " )";
        }

        /// <summary>
        /// Maps a sorted row to its ListStep index.
        /// </summary>
        public static int GetIndex(int _index)
        {
            return arraySort[_index].index;
        }

        /// <summary>
        /// Searches linearly from a ListStep index back to its sorted row, and returns -1 when no
        /// row holds it.
        /// </summary>
        public static int GetReverseIndex(int _index)
        {
            for (int i = 0; i < arraySort.Length; ++i)
            {
                if (arraySort[i].index == _index)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an empty array before Create has run.
        /// </summary>
        public static string[] GetStringArray()
        {
            if (arraySort == null)
                return new string[0];

            string[] ret = new string[arraySort.Length];
            for (int i = 0; i < arraySort.Length; ++i)
            {
                ret[i] = GetData(i);
            }
            return ret;
        }

    }

    /// <summary>
    /// Holds the tags already used by steps, seeded with -1. ViewAnimPreview hands it to the tag
    /// editor.
    /// </summary>
    List<int> m_takenTagList = new List<int>();
	private sAnimTag m_AnimArray;
	private int m_sort;
	private bool m_doSort = true;

	private int currentAnimationId = 0;

	string[] animNames = null;
	string[] currentItemAnimType = null;

	private Rect bRectDisplayFxPopUp;

    static Dictionary<int, string> listAnimationPM = new Dictionary<int, string>(); // string is tag name

    /// <summary>
    /// Holds the PM-mode text field's contents; createElem parses it as an item id.
    /// </summary>
    static string sIdItemToCreate = string.Empty;
    /// <summary>
    /// Holds the test element made by Return in PM mode. Each Return replaces it, and it is the
    /// object passed to Play when nothing is selected.
    /// </summary>
    static Element elemCreated = null;


    /// <summary>
    /// Returns false when no preview window exists.
    /// </summary>
    public static bool isMouseOver()
    {
        if ( instance == null )
        {
            return false;
        }
        return instance.windowRect.Contains(Input.mousePosition); 
    }

    /// <summary>
    /// Undoes Start: switches off the object's debug display, hides the cursor, frees the frame
    /// texture, clears the static references, and resets the random-missions timer before turning
    /// the missions back on.
    /// </summary>
    private void OnDestroy()
	{
		if (_selectedObject != null)
		{
			_selectedObject.DebugEnable(false);
		}
		Screen.showCursor = false;
		if (_frameTex != null)
		{
			Destroy(_frameTex);
			_frameTex = null;
		}
        instance = null;
        comboBoxControl = null;
        MissionsManager.Instance.ResetRandomMissionsTimer();
		MissionsManager.Instance.EnableRandomMissions(true);
	}

	/// <summary>
	/// Turns off random missions while the window is open, builds the styles and placeholder
	/// combos, then forces PM mode through SetSelectedObject(null, true).
	/// </summary>
	private void Start()
	{
		MissionsManager.Instance.EnableRandomMissions(false);
		JSCommunication.disableHoneyTracks();
        instance = this;
        scrollPosition = Vector2.zero;
        windowRect = new Rect((float)(Screen.width - WINDOW_WIDTH), 0.0f, WINDOW_WIDTH, (float)Screen.height);
		resultStyle = new GUIStyle(); 
		resultStyle.normal.textColor = Color.blue;

		comboBoxList = new GUIContent[1];
		comboBoxList[0] = new GUIContent("");
		comboBoxListStyle.normal.textColor = Color.white;
		// The chained assignment sets all four paddings to 4.
		comboBoxListStyle.padding.bottom = (comboBoxListStyle.padding.top = (comboBoxListStyle.padding.right = (comboBoxListStyle.padding.left = 4)));
		// Fills four white pixels; the texture becomes the hover background of the list rows.
		Texture2D blackTexture = new Texture2D(2, 2);
		blackTexture.SetPixels(new Color[] { Color.white,Color.white,Color.white,Color.white });
		blackTexture.Apply();
		comboBoxListStyle.hover.background = blackTexture;
		comboBoxListStyle.onHover.background = blackTexture;

		comboBoxControl = new ComboBoxDebug(new Rect(10, COMBOBOX_Y, 250f, 20f), comboBoxList[0], comboBoxList, "button", "box", comboBoxListStyle);

		if (_unlockTex == null)
		{
			_unlockTex = Resources.Load("gd/unlock") as Texture2D;
			_lockTex = Resources.Load("gd/lock") as Texture2D;
			_saveTex = Resources.Load("gd/save") as Texture2D;
			_playTex = Resources.Load("gd/play") as Texture2D;
		}
		// bForce is needed here, because _selectedObject is already null and the equality check
		// would otherwise skip the load.
		SetSelectedObject(null, true);

		// The FX combo and the PM anim combo start with the same single empty placeholder row; the
		// PM one gets a 400 px height.
		comboBoxFx = new ComboBoxDebug(new Rect(10, COMBOBOX_Y, 250f, 20f), comboBoxList[0], comboBoxList, "button", "box", comboBoxListStyle);

		comboBoxAnimPM = new ComboBoxDebug(new Rect(10, COMBOBOX_Y, 250f, 400f), comboBoxList[0], comboBoxList, "button", "box", comboBoxListStyle);
	}

	/// <summary>
	/// PM mode offers only three element types, because it has no flash states.
	/// </summary>
	private void refreshPMCurrentAnimType()
	{
		currentItemAnimType = null;

		currentItemAnimType = new string[3];

		currentItemAnimType[0] = "anim 3d";
		currentItemAnimType[1] = "fx";
		currentItemAnimType[2] = "sound";
	}

	/// <summary>
	/// Offers "anim flash" only when nameStates is non-empty. GetAllStates gives at least two names
	/// for movie-clip items and none for others, and nameStates must be set before this runs.
	/// </summary>
	private void refreshItemCurrentAnimType()
	{
		currentItemAnimType = null;

		if(nameStates.Length > 0){

			currentItemAnimType = new string[4];

			currentItemAnimType[0] = "anim flash";
			currentItemAnimType[1] = "anim 3d";
			currentItemAnimType[2] = "fx";
			currentItemAnimType[3] = "sound";

		}else{

			currentItemAnimType = new string[3];
			
			currentItemAnimType[0] = "anim 3d";
			currentItemAnimType[1] = "fx";
			currentItemAnimType[2] = "sound";
		}

	}


	/// <summary>
	/// Rebuilds the display names, resets one closed flag per step, collects the used tags, and
	/// fills and sorts sAnimTag. For example, step "jump" with tag 3 named "hop" becomes "jump  (
	/// Tag 3 hop )". An unknown tag id shows "ERROR !!!" and is not added to the used list.
	/// </summary>
	private void refreshItemAnimNames()
	{
        if ( currentAnimationModel == null )
        {
            return;
        }
		int nb = currentAnimationModel.ListStep.Count;

		animNames = new string[nb];
		
        sAnimTag.Create(nb);
		_listAnimOpened.Clear();
		for(int i=0;i<nb;++i){
			_listAnimOpened.Add(false);
		}
 		string sTagName = string.Empty;
        m_takenTagList.Clear();
        m_takenTagList.Add(-1);
        for (int i = 0; i < nb; ++i)
		{
			animNames[i] = currentAnimationModel.ListStep[i].name;
			if(currentAnimationModel.ListStep[i].tagID >= 0)
			{
				string s = "  ( Tag " + currentAnimationModel.ListStep[i].tagID.ToString() + " ";
				AnimTagModel    animModel = AnimTagModel.GetAnimTag(currentAnimationModel.ListStep[i].tagID);
				if (animModel == null)
				{
					sTagName = "ERROR !!!";
					s += "ERROR !!!";
				}
				else
				{
					m_takenTagList.Add(animModel.tagID);
					s += animModel.name;
					sTagName = animModel.name;
				}
					s += " )";
				animNames[i] += s;
			}
       		sAnimTag.Add(i, new sAnimTag(i, currentAnimationModel.ListStep[i].tagID, currentAnimationModel.ListStep[i].name, sTagName));
		}

        sAnimTag.Sort((sAnimTag.SORT)m_sort);
    }

    /// <summary>
    /// With keepSelection set, the selected row position is kept, not the step; after a re-sort
    /// that row may hold another step. A new ComboBoxDebug is built each time with the new rows.
    /// </summary>
    public void refreshAnimationCombobox(bool keepSelection = false)
	{
		if(currentAnimationModel == null){
			return;
		}

		refreshItemAnimNames();
		
		int curSelectedIndex = 0;
		if (keepSelection && (comboBoxControl != null))
		{
			curSelectedIndex = comboBoxControl.SelectedItemIndex;
		}

		// With no steps this array is empty; a single empty entry is put in its place below.
		comboBoxList = new GUIContent[animNames.Length];
		for (int i = 0; i < animNames.Length; ++i)
		{
			// Rows come from sAnimTag, so they follow the sorted order and not animNames.
			comboBoxList[i] = new GUIContent(sAnimTag.GetData(i));
		}
		if (comboBoxList.Length == 0)
		{
			comboBoxList = new GUIContent[] { new GUIContent("") };
			curSelectedIndex = 0;
		}

		comboBoxControl = new ComboBoxDebug(new Rect(10, COMBOBOX_Y + (_mode_animPM ? -50 : 0), 250f, 20f), comboBoxList[curSelectedIndex], comboBoxList, "button", "box", comboBoxListStyle);
        comboBoxControl.SelectedItemIndex = curSelectedIndex;
    }


	/// <summary>
	/// The orientation is updated even when the same object returns early. A new object switches
	/// off the old one's debug display, and the mode follows whether obj is null. Clearing the
	/// model makes the window show "Loading..." until a load finishes, and StopAllCoroutines
	/// cancels any load still running for the previous selection.
	/// </summary>
	public void SetSelectedObject(EditableObject obj, bool bForce = false)
	{
        if (obj != null)
        {
            _selectObjectOrient = obj.Orientation;
        }
        else
        {
            _selectObjectOrient = string.Empty;
        }

		if (!bForce && (_selectedObject == obj))
		{
			return;
		}

		if (_selectedObject != null)
		{
			_selectedObject.DebugEnable(false);
		}
		
		_selectedObject = obj;

		if (_selectedObject != null)
		{
			_selectedObject.DebugEnable(_showInteractionPoint);


			_modelItem = _selectedObject.itemModel;
			_mode_animPM = false;
	
			int dirt = _selectedObject.GetCurrentDirt();
			// The flag is set only when the dirt is strictly above the model limit.
			_dirt = (dirt > GDModel.instance.m_item_graph_dirt_limit) ? true : false;

			_usury = _selectedObject.GetCurrentUsury();

			reftxt = _modelItem.idItemReference.ToString();
		}
		else
		{
			_modelItem = null;
			_mode_animPM = true;
			reftxt = "0";
		}

		currentAnimationModel = null;

		_currItemlocked = true;
		_currAnimlocked = true;
		StopAllCoroutines();
		if(_mode_animPM){
			StartCoroutine(LoadPMAnims());
		}else{
			StartCoroutine(LoadAnims());
		}
	}
	
	private void Update()
	{
		// Counts in game delta time; LaunchAnimSequence resets it to zero.
		_timer += Main.Instance.gameDeltaTime;

		// The message timer counts down in real time. Once it goes negative, the message is
		// cleared and the timer is set back to 0.
		if(timeToDisplayMess > 0){
			timeToDisplayMess -= Time.deltaTime;
		}

		if(timeToDisplayMess < 0){
			messToDisplay = string.Empty;
			timeToDisplayMess = 0;
		}
		
	}

	bool _showInteractionPoint = false;
	bool bPlayPMAnimationOnItemIfTagFound = false;

	bool _currItemlocked = true;
	bool _currAnimlocked = true;

	private Texture2D _frameTex = null;

	/// <summary>
	/// A middle-button release toggles both locks together and a Return key runs createElem; each
	/// consumes its event and skips drawing for that pass. After the window, a box is drawn over
	/// it, tinted red when the anim lock is on and green when it is off.
	/// </summary>
	private void OnGUI()
	{
		if(Event.current.type == EventType.MouseUp && Event.current.button == 2){ // middle button
			_currItemlocked = !_currItemlocked;
			_currAnimlocked = _currItemlocked;
			Event.current.Use();
			return;
		}

		if(Event.current.isKey && Event.current.keyCode == KeyCode.Return)
		{
			Event.current.Use();
			createElem();
			return;
		}

		// ViewAnimPreview fills window id 0, and the returned rect is stored back.
		windowRect = GUI.Window(0, windowRect, ViewAnimPreview, "Animation viewer (Q)");
		GUIStyle style=new GUIStyle(GUI.skin.box);
		// A new style is built on every OnGUI call, which runs several times per
		// frame; the texture is created once and reused.
		if (_frameTex == null)
		{
			_frameTex = new Texture2D(1, 1);
		}
		Texture2D tex = _frameTex;
		style.normal.background = tex;

		tex.SetPixel(1, 1, _currAnimlocked ? Color.red : Color.green);
		tex.Apply();
		GUI.Box(new Rect(windowRect.x, windowRect.y, windowRect.width, windowRect.height),"", style);
	}

	static void LoadPMAnimationsForTags()
	{
	}

	/// <summary>
	/// These option tables back the step editors; intPMOrientationAngle pairs by index with
	/// strPMOrientation, so "face" maps to -1 and "90" to 90.
	/// </summary>
	static string[] strOffsetZFx = new string[3] { "devant pm", "derriere pm", "devant objet" };
	static string[] strSpeedAnims = new string[4] { "-1", "1", "1.5", "2" };
	static string[] strPMOrientation = new string[9] { "face", "0", "45", "90", "135", "180", "225", "270", "315" };
	static int[] intPMOrientationAngle = new int[9] { -1, 0, 45, 90, 135, 180, 225, 270, 315 };
	static string[] strPMLayer = new string[3] { "-1", "0", "1" };
	static string[] strOrientationExclusion = new string[7] { "front", "both", "back", "front1", "front2", "back1", "back2" };
	/// <summary>
	/// These are display names, paired by index with the resource paths in strFxComplete; index 17,
	/// "Stop Fx", pairs with "PM/none".
	/// </summary>
	static string[] strFx = new string[49] {
				"hide shadow",
				"show shadow",
				"pm front",
				"pm middle",
				"pm back",
				"pm hide",
				"pm show",
                "hide Hat",
                "hide Glasses",
                "hide Top",
                "hide Pants",
                "hide Shoes",
                "show Hat",
                "show Glasses",
                "show Top",
                "show Pants",
                "show Shoes",
				"Stop Fx",
				"inlove",
				"sleep",
				"hurted",
				"flies",
				"flies2",
				"waterclean",
				"dust",
				"shine",
				"music",
				"exclamation",
				"impact01",
				"impact02",
				"white smoke",
				"fart",
				"pouf star",
				"pouf star small",
				"eat fridge",
				"bubbles pink",
				"bubbles blue",
				"loading",
                "intro_box_01",
                "intro_box_02",
                "intro_box_03",
				"fx_urine_01",
				"fx_urine_02",
				"what",
				"vomit",
				"hungry",
				"crash",
				"fx_urine_03",
				"fx_urine_04"
	};

	static string[] strFxComplete = new string[49] { 
				"FX/hide_shadow",
				"FX/show_shadow",
				"FX/pm_front",
				"FX/pm_middle",
				"FX/pm_back",
				"FX/pm_hide",
				"FX/pm_show",
                "FX/hideHat",
                "FX/hideGlasses",
                "FX/hideTopCloth",
                "FX/hidePants",
                "FX/hideShoes",
                "FX/showHat",
                "FX/showGlasses",
                "FX/showTopCloth",
                "FX/showPants",
                "FX/showShoes",
				"PM/none",
				"PM/inlove",
				"PM/sleep",
				"PM/hurted",
				"PM/flies",
				"PM/flies2",
				"PM/waterclean",
				"PM/dust",
				"PM/shine",
				"PM/music",
				"PM/exclamation",
				"PM/impact01",
				"PM/impact02",
				"PM/white smoke",
				"PM/fart",
				"PM/pouf star",
				"PM/pouf star small",
				"PM/eat fridge",
				"PM/bubbles pink",
				"PM/bubbles blue",
				"PM/loading",
                "PM/intro_box_01",
                "PM/intro_box_02",
                "PM/intro_box_03",
				"PM/fx_urine_01",
				"PM/fx_urine_02",
				"PM/what",
				"PM/vomit",
				"PM/hungry",
				"PM/crash",
				"PM/fx_urine_03",
				"PM/fx_urine_04"
	};

	/// <summary>
	/// Works only in PM mode. It first removes the previous test element and refreshes the
	/// renderer; an empty field then creates nothing, and int.Parse throws on text that is not a
	/// number. The element is added at (5,5) facing "front1".
	/// </summary>
	protected void createElem(){

		if(_mode_animPM == false)
			return;

		if(elemCreated != null){
			Main.Instance.RemoveElement(elemCreated);
			GameObject.Destroy(elemCreated.gameObject);
			elemCreated = null;

			Main.Instance.RefreshRenderer();
		}

		if(sIdItemToCreate.Length > 0){

			int id = int.Parse(sIdItemToCreate);

			ItemModel item = ItemModel.GetItemModel(id);

			// create a element
			elemCreated = Main.Instance.AddItemModel (item, "front1", new Vector2(5,5), true);
		}
	}

	// Make the contents of the window for animations
	protected void ViewAnimPreview(int windowID)
	{
		// The conditional binds first, so the label is either "PM" or "Item <ref> <orientation>".
		GUILayout.Label(_mode_animPM ? "PM" : "Item " + reftxt + " " + _selectObjectOrient);
		if (_mode_animPM)
		{
			// The test item that Return creates; the PM sequences then play with it as their object.
			GUILayout.BeginHorizontal();
			AddLabel("Item to create (Return) : ");
			sIdItemToCreate = GUILayout.TextField(sIdItemToCreate);
			GUILayout.EndHorizontal();
		}

		// A null model means a load is still running. AskEnd leaves an empty model after a failed
		// load, so the window shows "No animation" instead.
		if (currentAnimationModel == null || currentAnimationModel.ListStep.Count == 0)
		{
			GUILayout.Label((currentAnimationModel == null) ? "Loading..." : "No animation");
			return;
		}

		// The combo lists the sorted steps; GetIndex goes back to the ListStep index.
		currentAnimationId = sAnimTag.GetIndex(comboBoxControl.Show());
		AnimationModel.AnimSequence anim = currentAnimationModel.ListStep[currentAnimationId];

		GUILayout.Space(COMBOBOX_HEIGHT);
		GUILayout.BeginHorizontal();
		AddLabel("Tag " + anim.tagID + " : " + AnimTagModel.GetAnimTagName(anim.tagID));
		// Only one tag editor can be open at a time. The sequence is stored statically so that
		// CallBackAnimTagSelected can find it later.
		if (GUILayout.Button("Tag") && GUIAnimTagEdition.instance == null)
		{
			// The tag window lists the tags no step uses yet; the one picked goes to this sequence
			// (CallBackAnimTagSelected).
			m_currentSequence = anim;
			GUIAnimTagEdition tagEdition = gameObject.AddComponent<GUIAnimTagEdition>();
			tagEdition.SetSelectionMod(anim.name, m_takenTagList);
		}
		GUILayout.EndHorizontal();

		if (GUILayout.Button("Play"))
		{
			LaunchAnimSequence(anim);
		}
	}

	void Save(bool modeAnimPm)
	{
	}

	/// <summary>
	/// Closes the cursor's choice circle and resets the timer, then packs the object (the
	/// selection, else the test element), the model, the sequence and the tag. The call order is
	/// clear the queue, enqueue PREVIEWANIM, then finish the current state.
	/// </summary>
	void LaunchAnimSequence(AnimationModel.AnimSequence anim, int animTag = 0)
	{
		Cursor cursor = Cursor.Instance;
		if(cursor){
			cursor.CloseChoiceCircle();
		}

		_timer = 0.0f;
			object[] itemModelAnim = new object[]{
				(_selectedObject != null) ? (object)_selectedObject : elemCreated,
                                   currentAnimationModel, 
                                   anim, 
                                   animTag };

			Main.Instance.myPerfectMan.ClearAnimStateQueue();
			Main.Instance.myPerfectMan.EnqueueAnimState(CharacterConstants.ANIMATION_STATES.PREVIEWANIM, itemModelAnim);
			Main.Instance.myPerfectMan.FinishCurrentAnimState();
	}

	/// <summary>
	/// Switches off the character's AI controller.
	/// </summary>
	private void EndAnim()
	{
		Main.Instance.myPerfectMan.aiController.isAIEnabled = false;
	}

	/// <summary>
	/// Waits one frame, sets the PM element types, then loads the PM animation XML. OnXmlLoaded is
	/// the success callback, no error callback is given, and true is passed as an extra parameter.
	/// </summary>
	IEnumerator LoadPMAnims()
	{
		yield return true;
		refreshPMCurrentAnimType();
		{
			WwwRes loaderAnimInformation = ObjectFactory.instance.GetXmlLoader(AnimationModel.getPMAnimationFilename(), true);
			_loaderXml = this.gameObject.AddComponent<ObjectLoader>();
			_loaderXml.SetParams(loaderAnimInformation, string.Empty, typeof(string), new CallBackLoad(OnXmlLoaded), null, new object[]{ true });
		}
	}

	/// <summary>
	/// An item that already holds an animModel uses it directly, and an animated item loads its
	/// XML. Any other item goes to AskEnd, which yields an empty model and the "No animation"
	/// label.
	/// </summary>
	IEnumerator LoadAnims()
	{
		yield return true; // a wait for 1 frame is necessary somehow
		
		GetAllStates(_selectedObject);

		if (_selectedObject != null && _selectedObject.itemModel != null && _selectedObject.itemModel.animModel != null){
			Debug.Log("LoadAnims");
			currentAnimationModel = _selectedObject.itemModel.animModel;
            refreshAnimationCombobox();
        } else {
			if(_selectedObject.itemModel.animated){
				WwwRes loaderAnimInformation = ObjectFactory.instance.GetXmlLoader(AnimationModel.getAnimationFilename(_selectedObject.itemModel.id, true), true);
				_loaderXml = this.gameObject.AddComponent<ObjectLoader>();
				// The same method serves as both callbacks, so OnXmlLoaded also receives failed
				// loads and checks error itself.
				_loaderXml.SetParams(loaderAnimInformation, string.Empty, typeof(string), new CallBackLoad(OnXmlLoaded), new CallBackLoad(OnXmlLoaded));
			}else{
				
				string path = AnimationModel.getAnimationSavepath(_selectedObject.itemModel.id, true);
				AskEnd(false);
			}
		}
	}

	/// <summary>
	/// A load error, or a root tag other than "animations", goes to AskEnd and leaves an empty
	/// model. Otherwise the parsed tree becomes the model and the combo is rebuilt.
	/// </summary>
	private void OnXmlLoaded(ObjectLoader obj)
	{
		string txt = obj.Text;
		if (obj.error != null)
		{
			Debug.LogError(obj.error);
			AskEnd(false);
			return;
		}

		XMLParser parser = new XMLParser();
		XMLNode root = parser.Parse(txt);
		if (root == null || root.tag != "animations")
 		{
			AskEnd(false);
			return;
		}

		currentAnimationModel = new AnimationModel(root);
		refreshAnimationCombobox();
	}

	/// <summary>
	/// Stops the loading coroutines and removes the loader component. When no model arrived, it
	/// supplies one with no steps, so the window stops showing "Loading...".
	/// </summary>
	public void AskEnd(bool forceEnd = false)
	{
		StopAllCoroutines();
		Destroy(_loaderXml);
		if (_selectedObject != null)
		{
			_selectedObject.ReinitZ();
		}

		if(currentAnimationModel == null){
			currentAnimationModel = new AnimationModel(null);
			currentAnimationModel.ListStep = new List<AnimationModel.AnimSequence>();
		}
	}

	/// <summary>
	/// Finds the child clip tagged with the object's orientation and keeps the part of each state
	/// before ':'. Two entries, "hide object" and "show object", are always appended. For example,
	/// states {"idle:0","open:1"} give {"idle","open","hide object","show object"}. An object with
	/// no UMovieClip gets an empty list, and a null object leaves nameStates unchanged.
	/// </summary>
	private void GetAllStates(EditableObject editObj)
	{
		 if(editObj == null){
		 	return;
		 }
		
		GameObject go = editObj.graphicObject;
				
		if(go.GetComponent<UMovieClip>() as UMovieClip)
		{

			UMovieClip movieClip = go.GetComponent<UMovieClip>();
			UMovieClip child = null;

			UMovieClipBase orientedComponent = movieClip.FindByTag(editObj.Orientation);
            if ( orientedComponent != null )
			    child = orientedComponent.GetComponent<UMovieClip>(); // this is it: the movieclip to display

			nameStates = null;
			int nbStates = 0;
			if (child != null && child.states != null){
				nbStates = child.states.Length;
			}

			if(nbStates == 0){

				nameStates = new string[2];

				nameStates[0] = "hide object";
				nameStates[1] = "show object";

			}else if(child != null){
				nameStates = new string[nbStates + 2];
				
				for (int i = 0; i < nbStates; ++i) {
					
					nameStates[i] = child.states[i].Split(':')[0];
					
				}
				
				nameStates[nbStates] = "hide object";
				nameStates[nbStates + 1] = "show object";
			}
			
			refreshItemCurrentAnimType();
		}
		else
		{
			nameStates = new string[0];
			refreshItemCurrentAnimType();
		}

	}

	/// <summary>
	/// A matching type does nothing. Otherwise the element is replaced by a fresh one of the new
	/// type at the same position, so its previous settings are lost.
	/// </summary>
	private void changeAnimStepType(int pos, string type)
	{
		AnimationModel.AnimSequence anim = currentAnimationModel.ListStep[currentAnimationId];
		AnimationModel.AnimElem elem = anim.list[pos];

		if(elem.type == type){
			return;
		}

		removeAnimStep(pos);

		addAnimStep(pos, type);

	}

	/// <summary>
	/// Defaults: a flash step takes the first state name, an fx step takes the first path
	/// "FX/hide_shadow", and a sound step gets an empty name. An unknown type inserts nothing.
	/// </summary>
	private void addAnimStep(int pos, string type)
	{
		AnimationModel.AnimSequence anim = currentAnimationModel.ListStep[currentAnimationId];

		AnimationModel.AnimElem newElem;

		if(type == "anim flash"){

			newElem = new AnimationModel.AnimElem();
			
			newElem.type = "anim flash";
			
			newElem.name = nameStates[0];

		}else if(type == "anim 3d"){

			newElem = new AnimationModel.AnimElem();
			
			newElem.type = "anim 3d";

		}else if(type == "fx"){

			newElem = new AnimationModel.AnimElem();
		
			newElem.type = "fx";
			
			newElem.name = strFxComplete[0];

		}else if(type == "sound"){

			newElem = new AnimationModel.AnimElem();
			
			newElem.type = "sound";
			
			newElem.name = "";

		}else{
			return;
		}

		anim.list.Insert(pos, newElem);

		// The open flag is inserted at the same index, so the flag list stays aligned with the
		// elements.
		_listAnimOpened.Insert(pos, true);
	}

	/// <summary>
	/// A flash step is the default whenever the object has states.
	/// </summary>
	private void addDefaultAnimStep(int pos)
	{
		if(nameStates != null && nameStates.Length > 0){

			addAnimStep(pos, "anim flash");

		}else{
			
			addAnimStep(pos, "anim 3d");
		}
	}

	/// <summary>
	/// Removes at the same index from both lists to keep them aligned.
	/// </summary>
	private void removeAnimStep(int pos)
	{
		AnimationModel.AnimSequence anim = currentAnimationModel.ListStep[currentAnimationId];
		
		anim.list.RemoveAt(pos);

		_listAnimOpened.RemoveAt(pos);
	}

	/// <summary>
	/// Keeps only ASCII letters, digits and underscores; "my-anim 2!" becomes "myanim2".
	/// </summary>
	public static string RemoveSpecialCharacters(string str)
	{
		return Regex.Replace(str, "[^a-zA-Z0-9_]+", "", RegexOptions.None);

	}
	
	/// <summary>
	/// "" parses as 0, and "3." becomes "3.0". float.Parse uses the current culture's separators,
	/// so a comma's meaning depends on that culture.
	/// </summary>
	public static float formatForFloat(string str)
	{
		if(str.Length == 0)
			str = "0";
		
		if(str.EndsWith("."))
			str += "0";
		
		if(str.EndsWith(","))
			str += "0";
			
		return float.Parse(str);
	}

	/// <summary>
	/// Returns the first exact match, or -1.
	/// </summary>
	private int GetIndexInList(string s, List<string> list)
	{
		int count = list.Count;
		for (int i = 0; i < count; ++i)
		{
			if (s == list[i])
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A null array returns -1, like no match.
	/// </summary>
	private int GetIndexInArray(string s, string[] list)
	{
		if (list == null)
		{
			return -1;
		}
		int count = list.Length;
		for (int i = 0; i < count; ++i)
		{
			if (s == list[i])
			{
				return i;
			}
		}
		
		return -1;
	}

    /// <summary>
    /// The tag editor calls this with the chosen tag. It writes the tag to the sequence stored when
    /// Tag was clicked, then rebuilds the combo; it is ignored when no window or no stored sequence
    /// exists.
    /// </summary>
    public static void CallBackAnimTagSelected(int _tagID)
    {
        if (instance != null)
        {
            if (m_currentSequence != null)
            {
                m_currentSequence.tagID = _tagID;
                AnimationPreview.Refresh();
            }
        }
    }

    public static void Refresh()
    {
        if (instance != null)
        {
            instance.refreshAnimationCombobox(true);
        }
    }

    private static AnimationModel.AnimSequence m_currentSequence = null;

    /// <summary>
    /// A width of zero or less measures the text with the label style; a positive width is used as
    /// given.
    /// </summary>
    public static int GetLabelWidth(string _label, int _width)
    {
        int ret = _width;

        if (_width <= 0)
        {
            ret = (int)GUI.skin.label.CalcSize(new GUIContent(_label)).x;
        }

        return ret;
    }

    /// <summary>
    /// Draws a non-expanding label and returns the width used, so callers can line up later
    /// controls.
    /// </summary>
    public static int AddLabel(string _label, int _width = 0, string _tooltip = "")
    {
        int width = GetLabelWidth(_label, _width);

        GUILayout.Label(_label, GUILayout.ExpandWidth(false), GUILayout.Width(width));

        return width;
    }

    private ComboBoxDebug comboBoxFx = null;
    private ComboBoxDebug comboBoxAnimPM = null;

	/// <summary>
	/// Holds seconds left to show messToDisplay; Update counts it down.
	/// </summary>
	private float timeToDisplayMess = 0;
	private string messToDisplay = string.Empty;

	/// <summary>
	/// Holds the item's reference id as text, or "0" in PM mode.
	/// </summary>
	private string reftxt = string.Empty;

	private int iControlIdSelected = -1;
}
