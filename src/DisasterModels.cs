/*
 * Holds the tuning values for each kind of disaster and keeps them in a static registry keyed by
 * disaster type. The Deserialize coroutine waits on a loader, unzips the downloaded bytes and
 * parses them as XML, then walks the top-level nodes. Each "disaster" node passes through
 * DeserializeDisasterModel, which calls CreateDisasterModel to pick the subclass and ParseConfig,
 * which calls ReadParam once per attribute; AddDisasterModel then stores the model. A "GuiConfig"
 * node fills the shared disasterGuiConfig. The lookup helpers read that registry by type, by ID or
 * by both, and every instance shares the registry and the ID counter, which Deserialize rebuilds
 * before DisasterManager.instance.Init runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for every disaster kind; the constructor is protected, so instances come from the
/// three subclasses, normally built through CreateDisasterModel.
/// </summary>
public class DisasterModel : System.ICloneable
{
    //------------------------------------------------------------------------
    public enum DISASTER_TYPE
    {
        /// <summary>
        /// Values are stored by integer in the XML "type" attribute, and the registry is built by
        /// casting 0 to count-1, so members must stay contiguous from zero in this order.
        /// </summary>
        FIRE,
        FLOOD,
        ROACHS
    };

    //------------------------------------------------------------------------
    public enum EMISSION_TYPE
    {
        /// <summary>
        /// Read from the file as the integer in sourceEmmissionType, so the position of each member
        /// is its code in the data.
        /// </summary>
        CROISSANT,
        DECROISSANT,
        LINEAIRE,
        ALEATOIRE,
    };
    /// <summary>
    /// Has one entry per EMISSION_TYPE member (four each), in the same order.
    /// </summary>
    public static readonly string[] strEmissionType = new string[]
    {
        "Croissant",
        "Decroissant",
        "Lineaire",
        "Aleatoire",
    };

    /// <summary>
    /// Has one entry per DISASTER_TYPE member (three each), in the same order, so disasterTypeIdx
    /// can index it.
    /// </summary>
    public static readonly string[] strDisasterTypeNames = new string[]
    {
        "Feu",
        "Inondation",
        "Cafards",
    };

    //------------------------------------------------------------------------
    public enum RESCUE_TYPE
    {
        /// <summary>
        /// Read from the file as the integer in rescueType, so member order defines the codes.
        /// </summary>
        FIREMAN,
        PLUMBER,
        EXTERMINATOR
    };
    /// <summary>
    /// One entry per RESCUE_TYPE member, in the same order.
    /// </summary>
    public static readonly string[] rescueTypeNames = new string[]
    {
        "Pompier",
        "Plombier",
        "Exterminateur"
    };

    //------------------------------------------------------------------------
    private const string DISASTERS_FILE_NAME = "Disasters";

    /// <summary>
    /// These strings are the attribute names of a disaster node as ReadParam matches them, spelled
    /// exactly as the file spells them, so renaming one stops that value being read from existing
    /// data.
    /// </summary>
    private const string KEY_SOURCES_ID                 = "sourcesID";
    private const string KEY_SOURCES_TYPE               = "sourcesType";
    private const string KEY_ITEMS                      = "itemsID";

    /// <summary>
    /// The id and name attributes are read by DeserializeDisasterModel; ReadParam also receives
    /// them through ParseConfig but falls into its default case and returns false.
    /// </summary>
    private const string KEY_ID		                    = "id";
    private const string KEY_NAME		                = "name";

    private const string KEY_CUTDOWNONPRESSED		    = "cutDownOnPressed";
    private const string KEY_ONPRESSEDREDUCTION         = "onPressedReduction";
    private const string KEY_CUTDOWNFREQUENCY           = "cutDownFrequency";
    private const string KEY_CUTDOWNRADIUS              = "cutDownRadius";
    private const string KEY_CUTDOWNCOUNTMAX            = "cutDownCountMax";

    private const string KEY_ISONOBJECTS                = "isOnObjects";
    private const string KEY_ISUNDEROBJECTS             = "isUnderObjects";
    private const string KEY_ISONGROUND                 = "isOnGround";
    
    private const string KEY_DISASTER_FREQUENCY         = "disasterFrequency";
    private const string KEY_STARTCHANCEMIN             = "startChanceMin";
    private const string KEY_STARTCHANCEMAX             = "startChanceMax";
    private const string KEY_STARTCHANCEGROWTH          = "startChanceGrowth";
    private const string KEY_USURYMIN                   = "usuryMin";
    private const string KEY_DIRTMIN                    = "dirtMin";
    private const string KEY_DURATIONMIN                = "durationMin";
    private const string KEY_DISASTERITEMID             = "disasterItemID";
    private const string KEY_DISASTERINITSIZE           = "disasterInitSize";
    private const string KEY_SCALEMIN                   = "scaleMin";
    private const string KEY_SCALEMAX                   = "scaleMax";

    private const string KEY_EXPANSIONCHANCEMIN         = "expansionChanceMin";
    private const string KEY_EXPANSIONCHANCEMAX         = "expansionChanceMax";
    private const string KEY_EXPANSIONCHANCEGROWTH      = "expansionChanceGrowth";
    private const string KEY_EXPANSIONFREQUENCY         = "expansionFrequency";

    private const string KEY_BREAKVALUE                 = "breakValue";
    private const string KEY_BREAKFREQUENCY             = "breakFrequency";

    private const string KEY_GROWTHFREQUENCY            = "growthFrequency";
    private const string KEY_GROWTHVALUE                = "growthValue";

    private const string KEY_MOVEFREQUENCY              = "moveFrequency";
    private const string KEY_MOVECHANCE                 = "moveChance";
    private const string KEY_MOVECHANCEGROWTH           = "moveChanceGrowth";
    private const string KEY_MOVESPEED                  = "moveSpeed";
    
    private const string KEY_SOURCEDURATIONMIN          = "sourceDurationMin";
    private const string KEY_SOURCEEMISSIONONSTART      = "sourceEmissionOnStart";
    private const string KEY_SOURCESIZEONSTART          = "sourceSizeOnStart";

    private const string KEY_SOURCEEMISSIONTOTALCOUNT   = "sourceEmissionTotalCount";
    private const string KEY_SOURCEEMMISSIONTYPE        = "sourceEmmissionType";

    private const string KEY_MAXDISASTEROBJ             = "maxDisasterObj";

    private const string KEY_RESCUETYPE                 = "rescueType";
    private const string KEY_RESCUEPRICE                = "rescuePrice";

    private const string KEY_ANIMSTART			        = "animStart";
    private const string KEY_ANIMEND			        = "animEnd";

    /// <summary>
    /// The XP value is stored under the attribute "gain", while the field is m_gain_xp.
    /// </summary>
    private const string KEY_GAIN_XP			        = "gain";
    private const string KEY_GAIN_HAPPINESS   	        = "gain_happiness";

    /// <summary>
    /// Only DeserializeDisasterModel reads this attribute, to choose the subclass; ReadParam
    /// ignores it.
    /// </summary>
    private const string KEY_TYPE			            = "type";

    /// <summary>
    /// Shared by all models, null until a GuiConfig node is parsed, and replaced with a new object
    /// each time one is.
    /// </summary>
    public static GUIConfig disasterGuiConfig;
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    // ATTRIBUTE
    //------------------------------------------------------------------------
    public string name;
    /// <summary>
    /// The three ID lists stay free of repeats because the Add methods below skip values already
    /// present; ReadParam fills them from semicolon-separated attributes.
    /// </summary>
    private List<uint> _disasterSourceIDList = new List<uint>();
    public List<uint> _disasterSourceTypeList = new List<uint>();
    private List<uint> _disasterItemIDList = new List<uint>();

    // Cutdown
    public bool m_cutDownOnPressed;
    public int m_sizeEvoOnCutDown;
    public int m_cutDownFrequency;
    public int m_cutDownRadius;
    /// <summary>
    /// Stays 1 when the file has no cutDownCountMax attribute.
    /// </summary>
    public int m_cutDownCountMax = 1;

    // POSITIONING
    public bool m_isOnObjects;
    public bool m_isUnderObjects;
    public bool m_isOnGround;

    //disasterFrequency
    public int m_disasterFrequency;
    // CHANCE ON APPEARING
    public int m_startChanceMin;
    public int m_startChanceMax;
    public int m_startChanceGrowth;
    public int m_usuryMin;
    public int m_dirtMin;
    public int m_durationMin;
    public int m_disasterItemID;
    public int m_disasterSizeInit;
    public float m_scaleMin;
    public float m_scaleMax;

    // EXPANSION
    public int m_expansionChanceMin;
    public int m_expansionChanceMax;
    public int m_expansionChanceGrowth;
    public int m_expansionFrequency;
    
    // BREAK : MISSING OBJ
    public int m_breakValue;
    public int m_breakFrequency;

    // GROWTH : BECOMING LARG
    public int m_growthFrequency;
    public int m_growthValue;

    // MOVING DISASTERS
    public int m_moveFrequency;
    public int m_moveChance;
    public int m_moveChanceGrowth;
    public float m_moveSpeed;

    // SOURCE
    public int m_sourceDurationMin;
    public int m_sourceEmissionOnStart;
    public int m_sourceSizeOnStart;

    // EMISSION TYPE
    public int m_sourceEmissionTotalCount;
    public EMISSION_TYPE m_sourceEmmissionType;

    /// <summary>
    /// Stays 50 when the file has no maxDisasterObj attribute.
    /// </summary>
    public int m_maxDisasterObj = 50;

    public RESCUE_TYPE m_rescueType;
    public int m_rescuePrice;

    /// <summary>
    /// Both animation bounds stay -1 when the file omits them.
    /// </summary>
    public int m_animStart = -1;
    public int m_animEnd = -1;
    public int m_gain_xp;
    public int m_gain_happiness;
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    // FIELD
    // TYPE OF DISASTER
    private DISASTER_TYPE m_disasterType;

    // ID
    protected int m_ID = -1;
    /// <summary>
    /// -1 until DeserializeDisasterModel sets it from the file or AddDisasterModel assigns one from
    /// the shared counter.
    /// </summary>
    public int disasterID
    { get { return m_ID; } }

    /// <summary>
    /// Maps each of the three types to a fixed label; the default branch returns the enum name for
    /// any value outside them.
    /// </summary>
    public string getHoneyTrackDisasterName()
    {
        switch (disasterType)
        {
            case DISASTER_TYPE.FIRE:
                return "Fire";
            case DISASTER_TYPE.FLOOD:
                return "Water";
            case DISASTER_TYPE.ROACHS:
                return "Bugs";
            default:
                return disasterType.ToString();
        }
    }

    //------------------------------------------------------------------------
    // PROTOTYPE DATA MANAGEMENT
    //------------------------------------------------------------------------
    public static DisasterModel GetPrototype(DISASTER_TYPE type)
    {
        // Looks up the first model of the type. On a miss, GetDisasterModel logs an error first;
        // then a bare subclass instance with default values is registered under a fresh ID and
        // read back. That instance is now the list's only entry, so the second lookup returns it.
        DisasterModel prototype = GetDisasterModel(type);
        if (prototype == null)
        {
            prototype = DisasterModel.CreateDisasterModel(type);
            DisasterModel.AddDisasterModel(prototype);
            prototype = DisasterModel.GetDisasterModel(type);
        }
        return prototype;
    }

    //------------------------------------------------------------------------
    public DISASTER_TYPE disasterType
    {
        get { return m_disasterType; }
    }

    //------------------------------------------------------------------------
    public int disasterTypeIdx
    {
        // The enum's integer value, 0 to 2 for the current members, matching positions in
        // strDisasterTypeNames.
        get { return (int)m_disasterType; }
    }

    //------------------------------------------------------------------------
    //DATA BASE
    private static string filepath = Application.dataPath + "/../05_ResourcesServer/meta/" + "Disasters.xml";


    /// <summary>
    /// Separator for list attributes; with RemoveEmptyEntries, "3;7;;9" yields 3, 7 and 9.
    /// </summary>
    private static readonly char[] PARAMS_SEPARATOR = new char[]{';'};

    /// <summary>
    /// Null until AddDisasterModel or Deserialize first builds it; after that it holds one list,
    /// possibly empty, per DISASTER_TYPE value.
    /// </summary>
    private static Dictionary<DISASTER_TYPE, List<DisasterModel>> _disasterList = null;
    
    /// <summary>
    /// Next ID handed to a model that has none. AddDisasterModel keeps it above every ID it has
    /// seen, and the XML parse resets it to 0.
    /// </summary>
    private static int _UniqueID = 0;

    //------------------------------------------------------------------------
    protected DisasterModel(DISASTER_TYPE type)
    {
        m_disasterType = type;
    }

    /// <summary>
    /// With a negative id, returns the first model of the type; otherwise scans that type's list
    /// for a matching ID. Any miss logs an error and returns null, including when the registry or
    /// the list is empty.
    /// </summary>
    public static DisasterModel GetDisasterModel(DISASTER_TYPE type, int id = -1)
    {
        if (_disasterList != null && _disasterList.ContainsKey(type) && _disasterList[type] != null && _disasterList[type].Count > 0)
        {
            if (id < 0)
                return _disasterList[type][0];
            else
            {
                foreach (DisasterModel disasterModel in _disasterList[type])
                {
                    if (disasterModel != null && disasterModel.disasterID == id)
                    {
                        return disasterModel;
                    }
                }
            }
        }

        Log.Error("Disaster Type: " + type.ToString() + " ID: " + id.ToString() + " not defined.");
        return null;
    }

    //------------------------------------------------------------------------
    public static DisasterModel GetDisasterModelById(int id)
    {
        // Searches every type's list. If two types hold the same ID, the result is whichever list
        // the dictionary enumerates first.
        if (_disasterList != null)
        {
            foreach (KeyValuePair<DISASTER_TYPE, List<DisasterModel>> pair in _disasterList)
            {
                foreach (DisasterModel disasterModel in pair.Value)
                {
                    if (disasterModel != null && disasterModel.disasterID == id)
                    {
                        return disasterModel;
                    }
                }
            }
        }

        Debug.LogError("Disaster ID: " + id.ToString() + " not defined.");
        return null;
    }

    //------------------------------------------------------------------------
    public static void AddDisasterModel(DisasterModel disasterModel)
    {
        // A null model is ignored without logging.
        if (disasterModel != null)
        {
            if (_disasterList == null)
            {
                // Builds an empty list for each enum value on first use, so later indexing by type
                // cannot hit a missing key.
                int typeCount = System.Enum.GetValues(typeof(DISASTER_TYPE)).Length;

                _disasterList = new Dictionary<DISASTER_TYPE, List<DisasterModel>>();
                for (int i = 0; i < typeCount; i++)
                {
                    _disasterList.Add((DISASTER_TYPE)i, new List<DisasterModel>());
                }
            }

            // Example: with the counter at 5, a model with ID -1 gets 5 and the counter moves to
            // 6; a model arriving with ID 9 moves the counter to 10, so the next automatic ID
            // cannot collide with it.
            if (disasterModel.m_ID < 0)
            {
                disasterModel.m_ID = _UniqueID;
                _UniqueID++;
            }
            else if (disasterModel.m_ID >= _UniqueID)
            {
                _UniqueID = disasterModel.m_ID + 1;
            }

            // A model whose ID already exists in its type's list replaces that entry in place,
            // keeping its position; otherwise it is appended. A repeated ID in the file therefore
            // keeps only the later node.
            int count = _disasterList[disasterModel.disasterType].Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (_disasterList[disasterModel.disasterType][i].disasterID == disasterModel.m_ID)
                    {
                        _disasterList[disasterModel.disasterType][i] = disasterModel;
                        return;
                    }
                }
            }

            _disasterList[disasterModel.disasterType].Add(disasterModel);
        }
    }

    //------------------------------------------------------------------------
    public static void SetDisasterName(DISASTER_TYPE type, int ID, string disasterName)
    {
        // Does nothing beyond the error GetDisasterModel logs when no model has this type and ID.
        DisasterModel dis = GetDisasterModel(type, ID);
        if (dis != null)
        {
            dis.name = disasterName;
            return;
        }
    }

    //------------------------------------------------------------------------
    public List<uint> GetSourceIDList()
    { return _disasterSourceIDList; }

    //------------------------------------------------------------------------
    public bool AddSourceID(uint sourceID)
    {
        // Returns false and leaves the list unchanged when the ID is already present;
        // AddSourceType and AddDisasterItemID follow the same rule.
        if (!_disasterSourceIDList.Contains(sourceID))
        {
            _disasterSourceIDList.Add(sourceID);
            return true;
        }
        return false;
    }

    //------------------------------------------------------------------------
    public void RemoveSourceID(uint sourceID)
    {
        // Removing an ID that is not in the list is a no-op.
        _disasterSourceIDList.Remove(sourceID);
    }

    //------------------------------------------------------------------------
    public void ClearSourcesID()
    {
        _disasterSourceIDList.Clear();
    }
    //------------------------------------------------------------------------
    public List<uint> GetSourceTypeList()
    { return _disasterSourceTypeList; }

    //------------------------------------------------------------------------
    public bool AddSourceType(uint sourceType)
    {
        if (!_disasterSourceTypeList.Contains(sourceType))
        {
            _disasterSourceTypeList.Add(sourceType);
            return true;
        }
        return false;
    }

    //------------------------------------------------------------------------
    public void RemoveSourceType(uint sourceType)
    {
        _disasterSourceTypeList.Remove(sourceType);
    }

    //------------------------------------------------------------------------
    public void ClearSourcesType()
    {
        _disasterSourceTypeList.Clear();
    }
    //------------------------------------------------------------------------
    public List<uint> GetDisasterItemIDList()
    { return _disasterItemIDList; }
    //------------------------------------------------------------------------
    public bool AddDisasterItemID(uint itemID)
    {
        if (!_disasterItemIDList.Contains(itemID))
        {
            _disasterItemIDList.Add(itemID);
            return true;
        }
        return false;
    }

    //------------------------------------------------------------------------
    public void RemoveDisasterItemID(uint itemID)
    {
        _disasterItemIDList.Remove(itemID);
    }

    public void ClearDisasterItemIDList()
    {
        _disasterItemIDList.Clear();
    }

    //------------------------------------------------------------------------
    public static List<DisasterModel> GetDisastersTypeList(DisasterModel.DISASTER_TYPE type)
    {
        // Returns the registry's own list, not a copy, so changes made by the caller change the
        // registry; returns null before the registry exists.
        if (_disasterList != null && _disasterList.ContainsKey(type))
        {
            return _disasterList[type];
        }
        return null;
    }

    //------------------------------------------------------------------------
    public static List<DisasterModel> GetDisastersList()
    {
        // Flattens all types into a new list in enum order; the list is new but the models in it
        // are the registry's own. The registry must exist first, since AddRange throws when given
        // null.
        List<DisasterModel> disasterList = new List<DisasterModel>();

        DISASTER_TYPE[] types = (DISASTER_TYPE[])System.Enum.GetValues(typeof(DISASTER_TYPE));
        foreach (DISASTER_TYPE type in types)
        {
            disasterList.AddRange(GetDisastersTypeList(type));
        }

        return disasterList;
    }

    //------------------------------------------------------------------------

    public static IEnumerator Deserialize()
    {
        // Coroutine: it must be run by a coroutine runner, and the models exist only after the
        // loader's wait completes.
        Log.Print("DisasterModel.Deserialize", 2048);

        // The previous registry is dropped and an empty list made for each type before the wait,
        // so lookups made during loading find empty lists rather than old models.
        if (_disasterList != null)
        {
            _disasterList = null;
        }

        int count = System.Enum.GetValues(typeof(DISASTER_TYPE)).Length;
        _disasterList = new Dictionary<DISASTER_TYPE, List<DisasterModel>>();
        for ( int i = 0; i < count; ++i)
        {
            _disasterList.Add((DISASTER_TYPE)i, new List<DisasterModel>());
        }
        

        Log.Print("DisasterModel.Deserialize GetXmlLoader", 2048);
        // The loader is requested by the constant file name, and the coroutine suspends until it
        // finishes.
        WwwRes loader = ObjectFactory.instance.GetXmlLoader(DISASTERS_FILE_NAME);
        yield return loader.Wait();

        if (loader.error == null)
        {
            Log.Print("DisasterModel.Deserialize loader.error == null", 2048);

            XMLParser xmlParser = new XMLParser();
            string data = loader.text;

            // Decompress data
            data = ZipUtils.UnzipFileFromByteArray(loader.bytes);

            XMLNode xmlDoc = xmlParser.Parse(data);

            // Fills the registry before Init below, so DisasterManager can rely on the models
            // being present.
            Deserialize(xmlDoc);

            ObjectFactory.instance.SaveBundle(loader);

            DisasterManager.instance.Init();
        }
        else
        {
            // On a load error, a critical error is raised with the URL and message, and the
            // registry is left holding empty lists.
            Main.launchCriticalError("Error loading disaster file : url : " + loader.url + "\nError: " + loader.error);
        }
    }

    //------------------------------------------------------------------------
    private static void Deserialize(XMLNode xmlDoc)
    {
        Log.Print("DisasterModel.Deserialize(XMLNode xmlDoc)", 2048);

        if (xmlDoc == null)
        {
            Log.Print("DisasterModel.Deserialize(XMLNode xmlDoc) xmlDoc == null !!!", 2048);
            return;
        }

        // Resets the counter so automatic IDs start again from zero; every file model carries its
        // own non-negative ID, which then pushes the counter above the largest one read.
        _UniqueID = 0;

        // Only direct children of the root are read; tags other than disaster and GuiConfig are
        // skipped, and file order decides which node wins when IDs repeat.
        foreach (XMLNode node in xmlDoc.children)
        {
            if (node != null)
            {
                Log.Print("DisasterModel.Deserialize(XMLNode xmlDoc) node.tag == disaster", 2048);
                if (node.tag == "disaster")
                {
                    // A node rejected by DeserializeDisasterModel comes back null, and
                    // AddDisasterModel ignores it, so the bad entry is dropped and parsing goes
                    // on.
                    DisasterModel disasterModel = DeserializeDisasterModel(node);
                    AddDisasterModel(disasterModel);
                }
                else if (node.tag == "GuiConfig")
                {
                    DeserializeGuiConfig(node);
                }
            }
        }

        Log.Print("DisasterModel.Deserialize(XMLNode xmlDoc) End", 2048);
    }
    //------------------------------------------------------------------------
    public static void DeserializeEditor(bool reload = false)
    {
    }
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    public static void Serialize()
    {
    }


    //------------------------------------------------------------------------
    public virtual object Clone()
    {
        throw new System.NotImplementedException("Clone disaster model to remake, incompatible flash");
    }

    //------------------------------------------------------------------------
    public static void DeserializeGuiConfig(XMLNode guiConfigNode)
    {
        // Any tag other than GuiConfig leaves the current config untouched; otherwise a new config
        // replaces it, with one GUIElemConfig per child node.
        if (guiConfigNode.tag == "GuiConfig")
        {
            disasterGuiConfig = new GUIConfig();
            foreach (XMLNode elemNode in guiConfigNode.children)
            {
                disasterGuiConfig.GUIElemConfigList.Add(new GUIElemConfig(elemNode));
            }
        }
    }

    //------------------------------------------------------------------------
    public static DisasterModel DeserializeDisasterModel(XMLNode disasterNode)
    {
        Log.Print("DisasterModel.DeserializeDisasterModel", 2048);
        if (disasterNode.tag == "disaster")
        {
            int disasterTypeIdx = -1;
            if (disasterNode.attributes.ContainsKey(KEY_TYPE))
            {
                // int.Parse throws on non-numeric text, which ends the whole parse; a missing
                // attribute leaves -1, which the range check below rejects.
                disasterTypeIdx = int.Parse(disasterNode.attributes[KEY_TYPE]);
            }
            if (disasterTypeIdx > System.Enum.GetValues(typeof(DISASTER_TYPE)).GetLength(0) || disasterTypeIdx < 0)
            {
                DebugUtils.Assert("Disaster type unknown :" + disasterTypeIdx.ToString());
                Log.Print("DisasterModel.DeserializeDisasterModel Disaster type unknown", 2048);
                return null;
            }

            int id = -1;
            if (disasterNode.attributes.ContainsKey(KEY_ID))
            {
                id = int.Parse(disasterNode.attributes[KEY_ID]);
            }
            // An ID is required, so file models never take an automatic ID from AddDisasterModel;
            // a missing or negative one drops the node with an assert and a log line.
            if (id < 0)
            {
                DebugUtils.Assert("Disaster ID unknown :" + id.ToString());
                Log.Print("DisasterModel.DeserializeDisasterModel Disaster ID unknown :" + id.ToString(), 2048);
                return null;
            }

            string name = "NoName";
            if (disasterNode.attributes.ContainsKey(KEY_NAME))
            {
                name = disasterNode.attributes[KEY_NAME];
            }

            // Always builds a fresh subclass instance rather than cloning a prototype, so every
            // field starts at its declared default before the attributes are applied.
            DisasterModel disasterModel = CreateDisasterModel((DISASTER_TYPE)disasterTypeIdx, false);
            if (disasterModel != null)
            {
                disasterModel.name = name;
                // The ID is set directly here; AddDisasterModel then only raises the shared
                // counter past it.
                disasterModel.m_ID = id;
                disasterModel.ParseConfig(disasterNode);
            }

            return disasterModel;
        }
        DebugUtils.Assert("No Disaster found in node");
        return null;
    }
    //------------------------------------------------------------------------
    public static DisasterModel CreateDisasterModel(DISASTER_TYPE type, bool usePrototype = false )
    {
        // Chooses the subclass by type; a value with no matching case asserts and returns null.
        DisasterModel newModel = null;
        DisasterModel prototypeModel = null;
        
        if (usePrototype)
            prototypeModel = GetPrototype(type);
        
        if (prototypeModel != null )
        {
            if (prototypeModel.disasterType != type)
                Debug.LogError("DisasterModel: Prototype disasterType error");
            else
                newModel = (DisasterModel)prototypeModel.Clone();
        }
        if (newModel == null)
        {
            switch (type)
            {
                case DISASTER_TYPE.FIRE:
                    {
                        newModel = new FireDisasterModel();
                    }
                    break;

                case DISASTER_TYPE.FLOOD:
                    {
                        newModel = new FloodDisasterModel();
                    }
                    break;

                case DISASTER_TYPE.ROACHS:
                    {
                        newModel = new RoachsDisasterModel();
                    }
                    break;            
            }
        }
        if (newModel == null)
            DebugUtils.Assert("Missing class for DisasterModel type : " + type.ToString() + "(" + ((int)type).ToString() + ")");
        return newModel;
    }

    //------------------------------------------------------------------------
    // PARSING - SERIALIZING
    //------------------------------------------------------------------------

    protected virtual bool ParseConfig(XMLNode xmlNode)
    {
        // Passes every attribute of the node to ReadParam, which may be overridden. Unrecognised
        // keys are skipped, the result is always true, and a null node leaves every field at its
        // default.
        if (xmlNode != null)
        {
            foreach (KeyValuePair<string, string> attr in xmlNode.attributes)
            {
                ReadParam(attr.Key, attr.Value);
            }
        }
        return true;
    }

    //------------------------------------------------------------------------
    public virtual bool ReadParam(string name, string strValue)
    {
        bool ret = false;

        ret = true;
        switch (name)
        {
            case KEY_ITEMS:
                {
                    // The item, source ID and source type lists each split on ';' and parse every
                    // piece as uint. Values add to whatever the list already holds, repeats are
                    // skipped, and a non-numeric piece throws and ends the parse.
                    string[] list = strValue.Split(PARAMS_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in list)
                    {
                        AddDisasterItemID(uint.Parse(s));
                    }
                }
                break;

            case KEY_SOURCES_ID:
                {
                    string[] list = strValue.Split(PARAMS_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in list)
                    {
                        AddSourceID(uint.Parse(s));
                    }
                }break;
            case KEY_SOURCES_TYPE:
                {
                    string[] list = strValue.Split(PARAMS_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in list)
                    {
                        AddSourceType(uint.Parse(s));
                    }
                }
                break;

            case KEY_CUTDOWNONPRESSED:
                // Every boolean attribute counts as true for any integer above zero, so "0" or a
                // negative value gives false.
                m_cutDownOnPressed = (int.Parse(strValue) > 0);
                break;

            case KEY_ONPRESSEDREDUCTION:
                // The attribute onPressedReduction is stored in m_sizeEvoOnCutDown.
                m_sizeEvoOnCutDown = int.Parse(strValue);
                break;

            case KEY_CUTDOWNFREQUENCY:
                m_cutDownFrequency = int.Parse(strValue);
                break;

            case KEY_CUTDOWNRADIUS:
                m_cutDownRadius = int.Parse(strValue);
                break;

            case KEY_CUTDOWNCOUNTMAX:
                m_cutDownCountMax = int.Parse(strValue);
                break;

            case KEY_DISASTER_FREQUENCY:
                m_disasterFrequency = int.Parse(strValue);
                break;

            case KEY_STARTCHANCEMIN:
                m_startChanceMin = int.Parse(strValue);
                break;

            case KEY_STARTCHANCEMAX:
                m_startChanceMax = int.Parse(strValue);
                break;

            case KEY_STARTCHANCEGROWTH:
                m_startChanceGrowth = int.Parse(strValue);
                break;

            case KEY_USURYMIN:
                m_usuryMin = int.Parse(strValue);
                break;

            case KEY_DIRTMIN:
                m_dirtMin = int.Parse(strValue);
                break;

            case KEY_DURATIONMIN:
                m_durationMin = int.Parse(strValue);
                break;

            case KEY_DISASTERITEMID:
                m_disasterItemID = int.Parse(strValue);
                break;

            case KEY_SCALEMIN:
                // Floats are parsed with the invariant culture, so "0.5" reads the same whatever
                // the device locale; ints use int.Parse's default culture.
                m_scaleMin = float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                break;

            case KEY_SCALEMAX:
                m_scaleMax = float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                break;

            case KEY_EXPANSIONCHANCEMIN:
                m_expansionChanceMin = int.Parse(strValue);
                break;

            case KEY_EXPANSIONCHANCEMAX:
                m_expansionChanceMax = int.Parse(strValue);
                break;

            case KEY_EXPANSIONCHANCEGROWTH:
                m_expansionChanceGrowth = int.Parse(strValue);
                break;

            case KEY_EXPANSIONFREQUENCY:
                m_expansionFrequency = int.Parse(strValue);
                break;

            case KEY_BREAKVALUE:
                m_breakValue = int.Parse(strValue);
                break;

            case KEY_BREAKFREQUENCY:
                m_breakFrequency = int.Parse(strValue);
                break;

            case KEY_DISASTERINITSIZE:
                m_disasterSizeInit = int.Parse(strValue);
                break;

            case KEY_GROWTHFREQUENCY:
                m_growthFrequency = int.Parse(strValue);
                break;

            case KEY_GROWTHVALUE:
                m_growthValue = int.Parse(strValue);
                break;

            case KEY_MOVEFREQUENCY:
                m_moveFrequency = int.Parse(strValue);
                break;

            case KEY_MOVECHANCE:
                m_moveChance = int.Parse(strValue);
                break;

            case KEY_MOVECHANCEGROWTH:
                m_moveChanceGrowth = int.Parse(strValue);
                break;

            case KEY_MOVESPEED:
                m_moveSpeed = float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                break;

            case KEY_SOURCEDURATIONMIN:
                m_sourceDurationMin = int.Parse(strValue);
                break;

            case KEY_MAXDISASTEROBJ:
                m_maxDisasterObj = int.Parse(strValue);
                break;

            case KEY_SOURCEEMISSIONONSTART:
                m_sourceEmissionOnStart = int.Parse(strValue);
                break;

            case KEY_SOURCESIZEONSTART:
                m_sourceSizeOnStart = int.Parse(strValue);
                break;

            case KEY_SOURCEEMISSIONTOTALCOUNT:
                m_sourceEmissionTotalCount = int.Parse(strValue);
                break;

            case KEY_SOURCEEMMISSIONTYPE:
                // The integer is cast without a range check, so a code outside the enum's members
                // is stored as it is; rescueType below works the same way.
                m_sourceEmmissionType = (EMISSION_TYPE)int.Parse(strValue);
                break;

            case KEY_RESCUETYPE:
                m_rescueType = (RESCUE_TYPE)int.Parse(strValue);
                break;

            case KEY_RESCUEPRICE:
                m_rescuePrice = int.Parse(strValue);
                break;

            case KEY_ANIMSTART:
                m_animStart = int.Parse(strValue);
                break;

            case KEY_ANIMEND:
                m_animEnd = int.Parse(strValue);
                break;

            case KEY_GAIN_XP:
                m_gain_xp = int.Parse(strValue);
                break;

            case KEY_GAIN_HAPPINESS:
                m_gain_happiness = int.Parse(strValue);
                break;

            case KEY_ISONOBJECTS:
                m_isOnObjects = (int.Parse(strValue) > 0);
                break;

            case KEY_ISUNDEROBJECTS:
                m_isUnderObjects = (int.Parse(strValue) > 0);
                break;

            case KEY_ISONGROUND:
                m_isOnGround = (int.Parse(strValue) > 0);
                break;

            // Returns false for keys not listed, including id, name and type.
            default:
                ret = false;
                break;
        }
        return ret;
    }
}

//============================================================================

//============================================================================
//============================================================================
public class FloodDisasterModel : DisasterModel
{
    //------------------------------------------------------------------------
    public FloodDisasterModel() : base(DISASTER_TYPE.FLOOD)
    {
    }
}
//============================================================================

//============================================================================
public class FireDisasterModel : DisasterModel
{
    //------------------------------------------------------------------------
    public FireDisasterModel() : base(DISASTER_TYPE.FIRE)
	{
    }

    //------------------------------------------------------------------------

}
//============================================================================

//============================================================================
public class RoachsDisasterModel : DisasterModel
{
    //------------------------------------------------------------------------
    public RoachsDisasterModel() : base(DISASTER_TYPE.ROACHS)
    {
    }
}
//============================================================================
