/// <summary>
/// Called when an animation state ends (isEnding: it was already playing its ending), or with preload true
/// when the state only asks which animations to load. Returns the anim tag of an ending sequence to play
/// before the state is done, or a negative value for none.
/// </summary>
public delegate int DelegateAnimStateEnd(bool isEnding, bool preload);
