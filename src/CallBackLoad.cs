/// <summary>
/// Called by an ObjectLoader when its resource is loaded, or when loading failed (error set).
/// </summary>
public delegate void CallBackLoad(ObjectLoader loader);
