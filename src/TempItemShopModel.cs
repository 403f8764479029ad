/*
 * Holds one time-limited set of shop items with a start and end date, read from the attributes of
 * an XML node. The constructor splits the semicolon-separated "id" list into ItemModel lookups,
 * parses both dates as year-month-day integers and sorts the items with the price-ascending
 * comparer. It carries no promo value; otherwise it reads and sorts the same way as
 * PromotionShopModel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TempItemShopModel
{

    private DateTime _dateStart;
    private DateTime _dateEnd;

    private List<ItemModel> _items = new List<ItemModel>();

    /// <summary>
    /// A null node leaves the list empty and both dates at their defaults; a present node must
    /// carry "id", "date_start" and "date_end".
    /// </summary>
    public TempItemShopModel(XMLNode node = null) {

        if (node == null)
            return;

        string[] items = node.attributes["id"].Split(';');

        for (int i = 0, l = items.Length; i < l; i++)
        {
            _items.Add(ItemModel.GetItemModel(uint.Parse(items[i])));
        }

        string strDate = node.attributes["date_start"];

        _dateStart = StringToDate(strDate);

        strDate = node.attributes["date_end"];

        _dateEnd = StringToDate(strDate);


        ItemModel_SortByPriceAscendingOrder comparer = new ItemModel_SortByPriceAscendingOrder();

        _items.Sort(comparer);

    }

    #region Getter/Setter
    public List<ItemModel> Items
    {
        get { return _items; }
        set { _items = value; }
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
    /// Returns the live list, which was sorted once at construction.
    /// </summary>
    public List<ItemModel> GetItemListSort()
    {

        return _items;
    }

    /// <summary>
    /// Needs at least three dash-separated integers; fewer parts or non-numeric text throws.
    /// </summary>
    private DateTime StringToDate(string s)
    {
        string[] splitted = s.Split('-');
        return new DateTime(int.Parse(splitted[0]), int.Parse(splitted[1]), int.Parse(splitted[2]));
    }

    /// <summary>
    /// No zero padding, so single-digit months and days stay one digit.
    /// </summary>
    public string DateToString(DateTime date)
    {
        string s = date.Year.ToString() + '-' + date.Month.ToString() + '-' + date.Day.ToString();
        return s;
    }

}
