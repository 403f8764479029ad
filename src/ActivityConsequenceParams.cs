/*
 * Typed parameter objects that travel with an activity's consequence. The base class stores a TYPE
 * tag that is fixed at construction, and each subclass passes its own tag to the protected
 * constructor. Code holding the base type can switch on Type and cast to the matching subclass to
 * read its public fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityConsequenceParam
{
    public enum TYPE
    {
        FOOD_INFOS = 0,
        CLOTHSET_INFO = 1,
        FORCE_RESULT_INFO = 2
    }

    protected ActivityConsequenceParam(TYPE type)
    {
        _Type = type;
    }

    /// <summary>
    /// Read-only; the field default FOOD_INFOS is always replaced by the constructor argument.
    /// </summary>
    public TYPE Type { get { return _Type; } }

    private TYPE _Type = TYPE.FOOD_INFOS;
}


public class FoodInfosActivityParam : ActivityConsequenceParam
{
    public FoodInfosActivityParam() : base(TYPE.FOOD_INFOS) { }

    public ElementModel m_foodElemModel;
    public Element m_foodElement;
    public Vector2 m_foodPosition;
    public string m_foodOrientation;
    public Element m_tableElement;
    public Element m_chairUsedToEat;
    public ItemModel m_itemWanted;
    public List<GroundElement> m_pathToEat;
}

public class ClothSetInfosActivityParam : ActivityConsequenceParam
{
    public ClothSetInfosActivityParam() : base(TYPE.CLOTHSET_INFO) { }

    public string clothesSetsHashCode;
}

public class ForceResultInfosActivityParam : ActivityConsequenceParam
{
    public ForceResultInfosActivityParam(ActivityModel.RESULT_TYPE resultType) : base(TYPE.FORCE_RESULT_INFO)
    {
        m_resultType = resultType;
    }

    public ActivityModel.RESULT_TYPE m_resultType;
}
