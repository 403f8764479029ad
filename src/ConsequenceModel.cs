/*
 * Defines the base for every consequence that an activity, mission, achievement or scenario can
 * trigger. It also holds a factory that maps each CONSEQUENCE_TYPE to a subclass and an XML parser
 * that builds one. Parsing creates the instance, reads isApplyOnBegin, splits the params attribute
 * on ';' into InitParams, loads the requirement list, and may build a second PM copy from
 * paramsPM. At run time callers use ApplyInitConsequence once, then ApplyLoopConsequence on each
 * tick and ApplyResultConsequence at the end. Each of these checks requirements, picks the PM copy
 * for PM actions, calls a Specific* hook that subclasses override, and logs through
 * SendConsequenceToWS when the hook reports success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsequenceModel 
{
	// Array of activity consequence options
	public string[] optionsConsequence = {
		string.Empty,
		"Creer objet produit",      //1,
		"Ajouter des points a une Jauge",   //2,
		"Ajouter de l'Xp",              //3,
		"Ajouter des points de Skill",      //4,
		"Changer l'etat du PM",         //5,
		"Generer des dechets",      //6,
		"Declencher un desastre",       //7,
		"Usure",    //8,
		"Deplacer le PM",       //9,
		"Salete",       //10,
		"Lancer une activite",      //11,
		"Changer la corpulence",        //12,
		"Manger",       //13,
		"Changer les vetements du PM",  //14,
		"Activite si habits",       //15,
		"Dormir habille",       //16,
		"Sortir bouffe pour manger",    //17,
		"Choisir maniere de manger",    //18,
		"Nettoyer les dechets",         //19,
		"Lancer une mission",           //20,
		"Stopper une activite",         //21,
		string.Empty,                   //22,
		string.Empty,                   //23,
		string.Empty,                   //24,
		string.Empty,                   //25,
		string.Empty,                   //26,
		string.Empty,                   //27,
		"Forcer un comportement",		//28,
		"Jouer une animation",			//29,
		"Donner de l'Argent",			//30,
		"Ajouter des points InLove",	//31,
		"Aucune",						//32,
		"Faire sortir le PM",			// 33
		"Faire revenir le PM",			// 34,
		"Jeter un type d'objet",		// 35
		string.Empty,					// 36
		string.Empty,					// 37
		string.Empty,					// 38
		string.Empty,					// 39
		"Jouer un son",					// 40
		"Afficher un objet desire",		// 41
		string.Empty,					// 42
		"Fun",							// 43
		string.Empty,					// 44
		"Dormir",						// 45
		"Changer les points XP",		// 46
		"Changer la valeur d'une Jauge"	// 47
	};

	// Array of mission consequence options
	public string[] optionsConsequenceMission = {
		string.Empty,
		string.Empty,                   //"Creer objet produit", //1, Bloque, because create items for non create item mission
		"Ajouter des points a une Jauge",   //2,
		"Ajouter de l'Xp",              //3,
		"Ajouter des points de Skill",      //4,
		"Changer l'etat du PM",         //5,
		"Generer des dechets",      //6,
		"Declencher un desastre",       //7,
		string.Empty,                   //"Usure", //8, Bloque, because not understandable for a first mission
		"Deplacer le PM",       //9,
		string.Empty,                   //"Salete", //10, Bloque, because not understandable for a first mission
		"Lancer une activite",      //11,
		"Changer la corpulence du PM",  //12,
		string.Empty,                   //"Manger", //13, Bloque, because requirement are needed
		"Changer les vetements du PM",  //14,
		string.Empty,                   //"Activite si habits", //15, Bloque, because requirement are needed
		string.Empty,                   //"Dormir habille", //16, Bloque, because requirement are needed
		string.Empty,                   //"Sortir bouffe pour manger",    //17, Bloque, because requirement are needed
		string.Empty,                   //"Choisir maniere de manger",    //18, Bloque, because requirement are needed
		string.Empty,                   //"Nettoyer les dechets", //19, Bloque, because not understandable for a first mission
		"Lancer une mission",           //20,
		string.Empty,                   //"Stopper une activite", //21, Bloque, because not understandable for a first mission
		"Gagner un objet",              //22,
		"Gagner un titre",              //23,
		"Terminer tutorial",            //24,
		string.Empty,                   //25,
		string.Empty,                   //26,
		"Peut stopper activite ON-OFF",                   //27,
		string.Empty,                   //"Forcer un comportement",//28,
		"Jouer une animation",			//29,
		"Donner de l'argent",			//30,
		"Ajouter des points InLove",	//31,
		"Aucune",						//32,
		"Faire sortir le PM",			// 33
		"Faire revenir le PM",			// 34,
		"Jeter un type d'objet",		// 35
		"Changer l'usure d'un objet",	// 36
		"Salir un objet",				// 37
		"Changer l'apparence du PM",	// 38
		string.Empty,					// 39
		"Jouer un son",					// 40
		"Afficher un objet desire",		// 41
		"Supprimer une mission", 		// 42
		string.Empty,					// 43
		"Ouvrir une popup",				// 44
		string.Empty,					// 45
		"Changer les points XP",		// 46
		"Changer la valeur d'une Jauge"	// 47
	};

	/// <summary>
	/// Short labels for scenario use, indexed like the two arrays above by the CONSEQUENCE_TYPE
	/// value. Each of the three arrays has 48 entries, and index 0 is empty because the enum starts
	/// at 1. An empty entry leaves that type without a label in that array.
	/// </summary>
	public string[] optionsConsequenceScenario = {
		string.Empty,
		string.Empty,					// "Creer objet produit"
		"Ajout Jauge",					// "Ajouter des points a une Jauge",
		"Ajout Xp",						// "Ajouter de l'Xp",
		"Points de Skill",				// "Ajouter des points de Skill",
		"Etat PM",						// "Changer l'etat du PM",
		"Dechet",						// "Generer des dechets",
		"Desastre",						// "Declencher un desastre",
		string.Empty,					// "Usure", 
		string.Empty,					// "Deplacer le PM",
		string.Empty,					// "Salete",
		string.Empty,					// "Lancer une activite",
		"Corpulence",					// "Changer la corpulence du PM",
		string.Empty,					// "Manger"
		"Vetements",					// "Changer les vetements du PM",
		string.Empty,					// "Activite si habits"
		string.Empty,					// "Dormir habille"
		string.Empty,         			// "Sortir bouffe pour manger"
		string.Empty,         			// "Choisir maniere de manger"
		string.Empty,         			// "Nettoyer les dechets"
		"Nouvelle mission",				// 20 "Lancer une mission"
		string.Empty,					// "Stopper une activite"
		"Gagner un objet",				// 22,
		"Gagner un titre",				// 23,
		"Terminer tutorial",			// 24,
		string.Empty,					// 25,
		string.Empty,					// 26,
		"Peut stopper activite ON-OFF",	// 27,
		string.Empty,					// "Forcer un comportement"
		"Jouer Animation",				// 29 "Jouer une animation"
		"Argent",						// 30 "Donner de l'Argent"
		"Points InLove",				// 31 "Ajouter des points InLove"
		"Aucune",						// 32 "Action ne rien faire"
		"Sortir",						// 33 "Faire sortir le PM"			
		"Revenir",						// 34 "Faire revenir le PM"			
		"Jeter",						// 35 "Jeter un type d'objet"		
		"User item",					// 36
		"Salir item",					// 37
		"Apparence",					// 38 
		"Gagner Objet Scenario",        // 39
		"Jouer un son",					// 40
		"Objet desire",					// 41 "Afficher un objet desire"		
		string.Empty,					// 42
		string.Empty,					// 43
		string.Empty,					// 44
		string.Empty,					// 45
		"Points XP",					// 46 "Changer les points XP"		
		string.Empty					// 47 "Changer la valeur d'une Jauge"		
	};

	// Enum for consequence category
	[System.Flags]
	public enum CATEGORY_OPTIONS           
	{
		ACTIVITY = 1 << 0,
		MISSION = 1 << 1,
		SCENARIO = 1 << 2,
		/// <summary>
		/// ALL is 7, the three bits combined, so a mask test against any single option matches it.
		/// </summary>
		ALL = ACTIVITY | MISSION | SCENARIO
	}

	// Allowed types for consequences
	protected uint[] m_allowedTypes;
	public uint[] allowedTypes { get { return m_allowedTypes; } }

	// Enum for consequence types
	public enum CONSEQUENCE_TYPE
	{
		/// <summary>
		/// Starting at 1 makes each value equal its index in the three option arrays, up to
		/// SET_GAUGE = 47; the range check in ParseConsequenceModel relies on this contiguous 1..N
		/// numbering.
		/// </summary>
		CREATE_ITEM = 1,
		ADD_GAUGE,
		ADD_XP,
		SKILL,
		PM_STATE,
		WASTE,
		DISASTER,
		USURY,
		MOVE,
		DIRT,
		ACTIVITY,
		SHAPE,
		EAT_FOOD,
		DRESS,
		DRESS_ACTIVITY,
		SLEEP_DRESSED,
		OUT_FOOD,
		EAT_WAY,
		CLEAN_WASTE,
		NEW_MISSION,
		STOP_ACTIVITY,
		GAIN_ITEM,
		GAIN_TITLE,
		STOP_TUTO,
		DEPRECTAED_ENABLE_IA,
		DEPRECTAED_ENABLE_GRAB,
		ENABLE_ABORT_ACTIVITY,
		FORCE_BEHAVIOR,
		PLAY_ANIM,
		MONEY,
		LOVE_POINTS,
		NONE,
		GO_OUT,
		COMEBACK,
		TRASH,
		ITEM_USURY,
		ITEM_DIRT,
		APPEARANCE,
		GAIN_SCENARIO_ITEM,
		PLAY_SOUND,
		ITEM_WANTED,
		KILL_MISSION,
		FUN,
		OPEN_POPUP,
		SLEEP,
		SET_XP,
		SET_GAUGE
	}

	// Enum for consequence categories
	public enum CONSEQUENCE_CATEGORY
	{
		/// <summary>
		/// InitParams compares categories with '&gt;' against ACTIVITY, so ACTIVITY must stay first
		/// (0); every later category gets its frequency forced to 0.
		/// </summary>
		ACTIVITY,
		MISSION,
		ACHIEVEMENT,
		SCENARIO
	}

	// Fields
	private ConsequenceModel.CONSEQUENCE_TYPE m_consequenceType;
	public ConsequenceModel.CONSEQUENCE_TYPE consequenceType { get { return m_consequenceType; } }

	/// <summary>
	/// Assigned by CreateConsequenceModel right after construction, not by the constructor.
	/// </summary>
	protected ConsequenceModel.CONSEQUENCE_CATEGORY m_consequenceCategory;
	public ConsequenceModel.CONSEQUENCE_CATEGORY consequenceCategory { get { return m_consequenceCategory; } }

	//Requirements
	protected List<RequirementModel> _requirementList = new List<RequirementModel>();
	public List<RequirementModel> requirementList { get { return _requirementList; } }

	/// <summary>
	/// Records that _requirementList has been evaluated; CheckRequirements evaluates only once
	/// until ResetRequirements or ApplyInitConsequence clears this flag.
	/// </summary>
	private bool m_isRequirementChecked;
	public void ResetRequirements()
	{
		m_isRequirementChecked = false;
	}

	/// <summary>
	/// Starts true, so IsActive reads true before any check; with an empty requirement list it
	/// stays true.
	/// </summary>
	private bool _isRequirementOK = true;
	public bool IsActive { get { return _isRequirementOK; } }
	
	/// <summary>
	/// Static target for CallBackTagSelected; only one consequence at a time can receive tag
	/// selections through it.
	/// </summary>
	public static ConsequenceModel editAnimTagConsequence = null;
	/// <summary>
	/// Separator for the params strings. Callers split with RemoveEmptyEntries, so "3;;2" yields
	/// two values, not three.
	/// </summary>
	public static readonly char[] PARAMS_SEPARATOR = {';'};


	/// <summary>
	/// Number of ';'-separated values that CheckParams requires, fixed per subclass through the
	/// constructor.
	/// </summary>
	protected int _paramsCount = 0;
	public int paramsCount { get { return _paramsCount; } }

	private Activity _activity = null;
	public Activity activity 
	{ 
		get
		{
			return _activity;
		}
		set 
		{
			_activity = value;
			// Keeps the PM copy pointed at the same activity, so both instances resolve
			// requirements and isPMAction against one object.
			if( ConsequencePM != null )
			{
				ConsequencePM.activity = _activity;
			}
		}
	}



	/// <summary>
	/// Set only when CheckParams accepts the count and SpecificInitParams returns true. Every Apply
	/// method does nothing while it is false, and the PM copy is parsed only when it is set.
	/// </summary>
	private bool m_isParamsInit;

	//Loop & frequency


	protected int m_applyLoopCount;
	/// <summary>
	/// Read by ApplyReconnexionConsequence; this class never sets it, so it stays false unless a
	/// subclass sets it.
	/// </summary>
	protected bool m_isReconnexionConsequence;
	/// <summary>
	/// Time between loop applications. A value of 0 means the consequence applies once instead,
	/// either on the first loop tick (isApplyOnBegin) or at result time.
	/// </summary>
	protected float m_frequency;
	public float frequency { get { return m_frequency; } }
	/// <summary>
	/// Loop progress, in the same units as loopTime; ApplyInitConsequence resets it to 0.
	/// </summary>
	protected float m_lastLoopAppliedTime;
	protected float m_nextLoopTimer;

	/// <summary>
	/// For consequences with frequency 0, chooses between a one-time apply on the first loop tick
	/// and an apply at result time.
	/// </summary>
	protected bool m_isApplyOnBegin;

	public bool isApplyOnBegin 
	{
		get { return m_isApplyOnBegin; }
		set { m_isApplyOnBegin = value; }
	}
	
	/// <summary>
	/// A second instance of the same type with its own parameters, used in place of this one when
	/// the activity is a PM action; null when no paramsPM was parsed.
	/// </summary>
	private ConsequenceModel m_consequencePM;
	public ConsequenceModel ConsequencePM
	{
		get { return m_consequencePM; }
		set { m_consequencePM = value; }
	}

	/// <summary>
	/// The category is not set here; CreateConsequenceModel assigns it, so an instance built
	/// directly keeps the default ACTIVITY.
	/// </summary>
	protected ConsequenceModel(ConsequenceModel.CONSEQUENCE_TYPE type, int paramsCount_)
	{
		m_consequenceType = type;
		_paramsCount = paramsCount_;
		_isRequirementOK = true;
		m_isParamsInit = false;
	}

	// Parameters management
	public virtual bool IsFriendConsequence()
	{
		// Default false. For a player who is not the main player, the Apply methods skip the
		// consequence unless a subclass returns true here.
		return false;
	}

	/// <summary>
	/// Routes a tag selection to the instance stored in editAnimTagConsequence; returns false when
	/// none is set.
	/// </summary>
	public static bool CallBackTagSelected(int _tagID)
	{
		if (editAnimTagConsequence != null)
		{
			return editAnimTagConsequence.SpecificCallBackTagSelected(_tagID);
		}
		return false;
	}

	/// <summary>
	/// Maps a type to its subclass. A type with no case, such as values 25 and 26, asserts and
	/// returns null. The category is stamped only on a created instance.
	/// </summary>
	public static ConsequenceModel CreateConsequenceModel(ConsequenceModel.CONSEQUENCE_CATEGORY category, ConsequenceModel.CONSEQUENCE_TYPE type)
	{
		ConsequenceModel result = null;
		switch (type)
		{
		case ConsequenceModel.CONSEQUENCE_TYPE.DISASTER:
			result = new DisasterConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.WASTE:
			result = new WasteConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ADD_GAUGE:
			result = new AddGaugeConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.CREATE_ITEM:
			result = new CreateItemConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.PM_STATE:
			result = new PMStateConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SKILL:
			result = new SkillConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ADD_XP:
			result = new AddXPConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.USURY:
			result = new UsuryConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.MOVE:
			result = new MoveConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.DIRT:
			result = new DirtConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ACTIVITY:
			result = new ActivityConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SHAPE:
			result = new ShapeConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.EAT_FOOD:
			result = new EatFoodConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.DRESS:
			result = new DressConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.DRESS_ACTIVITY:
			result = new DressActivityConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SLEEP_DRESSED:
			result = new SleepDressedConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.OUT_FOOD:
			result = new OutFoodConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.EAT_WAY:
			result = new EatWayConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.CLEAN_WASTE:
			result = new CleanWasteConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.NEW_MISSION:
			result = new NewMissionConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.STOP_ACTIVITY:
			result = new StopActivityConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.GAIN_ITEM:
			result = new GainObjectConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.GAIN_TITLE:
			result = new GainTitleConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.STOP_TUTO:
			result = new StopTutorialConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ENABLE_ABORT_ACTIVITY:
			result = new EnableAbortActivityConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.FORCE_BEHAVIOR:
			result = new ForceBehaviorConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.PLAY_ANIM:
			result = new PlayAnimConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.MONEY:
			result = new MoneyConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.LOVE_POINTS:
			result = new LovePointsConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.NONE:
			result = new NoneConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.GO_OUT:
			result = new GoOutConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.COMEBACK:
			result = new ComeBackConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.TRASH:
			result = new TrashConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ITEM_USURY:
			result = new ItemUsuryConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ITEM_DIRT:
			result = new ItemDirtConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.APPEARANCE:
			result = new AppearanceConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.GAIN_SCENARIO_ITEM:
			result = new GainScenarioItemConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.PLAY_SOUND:
			result = new PlaySoundConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.ITEM_WANTED:
			result = new ItemWantedConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.KILL_MISSION:
			result = new KillMissionConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.FUN:
			result = new FunConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.OPEN_POPUP:
			result = new OpenPopupConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SLEEP:
			result = new SleepConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SET_XP:
			result = new SetXPConsequenceModel();
			break;
		case ConsequenceModel.CONSEQUENCE_TYPE.SET_GAUGE:
			result = new SetGaugeConsequenceModel();
			break;
		}
		if (result == null)
		{
			DebugUtils.Assert("Missing class for ConsequenceModel type : " + type.ToString() + "(" + ((int)type) + ")");
		}
		else
		{
			result.m_consequenceCategory = category;
		}
		return result;
	}

	/// <summary>
	/// Expects a node tagged 'consequence' with an integer 'type' attribute; int.Parse throws on a
	/// missing or non-numeric value rather than returning null.
	/// </summary>
	public static ConsequenceModel ParseConsequenceModel(ConsequenceModel.CONSEQUENCE_CATEGORY category, XMLNode consequenceNode)
	{
		if(consequenceNode.tag == "consequence")
		{
			int	type = int.Parse(consequenceNode.attributes["type"]);
			// Valid types run from 1 to the enum's member count (47); for example, 48 and 0 are
			// rejected with an assert and null.
			if ( type > System.Enum.GetValues(typeof(ConsequenceModel.CONSEQUENCE_TYPE)).GetLength(0) || type <= 0)
			{
				DebugUtils.Assert("Consequence type unknown :" + type.ToString());
				return null;
			}
			ConsequenceModel consequenceModel = CreateConsequenceModel(category, (ConsequenceModel.CONSEQUENCE_TYPE)type);
			if (consequenceModel != null)
			{
				// Any positive number enables isApplyOnBegin; 0, a negative value or a missing
				// attribute disables it.
				if(consequenceNode.attributes.ContainsKey("isApplyOnBegin"))
				{
					int applyOnBegin = int.Parse(consequenceNode.attributes["isApplyOnBegin"]);
					consequenceModel.isApplyOnBegin = (applyOnBegin > 0);
				}
				else
				{
					consequenceModel.isApplyOnBegin = false;
				}

				// Params are read before the requirements and the PM copy, because the PM branch
				// below depends on the m_isParamsInit value set here.
				consequenceModel.DeserializeParam(consequenceNode);

				// Attribute
				foreach(XMLNode attributeNode in consequenceNode.children)
				{
					// Attribute List for requirement
					if (attributeNode.tag == "requirement_list") {
						// Only children tagged requirement_list are used; several such nodes
						// append to the same list.
						consequenceModel.InitListRequirement(attributeNode);
					}
				}
				
				// PM consequence management
				if(consequenceModel.m_isParamsInit && consequenceNode.attributes.ContainsKey("paramsPM"))
				{
					// CreateConsequencePM first seeds the copy with this instance's params;
					// DeserializeParamsPM below then replaces them with paramsPM.
					consequenceModel.CreateConsequencePM();
					ConsequenceModel pmConsequenceModel = consequenceModel.ConsequencePM;

					// Nouvelle instance pour le PM
					pmConsequenceModel.DeserializeParamsPM(consequenceNode);
					// The PM copy's isApplyOnBegin is separate from this instance's and defaults
					// to false in the same way.
					if(consequenceNode.attributes.ContainsKey("isApplyOnBeginPM"))
					{
						int applyOnBeginPM = int.Parse(consequenceNode.attributes["isApplyOnBeginPM"]);
						pmConsequenceModel.isApplyOnBegin = (applyOnBeginPM > 0);
					}
					else
					{
						pmConsequenceModel.isApplyOnBegin = false;
					}
				}
			}
			return consequenceModel;
		}
		DebugUtils.Assert("No Consequence found in node");
		return null;
	}

	protected virtual bool SpecificCallBackTagSelected(int _tagID)
	{
		return false;
	}

	/// <summary>
	/// Order matters: the count check gates the subclass parse, and the frequency reset runs last,
	/// so it overrides any frequency the subclass has just parsed.
	/// </summary>
	public void InitParams(string[] _strParamsList)
	{
		if(! this.CheckParams(_strParamsList))
			return;

		if(SpecificInitParams(_strParamsList))
			this.m_isParamsInit = true;

		// Every category after ACTIVITY (MISSION, ACHIEVEMENT, SCENARIO) loses its frequency, so
		// periodic loop application only runs for activity consequences; a mission Waste
		// consequence with frequency 2 becomes 0 here.
		if(this.consequenceCategory > ConsequenceModel.CONSEQUENCE_CATEGORY.ACTIVITY)
			this.m_frequency = 0 ;
	}

	// Add requirements to a list
	private void InitListRequirement(XMLNode attributeNode)
	{
		// Requirements that ParseRequirementModel returns as null are dropped without notice.
		foreach (XMLNode requirementNode in attributeNode.children)
		{
			RequirementModel requirement = RequirementModel.ParseRequirementModel(requirementNode);
			if (requirement != null)
			{
				_requirementList.Add(requirement);
			}
		}
	}

	/// <summary>
	/// Subclasses parse their values here; returning false leaves the consequence uninitialized, so
	/// it never applies.
	/// </summary>
	protected virtual bool SpecificInitParams(string[] _strParamsList)
	{
		return false;
	}

	// PM consequence
	public virtual void CreateConsequencePM()
	{
		// Builds the copy through the factory so it has the same type and category, then
		// round-trips this instance's params through GetStringParams. With the base
		// GetStringParams the split yields no values, which CheckParams accepts only when
		// paramsCount is 0.
		this.m_consequencePM = CreateConsequenceModel(m_consequenceCategory, m_consequenceType);

		string strParams = this.GetStringParams();
		string[] strParamsList = strParams.Split (PARAMS_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
		m_consequencePM.InitParams(strParamsList);
	}
	
	// for export excel
	public virtual string[] ParamList
	{
		// Empty by default; subclasses list their parameters for export.
		get{ return new string[0]; }
	}

	public void SetExteriorParam(object param)
	{
		// Forwards the value to both this instance and the PM copy so they stay in step.
		SetSpecificExteriorParam(param);

		if(ConsequencePM != null)
			ConsequencePM.SetSpecificExteriorParam(param);
	}
	
	public virtual void SetSpecificExteriorParam(object param)
	{
	}

	public virtual void Reset()
	{
	}

	// Apply consequence
	public void ApplyActivityInitConsequence(Character perfectman, Activity _activity, int consequenceId)
	{
		// Setting the property also hands the activity to the PM copy; a null activity is passed
		// on as id 0.
		activity = _activity;
		uint activityId = 0;
		if(activity != null)
			activityId = _activity.Id;

		ApplyInitConsequence(perfectman, activityId, consequenceId);
	}

	/// <summary>
	/// Checks every requirement without stopping at the first failure, and caches the combined
	/// result. Each requirement is given this consequence's activity before it is checked.
	/// </summary>
	bool CheckRequirements(PlayerModel _playerModel)
	{
		if (!m_isRequirementChecked)
		{
			_isRequirementOK = true;
			foreach (RequirementModel requirement in _requirementList)
			{
				// Affect Requirement for a specific activity
				requirement.activity = activity;
				if (!requirement.CheckRequirement(_playerModel, false))
				{
					_isRequirementOK = false;
				}
			}
			m_isRequirementChecked = true;
		}
		return _isRequirementOK;
	}

	/// <summary>
	/// Clears the requirement cache before checking, so every init re-evaluates requirements; the
	/// loop and result calls that follow reuse that outcome until the next reset.
	/// </summary>
	public void ApplyInitConsequence(Character perfectman, uint fromId, int consequenceId)
	{
		if (m_isParamsInit)
		{
			ConsequenceModel consequenceToApply = this;

			m_isRequirementChecked = false;
			if(! CheckRequirements(perfectman.PlayerInfo))
				return;

			if (ConsequencePM != null && activity != null && activity.isPMAction)
				consequenceToApply = ConsequencePM;

			if(!perfectman.PlayerInfo.isMainPlayer && ! consequenceToApply.IsFriendConsequence())
				return;

			// Loop bookkeeping restarts here, so ApplyInitConsequence must run before the first
			// ApplyLoopConsequence of a run.
			m_lastLoopAppliedTime = 0;
			m_applyLoopCount = 0;
			bool applyOnInit = consequenceToApply.SpecificApplyInitConsequence(perfectman);

			
			// The init hook has already run by this point; this line only decides whether the
			// application is logged, which is skipped for activities that ActivityModel says need
			// no log.
			if(this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && !ActivityModel.IsActivityNeedLog(fromId))
				return;

			if (applyOnInit)
				consequenceToApply.SendConsequenceToWS(fromId, consequenceId, 1);

		}
	}

	protected virtual bool SpecificApplyInitConsequence(Character perfectman)
	{
		return false;
	}

	/// <summary>
	/// Called repeatedly with an increasing loopTime. Frequency consequences apply once per whole
	/// elapsed period, and apply-on-begin consequences apply once on the first tick.
	/// </summary>
	public void ApplyLoopConsequence(float loopTime, Character perfectman, uint fromId, int consequenceId, bool _sendWS = true)
	{
		if (m_isParamsInit)
		{
			if(! CheckRequirements(perfectman.PlayerInfo))
				return;

			ConsequenceModel consequenceToApply = this;

			if (ConsequencePM != null && activity != null && activity.isPMAction)
				consequenceToApply = ConsequencePM;

			if(!perfectman.PlayerInfo.isMainPlayer && ! consequenceToApply.IsFriendConsequence())
				return;

			int applyStep = 0;
            bool bActivate = false;
			
			// frequency consequences
			if(consequenceToApply.m_frequency > 0)
			{
				// Don't use lastLoopApplied !!! because not apply in order in same world
				m_nextLoopTimer = loopTime - m_lastLoopAppliedTime;
				// Clamps to 0, so a loopTime earlier than the last applied time gives no steps
				// instead of a negative count.
				m_nextLoopTimer = Mathf.Max(m_nextLoopTimer, 0);
				
				// Worked example: frequency 2, last applied 0 and loopTime 7 give a timer of 7 and
				// applyStep 3. The last applied time then becomes 7 - (7 - 3*2) = 6, keeping the
				// leftover time for the next tick.
				applyStep = (int)(m_nextLoopTimer / m_frequency);
				if (applyStep > 0)
				{
					// The timing fields are written and read on this instance, so a PM copy
					// shares the same timing.
					m_lastLoopAppliedTime = loopTime - (float) (m_nextLoopTimer - applyStep * m_frequency);
					// applyStep is passed as the percent argument, so a subclass scales its effect
					// by the number of periods; for example, 3 periods of a 5-item waste spawn 15
					// items.
					bActivate = consequenceToApply.SpecificApplyConsequence(perfectman, applyStep);
				}

				// Runs on every tick of a frequency consequence, whether or not a period has
				// elapsed.
				consequenceToApply.SpecificPermanentLoopConsequence();

                // Send WS
				if (bActivate)
				{
					// Returning here also skips CheckEndActivity at the end of the method.
					if(this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && !ActivityModel.IsActivityNeedLog(fromId))
						return;
					
					// The logged progress is the running total of applied periods, not just the
					// periods of this tick.
					m_applyLoopCount += applyStep;
					if (_sendWS)
						consequenceToApply.SendConsequenceToWS(fromId, consequenceId, m_applyLoopCount);
				}

			}
			else if(consequenceToApply.m_frequency == 0 && consequenceToApply.m_isApplyOnBegin)
			{
				if(perfectman.PlayerInfo.isMainPlayer || consequenceToApply.IsFriendConsequence())
				{
					// m_applyLoopCount acts as a done flag here: it stays 0 only until the first
					// successful apply after ApplyInitConsequence.
					if(m_applyLoopCount == 0)
					{
						bActivate = consequenceToApply.SpecificApplyConsequence(perfectman, 1);
						// Send WS
						if (bActivate)
						{
							m_applyLoopCount++;
							
							if(this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && !ActivityModel.IsActivityNeedLog(fromId))
								return;

							if (_sendWS)
								consequenceToApply.SendConsequenceToWS(fromId, consequenceId, 1);
						}
					}
				}
			}
			// Reached on every tick unless one of the early returns above was taken.
			CheckEndActivity(perfectman);
		}
	}
	
	protected virtual void SpecificPermanentLoopConsequence()
	{
		// To be surcharged
	}
	
	/// <summary>
	/// Returns whether anything was applied; only a true result leads to a SendConsequenceToWS log.
	/// percent is a fraction for result calls and a period count for loop calls.
	/// </summary>
	protected virtual bool SpecificApplyConsequence(Character perfectman, float percent)
	{
		return false;
	}
	
	protected virtual void CheckEndActivity(Character perfectman)
	{
		// To be surcharged
	}
	
	/// <summary>
	/// Applies only consequences with frequency 0 that are not apply-on-begin, so the loop,
	/// first-tick and result paths each handle a separate set of consequences.
	/// </summary>
	public void ApplyResultConsequence(Character perfectman, uint fromId, int consequenceId, float percent = 1.0f, bool _sendWS = true)
	{
		if (m_isParamsInit)
		{
			if(! CheckRequirements(perfectman.PlayerInfo))
				return;

			ConsequenceModel consequenceToApply = this;

			// PM specific init action choose
			if (ConsequencePM != null && activity != null && activity.isPMAction)
				consequenceToApply = ConsequencePM;

			bool bActivate = false;
			if(consequenceToApply.m_frequency == 0 && !consequenceToApply.m_isApplyOnBegin)
			{
				if(perfectman.PlayerInfo.isMainPlayer || consequenceToApply.IsFriendConsequence())
				{
					bActivate = consequenceToApply.SpecificApplyConsequence(perfectman, percent);
				}
			}

			// Send WS
			if (bActivate)
			{
				if (_sendWS)
				{
					// Unlike in the loop path, this log check runs only when _sendWS is true.
					if(this.m_consequenceCategory == CONSEQUENCE_CATEGORY.ACTIVITY && !ActivityModel.IsActivityNeedLog(fromId))
						return;

					consequenceToApply.SendConsequenceToWS(fromId, consequenceId, percent);
				}
			}
		}
	}

	/// <summary>
	/// Replays the result with source id 0 and no log; it still does nothing for loop or
	/// apply-on-begin consequences.
	/// </summary>
	public void ApplyReconnexionConsequence(Character perfectman)
	{
		if (m_isReconnexionConsequence)
		{
			ApplyResultConsequence(perfectman, 0, 0, 1.0f, false);
		}
	}

	// for PM after mission begin
	public void ReApplyResultConsequence(Character perfectman)
	{
		// Unlike the other Apply methods, this skips the main-player/friend check and calls the
		// re-apply hook directly.
		if (m_isParamsInit)
		{
			if(! CheckRequirements(perfectman.PlayerInfo))
				return;

			ConsequenceModel consequenceToApply = this;

			// PM specific init action choose
			if (ConsequencePM != null && activity != null && activity.isPMAction)
				consequenceToApply = ConsequencePM;

			consequenceToApply.SpecificReApplyResultConsequence(perfectman);
		}
	}

	protected virtual void SpecificReApplyResultConsequence(Character perfectman)
	{
	}
	
	/// <summary>
	/// The default does nothing; subclasses log the application with the ids and progress they are
	/// given.
	/// </summary>
	protected virtual void SendConsequenceToWS(uint fromId, int consequenceId, float progress = 1.0f)
	{
	}
	
	/// <summary>
	/// The default accepts every consequence; overrides can write a reason into _sInvalidDataStr.
	/// </summary>
	public virtual bool CheckValidity(ref string _sInvalidDataStr)
	{
		return true;
	}

	/// <summary>
	/// A null list counts as zero values, so a node without params passes only when paramsCount is
	/// 0. Otherwise the count must match exactly, and a mismatch is logged with both counts.
	/// </summary>
	protected virtual bool CheckParams(string[] _strParamsList)
	{
		bool ok = false;
		
		if(_strParamsList == null)
		{
			if(this.paramsCount == 0)
				ok = true;
			else
				ok = false;
		}
		else if(_strParamsList.Length == this.paramsCount)
				ok = true;
		
		if( !ok)
			Log.Error("Missing parameter in consequence '" + consequenceType.ToString() + "' (" + ((int)consequenceType) + ") : " + (_strParamsList == null ? 0 : _strParamsList.Length) + " instead of " + this.paramsCount);
		
		return ok;
	}

	/// <summary>
	/// A missing params attribute calls InitParams with null rather than an empty array; both pass
	/// CheckParams only when paramsCount is 0.
	/// </summary>
	public virtual void DeserializeParam(XMLNode consequenceNode)
	{
		if(consequenceNode.attributes.ContainsKey("params"))
		{
			string strParams = consequenceNode.attributes["params"];
			string[] strParamsList = strParams.Split (PARAMS_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
			InitParams(strParamsList);
		}
		else
		{
			InitParams(null);
		}
	}

	/// <summary>
	/// Unlike DeserializeParam, a missing paramsPM leaves the copy as CreateConsequencePM seeded
	/// it.
	/// </summary>
	public virtual void DeserializeParamsPM(XMLNode consequenceNode)
	{
		if(consequenceNode.attributes.ContainsKey("paramsPM"))
		{
			string strParams = consequenceNode.attributes["paramsPM"];
			string[] strParamsList = strParams.Split (PARAMS_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
			InitParams(strParamsList);
		}
	}

	/// <summary>
	/// Must produce a string that splits back into paramsCount values, since CreateConsequencePM
	/// feeds it into InitParams.
	/// </summary>
	public virtual string GetStringParams()
	{
		return string.Empty;
	}

	public virtual float GetTimeToFinish(PlayerModel _player, bool _isPmAction)
	{
		// PM specific init action choose
		if (_isPmAction && ConsequencePM != null)
			return ConsequencePM.GetTimeToFinish(_player, true);
		
		return -1;
	}

	public virtual string GetInfosForExportExcel()
	{
		return consequenceType.ToString();
	}
	
}
