/*
 * Keeps the shop catalogue: one ShopModel per TYPE_SHOP2, each mapping sheet indexes to lists of
 * ItemModel. Deserialize loads the zipped Shops XML through ObjectFactory and builds one ShopModel
 * per top-level node. Each constructor reads its "items" nodes, sorts every sheet and registers
 * itself in the static _listShops dictionary. Lookups such as contains, getSheetIdx, GetItemsSort
 * and GetShopsItemByList combine these permanent sheets with extra items that MissionsManager ties
 * to a shop type for missions. Most static lookups read _listShops directly and expect Deserialize
 * to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Shop model
/// Constructed from the Shops xml file
/// </summary>
public class ShopModel
{
    public enum TYPE_SHOP2
    {
        SHOP_NONE = 0,
        SHOP_BUILD,
        SHOP_HOBBY,
        SHOP_DECORATION,
        SHOP_LIVINGROOM,
        SHOP_BATHROOM,
        SHOP_BEDROOM,
        SHOP_KITCHEN,
        SHOP_MARKET,        
        SHOP_HAIRCUT,
        SHOP_CLOTHES,
        SHOP_SURGERY,
        SHOP_TUTORIAL,
        SHOP_FORBIDDEN,
        COUNT
    };

    /// <summary>
    /// Indexed by TYPE_SHOP2 value: 14 entries for SHOP_NONE through SHOP_FORBIDDEN, with the empty
    /// string at index 0 for SHOP_NONE.
    /// </summary>
    public static string[] TYPE_SHOP2_NAME = { string.Empty, "Construction", "Hobbies", "Decoration", "Living-room", "Salle de bain", "Chambre", "Cuisine", "Market", "Coiffeur" ,"Vetements", "Chirurgien", "Tutorial", "Interdit" };

    /// <summary>
    /// Static registry filled by the constructor; it stays null until Deserialize creates it.
    /// </summary>
    private static Dictionary<TYPE_SHOP2, ShopModel> _listShops;
    private TYPE_SHOP2 _type;
    // Shop items per category
    private Dictionary<int, List<ItemModel>> _permanentItemsPerCategory = new Dictionary<int, List<ItemModel>>();

    static string filepath = Application.dataPath + "/../../05_ResourcesServer/meta/Shops.xml";

    /// <summary>
    /// Fixed sheet counts per shop type. SHOP_NONE, SHOP_FORBIDDEN and COUNT fall to the default of
    /// 1.
    /// </summary>
    public static int getNbSheet(ShopModel.TYPE_SHOP2 shopidx)
    {
        switch(shopidx)
        {
            case TYPE_SHOP2.SHOP_BUILD:
                return 5;
            case TYPE_SHOP2.SHOP_HOBBY:
                return 8;
            case TYPE_SHOP2.SHOP_DECORATION:
                return 5;
            case TYPE_SHOP2.SHOP_LIVINGROOM:
                return 7;
            case TYPE_SHOP2.SHOP_BATHROOM:
                return 4;
            case TYPE_SHOP2.SHOP_BEDROOM:
                return 4;
            case TYPE_SHOP2.SHOP_KITCHEN:
                return 5;
            case TYPE_SHOP2.SHOP_MARKET:
                return 3;
            case TYPE_SHOP2.SHOP_CLOTHES:
                return 5;
            case TYPE_SHOP2.SHOP_SURGERY:
                return 5;
            case TYPE_SHOP2.SHOP_HAIRCUT:
                return 2;
           case TYPE_SHOP2.SHOP_TUTORIAL:
                return 8;
            default:
                return 1;
        }
    }
    public TYPE_SHOP2 TypeShop
    {
        get { return _type; }
    }
    public Dictionary<int, List<ItemModel>> PermanentItemsPerCategory
    {
        get { return _permanentItemsPerCategory; }
        set { _permanentItemsPerCategory = value; }
    }
    public int getNbCategories()
    {
        // Counts the sheets that have a list, including sheets whose list has become empty through
        // removeItem.
        return _permanentItemsPerCategory.Keys.Count;
    }
    #region SOCIAL ENCYCLOPEDIA
    // Order of the sheets for the Clothes shop
    //
    public enum SHOP_CLOTHES_SHEET
    {
        SHEET_TOP = 0,
        SHEET_PANT,
        SHEET_SHOES,
        SHEET_HAT,
        SHEET_OTHER
    };

    public static int GetMarketShopSheetFromFoodType(PopupConstants.TypeFood _foodType)
    {
        // Example: a food type whose enum value is 3 maps to sheet 2. A value of 0 gives -1, and
        // the clamp turns it into 0. Anything above 3 is clamped to 2.
        int sheetIndex = (int)(_foodType) - 1;    // -1 as the shop sheets
                                                  // don't have the None type.
        return Mathf.Clamp(sheetIndex, 0, 2);
    }
    /// <summary>
    /// Inverse of the mapping above for sheets 0 to 2; any other sheet returns TypeFood.None.
    /// </summary>
    public static PopupConstants.TypeFood GetFoodTypeFromMarketShopSheet(int _shopSheet)
    {
        PopupConstants.TypeFood _type = PopupConstants.TypeFood.None;
        if (_shopSheet == 0)
        {
            _type = PopupConstants.TypeFood.FastFood;
        }
        else if (_shopSheet == 1)
        {
            _type = PopupConstants.TypeFood.Light;
        }
        else if (_shopSheet == 2)
        {
            _type = PopupConstants.TypeFood.Special;
        }
        return _type;
    }
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// Add an item model on a shop
    /// </summary>
    /// <param name="m"> Item model </param>
    /// <param name="idxsheet"> Index of the sheet where we adding the item</param>
    public void addItem(ItemModel m, int idxsheet)
    {
        // Market items ignore the caller's sheet and go to the sheet matching their food type.
        if (TypeShop == TYPE_SHOP2.SHOP_MARKET)
        {
            idxsheet = GetMarketShopSheetFromFoodType(m.GetFoodType());
        }
        // Creates a sheet list on first use, so a sheet may exist here without appearing in the
        // XML.
        if (!_permanentItemsPerCategory.ContainsKey(idxsheet))
        {
            _permanentItemsPerCategory.Add(idxsheet, new List<ItemModel>());
        }
        // The duplicate check compares ids within the target sheet only, so the same item can
        // still sit on several sheets.
        if (_permanentItemsPerCategory[idxsheet].Exists(delegate(ItemModel obj)  { return obj.id == m.id; }))
            return;
        _permanentItemsPerCategory[idxsheet].Add(m);
    }

    /// <summary>
    /// An idxsheet of -1 strips every entry with the item's id from all sheets. Any other index
    /// touches only that sheet, and an unknown index does nothing.
    /// </summary>
    public bool removeItem(ItemModel m, int idxsheet=-1)
    {
        bool b = false;
        if (idxsheet == -1)
        {
            foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
            {
                List<ItemModel> temp = pair.Value;
                temp.RemoveAll(x => x.id == m.id);
            }
        }
        else
        {
            if(_permanentItemsPerCategory.ContainsKey(idxsheet))
            {
                List<ItemModel> temp = _permanentItemsPerCategory[idxsheet];
                temp.RemoveAll(x => x.id == m.id);
            }
        }
        return b;
    }


   
    /// <summary>
    /// Parse the sheets to see if an item is present
    /// </summary>
    public List<int> getSheetsIdxWithoutMission(uint idToHave)
    {
        List<int> targettedsheets = new List<int>();
        foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
        {
            if (pair.Value.Exists(delegate(ItemModel obj) { return obj.id == idToHave; }))
            {
                targettedsheets.Add(pair.Key);
            }
        }
        return targettedsheets;
    }
    
    /// <summary>
    /// Returns the first permanent sheet that holds the id. Failing that, it returns the sheet
    /// paired with the id in a mission's parallel idItems and shopSheetIdx lists. It returns -1
    /// when neither has it.
    /// </summary>
    public int getSheetIdx(uint idToHave)
    {
        foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
        {
            if (pair.Value.Exists(delegate(ItemModel obj) { return obj.id == idToHave; }))
            {
                return pair.Key;
            }
        }
        if (MissionsManager.Instance != null)
        {
            //aditionnal specific present only for missions
            List<MissionModel.SpecificItemInShop> specIds = MissionsManager.Instance.GetSpecItemForShop(_type);
            foreach (MissionModel.SpecificItemInShop template in specIds)
            {
                for (int i = 0; i < template.idItems.Count; i++)
                {
                    if (template.idItems[i] == idToHave)
                    {
                        return template.shopSheetIdx[i];
                    }
                }
            }
        }
        return -1;
    }

    public bool contains(uint idToHave, bool ignoreIfWellIntegrated = false)
    {
        foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
        {
            // Reduces to ignoreIfWellIntegrated or obj.integratedingame. With the flag false, only
            // items marked integrated in game count.
            if (pair.Value.Exists(delegate(ItemModel obj) { return (obj.id == idToHave && (ignoreIfWellIntegrated || (!ignoreIfWellIntegrated && obj.integratedingame))); }))
            {
                return true;
            }
        }

        if (MissionsManager.Instance != null)
        {
            //aditionnal specific present only for missions
            List<MissionModel.SpecificItemInShop> specIds = MissionsManager.Instance.GetSpecItemForShop(_type);
            foreach (MissionModel.SpecificItemInShop template in specIds)
            {
                // The first mission entry with a matching id decides the result, even if that item
                // turns out to be non-integrated or missing.
                foreach (uint id in template.idItems)
                {
                    if (id == idToHave)
                    {
                        ItemModel item = ItemModel.GetItemModel(id);
                        return item != null && (ignoreIfWellIntegrated || (!ignoreIfWellIntegrated && item.integratedingame));
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// GetShops has no side effect; the null check covers a catalogue not yet deserialized.
    /// </summary>
    public static ShopModel GetShop(TYPE_SHOP2 type)
    {
        GetShops();
        if (_listShops == null || !_listShops.ContainsKey(type))
            return null;

        return _listShops[type];
    }

    public static bool IsKitShop(ShopModel shop)
    {
        return false;
    }

    public static GDConst.SKILLS SkillForShop(ShopModel shop)
    {
        return GDConst.SKILLS.CLEANNESS;
    }

    public static Dictionary<TYPE_SHOP2, ShopModel> GetShops()
    {
        return _listShops;
    }

    /// <summary>
    /// testValidity true is passed on as ignoreIfWellIntegrated false, so by default only
    /// integrated items count.
    /// </summary>
    public static List<ShopModel> GetShopsItem(uint idToHave, bool testValidity = true)
    {
        return GetShopsItemByList(idToHave, false, testValidity);
    }
    public static ShopModel GetShopItem(uint idToHave)
    {        
        List<ShopModel> list = GetShopsItemByList(idToHave, true);
        if (list.Count > 0) return list[0];
        return null;
    }

    /// <summary>
    /// Collects shops whose contains accepts the id, stopping after the first when bReturnOnlyOne
    /// is set. The mission check that follows can override that result.
    /// </summary>
    public static List<ShopModel> GetShopsItemByList(uint idToHave, bool bReturnOnlyOne, bool testValidity = true)
    {
        List<ShopModel> listshops = new List<ShopModel>();

        ShopModel shopadded=null;

        // Reads _listShops directly, so Deserialize must already have filled it.
        foreach (ShopModel s in _listShops.Values)
        {
            shopadded = null;
            if (s.contains(idToHave, !testValidity))
            {
                shopadded = s;
            }
            if (shopadded != null)
            {
                listshops.Add(shopadded);
                if (bReturnOnlyOne)
                {
                    break;
                }
            }
        }
		
		// exception for misssion
		// the item is not in the shop but for a mission
		if (MissionsManager.Instance != null)
		{			
			shopadded = null;
            ShopModel.TYPE_SHOP2 typeShop = ShopModel.TYPE_SHOP2.SHOP_NONE ;
            int sheetIdx = 0;
            uint missionid = 0;
			// When a mission ties the item to a shop, that single shop replaces everything found
			// above. GetShop may return null there, so the list can then hold one null entry.
			if ( MissionsManager.Instance.GetMissionIdAndShopWithItemSpec(idToHave, out typeShop, out missionid, out sheetIdx) == true)
            {
				shopadded=GetShop( typeShop );
                listshops.Clear();
				listshops.Add(shopadded);
			}
		}

        return listshops;
    }
    #endregion
    public static IEnumerator Deserialize()
    {
        // A second call returns at once, including a call made while the first is still loading,
        // because the dictionary exists before the wait.
        if (_listShops != null)
            yield break;

        // Created before any ShopModel is built, because each constructor registers itself in this
        // dictionary.
        _listShops = new Dictionary<TYPE_SHOP2, ShopModel>();
		
		WwwRes loader = ObjectFactory.instance.GetXmlLoader("Shops", false);
		yield return loader.Wait();
		
		if (loader.error == null)
		{
	        XMLParser xmlParser = new XMLParser();
			
           string xmlShopsStr = loader.text;
			// The XML is read from the unzipped bytes; the text read on the line before is
			// overwritten.
			xmlShopsStr = ZipUtils.UnzipFileFromByteArray(loader.bytes);
			
			XMLNode xmlDoc = xmlParser.Parse(xmlShopsStr);

		    foreach (XMLNode node in xmlDoc.children)
		    {
		        // The instance is not kept here; the constructor adds it to _listShops. A later
		        // node with the same type replaces an earlier one.
		        new ShopModel(node);
		    }
			
			ObjectFactory.instance.SaveBundle(loader);
		}
		else
		{
			// On failure the dictionary stays empty but non-null, so later Deserialize calls do
			// not retry.
			Debug.LogError("Error loading shop file : " + loader.error + " url : " + loader.url);
			Main.launchCriticalError(loader.error);
			loader.Dispose();
		}
    }
    // Order of the sheets for the Tutorial shop
    //
    public enum SHOP_TUTORIAL_SHEET
    {
        FACES = 0,
        HAIRS ,
        MOUTHS ,
        EYES ,
        BEARDS ,
        NOSES ,
        GLASSES ,
        EARS ,
        CORPULENCE
    };
    /// <summary>
    /// Builds a display list from one sheet or from all sheets, adding mission items for this shop
    /// type. Mission items come first, then permanent ones, each group ordered by sortItems.
    /// </summary>
    public List<ItemModel> GetItemsSort(bool bGetFromAllSheets=true, int idxsheet=0, bool checkLevelPM = true, int levelToCheckAgainst = 0, bool onlyIntegrated=true)
    {
        List<ItemModel> toSort = new List<ItemModel>();
        List<ItemModel> toSortMissioned = new List<ItemModel>();
        if (!bGetFromAllSheets)
        {

            if (_permanentItemsPerCategory.ContainsKey(idxsheet))
            {

                List<ItemModel> temp = _permanentItemsPerCategory[idxsheet];

                foreach (ItemModel item in temp)
                {
                    if (!onlyIntegrated || (onlyIntegrated && item.integratedingame))
                    {
                        toSort.Add(item);
                    }
                }
            }
        }
        else
        {
            //list the permanent ones from the /shop/ xml file, take all items in every sheets
            foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
            {

                List<ItemModel> temp = pair.Value;

                foreach (ItemModel item in temp)
                {
                    // Add only the items that are integrated in game (the others are kept as data)
                    if (!onlyIntegrated || (onlyIntegrated && item.integratedingame))
                    {
                        toSort.Add(item);
                    }
                }
            }
        }

        if (MissionsManager.Instance != null)
        {
            //aditionnal specific present only for missions
            List<MissionModel.SpecificItemInShop> specIds = MissionsManager.Instance.GetSpecItemForShop(_type);
            foreach (MissionModel.SpecificItemInShop template in specIds)
            {
                for (int i = 0; i < template.idItems.Count; i++)
                {
                    bool bTakeIt = false;
                    if (bGetFromAllSheets)
                    {
                        bTakeIt = true;
                    }
                    else
                    {
                        // Mission entries carry parallel lists; shopSheetIdx[i] is the sheet for
                        // idItems[i].
                        if (idxsheet == template.shopSheetIdx[i])
                        {
                            bTakeIt = true;
                        }
                    }
                    if (bTakeIt)
                    {
                        ItemModel item = ItemModel.GetItemModel(template.idItems[i]);
                        if (item != null)
                        {
                            // Add only the items that are integrated in game (the others are kept as data)
                            if (!onlyIntegrated || (onlyIntegrated && item.integratedingame))
                            {
                                toSortMissioned.Add(item);
                            }
                        }
                    }
                }
            }
        }
        List<ItemModel> finalList = new List<ItemModel>();
        finalList.AddRange(sortItems(toSortMissioned, checkLevelPM, levelToCheckAgainst, onlyIntegrated));
        finalList.AddRange(sortItems(toSort, checkLevelPM, levelToCheckAgainst,onlyIntegrated));
        // Distinct keeps the first occurrence, so an item that is both a mission item and a
        // permanent item stays in the mission part.
        return finalList.Distinct().ToList();
    }
    /// <summary>
    /// Splits items into three groups, in this order: reachable premium or love-price items, other
    /// reachable items, and items above the level limit.
    /// </summary>
    public static List<ItemModel> sortItems(List<ItemModel> toSort, bool checkLevelPM = true, int levelToCheckAgainst = 0, bool onlyIntegrated=true)
    {
        List<ItemModel> finalList = new List<ItemModel>();
        List<ItemModel> listPremiumModels = new List<ItemModel>();
        List<ItemModel> listCommonModels = new List<ItemModel>();
        List<ItemModel> listNotNotReachableModels = new List<ItemModel>();

        foreach (ItemModel item in toSort)
        {
            if (item != null)
            {
                if (!onlyIntegrated || (onlyIntegrated && item.integratedingame))
                {
                    // Reachable means any level when checkLevelPM is false. Otherwise the item
                    // level must not exceed levelToCheckAgainst when that is positive, or the
                    // player's level when it is 0. With a limit of 5, a level 7 item goes to the
                    // last group. A negative limit sends every item there.
                    if (!checkLevelPM || (checkLevelPM && levelToCheckAgainst > 0
                        && item.level <= levelToCheckAgainst) || (checkLevelPM && levelToCheckAgainst == 0 && item.level <= Main.Instance.myPerfectMan.PlayerInfo.level))
                    {
                        if (item.isPremium || item.isLovePrice)
                        {
                            listPremiumModels.Add(item);
                        }
                        else
                        {
                            listCommonModels.Add(item);
                        }
                    }
                    else
                    {
                        listNotNotReachableModels.Add(item);
                    }
                }
            }
        }


        // Both reachable groups share one comparer; the unreachable group uses the level, price
        // and id comparer.
        ItemModel_SortByPremiumAndPriceDescendingOrder comparerPremiumAndPrice = new ItemModel_SortByPremiumAndPriceDescendingOrder();
        ItemModel_SortByLevelPriceAndIdAscendingOrder comparerLevelPriceAndId = new ItemModel_SortByLevelPriceAndIdAscendingOrder();
        listPremiumModels.Sort(comparerPremiumAndPrice);
        listCommonModels.Sort(comparerPremiumAndPrice);
        listNotNotReachableModels.Sort(comparerLevelPriceAndId);

        finalList.AddRange(listPremiumModels);
        finalList.AddRange(listCommonModels);
        finalList.AddRange(listNotNotReachableModels);

        return finalList.Distinct().ToList();
    }
    public bool isShopWithKit()
    {
        return false;
    }


    #region PRIVATE METHODS
    /// <summary>
    /// Ignores the item and returns the neutral 100, the same value PromotionShopModel.GetItemPromo
    /// gives to items outside its promotion.
    /// </summary>
    public float GetItemPromo(ItemModel item)
    {
        return 100;
    }
    /// <summary>
    /// The "type" attribute is cast to TYPE_SHOP2 without a range check. A null node builds a
    /// SHOP_NONE shop, which still registers itself.
    /// </summary>
    public ShopModel(XMLNode shop=null)
    {
        if (shop != null)
        {
            int typeShop = int.Parse(shop.attributes["type"]);
            _type = (TYPE_SHOP2)typeShop;

            foreach (XMLNode par in shop.children)
            {                Init(par);            }
        }
        else
        {
            _type = TYPE_SHOP2.SHOP_NONE;
        }

        ItemModel_SortByPriceAscendingOrder comparer = new ItemModel_SortByPriceAscendingOrder();

        foreach (KeyValuePair<int, List<ItemModel>> pair in _permanentItemsPerCategory)
        {            pair.Value.Sort(comparer);        }

        // Needs _listShops to exist, which Deserialize ensures, and overwrites any shop already
        // stored for this type.
        if (_listShops.ContainsKey(_type))
            _listShops[_type] = this;
        else
            _listShops.Add(_type, this);
    }

    private void Init(XMLNode node)
    {
        // Child nodes with any other tag are skipped.
        if (node.tag == "items")
        {
            InitItems(node);
        }
    }

    private void InitItems(XMLNode node)
    {
        // Nodes without "sheet" are skipped. Because Dictionary.Add throws on a repeated key, each
        // sheet number may appear only once per shop.
        if (node.attributes.ContainsKey("sheet"))
        {
            int sheet = int.Parse(node.attributes["sheet"]);
            _permanentItemsPerCategory.Add(sheet, new List<ItemModel>());

            if (node.attributes.ContainsKey("id"))
            {
                string[] items = node.attributes["id"].Split(';');
                List<ItemModel> list = _permanentItemsPerCategory[sheet];
                foreach (string item in items)
                {
                    ItemModel m = ItemModel.GetItemModel(uint.Parse(item));
                    // Ids that ItemModel.GetItemModel cannot resolve are dropped, while uint.Parse
                    // throws on non-numeric text.
                    if (m == null)
                        continue;
                    list.Add(m);
                }
                _permanentItemsPerCategory[sheet] = list;
            }
        }
    }

    
    #endregion

    /// <summary>
    /// Calls Serialize on every registered shop; _listShops must already exist.
    /// </summary>
    public static void SerializeAll()
    {
        foreach (ShopModel shop in _listShops.Values)
        {
            shop.Serialize();
        }
    }

    public void Serialize()
    {
    }
}
