/// <summary>
/// The decor editor's writer of an outdoor decor scene (the XML that XMLSceneReader reads). Main makes one
/// at start; nothing in the game calls it, so it has no members here.
/// </summary>
public class XMLSceneSaver
{
}
