/// <summary>
/// End of a gift sent through Facebook, with its result.
/// </summary>
public delegate void CallBackFacebookGiftResult(SGiftResultData resultData);
