/*
 * Holds one timed promotion: a set of items, a start and end date and a promo value, all read from
 * the attributes of one XML node. The constructor parses the semicolon-separated id list into
 * ItemModel instances, reads both dates and the value, then sorts the items with the
 * price-ascending comparer. GetItemPromo uses this item set to choose between the promo value and
 * a neutral 100.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PromotionShopModel
{
    /// <summary>
    /// Parsed from the "value" attribute; GetItemPromo returns it for any item in _items.
    /// </summary>
    private float _percentPromo;
    private DateTime _dateStart;
    private DateTime _dateEnd;

    private List<ItemModel> _items = new List<ItemModel>();

    /// <summary>
    /// A null node leaves an empty item list, default dates and a zero percent. A present node must
    /// carry "id", "date_start", "date_end" and "value"; uint.Parse, float.Parse and StringToDate
    /// throw on text they cannot read.
    /// </summary>
    public PromotionShopModel(XMLNode node = null) {

        if (node == null)
            return;

        // Ids are separated by ';', so "12;40" gives two lookups through ItemModel.GetItemModel.
        string[] items = node.attributes["id"].Split(';');

        for (int i = 0, l = items.Length; i < l; i++)
        {
            _items.Add(ItemModel.GetItemModel(uint.Parse(items[i])));
        }

        string strDate = node.attributes["date_start"];

        _dateStart = StringToDate(strDate);

        strDate = node.attributes["date_end"];

        _dateEnd = StringToDate(strDate);

        _percentPromo = float.Parse(node.attributes["value"]);

        // Sorting happens once, here; the Items setter replaces the list without sorting again.
        ItemModel_SortByPriceAscendingOrder comparer = new ItemModel_SortByPriceAscendingOrder();

        _items.Sort(comparer);

    }

    #region Getter/Setter
    public List<ItemModel> Items
    {
        get { return _items; }
        set { _items = value; }
    }
    public float PercentPromo
    {
        get { return _percentPromo; }
        set { _percentPromo = value; }
    }
    public DateTime DateStart
    {
        get { return _dateStart; }
        set { _dateStart = value; }
    }
    public DateTime DateEnd
    {
        get { return _dateEnd; }
        set { _dateEnd = value; }
    }
    #endregion

    /// <summary>
    /// Returns the live list, so any change a caller makes to it changes this promotion.
    /// </summary>
    public List<ItemModel> GetItemListSort()
    {

        return _items;
    }

    /// <summary>
    /// Membership goes through List.Contains, so the match follows ItemModel's equality. Listed
    /// items get _percentPromo; every other item gets 100.
    /// </summary>
    public float GetItemPromo(ItemModel item)
    {
        if (_items.Contains(item))
            return _percentPromo;

        return 100;
    }

    /// <summary>
    /// Expects three dash-separated integers in year, month, day order; fewer parts or a non-number
    /// throws.
    /// </summary>
    private DateTime StringToDate(string s)
    {
        string[] splitted = s.Split('-');
        return new DateTime(int.Parse(splitted[0]), int.Parse(splitted[1]), int.Parse(splitted[2]));
    }

    /// <summary>
    /// Writes the fields without zero padding, so month 3 gives "3" and not "03"; StringToDate
    /// still reads such text back.
    /// </summary>
    public string DateToString(DateTime date)
    {
        string s = date.Year.ToString() + '-' + date.Month.ToString() + '-' + date.Day.ToString();
        return s;
    }

}
