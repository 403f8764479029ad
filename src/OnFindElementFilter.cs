/// <summary>
/// Filter of the element searches (Grid, Main): returns whether the element is kept.
/// </summary>
public delegate bool OnFindElementFilter(Element _element);
