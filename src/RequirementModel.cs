/*
 * Defines requirement types that decide whether a player, or the activity being checked, meets one
 * condition, plus a static registry of animation tags. Every requirement passes its type and
 * parameter count to the RequirementModel base. Most parse their parameters from strings in
 * SpecificInitParams, write them back joined by semicolons in GetStringParams, and evaluate them
 * in SpecificCheckRequirement. The element search can store the element it finds in
 * activity.elemUsed, and the item-used and item-level requirements later read that field.
 * AnimTagModel loads its tags once through a coroutine from a zipped XML file into a static list
 * indexed by tag id.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ElementToUseRequirementModel : RequirementModel
{
    /// <summary>
    /// m_elementAttribute holds one of these values: 0 accepts repairable elements and ranks them
    /// by usury, and 1 accepts cleanable elements and ranks them by dirt; any other value accepts
    /// no element.
    /// </summary>
    private enum ELEMENT_ATTRIBUTE
    {
        BREAKABLE,
        DIRTY,
    }
    static readonly string[] ELEMENT_ATTRIBUTE_NAME = { "Cassable", "Salissant" };
    private int m_elementAttribute;
    /// <summary>
    /// The search clamps this weight to 0-100 and stores the result back here, so GetStringParams
    /// writes the clamped value after a search.
    /// </summary>
    private int m_distanceWeight; // weight of distance for percent (0-100)

    /// <summary>
    /// Takes two parameters, the attribute and then the distance weight, in the same order
    /// GetStringParams writes them.
    /// </summary>
    public ElementToUseRequirementModel()
        : base(REQUIREMENT_TYPE.FIND_ELEMENT_TO_USE, 2)
    {
    }

    /// <summary>
    /// int.Parse throws on non-numeric text instead of returning false.
    /// </summary>
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        m_elementAttribute = int.Parse(_strParamsList[0]);
        m_distanceWeight = int.Parse(_strParamsList[1]);
        return true;
    }

    /// <summary>
    /// If the activity already holds an element, only checks that it still matches the attribute;
    /// otherwise it searches the grid and keeps the element it finds.
    /// </summary>
    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {

        Element elem = activity.elemUsed;
        if (elem != null)
        {
            bool res = IsElementAccepted(elem);
            if (!res && verbose)
            {
                Debug.Log("SpecificCheckRequirement : element in use not accepted (not broken or not dirty)");
            }
            return res;
        }
        else
        {
            elem = GetElementToUse(player);
            if (elem != null)
            {
                // With the element stored, later calls take the first branch and skip the search,
                // and requirements that read activity.elemUsed see this element.
                activity.elemUsed = elem;
                return true;
            }
        }

        if (verbose)
        {
            Debug.Log("SpecificCheckRequirement : element to use not found");
        }

        return false;
    }

    public override void EditRequirement()
    {
    }


    public override string GetStringParams()
    {
        string res = m_elementAttribute.ToString() + ";"
                   + m_distanceWeight.ToString();
        return res;
    }

    /// <summary>
    /// Null elements and elements without an itemModel are rejected before the attribute is
    /// checked; the repairable or cleanable flag is read from the element itself.
    /// </summary>
    private bool IsElementAccepted(Element _element)
    {
        bool res = false;
        if (_element != null && _element.itemModel != null)
        {
            switch(m_elementAttribute)
            {
                case (int)ELEMENT_ATTRIBUTE.BREAKABLE :
                    if (_element.isRepairable)
                        res = true;
                break;
                case (int)ELEMENT_ATTRIBUTE.DIRTY :
                    if (_element.isCleanable)
                        res = true;
                break;
            }
        }
        return res;
    }
    
    /// <summary>
    /// Keeps accepted elements, scores each by closeness and by wear or dirt, sorts the scores from
    /// high to low, and returns the first element PathFinder can reach; returns null if none is
    /// reachable.
    /// </summary>
    private Element GetElementToUse(PlayerModel player)
    {
        // With no element list the search returns null; an empty list gives no candidates and also
        // ends in null.
        List<Element> elementList = Main.Instance.grid.elementList;
        // nul list
        if (elementList == null)
        {
            return null;
        }
        int listSize = elementList.Count;

        List<Element> filteredList = new List<Element>(listSize);

        foreach (Element e in elementList)
        {
            if (IsElementAccepted(e))
                filteredList.Add(e);
        }

        if (filteredList != null)
        {
            // max records the largest squared distance, which scales every distance to 0-100.
            uint max = 0;
            uint maxRoomeDiff = 0;
            // If the player's room is not found, the penalty stays 0 and elements in other rooms
            // are ranked by raw distance.
            Room room = Main.Instance.GetRoom(player.perfectMan.roomId);
            // The penalty is the room's squared diagonal, e.g. 6 by 8 gives 36 + 64 = 100. It is
            // added to elements outside the player's room so they rank as farther than anything in
            // a room of that size.
            if (room != null)
                maxRoomeDiff = room.sizeX * room.sizeX + room.sizeY * room.sizeY; // push max eleme to he next room

            Dictionary<Element, uint> dic = new Dictionary<Element, uint>(filteredList.Count);

            foreach (Element elem in filteredList)
            {
                Vector2 diffPos = elem.position - player.perfectMan.position;
                // Squared distance avoids a square root, and the float is truncated to uint: an
                // offset of 2.5 by 1.5 gives 6.25 + 2.25 = 8.5, stored as 8.
                uint squareDistance = (uint)(diffPos.x * diffPos.x + diffPos.y * diffPos.y);
                if (elem.roomId != player.perfectMan.roomId)
                    squareDistance += maxRoomeDiff; // push max eleme to he next room;
                if (max < squareDistance)
                    max = squareDistance;
                dic.Add(elem, squareDistance);
            }

            foreach (Element elem in filteredList)
            {
                if (!dic.ContainsKey(elem))
                    continue;
                // Each distance is scaled to distance / max × 100 and inverted, so the farthest
                // candidate scores 0. If max is 0 the rate stays 0 and every candidate scores 100
                // before blending.
                uint rate = dic[elem];

                // convert to [0-100]
                if(max != 0)
                    rate = (uint)( ((float)rate/(float)max) * 100.0f);

                //rateInvert : 100 is good distance
                    uint rateInvert = 100 - rate;
                rateInvert = (uint) Mathf.Clamp((float)rateInvert, 0.0f, 100.0f);

                // percent is the element's usury or dirt, clamped to 0-100; a higher level ranks
                // the element higher.
                int percent = 0;
                switch(m_elementAttribute)
                {
                    case (int)ELEMENT_ATTRIBUTE.BREAKABLE :
                        percent = elem.GetCurrentUsury();
                        break;
                    case (int)ELEMENT_ATTRIBUTE.DIRTY :
                        percent = elem.GetCurrentDirt();
                        break;
                }
                
                percent = Mathf.Clamp(percent, 0, 100); // percent must be : [0-100]?
                m_distanceWeight = Mathf.Clamp(m_distanceWeight, 0, 100);
                float distanceWeightNormalized = m_distanceWeight / 100.0f;
                // score = closeness × w + level × (1 - w), with w = weight / 100. Example with
                // weight 50: A at squared distance 25 with dirt 20 and B at the max of 100 with
                // dirt 80 give A = 75×0.5 + 20×0.5 = 47.5 → 47 and B = 0 + 40 = 40, so A ranks
                // first.
                rateInvert = (uint)((float)rateInvert * distanceWeightNormalized + (1.0f - distanceWeightNormalized) * percent);
                dic[elem] = rateInvert;
            }
			
			// Sorts the scores from high to low; equal scores compare as 0, and List.Sort is not
			// stable, so the order among ties is not fixed.
			List<KeyValuePair<Element, uint>> dicList = new List<KeyValuePair<Element, uint>>(dic);
			dicList.Sort(delegate(KeyValuePair<Element, uint> p1, KeyValuePair<Element, uint> p2) 
                         { return (p1.Value == p2.Value ? 0 : (p1.Value < p2.Value ? 1 : -1)); });
			
            // useMagicPouf is true when there is no activity; otherwise it takes the activity
            // model's CanUseMagicPouf and is passed to the path search.
            bool useMagicPouf = true;
            if (activity != null)
                useMagicPouf = activity.model.CanUseMagicPouf;

            // Each unreachable candidate costs one PathFinder query before a lower-ranked one is
            // tried.
            foreach (KeyValuePair<Element, uint> elemAndPc in dicList)
            {
				List<GroundElement> path = PathFinder.GetPath(player.perfectMan.position, elemAndPc.Key, useMagicPouf);
                if (path != null)
                {
                    return elemAndPc.Key;
                }
            }

        }

        return null;
    }



}

/// <summary>
/// Each of the five slots is -1 (ignored), 0 (that clothing type must not be worn) or 1 (it must be
/// worn).
/// </summary>
public class DressRequirementModel : RequirementModel
{
    private int _hat = -1;
    private int _glasses = -1;
    private int _top = -1;
    private int _pants = -1;
    private int _shoes = -1;

    public DressRequirementModel()
        : base(REQUIREMENT_TYPE.DRESS, 5)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        _hat = int.Parse(_strParamsList[0]);
        _glasses = int.Parse(_strParamsList[1]);
        _top = int.Parse(_strParamsList[2]);
        _pants = int.Parse(_strParamsList[3]);
        _shoes = int.Parse(_strParamsList[4]);

        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {

        // If every slot is ignored, the requirement passes.
        if (_hat < 0 && _glasses < 0 && _top < 0 && _pants < 0 && _shoes < 0)
        {
            return true;
        }

        // The slots are tried in the order hat, glasses, top, pants, shoes, and the first set slot
        // whose condition holds passes the whole check, so set slots combine as OR. With hat 1 and
        // shoes 0, wearing a hat passes even with shoes on.
        if (_hat >= 0 && CheckCloth(player, _hat, ItemModel.ItemType.HAT_TYPE))
        {
            return true;
        }
        else if (_glasses >= 0 && CheckCloth(player, _glasses, ItemModel.ItemType.ACCESSORY_HEAD))
        {
            return true;
        }
        else if (_top >= 0 && CheckCloth(player, _top, ItemModel.ItemType.CLOTH_OBJECT_TOP))
        {
            return true;
        }
        else if (_pants >= 0 && CheckCloth(player, _pants, ItemModel.ItemType.CLOTH_OBJECT_PANTS))
        {
            return true;
        }
        else if (_shoes >= 0 && CheckCloth(player, _shoes, ItemModel.ItemType.CLOTH_OBJECT_SHOES))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A negative value passes, 0 passes when the type is not worn, and 1 passes when it is. Every
    /// failure, including values above 1, logs whatever the verbose flag is and returns false.
    /// </summary>
    private bool CheckCloth(PlayerModel player, int dressed, ItemModel.ItemType clothType)
    {
        if(dressed < 0)
        {
            return true;
        }
        bool res = player.IsDressedWithClothType(clothType);
        if (dressed == 0 && !res)
        {
            return true;
        }
        else if (dressed == 1 && res)
        {
            return true;
        }

        Debug.Log("Invalid Requirement Dress :" + clothType);
        return false;
    }

    public override void EditRequirement()
    {
    }

    public void EditRequirement(ref int cloth, string clothName)
    {
    }

    public override string GetStringParams()
    {
        string res = _hat.ToString() + ";"
                   + _glasses.ToString() + ";"
                   + _top.ToString() + ";"
                   + _pants.ToString() + ";"
                   + _shoes.ToString();
        return res;
    }


}

public class AIEnableRequirementModel : RequirementModel
{
    public static string[] descriptionAIEnable = { "Desactivee", "Activee"};

    /// <summary>
    /// 1 requires the player's AI controller to be enabled and 0 requires it disabled; 1 also
    /// applies if no parameters are parsed.
    /// </summary>
    private int _aiEnabled = 1;//by default ai is enabled

    public AIEnableRequirementModel()
        : base(REQUIREMENT_TYPE.AI_ENABLE, 1)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        _aiEnabled = int.Parse(_strParamsList[0]);
        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        bool isAIEnabled = player.perfectMan.aiController.isAIEnabled;
        if(_aiEnabled == 0 && !isAIEnabled)
        {
            return true;
        }
        else if(_aiEnabled == 1 && isAIEnabled)
        {
            return true;
        }

        // Any value other than 0 or 1 fails; the value also indexes descriptionAIEnable here, so
        // it is expected to be 0 or 1.
        if(verbose)
        {
            Debug.Log("Invalid Requirement AI Enable :" + descriptionAIEnable[_aiEnabled]);
        }
        return false;
    }

    public override void EditRequirement()
    {
    }

    public override string GetStringParams()
    {
        string res = _aiEnabled.ToString();
        return res;
    }
}

public class ItemUsedRequirementModel : RequirementModel
{


    private enum ITEM_USE_ATTRIBUTE
    {
        NO_ITEM,
        ITEM
    }
    static readonly string[] ITEM_USE_ATTRIBUTE_NAME = { "Pas d item utilise", "Item utilise"};

    private bool m_useItem;

    public ItemUsedRequirementModel()
        : base(REQUIREMENT_TYPE.ITEM_USED, 1)
    {
    }


    /// <summary>
    /// Replaces the base parameter check: a null array or one with at most paramsCount entries is
    /// accepted, and only a longer array fails and is logged.
    /// </summary>
    protected override bool CheckParams(string[] _strParamsList)
    {
        bool res = false;
        if (_strParamsList == null)
        {
            res = true;
        }
        else if (_strParamsList.Length <= paramsCount)
        {
            res = true;
        }

        if (!res)
        {
            Log.Error("Missing parameter in requirement '" + requirementType + "' (" + (int)requirementType + ") : " + _strParamsList.Length + " instead of " + paramsCount);
        }
        return res;
    }



    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        bool state = true;
        if (activity != null)
        {
            // Passes when the activity has no element and none is wanted, or has one and one is
            // wanted; state is fixed at true. Fails without an activity.
            return (activity.elemUsed == null && m_useItem == false) || (activity.elemUsed != null && m_useItem == state);
        }
        return false;
    }



    public override void EditRequirement()
    {
    }


    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // Any positive integer requires an element in use, and 0 or a negative value requires
        // none; GetStringParams writes the value back as 1 or 0.
        m_useItem = int.Parse(_strParamsList[0]) > 0;
        return true;
    }


    public override string GetStringParams()
    {
        int val = m_useItem ? 1 : 0;
        string res = val.ToString();
        return res;
    }
}

public class LevelMinItemRequirementModel : RequirementModel
{
    private int lvlMin;

    public LevelMinItemRequirementModel()
        : base(REQUIREMENT_TYPE.LVL_MIN_ITEM, 1)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        lvlMin = int.Parse(_strParamsList[0]);
        return true;
    }

    public override void EditRequirement()
    {
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // Inclusive lower bound on the element's skillStage: lvlMin 2 passes stage 2. Fails when
        // there is no activity or no element in use.
        if (activity != null && activity.elemUsed != null)
        {
            return (activity.elemUsed.itemModel.skillStage >= lvlMin);
        }
        return false;
    }
    
    public override string GetStringParams()
    {
        string res = lvlMin.ToString();
        return res;
    }
}

public class LevelMaxItemRequirementModel : RequirementModel
{
    private int lvlMax;

    public LevelMaxItemRequirementModel()
        : base(REQUIREMENT_TYPE.LVL_MAX_ITEM, 1)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        lvlMax = int.Parse(_strParamsList[0]);
        return true;
    }

    public override void EditRequirement()
    {
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // Inclusive upper bound: lvlMax 3 passes stages up to and including 3. Fails when there is
        // no activity or no element in use.
        if (activity != null && activity.elemUsed != null)
        {
            return (activity.elemUsed.itemModel.skillStage <= lvlMax);
        }
        return false;
    }

    public override string GetStringParams()
    {
        string res = lvlMax.ToString();
        return res;
    }
}


public class WardrobeNotFullRequirementModel : RequirementModel
{
    public WardrobeNotFullRequirementModel()
        : base(REQUIREMENT_TYPE.LVL_MAX_ITEM, 1)
    {
    }

    public override void EditRequirement()
    {
    }

    /// <summary>
    /// Reads the wardrobe of Main.Instance.Player, not the player argument, and uses no parameters.
    /// </summary>
    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        return Main.Instance.Player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.WARDROBE);
    }
}

public class ApplicableXTimesOnlyRequirementModel : RequirementModel
{
    /// <summary>
    /// Runtime count of checks since the last ResetRuntime; GetStringParams does not write it.
    /// </summary>
    private int nbTimeCounter; 
    private int nbTimes = 1;

    public ApplicableXTimesOnlyRequirementModel()
        : base(REQUIREMENT_TYPE.APPLICABLE_X_TIMES_ONLY, 1)
    {

    }
    public override void EditRequirement()
    {
    }
    
    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        nbTimes = int.Parse(_strParamsList[0]);
		return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // The counter rises on every call, whether it passes or fails, so with nbTimes 2 the first
        // two checks pass and later ones fail until ResetRuntime.
        nbTimeCounter++;
        if(nbTimeCounter <= nbTimes)
        {
            return true;
        }
        return false;
    }

    public int GetRemainingCount()
    {
        // Counts down from nbTimes + 1 and is floored at 0: nbTimes 2 with counter 1 gives 2, and
        // counter 4 gives -1, raised to 0.
        int res = nbTimes - nbTimeCounter + 1;
        res = Mathf.Max(res, 0);
        return res;
    }

    /// <summary>
    /// Clearing the counter lets the requirement pass nbTimes more times.
    /// </summary>
    public override void ResetRuntime()
    {
        nbTimeCounter = 0;
    }

    public override string GetStringParams()
    {
        string res = nbTimes.ToString();
        return res;
    }
}

public class RoomsFinishedRequirementModel : RequirementModel
{
    private uint nbRooms = 1;

    public RoomsFinishedRequirementModel()
        : base(REQUIREMENT_TYPE.ROOMS_FINISHED, 1)
    {

    }

    public override string ToString()
    {
        string res = "Room completed count >= " + nbRooms;
        return res;
    }

    public override void EditRequirement()
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // uint.Parse throws on negative or non-numeric text.
        nbRooms = uint.Parse(_strParamsList[0]);
        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // Passes when the finished-room count is at least nbRooms, so the default of 1 needs one
        // finished room.
        if(Main.Instance.getRoomsFinishedCount() >= nbRooms)
        {
            return true;
        }
        return false;
    }

    public override string GetStringParams()
    {
        string res = nbRooms.ToString();
        return res;
    }
}

public class ShapeRequirementModel : RequirementModel
{
    private int shapeType;
    private int shapeValue;
    private int shapeDirection = 1;

    private static readonly string[] descriptionSHAPE_Direction = new string[] { ">=", "<=" };

    public ShapeRequirementModel()
        : base(REQUIREMENT_TYPE.SHAPE, 3)
    {
    }

    public override string GetStringParams()
    {
        string res = shapeType.ToString();
        res += ";" + shapeValue.ToString();
        res += ";" + shapeDirection.ToString();
        return res;
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        shapeType = int.Parse(_strParamsList[0]);
        shapeValue = int.Parse(_strParamsList[1]);
        shapeDirection = int.Parse(_strParamsList[2]);
        return true;
    }

    public override void EditRequirement()
    {
    }

    /// <summary>
    /// A non-negative shapeValue passes when the player's shape type matches and ShapeValue is at
    /// least shapeValue. A negative shapeValue passes when the type differs and ShapeValue is at
    /// most its absolute value.
    /// </summary>
    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        bool state = false;
        if(shapeValue >= 0)
        {
            if (shapeType == (int)player.shapeType && shapeValue <= (int)player.ShapeValue)
            {
                state = true;
            }
        }
        else
        {
            if (shapeType != (int)player.shapeType && -(shapeValue) >= (int)player.ShapeValue)
            {
                state = true;
            }
        }
        
        // Direction 0 keeps the result and any positive direction, including the default 1,
        // inverts it. Example: shapeValue 3, matching type and player value 5 set state to true,
        // which is returned as true with direction 0 and false with direction 1.
        if(shapeDirection > 0)
        {
            // SHAPE_DIRECTION_INFERIOR
            state = !state;
        }
        return state;
    }
}

public class FBConnectRequirementModel : RequirementModel
{
    public static string[] descriptionFBConnect = { "Deconnecte", "Connecte"};

    private int _connected = 1;//by default connected

    public FBConnectRequirementModel()
        : base(REQUIREMENT_TYPE.FB_CONNECT, 1)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        _connected = int.Parse(_strParamsList[0]);
        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // A positive value requires a Facebook connection, and 0 or a negative value requires
        // none.
        bool isFB = (_connected > 0);
        return player.IsFacebookConnected() == isFB;
    }

    public override void EditRequirement()
    {
    }

    public override string GetStringParams()
    {
        string res = _connected.ToString();
        return res;
    }
}

public class PMStateRequirementModel : RequirementModel
{
    private PMState.TYPE m_pmState;
    private bool m_enable;

    public PMStateRequirementModel() : base(REQUIREMENT_TYPE.PM_STATE, 2)
    {
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        m_pmState = (PMState.TYPE)int.Parse(_strParamsList[0]);
        int intEnable = int.Parse(_strParamsList[1]);
        m_enable = false;
        // Only exactly 1 enables. Any other value requires the state to be off, and
        // GetStringParams writes it back as 0.
        if (intEnable == 1)
        {
            m_enable = true;
        }
        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // Passes when the player's flag for m_pmState equals m_enable.
        return (player.GetState(m_pmState) == m_enable);
    }

    public override void EditRequirement()
    {
    }

    public override string GetStringParams()
    {
        int intEnable = 0;
        if (m_enable)
        {
            intEnable = 1;
        }
        string res = ((int)m_pmState).ToString() + ";"
                   + intEnable.ToString();
        return res;
    }
}


public class DateRequirementModel : RequirementModel
{
    private double timestampBegin;
    private double timestampEnd;

    public DateRequirementModel() : base(REQUIREMENT_TYPE.DATE, 2)
    {
    }

    /// <summary>
    /// Bounds are compared directly with Main.Instance.ActualTime, so they must use the same unit.
    /// </summary>
    private double GetCurrentTimestamp()
    {
        return Main.Instance.ActualTime;
    }


    public override string ToString()
    {
        // Begin and end are shown as short dates and the current time in full.
        return "Date begin:" + Utils.UnixTimeStampToDateTime(timestampBegin).ToShortDateString() +
                " to:" + Utils.UnixTimeStampToDateTime(timestampEnd).ToShortDateString() +
                " current:" + Utils.UnixTimeStampToDateTime(GetCurrentTimestamp());
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        timestampBegin = double.Parse(_strParamsList[0]);
        timestampEnd = double.Parse(_strParamsList[1]);
        return true;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        double curStamp = GetCurrentTimestamp();
        // The window includes both bounds: with 100 and 200, a current time of 200 passes and
        // 200.5 fails.
        if (curStamp < timestampBegin || curStamp > timestampEnd)
        {
            if(verbose)
                Debug.Log("SpecificCheckRequirement : cur date " + Utils.UnixTimeStampToDateTime(curStamp) + " >=" + Utils.UnixTimeStampToDateTime(timestampBegin).ToShortDateString()
                + " <=" + Utils.UnixTimeStampToDateTime(timestampEnd).ToShortDateString());
            return false;
        }
        return true;
    }

    public override void EditRequirement()
    {
    }


    public override string GetStringParams()
    {
        return timestampBegin.ToString() + ";"
                + timestampEnd.ToString();
    }
}

public class MissionStateRequirementModel : RequirementModel
{
    private int missionId;
    private bool isMissionFinished;
    private bool isMissionState;
    private int missionState;

    public MissionStateRequirementModel() : base(REQUIREMENT_TYPE.MISSION_STATE, 4)
    {
    }

    public override string GetStringParams()
    {
        string res = missionId.ToString();
        res += ";" + (isMissionFinished ? "1" : "0");
        res += ";" + (isMissionState ? "1" : "0");
        res += ";" + missionState.ToString();
        return res;
    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        // Parameters are the mission id, the finished flag, the status-check flag and the expected
        // status; the flags count as set when positive.
        missionId = int.Parse(_strParamsList[0]);
        isMissionFinished = int.Parse(_strParamsList[1]) > 0;
        isMissionState = int.Parse(_strParamsList[2]) > 0;
        missionState = int.Parse(_strParamsList[3]);

        return true;
    }

    public override string ToString()
    {
        if (!isMissionState)
        {
            return "MissionState id=" + missionId + " isMissionFinished=" + isMissionFinished;
        }
        else
        {
            return "MissionState id=" + missionId + " isMissionFinished=" + isMissionFinished + " check status:" + ((SetMissionStatusLog.MISSION_STATE)missionState).ToString() ;
        }
    }

    public override void EditRequirement()
    {
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // An unknown mission id fails.
        MissionModel mission = MissionModel.GetMissionModel((uint)missionId);
        if(mission == null)
        {
            return false;
        }
        
        // A finished flag of 0 requires the mission to be unfinished, whatever the status flag is.
        if(!isMissionFinished)
        {
            return !mission.IsMissionFinished();
        }
        else if(!isMissionState)
        {
            return mission.IsMissionFinished();
        }
        // When both flags are set, only missionStatus is compared and the finished state is not
        // checked: id 7 with flags 1;1 and status 2 passes when mission 7's missionStatus is 2.
        return mission.missionStatus == missionState;
    }
}


public class XPRequirementModel : RequirementModel
{
    private int value;
    /// <summary>
    /// op 0 compares with &gt;=, op 1 with &lt;=, and any other value with ==; ToString uses the
    /// same mapping.
    /// </summary>
    private int op;

    public XPRequirementModel()
        : base(REQUIREMENT_TYPE.XP, 2)
    {
    }

    public override string ToString()
    {
        if (op == 0)
        {
            return "XP >= " + value;
        }
        else if(op == 1)
        {
            return "XP <= " + value;
        }

        return "XP == " + value;

    }

    protected override bool SpecificInitParams(string[] _strParamsList)
    {
        value = int.Parse(_strParamsList[0]);
        op = int.Parse(_strParamsList[1]);

        return true;
    }

    public override string GetStringParams()
    {
        return value.ToString() + ";" +
            op;
    }

    protected override bool SpecificCheckRequirement(PlayerModel player, bool verbose)
    {
        // A null player fails. With verbose set, a failed comparison logs the bound that was
        // required.
        if (player != null)
        {
            if (op == 0)
            {
                if (player.xp >= value)
                {
                    return true;
                }
                else if (verbose)
                {
                    Debug.Log("SpecificCheckRequirement : player XP >= " + value + " required");
                }
            }
            else if(op == 1)
            {
                if (player.xp <= value)
                {
                    return true;
                }
                else if (verbose)
                {
                    Debug.Log("SpecificCheckRequirement : player XP <= " + value + " required");
                }
            }
            else
            {
                if (player.xp == value)
                {
                    return true;
                }
                else if (verbose)
                {
                    Debug.Log("SpecificCheckRequirement : player XP == " + value + " required");
                }
            }
        }
        return false;
    }

    public override void EditRequirement()
    {
    }
}

public class AnimTagModel
{    
    private const string ANIM_TAGS_FILE_NAME = "android/AnimTags";
    static private string filepath = Application.dataPath + "/../05_ResourcesServer/meta/" + ANIM_TAGS_FILE_NAME + ".xml";
    
    public int tagID;
    public string name;

    /// <summary>
    /// Static registry where a tag's index equals its tagID; it is null until Deserialize runs, and
    /// ids skipped in the XML leave null slots.
    /// </summary>
    static public List<AnimTagModel> animTagList = null;
    #region accesors
    /// <summary>
    /// A negative id returns null silently. An id past the end, or any id before loading, logs an
    /// error and returns null; a gap slot returns null without an error.
    /// </summary>
    static public AnimTagModel GetAnimTag(int id)
    {
        if (id < 0)
        {
            return null;
        }
        if (animTagList != null && id < animTagList.Count)
        {
            return animTagList[id];
        }

        Debug.LogError("AnimTag: " + id + " not defined.");
        return null;
    }

    /// <summary>
    /// Returns "(unknown)" for an out-of-range id or before loading.
    /// </summary>
    static public string GetAnimTagName(int id)
    {
        if (id >= 0 && animTagList != null && id < animTagList.Count)
        {
            return animTagList[id].name;
        }

        return "(unknown)";
    }

    /// <summary>
    /// Appends the tag with tagID set to its index, e.g. 4 in a list of 4; does nothing for null or
    /// before loading.
    /// </summary>
    static public void AddAnimTag( AnimTagModel animTagModel )
    {
        if (animTagList != null && animTagModel != null)
        {
            animTagModel.tagID = animTagList.Count;
            animTagList.Add(animTagModel);
        }
    }

    /// <summary>
    /// Renames the tag at that index; an id past the end, or any id before loading, only logs an
    /// error.
    /// </summary>
    static public void SetTagName(uint tagID, string tagName)
    {
        if (animTagList != null && tagID < animTagList.Count)
        {
            animTagList[(int)tagID].name = tagName;
        }
        else
        {
            Debug.LogError("AnimTag: " + tagID + " not defined.");
        }
    }

    static public List<AnimTagModel> GetAnimTagList()
    {
        return animTagList;
    }
    #endregion

    #region main methods

    /// <summary>
    /// tagID stays -1 until AddAnimTag or Deserialize sets it.
    /// </summary>
    public AnimTagModel()
    {
        tagID = -1;
        name = "New Tag";
    }

    /// <summary>
    /// Coroutine: it does nothing unless iterated, for example by a coroutine runner.
    /// </summary>
    static public IEnumerator Deserialize()
    {
        // The list is created before the load, so a later call returns at once, even after a
        // failed load.
        if (animTagList != null)
        {
            yield break;
        }
        animTagList = new List<AnimTagModel>();

		WwwRes loader = ObjectFactory.instance.GetXmlLoader(ANIM_TAGS_FILE_NAME, false);
		
		// Suspends until the loader finishes, then checks its error.
		yield return loader.Wait();

		if (loader.error == null) 
		{
			XMLParser xmlParser = new XMLParser();
			string text = loader.text;
			// The XML is unzipped from loader.bytes, replacing the text read on the line before.
			text = ZipUtils.UnzipFileFromByteArray(loader.bytes);
			XMLNode xmlDoc = xmlParser.Parse(text);
			
            Deserialize(xmlDoc);
            // Only a successful load saves the bundle; the error path disposes the loader instead.
            ObjectFactory.instance.SaveBundle(loader);
		} 
		else 
		{
			Main.launchCriticalError ("Error loading AnimTaModel : " + loader.error + " url: " + loader.url);
			loader.Dispose();
		}
    }


    /// <summary>
    /// Places each child node at the index given by its "id" attribute and names it from its "name"
    /// attribute.
    /// </summary>
    static private void Deserialize(XMLNode xmlDoc)
    {
        if (xmlDoc == null)
        {
            return;
        }

        foreach (XMLNode node in xmlDoc.children)
        {
            // int.Parse throws on a non-numeric id, which stops the remaining nodes from loading.
            int tagID = int.Parse(node.attributes["id"]);
            string tagName = node.attributes["name"];

            if (tagID >= 0)
            {
                AnimTagModel animTagModel = new AnimTagModel();
                animTagModel.tagID = tagID;
                animTagModel.name = tagName;
                // Duplicate ids keep the first tag and log an error; a null gap slot is filled in
                // place.
                if (tagID < animTagList.Count)
                {
                    if (animTagList[tagID] == null)
                    {
                        animTagList[tagID] = animTagModel;
                    }
                    else
                    {
                        Debug.LogError("AnimTag: " + tagID + " already defined.");
                    }
                }
                else
                {
                    // Ids past the end fill the gap with nulls: with 2 tags, id 5 adds nulls at 2,
                    // 3 and 4, then adds the tag at 5.
                    if (tagID > animTagList.Count)
                    {
                        animTagList.Capacity = tagID;
                        while (tagID > animTagList.Count)
                        {
                            animTagList.Add(null);
                        }
                    }
                    animTagList.Add(animTagModel);
                }
            }
            else
            {
                Debug.LogError("AnimTag(" + tagID + ") " + tagName + " has an invalid ID");
            }
        }
    }

    static public void DeserializeEditor(bool reload = false)
    {
    }

    static public void Serialize()
    {
    }

    #endregion
}
