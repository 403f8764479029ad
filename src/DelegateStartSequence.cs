/// <summary>
/// Asked by an animation state for the anim tag of the next sequence to play, given the tag played last
/// (-1 at the start). preload is true when the state only asks which animations to load beforehand.
/// A negative tag means there is nothing more to play.
/// </summary>
public delegate int DelegateStartSequence(int lastAnimTagPlayed, bool preload);
