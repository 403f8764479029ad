/*
 * Loads scenario definitions from a zipped XML resource into a static list and answers queries
 * over it: lookup by id, ids grouped by scenario type, a display text table and a weighted random
 * choice. Deserialize is the entry point. It first builds the launch rules, which also fill the
 * shared popup rule list, then creates one instance per scenario node, and last initialises
 * ScenarioManager. ScenarioIDTypeList and descriptionScenarios are caches built lazily from
 * ScenarioModelList and reset only by a fresh load. maxId tracks the highest id so that instances
 * created without XML receive a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ScenarioModel
{
    //#### Enums ####
    public enum SCENARIO_TYPE
    {
        /// <summary>
        /// Values must stay contiguous from zero, because GetScenarioIDListByType uses each value's
        /// int as an index into ScenarioIDTypeList.
        /// </summary>
        CLASSIC = 0,
        UNIQUE,
    }

    //#### Static params ####
    // Description of the type of scenario
    public static string[] descriptionScenarioType = new string[]
    {
        "Classique",        // SCENARIO_TYPE.CLASSIC = 0,
        "Unique",           // SCENARIO_TYPE.UNIQUE,
    };

    //#### Static ####
    public static List<ScenarioModel> ScenarioModelList; // doit rester statique car accédé en statique
    /// <summary>
    /// Each inner list holds the ids of one type in ScenarioModelList order; null means the buckets
    /// have not been built since the last load.
    /// </summary>
    public static List<List<uint>> ScenarioIDTypeList; // doit rester statique car accedé en statique => index in dico = type of scenario
    /// <summary>
    /// Deserialize raises it to the highest loaded id, and the parameterless constructor increments
    /// it, so a scenario created in code gets an id one past the largest seen.
    /// </summary>
    public static uint maxId = 0;
    public static string[] descriptionScenarios = null;
    /// possible popup locations where scenario can be launched
    public static List<ScenarioPopupRuleModel> scenarioPopupRuleList = new List<ScenarioPopupRuleModel>();
    /// <summary>
    /// Built by Deserialize from the root of the scenarios document; it stays null until a load
    /// succeeds.
    /// </summary>
    static ScenarioLaunchRules m_launchRules = null;

    //#### Instance ####
    // params
    public uint id;
    public string description = string.Empty;
    public string name = string.Empty;
    /// <summary>
    /// Relative weight among scenarios of the same type; zero or less keeps the scenario out of
    /// GetRndIndex.
    /// </summary>
    public int weight;
    public SCENARIO_TYPE scenarioType;

    public ScenarioObjectModel scenarioObject;
    public ScenarioPopupModel scenarioPopup;

    public List<RequirementModel> requirementList;
    /// <summary>
    /// These lists are filled from the intro, accept and refuse children, and every consequence in
    /// them is parsed with category SCENARIO.
    /// </summary>
    public List<ConsequenceModel> consequenceIntroList;
    public List<ConsequenceModel> consequenceAcceptList;
    public List<ConsequenceModel> consequenceRefuseList;

    public static ScenarioLaunchRules launchRules { get { return m_launchRules; } }


    /// <summary>
    /// Builds the table once, indexed by scenario id, with slot 0 as a placeholder; later calls
    /// return the same array. Example: ids 1, 2 and 3 give four entries, and entry 2 reads like
    /// "CLASSIC 2: " followed by the description. The size comes from the scenario count, so this
    /// relies on ids running from 1 to Count.
    /// </summary>
    public static string[] GetScenarioDescriptions()
    {
        if (descriptionScenarios == null)
        {
            if (ScenarioModelList != null)
            {
                descriptionScenarios = new string[ScenarioModelList.Count + 1];
                descriptionScenarios[0] = "Pas de scenarios";
                foreach(ScenarioModel current in ScenarioModelList)
                {
                    descriptionScenarios[current.id] = current.scenarioType + " " + current.id + ": " + current.description;
                }
            }
            else
            {
                descriptionScenarios = new string[1];
                descriptionScenarios[0] = "Pas de scenarios";
            }
        }
        return descriptionScenarios;
    }

    /// <summary>
    /// The lists exist before parsing so the ParseList methods can append to them. With a node, the
    /// id comes from XML and maxId is left to Deserialize; without one, the instance takes the next
    /// id after maxId.
    /// </summary>
    public ScenarioModel(XMLNode scenarioNode = null)
    {
        requirementList = new List<RequirementModel>();
        consequenceIntroList = new List<ConsequenceModel>();
        consequenceAcceptList = new List<ConsequenceModel>();
        consequenceRefuseList = new List<ConsequenceModel>();

        if (scenarioNode != null)
        {
            InitFromXML(scenarioNode);
        }
        else
        {
            ++maxId;
            id = maxId;
        }
    }

    /// <summary>
    /// Runs as a coroutine. Launch rules and all scenarios are parsed before ScenarioManager.Init,
    /// so the manager sees complete data.
    /// </summary>
    public static IEnumerator Deserialize()
    {
        if (ScenarioModelList != null)
        {
            // The data is kept from an earlier load, but the manager of this scene still needs its
            // launchers (a reloaded level has a new one).
            ScenarioManager.instance.Init();
            yield break;
        }

        // The caches are reset so they are rebuilt from the new data on their next use.
        ScenarioModelList = new List<ScenarioModel>();
        ScenarioIDTypeList = null;
        descriptionScenarios = null;

        WwwRes loader = ObjectFactory.instance.GetXmlLoader("scenarios", false);
        yield return loader.Wait();

        if (loader.error == null)
        {
            var xmlParser = new XMLParser();
            string loaderText = loader.text;

            // The resource is a zip archive; the unzipped bytes are the XML text that is actually
            // parsed.
            loaderText = ZipUtils.UnzipFileFromByteArray(loader.bytes);
            XMLNode xmlDoc = xmlParser.Parse(loaderText);

            // launch rules
            m_launchRules = new ScenarioLaunchRules(xmlDoc);

            // parse scenarios
            foreach (XMLNode missionNode in xmlDoc.children)
            {
                // Only scenario children become models; popupRule and scenario_params children are
                // read by ScenarioLaunchRules.
                if (missionNode.tag == "scenario")
                {
                    ScenarioModel newScenarioModel = new ScenarioModel(missionNode);
                    ScenarioModelList.Add(newScenarioModel);

                    if (newScenarioModel.id > maxId)
                    {
                        maxId = newScenarioModel.id;
                    }
                }
            }
            ObjectFactory.instance.SaveBundle(loader);

            ScenarioManager.instance.Init();
        }
        else
        {
            Main.launchCriticalError("Error loading scenarios file : " + loader.url + " " + loader.error);
        }
    }

    static string GetScenarioFilePath()
    {
        return Application.dataPath + "/../../05_ResourcesServer/meta/scenarios.xml";
    }

    public static List<ScenarioModel> GetScenarioModelList()
    {
        return ScenarioModelList;
    }

    public static ScenarioModel GetScenarioModelById(uint id)
    {
        // Linear search that returns null when no scenario has the id; it needs the list created
        // by Deserialize.
        return ScenarioModelList.Find(obj => id == obj.id);
    }

    /// <summary>
    /// On the first call it makes one empty bucket per enum value, then adds each scenario's id to
    /// the bucket of its type. Example: 1 CLASSIC, 2 UNIQUE, 3 CLASSIC give [[1,3],[2]]. It returns
    /// the cached list itself, so a caller that changes it changes the cache.
    /// </summary>
    public static List<uint> GetScenarioIDListByType(SCENARIO_TYPE type)
    {
        if (ScenarioIDTypeList == null)
        {
            ScenarioIDTypeList = new List<List<uint>>();
            foreach (SCENARIO_TYPE scenarioType in Enum.GetValues(typeof(SCENARIO_TYPE)))
            {
                ScenarioIDTypeList.Add(new List<uint>()); // empty new one
            }

            foreach (ScenarioModel scenario in ScenarioModelList)
            {
                ScenarioIDTypeList[(int)scenario.scenarioType].Add(scenario.id);
            }
        }

        return ScenarioIDTypeList[(int)type];
    }

    //---------------------------------------------------------------------------------------------------
    public void InitFromXML(XMLNode scenarioNode)
    {
        // Exceptions are logged and escalated to a critical error instead of propagating, so
        // Deserialize still adds the partly filled instance.
        if (scenarioNode != null)
        {
            try
            {
                InitAttributes(scenarioNode);
                InitChildNodes(scenarioNode);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error parsing scenario: " + ex.ToString());
                Main.launchCriticalError(ex.ToString());
            }
        }
    }

    private void InitAttributes(XMLNode scenarioNode)
    {
        // No presence or range checks: a non-numeric id, weight or type makes Parse throw, and the
        // type is cast as is.
        id = uint.Parse(scenarioNode.attributes["id"]);
        description = scenarioNode.attributes["description"];
        weight = int.Parse(scenarioNode.attributes["weight"]);
        scenarioType = (SCENARIO_TYPE)(int.Parse(scenarioNode.attributes["type"]));
    }

    private void InitChildNodes(XMLNode missionNode)
    {
        // Unknown tags are ignored. A repeated object or popup child replaces the earlier model,
        // while repeated requirement_list, intro, accept or refuse children append.
        foreach (XMLNode child in missionNode.children)
        {
            if (child.tag == "name")
            {
                // Only the name in the current language is kept; when none matches, name stays
                // empty.
                if (child.attributes.ContainsKey("lang") && child.attributes["lang"] == Const.languagesDiminutif[(int)Const.CURRENT_LANG])
                {
                    name = child.content;
                }
            }
            else if (child.tag == "requirement_list")
            {
                ParseListRequirement(child, ref requirementList);
            }
            else if (child.tag == "object")
            {
                ParseObject(child);
            }
            else if (child.tag == "popup")
            {
                ParsePopup(child);
            }

            else if (child.tag == "intro")
            {
                ParseListConsequence(child, ref consequenceIntroList);
            }
            else if (child.tag == "accept")
            {
                ParseListConsequence(child, ref consequenceAcceptList);
            }
            else if (child.tag == "refuse")
            {
                ParseListConsequence(child, ref consequenceRefuseList);
            }
        }
    }

    void ParseListConsequence(XMLNode node, ref List<ConsequenceModel> listToAdd)
    {
        foreach (XMLNode popupNode in node.children)
        {
            if (popupNode.tag == "consequence")
            {
                ConsequenceModel consequenceModel = ConsequenceModel.ParseConsequenceModel(ConsequenceModel.CONSEQUENCE_CATEGORY.SCENARIO, popupNode);
                listToAdd.Add(consequenceModel);
            }
        }
    }

    void ParseListRequirement(XMLNode node, ref List<RequirementModel> listToAdd)
    {
        foreach (XMLNode popupNode in node.children)
        {
            if (popupNode.tag == "requirement")
            {
                RequirementModel newRequirementModel = RequirementModel.ParseRequirementModel(popupNode);
                listToAdd.Add(newRequirementModel);
            }
        }
    }

    void ParseObject(XMLNode node)
    {
        scenarioObject = new ScenarioObjectModel(node);
    }

    void ParsePopup(XMLNode node)
    {
        scenarioPopup = ScenarioPopupModel.CreatePopupModel(node);
    }

    /// <summary>
    /// Gives this scenario's weight as a percentage of the summed weights of its type, clamped to
    /// 0..100. Example: weights 2, 3 and 5 in one type give 30 for the scenario of weight 3. A zero
    /// total becomes 1 so the division stays defined.
    /// </summary>
    public float GetWeitghtChance()
    {
        float weightChance = 0;
        List<uint> scenarioIDList = GetScenarioIDListByType(scenarioType);
        if (scenarioIDList != null)
        {
            // calculate all weights
            uint totalWeight = 0;
            for (int i = 0, count = scenarioIDList.Count; i < count; ++i)
            {
                ScenarioModel scenario = GetScenarioModelById(scenarioIDList[i]);
                if (scenario != null)
                    totalWeight += (uint)scenario.weight;
            }
            if (totalWeight == 0)
            {
                totalWeight = 1;
            }
            weightChance = 100 * (float)weight / totalWeight;
            weightChance = Mathf.Clamp(weightChance, 0, 100);
        }

        return weightChance;
    }

    /// <summary>
    /// Weighted random pick that returns a position in scenarioIDList, not an id. It returns -1
    /// when the list is empty or no entry has a loaded scenario with positive weight. indexList
    /// maps each eligible entry back to its position past skipped ones.
    /// </summary>
    public static int GetRndIndex(List<uint> scenarioIDList)
    {
        int rndIndex = -1;
        if (scenarioIDList == null || scenarioIDList.Count <= 0)
            return rndIndex;

        List<ScenarioModel> scenarioList = new List<ScenarioModel>(scenarioIDList.Count);
        List<int> indexList = new List<int>(scenarioIDList.Count);
        int index = 0;
        List<int> weightedChoices = new List<int>();
        foreach (uint scenarioID in scenarioIDList)
        {
            ScenarioModel scenario = GetScenarioModelById(scenarioID);
            if (scenario != null && scenario.weight > 0)
            {
                indexList.Add(index);
                scenarioList.Add(scenario);
                weightedChoices.Add(scenario.weight);
            }
            index++;
        }

        if (weightedChoices.Count != 0)
        {

            int choicesTotal = weightedChoices.Count;

            int totalWeight = 0;
            List<float> weightBenchmarks = new List<float>();
            for (int i = 0; i < choicesTotal; ++i)
            {
                // Running totals: weights 3, 0 and 5 keep positions 0 and 2 and give benchmarks 3
                // and 8.
                weightBenchmarks.Add(totalWeight + weightedChoices[i]);
                totalWeight = (int)weightBenchmarks[i];
            }

            // Unity's float Random.Range includes both ends, so the draw lies in 0..last total and
            // FindIndex always finds a match.
            float randDecider = UnityEngine.Random.Range(0f, weightBenchmarks[choicesTotal - 1]);

            // Picks the first total not below the draw; a draw of 4.2 selects benchmark 8 at
            // position 1, which indexList maps to position 2 of the input.
            int selected = weightBenchmarks.FindIndex((weightChoice) => randDecider <= weightChoice);

            rndIndex = indexList[selected];
        }

        return rndIndex;
    }


    //########### Inner Class ###########


    public class ScenarioLaunchRules
    {
        //---------------------------------------------------------------------------------------------------
        // Generation rules
        public int chanceForTypeUnique;

        //---------------------------------------------------------------------------------------------------
        // PopUp display management
        public int launchCountMax;
        /// <summary>
        /// Defaults to 24 when intervalStartLaunch is absent; the other parameters default to 0.
        /// </summary>
        public int intervalStartLaunchHour = 24;
        public int intervalForNewLaunchMin;
        public int memoryCount;

        /// <summary>
        /// Each scenario_params attribute is optional and overwrites its field only when present.
        /// </summary>
        public ScenarioLaunchRules(XMLNode rulesNode = null)
        {
            if (rulesNode != null)
            {
                // The static rule list is cleared so a new load replaces the rules of an earlier
                // one; constructing without a node leaves it untouched.
                scenarioPopupRuleList.Clear();

                foreach (XMLNode node in rulesNode.children)
                {
                    if (node.tag == "popupRule")
                    {
                        ScenarioPopupRuleModel newScenarioPopupRuleModel = ScenarioPopupRuleModel.CreateScenarioPopupRule(node);
                        if (newScenarioPopupRuleModel != null)
                        {
                            // Pads with null so each rule sits at the index equal to its id: ids 0
                            // and 3 give [rule0, null, null, rule3]. A duplicate id overwrites the
                            // earlier rule.
                            while (scenarioPopupRuleList.Count <= newScenarioPopupRuleModel.id)
                            {
                                scenarioPopupRuleList.Add(null);
                            }
                            scenarioPopupRuleList[newScenarioPopupRuleModel.id] = newScenarioPopupRuleModel;
                        }
                    }
                    else if (node.tag == "scenario_params")
                    {
                        if (node.attributes.ContainsKey("chanceForTypeUnique"))
                        {
                            chanceForTypeUnique = int.Parse(node.attributes["chanceForTypeUnique"]);
                        }
                        if (node.attributes.ContainsKey("launchCountMax"))
                        {
                            launchCountMax = int.Parse(node.attributes["launchCountMax"]);
                        }
                        if (node.attributes.ContainsKey("intervalStartLaunch"))
                        {
                            intervalStartLaunchHour = int.Parse(node.attributes["intervalStartLaunch"]);
                        }
                        if (node.attributes.ContainsKey("intervalForNewLaunch"))
                        {
                            intervalForNewLaunchMin = int.Parse(node.attributes["intervalForNewLaunch"]);
                        }
                        if (node.attributes.ContainsKey("memoryCount"))
                        {
                            memoryCount = int.Parse(node.attributes["memoryCount"]);
                        }
                    }
                }
            }
        }
    }
}
