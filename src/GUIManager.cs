/*
 * A singleton that keeps GUI state driven by missions and disasters. It stores element configs per
 * GUI element type and applies them to the registered GUIElemBase instances. From the same configs
 * it derives per-button state strings and pushes them to the registered GUIButton objects.
 * InitFromMissions rebuilds everything from the current missions: authorized shop items, items to
 * highlight, and GUI configs. It then updates every element once. It also owns the shared tooltip
 * and controls GUI camera visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using MelviFen.Unity;

public class GUIManager : MonoBehaviour {
    // Layers: GUI is the visible GUI layer, HIDDEN the one a hidden clip is moved to (see GUIElemBase.SetClipVisible).
    public const int LAYER_GUI = 11;
    public const int LAYER_HIDDEN = 17;
    /// <summary>
    /// The layer value is taken from PopupBase.LAYER.POPUP.
    /// </summary>
    public const int POPUP_LAYER = (int)PopupBase.LAYER.POPUP;
    public enum GUI_ELEM_TYPE {
        [DescriptionAttribute("* NONE")]
        NONE = 0,
       
        CURSOR_CIRCLE,

        FOOTER_HUD,
        FOOTER_BUDDY,
        FOOTER_BUILD_SHOP,
        FOOTER_FURNITURE_SHOP,
        FOOTER_KIT_SHOP,
        FOOTER_NEW_SHOP,
        FOOTER_SKILL_SHOP,
  
        POPUP_CIRCLE_SHOP,
        POPUP_BUY_CLOTH_SHOP,
        POPUP_BUY_APPEARENCE_SHOP,
        POPUP_FEEDING_SHOP,
        POPUP_KIT_DESCRIPTION_SHOP,
        
        POPUP_ENERGY,
        
        HEADER_HUD,
        
        [DescriptionAttribute("* VIGNETTE_MISSION")]
        VIGNETTE_MISSION,
        POPUP_ABILITY,
        
        POPUP_NAME_START,
        POPUP_APPEARANCE_START,
        POPUP_MAIL_BOX,
        POPUP_CAVE,
        POPUP_FRIDGE,
        POPUP_WARDROBE,
        POPUP_ESTIMATE,
        POPUP_ITEM_CREATED,
        POPUP_LEVEL_UP,
        POPUP_MISSION,
        POPUP_NO_MONEY,
        POPUP_NO_ENERGY,
        POPUP_PURCHASE_FOOD,
        POPUP_DISASTER,
        POPUP_SKILLS,
        POPUP_PROMO_CODE,
        POPUP_GEN,
        POPUP_OK,
        POPUP_ADD_FRIEND,
        
        ROOM_PARAMETER,
        POPUP_PM_PURCHASE,
        POPUP_POSTIT,
        POPUP_BUY_CREDITS,
        POPUP_ASK_FRIEND_HELP,
        POPUP_PURCHASE_HURT,
        POPUP_PURCHASE_SICK,
        
        POPUP_CONFIRM_BUY_SELL,
        
        POPUP_INTRO_START,
 
        POPUP_FURNITURES_SHOP,
        POPUP_BUILD_SHOP,
        POPUP_KITS_SHOP,
        POPUP_SKILLS_SHOP,
        POPUP_NEW_SHOP,
        
        OPTION_HUD,
        POPUP_EAT_ENERGY,
        POPUP_SHARE_SCREENSHOT,
        POPUP_ACTIONS_LIST,
        POPUP_PRODUCT_LIST,
        
        POPUP_INFO_SKILL,
        
        POPUP_TEST_VERSION,
        POPUP_SELECT_FRIEND,
        POPUP_DAILY_REWARD,
        POPUP_PROFILE,
        POPUP_WELCOME_BACK,
        POPUP_LIKE,
        POPUP_SHARE_VISIT,
        POPUP_DIALOG,
        
        POPUP_CHALKBOARD,
        POPUP_FLYER,
        
		POPUP_MOBILE_BUDDIES_STATE,
        POPUP_MOBILE_PLAY_CONNECT,
        POPUP_SERVICE_ERROR,
        POPUP_RESTART,
        POPUP_MOBILE_APP_INFO,
        POPUP_INTERNET_ERROR
    }
     
    /// <summary>
    /// Set only by InitGUIManager. Until then, Instance is null, and GUIElemBase skips every
    /// registration call.
    /// </summary>
    private static GUIManager m_instance = null;
    public static GUIManager Instance {
        get { return m_instance; }
    }

    /// <summary>
    /// Attaches the manager to the object tagged "GameScene" on the first successful call. If no
    /// such object exists, Instance stays null and a later call can try again.
    /// </summary>
    public static void InitGUIManager() {
        if (m_instance == null) {
            GameObject gameScene = GameObject.FindGameObjectWithTag("GameScene");
            if (gameScene != null) {
                m_instance = gameScene.AddComponent<GUIManager>();
            }
        }
    }

    public static bool isMouseOver() {
        if (m_instance == null)
            return false;

        return false;
    }

    /// <summary>
    /// Loads the tooltip prefab under the object tagged "GUI" and puts it on the GUI layer. It also
    /// creates the collections that the public methods use, so they must not be called before
    /// Awake.
    /// </summary>
    void Awake() {
        GameObject tooltip = Instantiate(Resources.Load("Models/960x640/popup_game_embedded/INTERFACE_POPUP_GAME_mc_tooltip")) as GameObject;
        tooltip.name = "Tooltip";
        tooltip.transform.parent = GameObject.FindGameObjectWithTag("GUI").transform;
        Utils.SetLayerRecursively(tooltip, LAYER_GUI);
        m_toolTip = tooltip.AddComponent<ToolTip>();

        m_itemIdAuthorizedShop = new List<uint>();
        m_lockAllItem       = false;
        m_listLockedBtns    = new Dictionary<GUI_ELEM_TYPE, List<string>>();
        m_stateBtn          = new Dictionary<GUI_ELEM_TYPE, List<string>>();
        m_menuGUIButtonList = new Dictionary<GUI_ELEM_TYPE, Dictionary<string, List<GUIButton>>>();
        m_listItemToShow    = new List<uint>();
    }

    /// <summary>
    /// Clears mission-derived state and stored configs, then rebuilds them. Registered elements and
    /// buttons are kept. Configs are added with no update and are applied once by UpdateGuiElems at
    /// the end.
    /// </summary>
    public void InitFromMissions(List<MissionPlayerInfo> listCurrentMission) {
        m_itemIdAuthorizedShop.Clear();
        m_listLockedBtns.Clear();
        m_stateBtn.Clear();
        m_listItemToShow.Clear();
        m_listGuiElemConfig.Clear();

        if (listCurrentMission != null) {
            foreach (MissionPlayerInfo missionPlayerInfo in listCurrentMission) {
                // For missions with an empty store, only locked items whose model has
                // integratedingame set become authorized for the shops.
                if (missionPlayerInfo.EmptyStore) {
                    Log.Print("Mission #" + missionPlayerInfo.modelId + " EmptyStore", Log.CHANNEL.HUD);

                    List<uint> listLockedItem = missionPlayerInfo.ListIdItemLock;
                    if (listLockedItem != null) {
                        foreach (uint itemId in listLockedItem) {
                            ItemModel itemModel = ItemModel.GetItemModel(itemId);
                            if (itemModel != null) {
                                if (itemModel.integratedingame == true) {
                                    m_itemIdAuthorizedShop.Add(itemId);
                                    Log.Print("       AuthorizedShop item id="+itemId+" "+itemModel.getDebugName(), Log.CHANNEL.HUD);
                                }
                            }
                        }
                    }
                }

                // Ids of 0 and repeats across missions are skipped, so the list keeps the order in
                // which ids were first seen.
                if (missionPlayerInfo.ItemsToShow != null && missionPlayerInfo.ItemsToShow.Count > 0) {
                    foreach (uint itemIdToShow in missionPlayerInfo.ItemsToShow)
                    if (itemIdToShow != 0 && !m_listItemToShow.Contains(itemIdToShow)) {
                        m_listItemToShow.Add(itemIdToShow);
                        Log.Print("       show item id="+itemIdToShow+" "+(ItemModel.GetItemModel(itemIdToShow) != null ? ItemModel.GetItemModel(itemIdToShow).getDebugName() : ""), Log.CHANNEL.HUD);
                    }
                }

                Log.Print("Mission #" + missionPlayerInfo.modelId + " AddGuiConfig begin", Log.CHANNEL.HUD);
                AddGuiConfig(missionPlayerInfo.GetGUIConfig(), false, true);
                Log.Print("Mission #" + missionPlayerInfo.modelId + " AddGuiConfig end", Log.CHANNEL.HUD);
            }
        }

        if (DisasterManager.instance.isDisaster) {
            Log.Print("AddGuiConfig disaster begin", Log.CHANNEL.HUD);
            AddGuiConfig(DisasterManager.instance.GetGUIConfig(), false, true);
            Log.Print("AddGuiConfig disaster end", Log.CHANNEL.HUD);
        }

        // Any authorized item turns on shop filtering in CheckShopListItem.
        m_lockAllItem = m_itemIdAuthorizedShop.Count > 0 ? true : false;

        UpdateGuiElems();
    }

    /// <summary>
    /// Rebuilds two parallel lists per menu type: button tags and their state strings at the same
    /// index. For FOOTER_HUD configs with tags "btn_a" (state "s1") and "btn_b" (state "s2"), the
    /// lists are ["btn_a","btn_b"] and ["s1","s2"]. The second loop then pushes the looked-up state
    /// to every registered button.
    /// </summary>
    void UpdateBtnState() {
        m_listLockedBtns.Clear();
        m_stateBtn.Clear();

        foreach (KeyValuePair<GUI_ELEM_TYPE, List<GUIElemConfig>> pair in m_listGuiElemConfig) {
            GUI_ELEM_TYPE menu       = pair.Key;
            List<GUIElemConfig> list = pair.Value;

            foreach (GUIElemConfig elemConfig in list) {
                foreach (GUITagConfig tagConfig in elemConfig.listTagConfig) {
                    if (tagConfig.isButtonConfig) {
                        if (!m_listLockedBtns.ContainsKey(menu)) {
                            m_listLockedBtns.Add(menu, new List<string>());
                            m_stateBtn.Add(menu, new List<string>());
                        }

                        m_listLockedBtns[menu].Add(tagConfig.tag);
                        m_stateBtn[menu].Add(tagConfig.stateBtns);
                    }
                }
            }
        }

        // Destroyed buttons are collected and removed after the loop, because a list cannot change
        // while it is being enumerated.
        foreach (KeyValuePair<GUI_ELEM_TYPE, Dictionary<string, List<GUIButton>>> pair in m_menuGUIButtonList) {
            foreach (List<GUIButton> list in pair.Value.Values) {
                List<GUIButton> guiButtonToDelete = new List<GUIButton>();

                foreach (GUIButton button in list) {
                    if (button == null || button.gameObject == null) {
                        guiButtonToDelete.Add(button);
                    } else {
                        button.LockMission = IsBtnLock(pair.Key, button.buttonName);
                    }
                }
                foreach (GUIButton button in guiButtonToDelete)
                    list.Remove(button);
            }
        }
    }

    /// <summary>
    /// When filtering is on, returns a new list holding only authorized item ids. Otherwise it
    /// returns the same list instance it was given.
    /// </summary>
    public List<ItemModel> CheckShopListItem(List<ItemModel> listShop, ShopModel.TYPE_SHOP2 typeShop) {
        List<ItemModel> listToReturn = listShop;

        if (Instance.AreItemsLock(typeShop) == true) {
            listToReturn = listShop.FindAll(delegate(ItemModel itemModel) {
                return m_itemIdAuthorizedShop.Contains(itemModel.id);
            });
        }

        return listToReturn;
    }

    public bool AreItemsLock(ShopModel.TYPE_SHOP2 typeShop) {
        return m_lockAllItem;
    }

    /// <summary>
    /// Returns an empty string for unknown menus or tags. If a tag appears twice, IndexOf picks the
    /// first entry, so the earliest added config gives the state.
    /// </summary>
    public string IsBtnLock(GUI_ELEM_TYPE menuBtn, string tagBtn) {
        string m_RetStateBtn = string.Empty;

        if (m_listLockedBtns.ContainsKey(menuBtn)) {     
            int index = m_listLockedBtns[menuBtn].IndexOf(tagBtn);
            if (index > -1)
                m_RetStateBtn = m_stateBtn[menuBtn][index];
        }

        return m_RetStateBtn;
    }
    
    /// <summary>
    /// Registry layout is menu type, then button name, then buttons. The same instance is added
    /// only once. The lock state is set at once, so a button created after the configs were applied
    /// still gets its state.
    /// </summary>
    public void AddButton(GUIButton guiButton) {
        if (guiButton == null || string.IsNullOrEmpty(guiButton.buttonName))
            return;
        
        if (!m_menuGUIButtonList.ContainsKey(guiButton.menu))
            m_menuGUIButtonList.Add(guiButton.menu, new Dictionary<string, List<GUIButton>>());

        if (!m_menuGUIButtonList[guiButton.menu].ContainsKey(guiButton.buttonName))
            m_menuGUIButtonList[guiButton.menu].Add(guiButton.buttonName, new List<GUIButton>());

        if (!m_menuGUIButtonList[guiButton.menu][guiButton.buttonName].Contains(guiButton))
            m_menuGUIButtonList[guiButton.menu][guiButton.buttonName].Add(guiButton);
        
        TriggerManager.instance.OnButtonCreate(guiButton);

        guiButton.LockMission = IsBtnLock(guiButton.menu, guiButton.buttonName);
    }

    /// <summary>
    /// The name entry is dropped once its list is empty. The menu entry is kept.
    /// </summary>
    public void RemoveButton(GUIButton guiButton) {
        if (guiButton == null || string.IsNullOrEmpty(guiButton.buttonName))
            return;

        if (m_menuGUIButtonList.ContainsKey(guiButton.menu) && m_menuGUIButtonList[guiButton.menu].ContainsKey(guiButton.buttonName)) {
            m_menuGUIButtonList[guiButton.menu][guiButton.buttonName].Remove(guiButton);
            if (m_menuGUIButtonList[guiButton.menu][guiButton.buttonName].Count == 0)
                m_menuGUIButtonList[guiButton.menu].Remove(guiButton.buttonName);
        }
    }

    /// <summary>
    /// Returns the registry's own list, so changes to it change the registry. Returns null when
    /// nothing is registered.
    /// </summary>
    public List<GUIButton> GetButton(GUI_ELEM_TYPE menuID, string name) {
        if (m_menuGUIButtonList.ContainsKey(menuID) && m_menuGUIButtonList[menuID].ContainsKey(name))
            return m_menuGUIButtonList[menuID][name];
        return null;
    }

    /// <summary>
    /// Builds a new list on each call, in dictionary order, and returns an empty list for an
    /// unknown menu.
    /// </summary>
    public List<GUIButton> GetMenuButtons(GUI_ELEM_TYPE menuID) {
        List<GUIButton> list = new List<GUIButton>();
        if (m_menuGUIButtonList.ContainsKey(menuID)) {
            foreach (KeyValuePair<string, List<GUIButton>> pair in m_menuGUIButtonList[menuID]) {
                list.AddRange(pair.Value);
            }
        }
        return list;
    }

    /// <summary>
    /// Picks the first id in m_listItemToShow whose shop type is in shopList. If none matches,
    /// idToReturn keeps its incoming value.
    /// </summary>
    public void GetItemToShowInShop(List<ShopModel.TYPE_SHOP2> shopList, ref uint idToReturn) {
        if (shopList == null)
            return;
        
        foreach (uint itemIdToShow in m_listItemToShow) {
            ShopModel shopModel = ShopModel.GetShopItem(itemIdToShow);
            if (shopModel != null) {
                ShopModel.TYPE_SHOP2 type = shopModel.TypeShop;
                
                if (shopList.IndexOf(type) != -1) {
                    idToReturn = itemIdToShow;
                    break;
                }
            }
        }
    }
   
    public void ShowToolTip(TOOLTIP typeToSHow, GameObject objectLinkToToolTip, float height, float width, ToolTip.ToolTipParameters parameters) {
        m_toolTip.SetParameters(typeToSHow, objectLinkToToolTip, height, width, parameters);
    }
   
    /// <summary>
    /// With no arguments, this passes TotalToolTip and a null object to StartHide.
    /// </summary>
    public void HideToolTip(TOOLTIP typeToSHow = TOOLTIP.TotalToolTip, GameObject objectLinkToToolTip = null) {
        m_toolTip.StartHide(typeToSHow, objectLinkToToolTip);
    }

    /// <summary>
    /// Elements of type NONE are not registered. A new element gets the stored configs applied at
    /// once, which does nothing until it has a clip.
    /// </summary>
    public void AddGuiElem(GUIElemBase guiElem) {
        if (guiElem != null && guiElem.guiType != GUI_ELEM_TYPE.NONE) {
            if (!m_listGuiElem.ContainsKey(guiElem.guiType))
                m_listGuiElem.Add(guiElem.guiType, new List<GUIElemBase>());

            m_listGuiElem[guiElem.guiType].Add(guiElem);

            UpdateGuiElem(guiElem);
        }
    }

    public void RemoveGuiElem(GUIElemBase guiElem) {
        if (m_listGuiElem.ContainsKey(guiElem.guiType))
            m_listGuiElem[guiElem.guiType].Remove(guiElem);
    }

    /// <summary>
    /// A full refresh. Button states are rebuilt last, from the same configs.
    /// </summary>
    public void UpdateGuiElems() {
        // The buddies state is reset here because MobilePatch_SetTagVisible sets it again during
        // the element updates below.
        PopupMobileBuddiesState.BuddiesState.ResetGuiElemVisible();

        foreach (KeyValuePair<GUI_ELEM_TYPE, List<GUIElemBase>> pair in m_listGuiElem) {
            foreach (GUIElemBase elem in pair.Value) {
                UpdateGuiElem(elem, pair.Key.ToString());
            }
        }

        UpdateBtnState();
    }

    private Dictionary<GUI_ELEM_TYPE, List<GUIElemBase>> m_listGuiElem = new Dictionary<GUI_ELEM_TYPE, List<GUIElemBase>>();

    private Dictionary<GUI_ELEM_TYPE, List<GUIElemConfig>> m_listGuiElemConfig = new Dictionary<GUI_ELEM_TYPE, List<GUIElemConfig>>();

    /// <summary>
    /// Every config stored for the element's type is applied in the order it was added. For the
    /// whole clip and for shared tags the last one wins: a config with visible false followed by
    /// one with visible true leaves the element visible.
    /// </summary>
    public void UpdateGuiElem(GUIElemBase guiElem, string _from = "") {
        if (guiElem == null || guiElem.guiMovieClip == null)
            return;

        if (guiElem.guiType == GUI_ELEM_TYPE.NONE) {
            return;
        }

        if (m_listGuiElemConfig.ContainsKey(guiElem.guiType)) {
            List<GUIElemConfig> list = m_listGuiElemConfig[guiElem.guiType];
            if (list != null) {
                foreach (GUIElemConfig guiConfig in list) {
                    guiElem.ApplyConfig(guiConfig);
                }
            }
        }
    }

    /// <summary>
    /// Each element config is added with no update, so the whole group triggers at most one
    /// UpdateGuiElems.
    /// </summary>
    public void AddGuiConfig(GUIConfig guiConfig, bool _update = true, bool verbose = false) {        
        if (guiConfig != null) {
            foreach (GUIElemConfig elemConfig in guiConfig.GUIElemConfigList)
                AddGuiElemConfig(elemConfig, false, verbose);

            if (_update == true)
                UpdateGuiElems();
        }
    }
    
    public void AddGuiElemConfig(GUIElemConfig guiConfig, bool _update = true, bool verbose = false) {
        if (guiConfig == null)
            return;

        if (!m_listGuiElemConfig.ContainsKey(guiConfig.guiType))
            m_listGuiElemConfig.Add(guiConfig.guiType, new List<GUIElemConfig>());

        // The config is stored by reference, not copied, so later changes to the object affect
        // what is applied.
        m_listGuiElemConfig[guiConfig.guiType].Add(guiConfig);
        
        if (verbose) {
            Log.Print("     AddGuiElemConfig :", Log.CHANNEL.HUD);
            guiConfig.Dump();
        }

        if (_update == true)
            UpdateGuiElems();
    }

    public void RemoveGuiConfig(GUIConfig guiConfig, bool _update = true, bool verbose = false) {
        if (guiConfig != null) {
            foreach (GUIElemConfig elemConfig in guiConfig.GUIElemConfigList)
                RemoveGuiElemConfig(elemConfig, false, verbose);

            if (_update == true)
                UpdateGuiElems();
        }
    }

    /// <summary>
    /// List.Remove compares by reference here, because GUIElemConfig does not override Equals. Only
    /// the instance that was added is removed. An equal copy leaves the stored one in place.
    /// </summary>
    public void RemoveGuiElemConfig(GUIElemConfig guiConfig, bool _update = true, bool verbose = false) {
        if (guiConfig == null)
            return;

        if (m_listGuiElemConfig.ContainsKey(guiConfig.guiType)) {
            m_listGuiElemConfig[guiConfig.guiType].Remove(guiConfig);

            if (verbose) {
                Log.Print("     RemoveGuiElemConfig", Log.CHANNEL.HUD);
                guiConfig.Dump();
            }
        }

        if (_update == true)
            UpdateGuiElems();
    }

    /// <summary>
    /// Clears all mission-derived state, although a disaster config is still added while a disaster
    /// is active. It then moves the whole "GUI" tree back to the visible layer, which undoes every
    /// layer-based hide.
    /// </summary>
    public void Reset() {
        InitFromMissions(null);

        GameObject ui = GameObject.FindGameObjectWithTag("GUI");
        Utils.SetLayerRecursively(ui, LAYER_GUI);
    }

    /// <summary>
    /// Uses the second camera in Camera.allCameras and returns null when fewer than two exist.
    /// </summary>
    public Camera GUICamera {
		get {
			if (Camera.allCameras.Length < 2)
				return null;
			else
				return Camera.allCameras[1];
		}
	}
    
    /// <summary>
    /// A mask of 0 makes the GUI camera render nothing. Showing restores a fixed mask rather than
    /// the camera's earlier mask.
    /// </summary>
    public void SetGUIVisible(bool _guiVisible) {
        if (GUICamera != null) {
            int cullMask = 0;
            if (_guiVisible)
                cullMask = 530432;
            GUICamera.cullingMask = cullMask;
        }
    }

    public enum TOOLTIP {
        ToolTipItemDesc = 0,
        ToolTip1Left    = 1,
        ToolTip1Right   = 2,
        ToolTip1Top     = 3,
        ToolTip1Bottom  = 4,
        ToolTip2Top     = 5,
        ToolTip2Bottom  = 6,
        TotalToolTip    = 7
    }
    
    public const string BTN_SHOP_NEW = "btn_new";
    public const string BTN_SHOP_SURGERY = "btn_surgery";
    public const string BTN_SHOP_CLOTHES = "btn_clothes";
    public const string BTN_SHOP_FEEDING = "btn_feeding";
    public const string BTN_SHOP_FURNITURES = "btn_furnitures";
    public const string BTN_SHOP_HAIRSTYLE = "btn_hairstyle";
    public const string BTN_SHOP_KITS = "btn_kit";
    public const string BTN_SHOP_MENINGREY = "btn_meningrey";
    public const string BTN_SHOP_WORKS = "btn_build";
    public const string BTN_SHOP_SKILLS = "btn_skills";

    static bool m_isMouseOver = false;
    
    /// <summary>
    /// These ids are the only ones CheckShopListItem keeps while m_lockAllItem is true.
    /// </summary>
    List<uint> m_itemIdAuthorizedShop;
    bool m_lockAllItem;
    /// <summary>
    /// Parallel to m_stateBtn: entry i of one list belongs with entry i of the other, for the same
    /// menu.
    /// </summary>
    Dictionary<GUI_ELEM_TYPE, List<string>> m_listLockedBtns;
    Dictionary<GUI_ELEM_TYPE, List<string>> m_stateBtn;

    /// <summary>
    /// Registered buttons by menu type and button name. Several buttons can share a name.
    /// </summary>
    Dictionary<GUI_ELEM_TYPE, Dictionary<string, List<GUIButton>>> m_menuGUIButtonList;

    /// <summary>
    /// Item ids from current missions, without duplicates or zeros, in first-seen order.
    /// </summary>
    List<uint> m_listItemToShow;
    
	private ToolTip m_toolTip;
}
