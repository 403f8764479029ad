/*
 * Loads the game's activity definitions from a zipped XML bundle into a static catalog and answers
 * questions about them: which items an activity may use, which products it can craft, and how
 * likely it is to succeed. Deserialize is a coroutine that must finish before any lookup runs. It
 * creates one ActivityModel per top-level node, and each constructor runs InitFromXML, which sends
 * every child tag to an Init* parser that fills animation tables, product maps, requirements and
 * result lists. Parsing also writes shared state outside the instance: the static
 * activityByBehaviorList, and activity ids registered on item models. Product queries merge the
 * explicit product map with whole item types, then filter by item validity, the player's skill
 * slice and InteractionManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// One activity definition, plus a static catalog of all of them, keyed by the numeric id read from
/// the XML.
/// </summary>
public class ActivityModel {

		#region Const	
		/// <summary>
		/// These ids match the "id" attribute of activity nodes; CanUseItem, IsActivityNeedLog,
		/// CanUseElem and GetElemSortType branch on them directly.
		/// </summary>
		public const uint CLEAN_ACTIVITY_ID = 25;
		public const uint CLEAN_WASTE_ACTIVITY_ID = 1;
		public const uint REPAIR_ACTIVITY_ID = 2;
		public const uint LOOK_FOR_EAT_ACTIVITY_ID = 21;
		public const uint GET_DRESSED_ACTIVITY_ID = 58;
		public const uint CLEAN_WALL_WASTE_ACTIVITY_ID = 63;
		public const uint REMOVE_CLOTH_ID = 16;
		public const uint DISASTER_ACTIVITY_ID = 37;
		public const uint WALK_ARROUND_ACTIVITY_ID = 6;
		public const uint PREPARE_TO_SLEEP_ACTIVITY_ID = 15;
		public const uint SLEEP_ACTIVITY_ID = 3;
		public const uint REST_ACTIVITY_ID = 8;
		public const uint EAT_SCENE_ACTIVITY_ID = 20;
		public const uint EAT_FRIDGE_ACTIVITY_ID = 4;
		public const uint HAPPY_NEW_OBJECT_ACTIVITY_ID = 53;
		public const uint CRAFT_FURNITURE_ACTIVITY_ID = 26;
		#endregion
		
		#region ACTIVITY_DEFINE
		/// <summary>
		/// Each value is an index into ActivityAnims.animTags, and the arrays are sized from the
		/// count of these values, so adding a member enlarges every tag array.
		/// </summary>
		public enum ACTIVITY_ANIM
		{
			START = 0,
			LOOP,
			END,
			SUCCESS_PREMIUM,
			SUCCESS_1,
			FAIL_1
		};

		/// <summary>
		/// InitResultList uses SUCCESS, FAILURE and PREMIUM to decide which result field or list
		/// receives a parsed result.
		/// </summary>
		public enum RESULT_TYPE
		{
			[Description("Reussite")]
			SUCCESS = 0,
			[Description("Echec")]
			FAILURE = 1,
			[Description("Premium")]
			PREMIUM = 2,
			[Description("Indefini")]
			ALL = 3
		};

		private static string[] resultTypeDescriptions = null;
		public static string[] GetResultTypeDescriptions()
		{
			return resultTypeDescriptions;
		}
		
		#endregion
	
		#region USER_ACTIVITY
		/// <summary>
		/// Flat record of ints where -1 means "not set"; consequence_list starts as null rather
		/// than empty.
		/// </summary>
		public class ActivityInfos
		{
			public int id = -1;
			public int launched_by = -1;
			public int next_id = -1;
			public int item_used_id = -1;
			public int item_created_type = -1;
			public int result_type = -1;
			public int result_index = -1;
			public int gametime_created = -1;
			public int gametime_begin = -1;
			public int kit_used = -1;
			public int nb_consequences = -1;

			public List<int> consequence_list = null;

		}

		#endregion


		/// <summary>
		/// Animation tags for one used item, one per ACTIVITY_ANIM slot, plus nested overrides
		/// keyed by the item id of a tool.
		/// </summary>
		public class ActivityAnims
		{
			public uint id = 0;

			#region ANIMS
			public int[] animTags = null;
			#endregion
			public Dictionary<uint, ActivityAnims> toolsActivityAnimsList = new Dictionary<uint, ActivityAnims>();

			/// <summary>
			/// Deep copy: the tag array is reallocated and each nested entry is copied recursively,
			/// so editing the copy leaves refa untouched. refa.animTags must not be null.
			/// </summary>
			public ActivityAnims(ActivityAnims refa)
			{
				id = refa.id;
				int cc = refa.animTags.Length;
				animTags = new int[cc];
				for(int i = 0; i < cc; ++i)
				{
					animTags[i] = refa.animTags[i];
				}
			
				foreach(KeyValuePair<uint, ActivityAnims> kpv in refa.toolsActivityAnimsList)
				{
					ActivityAnims aa = new ActivityAnims(kpv.Value);
					toolsActivityAnimsList.Add(kpv.Key, aa);
				}
				
			}
			
			/// <summary>
			/// Every slot starts at -1, which this class treats as "no animation"; id stays 0.
			/// </summary>
			public ActivityAnims()
			{
				animTags = new int[Enum.GetValues(typeof(ACTIVITY_ANIM)).GetLength(0)];
				int cc = animTags.Length;
				for(int i = 0; i < cc; ++i)
				{
					animTags[i] =-1;
				}
			}
			
			/// <summary>
			/// Slots are pre-filled with -1 so that a null node, which Deserialize ignores, still
			/// leaves a valid array with id 0.
			/// </summary>
			public ActivityAnims(XMLNode attributeNode)
			{

				animTags = new int[Enum.GetValues(typeof(ACTIVITY_ANIM)).GetLength(0)];
				int cc = animTags.Length;
				for(int i = 0; i < cc; ++i)
				{
					animTags[i] =-1;
				}

 				Deserialize(attributeNode);
			}

			/// <summary>
			/// item_id falls back to the current id, so callers that set id before calling keep it
			/// when the attribute is absent. The anim attributes read through the indexer and
			/// Int32.Parse must be present and numeric, or parsing throws.
			/// </summary>
			public void Deserialize(XMLNode attributeNode)
			{
				if (null == attributeNode)
                {
                    return;
                }

				id = Utils.GetXMLNodeAttributeUInt(attributeNode, "item_id", id);
				animTags[(int)ACTIVITY_ANIM.START] = Int32.Parse(attributeNode.attributes["anim_start"]);
				animTags[(int)ACTIVITY_ANIM.LOOP] = Int32.Parse(attributeNode.attributes["anim_loop"]);
				

				animTags[(int)ACTIVITY_ANIM.END] = Int32.Parse(Utils.GetXMLNodeAttribute(attributeNode, "anim_end", string.Empty));
				animTags[(int)ACTIVITY_ANIM.SUCCESS_PREMIUM] = Int32.Parse(attributeNode.attributes["anim_rp"]);
				animTags[(int)ACTIVITY_ANIM.SUCCESS_1] = Int32.Parse(attributeNode.attributes["anim_r1"]);
				animTags[(int)ACTIVITY_ANIM.FAIL_1] = Int32.Parse(attributeNode.attributes["anim_e1"]);

                // Each child node is parsed recursively as a tool-specific override. Only children
                // with an item_id above 0 are kept, and a repeated item_id makes Dictionary.Add
                // throw.
                foreach (XMLNode node in attributeNode.children)
                {
					ActivityAnims newActivityAnim = new ActivityAnims(node);
					if(newActivityAnim.id > 0)
					{
						toolsActivityAnimsList.Add(newActivityAnim.id, newActivityAnim);
					}
				}
			}
			
		}
		

		/// <summary>
		/// One possible outcome of an activity: its duration and the consequences applied with it.
		/// </summary>
		public class ResultInfo
		{
			/// <summary>
			/// Set by InitResultList to the result's position in successList or failureList, e.g.
			/// the third success result gets 2.
			/// </summary>
			public int indexResult = 0; // index of the result, one activity can have multiple result of same type
			public ActivityModel.RESULT_TYPE resultType;
			public uint duration;
			public List<ConsequenceModel> consequenceList;

			public ResultInfo(uint _duration, uint _weight)
			{
				duration = _duration;
				consequenceList = new List<ConsequenceModel>();
			}
		}

		#region VAR

		/// <summary>
		/// Null until Deserialize runs. Deserialize returns at once while this is non-null, so
		/// clearAll must run before a reload.
		/// </summary>
		public static List<ActivityModel> activityList = null;
		public static List<uint> idActivityList = null;

		public string keyName = string.Empty;

		public string namePreview = string.Empty;


		/// <summary>
		/// Highest id seen during Deserialize. The constructor gives id = maxId + 1, which
		/// InitHeader then overwrites from XML; after loading ids 5 and 3, a model built without a
		/// node gets id 6.
		/// </summary>
		static private uint maxId = 0;
		public string[] names;
		
		public uint id;
		public float sleepDurationFail = 5.0f;
		public float sleepDurationSuccess;
		public uint skill;
		public int skillStage;
		public uint chore_weight;

		/// <summary>
		/// Cached answer for IsFriendActivity, valid only while m_isFriendActivityComputed is true.
		/// </summary>
		private bool m_isFriendActivity = false;
		private bool m_isFriendActivityComputed = false;

		public bool isLaunchableByPlayer = true;

		/// <summary>
		/// Behavior ids from the behavior_list tag; IsFunActivity and GetElemSortType scan this
		/// list.
		/// </summary>
		public List<int> behaviorIdList = new List<int>();
		//------------------------------------------------------------------------------
		//! \brief Requirement
		//------------------------------------------------------------------------------
		public List<RequirementModel> requirementList = new List<RequirementModel>();
		
		/// <summary>
		/// Filled from pmchoose_requirement_list; requirementList comes from requirement_list.
		/// </summary>
		public List<RequirementModel> pmChooseRequirement = new List<RequirementModel>();


		#region USED_ITEMS_ANIMS
		/// <summary>
		/// Item type ids whose usable items this activity accepts in CanUseItem; usedItemAnimList
		/// keys single item ids instead, each with its own animations.
		/// </summary>
		public List<uint> lUsedItemAllofTypes = new List<uint>();
		public Dictionary<uint, ActivityAnims> usedItemAnimList = new Dictionary<uint, ActivityAnims>();
		/// <summary>
		/// Replaced by InitUsedList when a "pm" node is present; canUsePerfectMan is set in the
		/// same step.
		/// </summary>
		public ActivityAnims perfectManUsedAnims = new ActivityAnims();
		#endregion


		#region DEFAULT_ANIMS

		public ActivityAnims defaultAnims = new ActivityAnims();

		#endregion

		/// <summary>
		/// Read from lossOfInterest (default 0); gainOfInterestFrequency comes from gainOfInterest
		/// (default 100).
		/// </summary>
		public int lossOfInterestWhenItemUsed;
		public float gainOfInterestFrequency = 100.0f;
		
		/// <summary>
		/// Set to 0 when the "dist" attribute is absent; interractionItemsAreFacing is false when
		/// "distfacing" is absent.
		/// </summary>
		public int interractionDistance;
		public bool interractionItemsAreFacing;

		#region INTERRACTION_ITEMS_ANIMS
		public List<uint> lInterractionItemAllofTypes = new List<uint>();
		public Dictionary<uint, ActivityAnims> interractionItemAnimList = new Dictionary<uint, ActivityAnims>();
		#endregion
		#region CREATED_PRODUCT_ANIMS
		public List<uint> lProductsAllofTypes = new List<uint>();
		/// <summary>
		/// Product item id mapped to the item ids that can be used to make it; key 0 comes from a
		/// "pm" node, and a value is null when that node carries no anim_start.
		/// </summary>
		public Dictionary<uint, Dictionary<uint, ActivityAnims>> productInfoList = new Dictionary<uint, Dictionary<uint, ActivityAnims>>();
		/// <summary>
		/// Products listed here can only be made with the used items listed under them in
		/// productInfoList; every id here is also a key of productInfoList.
		/// </summary>
		public List<uint> exclusiveProductList = new List<uint>();
		public bool canUsePerfectMan;
		#endregion
		#region RESULTS
		/// <summary>
		/// Outcomes from success_list and failure_list, in XML order. premiumResult holds only the
		/// first result of the premium tag.
		/// </summary>
		public List<ResultInfo> successList = new List<ResultInfo>();
		public List<ResultInfo> failureList = new List<ResultInfo>();
		public ResultInfo premiumResult = null;
		#endregion
		
		public List<ConsequenceModel> anyResultConsequenceList = new List<ConsequenceModel>();
		public bool _canUseMagicPouf;

		/// <summary>
		/// Created lazily by listOfAnimsAllowedForInterfacePM, so read it through the property.
		/// </summary>
		private List<int> _listOfAnimsAllowedForInterfacePM;
		#endregion
		
		#region BUILD
		//------------------------------------------------------------------------------
		//! \brief init with default values
		//------------------------------------------------------------------------------

		public ActivityModel(XMLNode activityNode = null)
		{
			// One display-name slot per language code in Const.languagesDiminutif, each starting
			// empty so getDisplayName never returns null from a missing translation.
			names = new string[Const.languagesDiminutif.Length];
			for (int index = 0; index < names.Length; ++index)
			{
				names[index] = string.Empty;
			}

			// Temporary id; InitHeader replaces it when a node is given.
			id = maxId + 1;

			if (activityNode != null)
			{
				InitFromXML(activityNode);
			}
		}


		#endregion

		#region GETTERS
		public string name
		{
			get
			{
				return getDisplayName();
			}
		}
		/// <summary>
		/// Picks the translation at the index of Const.CURRENT_LANG, and returns an empty string
		/// when the array is too short for that index.
		/// </summary>
		public string getDisplayName()
		{
			if (names != null && names.Length > (int)Const.CURRENT_LANG)
			{
				return names[(int)Const.CURRENT_LANG];
			}
			return string.Empty;
		}

		/// <summary>
		/// Always uses the name stored at index 2 whatever the current language, and returns
		/// "unknown" when fewer than three language slots exist.
		/// </summary>
		public string getDebugName()
		{
			if (names.Length > 2)
			{
				return names[2];
			}
			return "unknown";
		}

		public void refreshNameAndDescription()
		{
		}

		public bool CanUseMagicPouf
		{
			get
			{
				return _canUseMagicPouf;
			}
			set
			{
				_canUseMagicPouf = value;
			}
		}

		/// <summary>
		/// skill 0 means the activity trains no skill; other values are 1-based.
		/// </summary>
		public bool IsLearningActivity
		{
			get
			{
				return skill > 0;
			}
		}

		/// <summary>
		/// Converts the 1-based skill to GDConst.SKILLS: skill 3 gives enum value 2. NB_SKILLS is
		/// returned when there is no skill.
		/// </summary>
		public GDConst.SKILLS GetLearningSkillType()
		{
			GDConst.SKILLS ret = GDConst.SKILLS.NB_SKILLS;
			if (skill > 0)
			{
				ret = (GDConst.SKILLS)(skill - 1);
			}

			return ret;
		}

		public List<int> listOfAnimsAllowedForInterfacePM
		{
			get
			{
				if(_listOfAnimsAllowedForInterfacePM == null)
					_listOfAnimsAllowedForInterfacePM = new List<int>();
				return _listOfAnimsAllowedForInterfacePM;
			}
		}
		#endregion
	
		#region COMPARABLE
		//------------------------------------------------------------------------------

		public int CompareTo(ActivityModel other)
		{
			if (id < other.id) return 1;
			else if (id > other.id) return -1;
			return 0;
		}
		/// <summary>
		/// Linear search of the loaded catalog. An unknown id logs an error and returns null.
		/// activityList must already be loaded, since a foreach over null throws.
		/// </summary>
		public static ActivityModel GetActivityModel(uint id)
		{
			foreach (ActivityModel model in activityList)
			{
				if (model.id == id)
				{
					return model;
				}
			}
			Debug.LogError("Activity: " + id + " not defined.");
			return null;
		}

		public static string GetActivityName(uint id)
		{
			ActivityModel activity = GetActivityModel(id);
			if (activity != null)
			{
				return activity.name;
			}
			return string.Empty;
		}

		public static List<ActivityModel> GetActivityList(bool reload = false)
		{
			return activityList;
		}

		/// <summary>
		/// Resets both catalog lists to null so the next Deserialize call loads again.
		/// </summary>
		public static void clearAll()
		{
			if (idActivityList != null)
				idActivityList.Clear();
			idActivityList = null;
			if (activityList != null)
				activityList.Clear();
			activityList = null;
		}

		public static List<uint> GetIdActivityList()
		{
			return idActivityList;
		}

		private static string filepath = Application.dataPath + "/../../05_ResourcesServer/meta/activity.xml";
		protected static DateTime timestamp = DateTime.Now;

		#region HashTables
		/// <summary>
		/// Behavior id mapped to every loaded activity that lists it, filled by InitBehaviors
		/// during parsing. The lookup returns null, not an empty list, for a behavior no activity
		/// uses.
		/// </summary>
		public static Dictionary<int, List<ActivityModel>> activityByBehaviorList = new Dictionary<int, List<ActivityModel>>();
		public static List<ActivityModel> GetListActivitiesByBehavior(int behaviorID)
		{
			if (activityByBehaviorList.ContainsKey(behaviorID)) {
				return activityByBehaviorList[behaviorID];
			}
			return null;
		}
		#endregion

		/// <summary>
		/// No activity is logged in a friend's place, and these four ids are never logged anywhere.
		/// </summary>
		public static bool IsActivityNeedLog(uint id)
        {
            if (Main.Instance.IsFriendPlace)
            {
                return false;
            }
			if (id == WALK_ARROUND_ACTIVITY_ID)
            {
                return false;
            }
			if (id == LOOK_FOR_EAT_ACTIVITY_ID)
			{
				return false;
			}
			if (id == PREPARE_TO_SLEEP_ACTIVITY_ID)
			{
				return false;
			}
			if (id == DISASTER_ACTIVITY_ID)
			{
				return false;
			}
			return true;
        }

        public bool IsActivityNeedLog()
        {
            return IsActivityNeedLog(id);
        }

		/// <summary>
		/// Coroutine that fills the catalog once. The lists are assigned before the first yield, so
		/// a second call made while loading returns at once and sees a partly filled list.
		/// </summary>
		public static IEnumerator Deserialize()
		{
			if (null != activityList)
            {
                yield break;
            }
			activityList = new List<ActivityModel>();
            idActivityList = new List<uint>();
            maxId = 0;
			// load list
			string bundleFilename = "activity";
            // The XML arrives zipped in the loader's bytes and is unzipped into text before
            // parsing.
            WwwRes loader = ObjectFactory.instance.GetXmlLoader(bundleFilename, false);
			yield return loader.Wait();
			if (loader.error == null)
			{
                XMLParser parser = new XMLParser();
                string xml = loader.text;
                xml = ZipUtils.UnzipFileFromByteArray(loader.bytes);
				XMLNode xNode = parser.Parse(xml);
				// Each top-level node becomes one model. Its id is parsed a second time to fill
				// idActivityList and raise maxId.
				foreach (XMLNode activityNode in xNode.children)
				{
					activityList.Add(new ActivityModel(activityNode));

                    uint id = uint.Parse(activityNode.attributes["id"]);
                    idActivityList.Add(id);
                    if (id > maxId)
                    {
                        maxId = id;
                    }
				}

				ObjectFactory.instance.SaveBundle(loader);
			}
			else
			{
				// On failure the lists remain empty but non-null, so later Deserialize calls
				// return without retrying.
				Main.launchCriticalError("Error loading ActivityModel : " + loader.error + " url : " + loader.url);
				loader.Dispose();
			}
		}
		#endregion

		#region INTERRACTION ITEMS

		/// <summary>
		/// Returns the explicit product ids from productInfoList. When either flag is set, each id
		/// is filtered through IsProductValidById; with both false, all keys are copied unchecked.
		/// Returns null only if productInfoList is null.
		/// </summary>
		public List<uint> GetSpecificProductIdList(bool _checkValid = true, bool _checkSkill = true)
		{
			List<uint> productIDsForThisActivity = null;
			
			if (productInfoList != null) {
				if (_checkValid || _checkSkill) {
					productIDsForThisActivity = new List<uint>(productInfoList.Keys.Count);
					foreach(uint productId in productInfoList.Keys)
					{
						if(IsProductValidById(productId, _checkValid, _checkSkill))
						{
							productIDsForThisActivity.Add(productId);
						}
					}
				}
				else
				{
					productIDsForThisActivity = new List<uint>(productInfoList.Keys);
				}
			}

			return productIDsForThisActivity;
		}

		/// <summary>
		/// Adds every item of each product type that passes IsProductValid to the explicit
		/// products. Distinct then drops ids that are both listed explicitly and belong to a listed
		/// type.
		/// </summary>
		public List<uint> GetAllProductIdList(bool _checkIntegration = true, bool _checkSkill = true)
		{
			List<uint> productIDsForThisActivity = GetSpecificProductIdList(_checkIntegration, _checkSkill);

			if (lProductsAllofTypes != null)
			{
				if (productIDsForThisActivity == null)
				{
					productIDsForThisActivity = new List<uint>();
				}

				foreach (uint elt in lProductsAllofTypes)
				{
					List<ItemModel> itemModelList = ItemModel.GetItemModelType(elt);
					if(itemModelList != null)
					{
						foreach(ItemModel item in itemModelList)
						{
							if(IsProductValid(item, _checkIntegration, _checkSkill)) {
								productIDsForThisActivity.Add(item.id);
							}
						}
					}
				}
			}

			if (productIDsForThisActivity != null)
			{
				productIDsForThisActivity = (productIDsForThisActivity.Distinct()).ToList();
			}

			return productIDsForThisActivity;
		}

		/// <summary>
		/// A null element gives null, not an empty list.
		/// </summary>
		public List<uint> GetProductIdListForUsedElem(Element element, bool _checkValid = true, bool _checkSkill = true)
		{
			if (element != null)
			{
				return GetProductIdListForUsedItemId(element.itemId, _checkValid, _checkSkill);
			}

			return null;
		}

		/// <summary>
		/// For a valid product that belongs to this activity, either explicitly or through its
		/// type: an exclusive product returns only the used items listed under it; any other
		/// product returns every entry of usedItemAnimList, plus 0 for the "pm" entry when
		/// canUsePerfectMan. Otherwise returns null.
		/// </summary>
		public List<uint> GetPossibleUsedItemIDListForProductId(uint productID)
		{
			List<uint> possibleUsedItemIDListForProductId = null;
			ItemModel item = ItemModel.GetItemModel(productID);
			if(IsProductValid(item, true, true))
			{
				if(productInfoList.ContainsKey(productID) || lProductsAllofTypes.Contains(item.itemTypeId))
				{
					if(exclusiveProductList.Contains(productID) && productInfoList.ContainsKey(productID))
					{
						if(productInfoList[productID] != null)
						{
							possibleUsedItemIDListForProductId = new List<uint>( productInfoList[productID].Keys);
						}
					}
					else
					{
						possibleUsedItemIDListForProductId = new List<uint>();
						//Get All Inter allowed items from the activity
						possibleUsedItemIDListForProductId.AddRange(usedItemAnimList.Keys);
						//Add PM as Item
						if(canUsePerfectMan)
						{
							possibleUsedItemIDListForProductId.Add(0);
						}
					}
				}
			}
			return possibleUsedItemIDListForProductId;
		}

		public bool IsProductValidById(uint _itemID, bool _checkIntegration = true, bool _checkSkill = true)
		{
			ItemModel item = ItemModel.GetItemModel(_itemID);
			return IsProductValid(item, _checkIntegration, _checkSkill);
		}

		/// <summary>
		/// ItemModel's own validity check comes first. With _checkSkill, playerSkillSlice stays -1
		/// when there is no player or the activity has no skill, which skips the stage test.
		/// Otherwise the slice must reach the product's skillStage: slice 2 against stage 3 returns
		/// false. A product that passes is finally gated by InteractionManager for ItemCraftable.
		/// </summary>
		public bool IsProductValid(ItemModel _productModel, bool _checkIntegration = true, bool _checkSkill = true)
		{
			if(ItemModel.IsProductValid(_productModel, _checkIntegration))
			{
				if (_checkSkill)
				{
					int playerSkillSlice = -1;
					if (Main.Instance != null && Main.Instance.Player != null)
					{
						if (skill > 0) {
							playerSkillSlice = Main.Instance.Player.getSkillSlice((GDConst.SKILLS)(skill - 1));
						}
					}

					if(playerSkillSlice < 0 ||  playerSkillSlice >= _productModel.skillStage) {
						bool isAllowed = InteractionManager.Instance.IsEnabled(_productModel, InteractionsModel.Type.ItemCraftable);
						return isAllowed;
					}
				}
				else
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when validation is on and the used item is invalid. Otherwise each product
		/// from GetAllProductIdList is re-checked. An exclusive product is kept only if this used
		/// item id is listed under it; other products are kept for any used item. A null element's
		/// id 0 therefore matches exclusive products that have a "pm" entry.
		/// </summary>
		public List<uint> GetProductIdListForUsedItemId(uint _usedItemID, bool _checkValid = true,  bool _checkSkill = true)
		{
			if (_checkValid)
			{
				if (!ItemModel.IsItemValid(_usedItemID))
				{
					return null;
				}
			}

			List<uint> productIDsForThisActivity = null;
	
			List<uint> productsIdList = GetAllProductIdList(_checkValid, _checkSkill);

			if (productsIdList != null)
			{
				productIDsForThisActivity = new List<uint>(productsIdList.Count);

				foreach(uint idProduct in productsIdList)
				{
					ItemModel productItem = ItemModel.GetItemModel(idProduct);
					if(productItem != null)
					{
						if(IsProductValidById(idProduct, _checkValid, _checkSkill))
						{
							if(exclusiveProductList.Contains(idProduct))
							{
								// The indexer is reached only for exclusive ids, and
								// InitCreatedList adds each of those as a productInfoList key.
								if(productInfoList[idProduct] != null)
								{
									if(productInfoList[idProduct].ContainsKey(_usedItemID))
									{
										productIDsForThisActivity.Add(idProduct);
									}
								}
							}
							else
							{
								productIDsForThisActivity.Add(idProduct);
							}
						}
					}
				}
			}

			return productIDsForThisActivity;
		}

		/// <summary>
		/// A null element is treated as used item id 0. The player's favorite among the allowed
		/// products is returned, or 0 when none qualify.
		/// </summary>
		public uint ChooseFavoriteProductID(Element usedElement)
		{
			uint usedItemID = 0;
			if (usedElement != null)
			{
				usedItemID = usedElement.itemId;
			}
			List<uint> productIDsForThisActivity = GetProductIdListForUsedItemId(usedItemID);
			
			if (productIDsForThisActivity != null && productIDsForThisActivity.Count > 0)
			{
				PlayerModel player = Main.Instance.Player;
				return player.GetFavoriteItem(productIDsForThisActivity);
			}
			
			return 0;
		}

		public bool CanBeProductByUsedElem(Element usedElement, uint productID)
		{
			uint usedItemID = 0;
			if (usedElement != null)
			{
				usedItemID = usedElement.itemId;
			}
			return CanBeProductByUsedItem(usedItemID, productID, true);
		}

		/// <summary>
		/// True only if productID appears in the list GetProductIdListForUsedItemId builds for that
		/// used item; the skill check always runs there.
		/// </summary>
		public bool CanBeProductByUsedItem(uint usedItemID, uint productID, bool checkValid)
		{
			List<uint> productIDsForThisActivity = GetProductIdListForUsedItemId(usedItemID, checkValid);

			if (productIDsForThisActivity != null)
			{
				if (productIDsForThisActivity.Contains(productID))
					return true;
				else
					return false;
			}
			return false;
		}

		/// <summary>
		/// True when the activity accepts whole item types or specific items. The perfect-man entry
		/// is not counted.
		/// </summary>
		public bool canUseItem
		{
			get
			{
				return lUsedItemAllofTypes.Count > 0 || usedItemAnimList.Count > 0 ? true: false;
			}
		}
		/// <summary>
		/// True when there is at least one explicit product or at least one product type.
		/// </summary>
		public bool isProductNeeded
		{
			get
			{
				bool ret = false;
				if(productInfoList != null)
				{
					ret = productInfoList.Count > 0 ? true : false;
				}

				if(ret == false && lProductsAllofTypes != null)
				{
					ret = lProductsAllofTypes.Count > 0 ? true : false;
				}
				return ret;
			}
		}

		/// <summary>
		/// Only the explicitly listed used items; GetUsedItemIDList also expands the accepted item
		/// types.
		/// </summary>
		public List<uint> GetUsedItemIdList()
		{
			List<uint> itemIDList = null;
			if (usedItemAnimList != null)
			{
				itemIDList = new List<uint>(usedItemAnimList.Keys);
			}

			return itemIDList;
		}
		#endregion

		#region USED ITEMS
		public static bool CanUseElem(uint activityId, Element elem)
		{
			if (elem != null)
			{
				ActivityModel actModel = GetActivityModel(activityId);
				if (actModel != null)
					return actModel.CanUseElem(elem);
			}
			return false;
		}
		/// <summary>
		/// A Character is accepted only if the activity has a "pm" entry. Broken elements are
		/// accepted only by the repair activity, and cardboard-box elements never are. Everything
		/// else is decided by CanUseItem on the element's model.
		/// </summary>
		public bool CanUseElem(Element elem)
		{
			if (elem == null)
			{
				return false;
			}
			if(elem is Character)
			{
				return canUsePerfectMan;
			}
			if (elem.isBroken && id != REPAIR_ACTIVITY_ID)
				return false;
			if (elem.StateElem == ElementModel.ElemState.CARDBOARD_BOX)
				return false;
			return CanUseItem(elem.itemModel);
		}
		public static bool CanUseItem(uint activityId, ItemModel itemModel)
		{
			if (itemModel != null)
			{
				ActivityModel actModel = GetActivityModel(activityId);
				if (actModel != null)
					return actModel.CanUseItem(itemModel);
			}
			return false;
		}

		public static bool CanUseItemId(uint activityId, uint _itemId)
		{
			ActivityModel actModel = GetActivityModel(activityId);
			if (actModel != null)
				return actModel.CanUseItemId(_itemId);
			return false;
		}

		public bool CanUseItemId(uint _itemId, bool checkIntegrated = true)
		{
			return CanUseItem(ItemModel.GetItemModel(_itemId), checkIntegrated);
		}

		/// <summary>
		/// The special cases for waste, repair, clean and look-for-eat come first and ignore
		/// checkIntegrated. Get-dressed accepts containers only and skips every later rule. All
		/// other rules need the item to be integrated in game, unless checkIntegrated is false; the
		/// type and list matches also need the item to be usable. Type ids are compared as literal
		/// numbers.
		/// </summary>
		public bool CanUseItem(ItemModel itemModel, bool checkIntegrated = true)
		{
			if (itemModel == null)
			{
				return false;
			}
			if (id == CLEAN_WASTE_ACTIVITY_ID && itemModel.IsWaste() )
			{
				return true;
			}
			if (id == REPAIR_ACTIVITY_ID && itemModel.breakable)
			{
				return true;
			}
			if (id == CLEAN_ACTIVITY_ID && itemModel.dirty)
			{
				return true;
			}
			if (id == LOOK_FOR_EAT_ACTIVITY_ID)
			{
				return true;
			}
			if(id == GET_DRESSED_ACTIVITY_ID) {
				if (itemModel.isContainer)
				{
					return true;
				}
			}
			else
			{
				if (id == CLEAN_WALL_WASTE_ACTIVITY_ID && itemModel.itemTypeId == 401)
				{
					return true;
				}
				if (itemModel.integratedingame || !checkIntegrated)
				{
					if (lUsedItemAllofTypes.Count > 0 && lUsedItemAllofTypes.Contains(itemModel.itemTypeId) && itemModel.usable)
					{
						return true;
					}

					if (usedItemAnimList.ContainsKey(itemModel.id) && itemModel.usable)
					{
						return true;
					}
					
					if (id == EAT_FRIDGE_ACTIVITY_ID && itemModel.itemTypeId == 14)
					{
						return true;
					}
					if (id == EAT_SCENE_ACTIVITY_ID) {
						if (itemModel.itemTypeId == 31 || 
						    itemModel.itemTypeId == 9) {
							return true;
						}
					}
					if(id == PREPARE_TO_SLEEP_ACTIVITY_ID || id == SLEEP_ACTIVITY_ID)
					{
						if(itemModel.itemTypeId == 6)
						{
							return true;
						}
					}
					// Accepts any item that passed the integration gate above.
					if(id == HAPPY_NEW_OBJECT_ACTIVITY_ID)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Explicit used items followed by every item of each accepted type. An item that appears
		/// both ways is listed twice.
		/// </summary>
		public List<uint> GetUsedItemIDList()
		{
			List<uint> retList = new List<uint>(usedItemAnimList.Keys);
			foreach (uint typeId in lUsedItemAllofTypes)
			{
				List<ItemModel> itemList = ItemModel.GetItemModelType(typeId);

				if(itemList != null)
				{
					foreach(ItemModel itemModelTmp in itemList)
						retList.Add(itemModelTmp.id);
				}
			}
			
			return retList;
		}
		#endregion

		#region CREATED ITEM

		/// <summary>
		/// Requires the item to exist and be craftable, then accepts it by product type or explicit
		/// product key. Integration, skill and InteractionManager are not consulted here, unlike
		/// IsProductValid.
		/// </summary>
		public bool CanCreateItemId(uint _itemId)
		{
			ItemModel im = ItemModel.GetItemModel(_itemId);
			if (im == null || !im.craftable)
				return false;

			if (lProductsAllofTypes.Contains(im.itemTypeId))
				return true;

			foreach (uint id in  productInfoList.Keys)
			{
				if (id == _itemId)
					return true;
			}

			return false;
		}
		#endregion

		#region XML PARSING
		/// <summary>
		/// The header must be parsed first: InitAttributes registers this activity's id on items
		/// and behavior lists, so id must already hold the XML value.
		/// </summary>
		public void InitFromXML(XMLNode activityNode)
		{
			InitHeader(activityNode);
			InitAttributes(activityNode);
		}
		

		/// <summary>
		/// id, skill and chore_weight are required attributes; level, isLaunchableByPlayer, dist,
		/// distfacing and the sleep durations are optional. distfacing is parsed with bool.Parse,
		/// so it must be text such as "true".
		/// </summary>
		private void InitHeader(XMLNode activityNode)
		{

			id = uint.Parse(activityNode.attributes["id"]);
			skill = (uint)(Int32.Parse(activityNode.attributes["skill"]));
			if (activityNode.attributes.ContainsKey("level"))
			{
				skillStage = Int32.Parse(activityNode.attributes["level"]);
			}

			if(activityNode.attributes.ContainsKey("isLaunchableByPlayer")) {
				isLaunchableByPlayer = (Int32.Parse(activityNode.attributes["isLaunchableByPlayer"]) > 0) ? true : false;
			}

			chore_weight = uint.Parse(activityNode.attributes["chore_weight"]);
			CanUseMagicPouf = Utils.GetXMLNodeAttributeBool(activityNode, "CanUseMagicPouf", false);
			if(activityNode.attributes.ContainsKey("dist"))
			{
				interractionDistance = Int32.Parse(activityNode.attributes["dist"]);
			}
			else
			{
				interractionDistance = 0;
			}
			if(activityNode.attributes.ContainsKey("distfacing"))
			{
				interractionItemsAreFacing = bool.Parse(activityNode.attributes["distfacing"]);
			}
			else
			{
				interractionItemsAreFacing = false;
			}
			

			lossOfInterestWhenItemUsed = Utils.GetXMLNodeAttributeInteger(activityNode, "lossOfInterest", 0);
			gainOfInterestFrequency = Utils.GetXMLNodeAttributeFloat(activityNode, "gainOfInterest", 100.0f);

			if (activityNode.attributes.ContainsKey("sleepDurationFail"))
				sleepDurationFail = Int32.Parse(activityNode.attributes["sleepDurationFail"]);
			if (activityNode.attributes.ContainsKey("sleepDurationSuccess"))
				sleepDurationSuccess = Int32.Parse(activityNode.attributes["sleepDurationSuccess"]);
			
			// An out-of-range skill is only logged; the value is still kept.
			if (skill > 8)
			{
				Debug.LogError("skill Id :" + skill + " invalid in activity Id :" + id + " name :" + name);
			}
		}
		
		/// <summary>
		/// Reads the node's single "lang" attribute. When it equals the language code at some index
		/// i, the node content goes to arrayString[i]; when it equals "key", the content becomes
		/// the key. Each "names" node therefore fills at most one slot.
		/// </summary>
		private void InitLanguages(XMLNode item, int nbLanguages, ref string[] arrayString, out string key)
		{
			key = string.Empty;
			for (int i = 0; i < nbLanguages + 1; ++i)
			{
				string attrKey;
				if (item.attributes.TryGetValue("lang", out attrKey))
				{
					if (i < Const.languagesDiminutif.Length && Const.languagesDiminutif[i] == attrKey)
					{
						arrayString[i] = item.content;
					}
					else if (attrKey == "key")
					{
						key = item.content;
					}
				}
			}
		}


		/// <summary>
		/// Unknown tags are ignored. If a tag repeats, the type lists and interface animations are
		/// cleared and rebuilt, while the other parsers append; a repeated item id in a used or
		/// interaction list throws on Dictionary.Add.
		/// </summary>
		private void InitAttributes(XMLNode activityNode)
		{
			foreach (XMLNode node in activityNode.children)
			{
				if (node.tag == "names")
				{
					int nbLanguages = Const.languagesDiminutif.Length;
					InitLanguages(node, nbLanguages, ref names, out keyName);
				}
				else if (node.tag == "preview")
				{
					InitPreview(node);
				}
				else if (node.tag == "behavior_list")
				{
					InitBehaviors(node);
				}
				else if (node.tag == "default_anim")
				{
					InitDefaultAnim(node);
				}
				else if (node.tag == "used_types")
				{
					InitUsedType(node);
				}
				else if (node.tag == "used_list")
				{
					InitUsedList(node);
				}
				else if (node.tag == "interraction_types")
				{
					InitInterractionType(node);
				}
				else if (node.tag == "interraction_list")
				{
					InitInterractionList(node);
				}
				else if (node.tag == "requirement_list")
				{
					InitRequirementList(node);
				}
				else if (node.tag == "interface_animations")
				{
					InitInterfaceAnimsList(node);
				}
				else if (node.tag == "pmchoose_requirement_list")
				{
					InitPMChooseRequirementList(node);
				}
				else if (node.tag == "products_types")
				{
					InitCreatedType(node);
				}
				else if (node.tag == "product_list")
				{
					InitCreatedList(node);
				}
				else if (node.tag == "failure_list")
				{
					InitFailureList(node);
				}
				else if (node.tag == "success_list")
				{
					InitSuccessList(node);
				}
				else if (node.tag == "premium")
				{
					InitPremium(node);
				}
				else if (node.tag == "anyResultConsequence_List" || node.tag == "any_result_consequence_list")
				{
					InitAnyResultConsequenceList(node);
				}
			}
		}

		/// <summary>
		/// Built from namePreview, which stays empty unless a "preview" tag was parsed.
		/// </summary>
		public string getPreviewPath()
		{
			return Application.dataPath + "/../05_ResourcesServer/preview/web_756x752/" + namePreview + ".png";
		}

		private void InitPreview(XMLNode item)
		{
			namePreview = item.attributes["name"];
		}
		/// <summary>
		/// A behavior id at or beyond the BEHAVIORS count is logged but still stored, both here and
		/// in the shared activityByBehaviorList.
		/// </summary>
		private void InitBehaviors(XMLNode attributeNode)
		{
			foreach (XMLNode node in attributeNode.children)
			{
				
				if (node.tag == "behavior")
				{
					int behaviorId = Int32.Parse(node.attributes["id"]);
					if (behaviorId >= Enum.GetValues(typeof(BehaviorModel.BEHAVIORS)).GetLength(0))
					{
						Debug.LogError("behavior Id :" + behaviorId + " invalid in activity Id :" + id + " name :" + name);
					}
					behaviorIdList.Add(behaviorId);
					if (!activityByBehaviorList.ContainsKey(behaviorId))
					{
						activityByBehaviorList.Add(behaviorId, new List<ActivityModel>());
					}
					activityByBehaviorList[behaviorId].Add(this);

				}
			}
		}

		/// <summary>
		/// Besides recording each type, registers this activity on every item model of that type
		/// currently returned by ItemModel. Items not returned at this point are not linked.
		/// </summary>
		private void InitUsedType(XMLNode item)
		{
			lUsedItemAllofTypes.Clear();

			foreach (XMLNode node in  item.children)
			{
				int itemTypeTRes= Int32.Parse(node.attributes["id"]);
				lUsedItemAllofTypes.Add((uint)itemTypeTRes);

				// link the item model with the list of activity
				List<ItemModel> itemList = ItemModel.GetItemModelType((uint)itemTypeTRes);
				
				if(itemList != null)
				{
					foreach(ItemModel itemModelTmp in itemList)
					{
						if (itemModelTmp != null)
						{
							// add the activity in the item->activity list
							itemModelTmp.AddActivityToItem(id);
						}
					}
				}
			}
		}
	
		private void InitDefaultAnim(XMLNode attributeNode)
		{
			defaultAnims.Deserialize(attributeNode);
		}

		private void InitInterractionType(XMLNode item)
		{
			lInterractionItemAllofTypes.Clear();
			
			foreach (XMLNode node in  item.children)
			{
				int itemTypeTRes= Int32.Parse(node.attributes["id"]);
				lInterractionItemAllofTypes.Add((uint)itemTypeTRes);
			}
		}

		/// <summary>
		/// Only "used" children count. The anims' id is preset to item_id, and Deserialize reads
		/// the same value back.
		/// </summary>
		private void InitInterractionList(XMLNode attributeNode)
		{
			ActivityAnims attr;
			
			foreach (XMLNode node in attributeNode.children)
			{
				if (node.tag == "used")
				{
					uint itemId = uint.Parse(node.attributes["item_id"]);
					attr = new ActivityAnims();
					attr.id = itemId;
					interractionItemAnimList.Add(itemId, attr);
				}
				else
				{
					continue;
				}
				
				attr.Deserialize(node);
			}
		}

		/// <summary>
		/// canUsePerfectMan is reset so that it ends true only if this list contains a "pm" node.
		/// Used items are also registered on their item models so each item knows which activities
		/// can use it.
		/// </summary>
		private void InitUsedList(XMLNode attributeNode)
		{
			canUsePerfectMan = false;
			ActivityAnims attr;
			
			foreach (XMLNode node in attributeNode.children)
			{
				if (node.tag == "used")
				{
					uint itemId = uint.Parse(node.attributes["item_id"]);
					attr = new ActivityAnims();
					attr.id = itemId;
					usedItemAnimList.Add(itemId, attr);
					// link the item model with the list of activity
					ItemModel itemModelTmp = ItemModel.GetItemModel(itemId);
					if (itemModelTmp != null)
					{
						// add the activity in the item->activity list
						itemModelTmp.AddActivityToItem(id);
					}
				}
				else if (node.tag == "pm")
				{
					// A fresh object replaces perfectManUsedAnims; its id stays 0 unless the pm
					// node has an item_id attribute.
					attr = new ActivityAnims();
					perfectManUsedAnims = attr;
					canUsePerfectMan = true;

				}
				else
				{
					continue;
				}
				attr.Deserialize(node);
			}
		}

		private void InitCreatedType(XMLNode item)
		{
			lProductsAllofTypes.Clear();
			
			foreach (XMLNode node in  item.children)
			{
				int itemTypeTRes= Int32.Parse(node.attributes["id"]);
				lProductsAllofTypes.Add((uint)itemTypeTRes);
			}
		}

		/// <summary>
		/// Each "used" or "pm" child adds a used-item key, with 0 for "pm". The value stays null
		/// unless the node has anim_start; in that case it is replaced by parsed anims, so a later
		/// node with anims for the same id wins.
		/// </summary>
		private void InitUsedItemForProductList(uint productID, XMLNode attributeNode)
		{
			if(!productInfoList.ContainsKey(productID))
			{
				productInfoList.Add(productID, new Dictionary<uint, ActivityAnims>());
			}
			Dictionary<uint, ActivityAnims> usedItemsDict = productInfoList[productID];
			
			foreach (XMLNode node in attributeNode.children)
			{
				uint itemId = 0;
				
				if (node.tag == "used")
				{
					itemId = uint.Parse(node.attributes["item_id"]);
				}
				else if (node.tag == "pm")
				{
					itemId = 0;
				}
				else
				{
					continue;
				}
				
				if (!usedItemsDict.ContainsKey(itemId))
				{
					usedItemsDict.Add(itemId, null);
				}
				string animStart;
				if ( node.attributes.TryGetValue("anim_start", out animStart))
				{
					ActivityAnims attr = new ActivityAnims();
					attr.id = itemId;
					attr.Deserialize(node);

					usedItemsDict[itemId] = attr;
				}
			}
		}

		/// <summary>
		/// Only whether the "exclusive" attribute is present matters, not its value. A product that
		/// is listed twice merges its used items.
		/// </summary>
		private void InitCreatedList(XMLNode attributeNode)
		{
			
			foreach (XMLNode node in attributeNode.children)
			{
				
				if (node.tag == "product")
				{
					uint itemId = uint.Parse(node.attributes["item_id"]);
					
					if (!productInfoList.ContainsKey(itemId))
					{
						productInfoList.Add(itemId, new Dictionary<uint, ActivityAnims>());
					}
					
					if (node.attributes.ContainsKey("exclusive"))
					{
						if( false == exclusiveProductList.Contains(itemId)) {
							exclusiveProductList.Add(itemId);
						}
					}
					
					InitUsedItemForProductList(itemId, node);
				}
			}
		}

		private void InitRequirementList(XMLNode attributeNode)
		{
			foreach (XMLNode node in attributeNode.children)
			{
				RequirementModel rm = RequirementModel.ParseRequirementModel(node);
				if (rm != null)
				{
					requirementList.Add(rm);
				}
			}
		}
		
		/// <summary>
		/// Each child's "value" must be an integer; the list is cleared first so a repeated tag
		/// replaces it.
		/// </summary>
		private void InitInterfaceAnimsList(XMLNode attributeNode)
		{
			listOfAnimsAllowedForInterfacePM.Clear();
			foreach (XMLNode node in attributeNode.children)
			{
				listOfAnimsAllowedForInterfacePM.Add(Int32.Parse(node.attributes["value"]));
			}
		}
		
		private void InitPMChooseRequirementList(XMLNode attributeNode)
		{
			foreach (XMLNode node in attributeNode.children)
			{
				RequirementModel rm = RequirementModel.ParseRequirementModel(node);
				if (rm != null)
				{
					pmChooseRequirement.Add(rm);
				}
			}
		}

		private void InitFailureList(XMLNode attributeNode)
		{
			InitResultList(RESULT_TYPE.FAILURE, attributeNode);
		}

		private void InitSuccessList(XMLNode attributeNode)
		{
			InitResultList(RESULT_TYPE.SUCCESS, attributeNode);
		}		
		
		private void InitPremium(XMLNode attributeNode)
		{
			InitResultList(RESULT_TYPE.PREMIUM, attributeNode);
		}	

		/// <summary>
		/// Success and failure results get their list position as indexResult. For premium, the
		/// first valid result is kept and the loop stops.
		/// </summary>
		private void InitResultList(RESULT_TYPE resultType, XMLNode attributeNode)
		{
			foreach (XMLNode node in attributeNode.children)
			{
				if (node.tag == "result")
				{
					ResultInfo resultInfo = parseResult(resultType, node);
					if (resultInfo != null)
					{
						resultInfo.resultType = resultType;
						if (resultType == RESULT_TYPE.SUCCESS)
						{
							resultInfo.indexResult = successList.Count;
							successList.Add(resultInfo);
						}
						else if (resultType == RESULT_TYPE.FAILURE)
						{
							resultInfo.indexResult = failureList.Count;
							failureList.Add(resultInfo);
						}
						else if (resultType == RESULT_TYPE.PREMIUM)
						{
							premiumResult = resultInfo;
							return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// duration is required. Each child is parsed as an ACTIVITY-category consequence, and
		/// children that fail to parse (null) are skipped. Returns null for a node that is not a
		/// "result".
		/// </summary>
		private ResultInfo parseResult(RESULT_TYPE resultType, XMLNode attributeNode)
		{
			if (attributeNode.tag == "result")
			{
				uint duration = uint.Parse(attributeNode.attributes["duration"]);
				ResultInfo resultInfo = new ResultInfo(duration, 0);
				foreach (XMLNode node in attributeNode.children)
				{
					//s'assurer que la consequence ai pour type ACTIVITY
					ConsequenceModel consequence = ConsequenceModel.ParseConsequenceModel(ConsequenceModel.CONSEQUENCE_CATEGORY.ACTIVITY, node);
					if (consequence != null)
					{
						resultInfo.consequenceList.Add(consequence);
					}
				}
				return resultInfo;
			}
			return null;
		}

		private void InitAnyResultConsequenceList(XMLNode attributeNode)
		{
			foreach (XMLNode node in attributeNode.children)
			{
				ConsequenceModel consequence = ConsequenceModel.ParseConsequenceModel(ConsequenceModel.CONSEQUENCE_CATEGORY.ACTIVITY, node);
				if (consequence != null)
				{
					anyResultConsequenceList.Add(consequence);
				}
			}
		}
		#endregion

		#region DEV METHODS
		/// <summary>
		/// Adds an interaction item with default -1 anims and returns false if it is already
		/// present; AddUseItem does the same for used items.
		/// </summary>
		public bool AddInterractionItem(uint itemid)
		{
			bool res = false;
			if (!interractionItemAnimList.ContainsKey(itemid))
			{
				ActivityAnims act = new ActivityAnims();
				act.id = itemid;
				interractionItemAnimList.Add(itemid, act);
				res = true;
			}
			return res;
		}
		public bool AddUseItem(uint itemid)
		{
			bool res = false;
			if (!usedItemAnimList.ContainsKey(itemid))
			{
				ActivityAnims act = new ActivityAnims();
				act.id = itemid;
				usedItemAnimList.Add(itemid, act);
				res = true;
			}
			return res;
		}

		public void Serialize(bool newItem)
		{
		}
		#endregion

		/// <summary>
		/// Keeps the ids from the element's item model that are launchable by the player;
		/// clean-waste is kept even when not launchable. The player's skill slice is optionally
		/// checked too. Every id in listActivityId must resolve, since a null model would throw on
		/// the next line.
		/// </summary>
		static public List<uint> getActivityLaunchable(ElementModel _elementModel, bool _checkMainPlayerSkillSlice = true)
		{
			List<uint> idList = new List<uint>();
			List<uint> posibleActivitiesList = _elementModel.itemModel.listActivityId;
			
			foreach(uint actID in posibleActivitiesList)
			{
				ActivityModel am = GetActivityModel(actID);
				if(!am.isLaunchableByPlayer && am.id != CLEAN_WASTE_ACTIVITY_ID)
				{
					continue;
				}
				if (_checkMainPlayerSkillSlice) {
					if (!Main.Instance.Player.IsActivitySkillSliceValid(am)) {
						continue;
					}
				}
				idList.Add(actID);
			}
			return idList;
		}

		/// <summary>
		/// Fetches products without the skill check. With _sort, products that pass the full skill
		/// check come first, followed by the others only if _includeLockProduct; otherwise those
		/// are dropped. Without _sort, the list comes back unchanged. Example: products A
		/// (unlocked), B (locked), C (unlocked) sorted with locks included give A, C, B.
		/// </summary>
		static public List<uint> getProductIdListFromActivityElement(ActivityModel _activity, Element _element, bool _includeLockProduct = false, bool _sort = false)
		{
			List<uint> productList = _activity.GetProductIdListForUsedElem(_element, true, false);

			if(_sort && productList != null)
			{
				List<uint> validProduct = new List<uint>();
				List<uint> invalidProduct = new List<uint>();
				for(int productIndex=0; productIndex < productList.Count; productIndex++)
				{
					if(_activity.IsProductValid(ItemModel.GetItemModel(productList[productIndex])))
					{
						validProduct.Add(productList[productIndex]);
					}
					else
					{
						if(_includeLockProduct)
						{
							invalidProduct.Add(productList[productIndex]);
						}
					}
				}
				validProduct.AddRange(invalidProduct);
				productList = validProduct;
			}

			return productList;
		}

		/// <summary>
		/// Zero without a premium result or a player. Otherwise the player's INGENOUS stage indexes
		/// a percentage table, converted and clamped: 40 gives 0.4 and 150 gives 1.
		/// </summary>
		public float GetPremiumChance(PlayerModel _player)
		{
			if (premiumResult == null || _player == null) {
				return 0.0f;
			}

			int highestLearningSkill = _player.getSkillStage(GDConst.SKILLS.INGENOUS);
			float premiumChanceToSucceed = GDModel.instance.PercentEvolutionPremiumIngenious[highestLearningSkill] / 100f;

			return Mathf.Clamp01(premiumChanceToSucceed);
		}

		/// <summary>
		/// Returns 1 when either result list is empty, since only one outcome is then possible. For
		/// a product with a skill, the product's skillStage replaces the activity's for the skill
		/// test and is restored right after.
		/// </summary>
		public float GetSuccessChance(PlayerModel _player, Element _elemToUse, uint _itemIdToCreate)
		{
			if (_player == null) {
				return 0.0f;
			}

			if (failureList.Count == 0) {
				return 1.0f;
			}

			if (successList.Count == 0) {
				return 1.0f;
			}

			GDModel dataStaticModel = GDModel.instance;

			int skillSuccessChance = 100;

			if (skill > 0)
			{
				GDConst.SKILLS skill_type = (GDConst.SKILLS)(skill - 1);
				int savedSkillStage = skillStage;
				if(_itemIdToCreate > 0)
				{
					ItemModel item = ItemModel.GetItemModel(_itemIdToCreate);

					if(item != null) {
						// The product's stage is used for this computation only. The activity's
						// own skillStage is restored right after GetSkillChanceToSucceed.
						skillStage = item.skillStage;
					}
				}

				skillSuccessChance = GetSkillChanceToSucceed(_player, skill_type);
				skillStage = savedSkillStage;
			}
			
			// Both bonus factors are 0, so only the element's dirt and wear reduce the chance.
			// Example: skill chance 80, dirt 10, malusDirtFactor 2, wear 0 gives CeilToInt(-20) =
			// -20, then 60 after clamping to 0..100, returned as 0.6.
			float bonusPMRentedFactor = 0;
			float bonusPMFriendFactor = 0;

			int dirtUsury = 0;
			int usuryValue = 0;
			if(_elemToUse != null)
			{
				dirtUsury = _elemToUse.GetCurrentDirt();
				usuryValue = _elemToUse.GetCurrentUsury();
			}
			int tabMalusDirtUsury = Mathf.CeilToInt(
				(bonusPMRentedFactor * (float)dataStaticModel.bonusPMRentedFactor + 
					bonusPMFriendFactor * (float)dataStaticModel.bonusPMFriendFactor - 
					(float)dirtUsury * (float)dataStaticModel.malusDirtFactor - 
					(float)usuryValue * (float)dataStaticModel.malusUsuryFactor)
				);
			int globalPercent = Mathf.Clamp(skillSuccessChance + tabMalusDirtUsury , 0, 100);
			
			return ((float)globalPercent / 100.0f);
		}

		/// <summary>
		/// Compares the player's skill slice with skillStage: above gives 100, below gives 0, equal
		/// gives the player's progress ratio in the current slice, e.g. 45. A player at skill stage
		/// 3 gets 100 for the four listed skills whatever the slice.
		/// </summary>
		private int GetSkillChanceToSucceed(PlayerModel _playerInfo, GDConst.SKILLS _skill)
		{
			if (_playerInfo == null)
			{
				return 0;
			}

			int skillSuccessChance = 0;

			int playerSkillSlice = _playerInfo.getSkillSlice(_skill);
						
			if(playerSkillSlice > skillStage)
            {
                skillSuccessChance = 100;
            }
            else if (playerSkillSlice < skillStage)
            {
                skillSuccessChance = 0;
            }
            else
            {
                skillSuccessChance = _playerInfo.getCurrentSkillSliceRatio(_skill);
            }

			int playerSkillStage = _playerInfo.getSkillStage(_skill);
			if(playerSkillStage == 3)
            {
				switch (_skill)
				{
					case GDConst.SKILLS.BRICOLAGE:
					case GDConst.SKILLS.ART:
					case GDConst.SKILLS.COOK:
					case GDConst.SKILLS.FASHION:
						skillSuccessChance = 100;
						break;
					default:
						break;
				}


			}

			return skillSuccessChance;
		}


		static public bool IsFriendActivity(uint activityID)
		{
			ActivityModel activity = GetActivityModel(activityID);
			if (activity != null) {
				return activity.IsFriendActivity();
			}
			return false;
		}

		/// <summary>
		/// Until m_isFriendActivityComputed is true, this sets and returns true.
		/// </summary>
		public bool IsFriendActivity()
		{
			if (m_isFriendActivityComputed == false) {
				m_isFriendActivity = true;
			}
			return m_isFriendActivity;
		}
		
		/// <summary>
		/// True if any behavior is FUN_BETISE or FUN_SAMUSER.
		/// </summary>
		public bool IsFunActivity()
		{
			bool isFun = false;
			foreach (int behaviorID in behaviorIdList) {
				if (behaviorID == (int)BehaviorModel.BEHAVIORS.FUN_BETISE || behaviorID == (int)BehaviorModel.BEHAVIORS.FUN_SAMUSER) {
					isFun = true;
					break;
				}
			}
			return isFun;
		}

		public void SetFunActivity(bool _isFun)
		{
		}

		/// <summary>
		/// The sleep activity always sorts as SLEEP. Otherwise a FUN_BETISE behavior selects
		/// STUPIDITY, and anything else stays CLASSIC.
		/// </summary>
		public Element.ELEM_SORT_TYPE GetElemSortType()
		{
			Element.ELEM_SORT_TYPE sortType = Element.ELEM_SORT_TYPE.CLASSIC;
			if (id == SLEEP_ACTIVITY_ID) {
				sortType = Element.ELEM_SORT_TYPE.SLEEP;
			} else if (behaviorIdList != null) {
				foreach (int bID in behaviorIdList) {
					if (bID == (int)BehaviorModel.BEHAVIORS.FUN_BETISE) {
						sortType = Element.ELEM_SORT_TYPE.STUPIDITY;
						break;
					}
				}
			}

			return sortType;
		}

    }
