/*
 * Holds the object settings of one scenario, defaulting to id 0, quality 100, dirt 0 and usury 0;
 * when a node is given, its four numeric attributes replace them and all four must parse.
 */
using UnityEngine;


public class ScenarioObjectModel
{
    //#### Instance ####
    // params
    public uint id;
    public uint quality;
    public int dirt;
    public int usury;
    private Texture2D previewItem;

    public ScenarioObjectModel(XMLNode node = null)
    {
        id = 0;
        quality = 100;
        dirt = 0;
        usury = 0;

        if (node != null)
        {
            id = uint.Parse(node.attributes["id"]);
            quality = uint.Parse(node.attributes["quality"]);
            dirt = int.Parse(node.attributes["dirt"]);
            usury = int.Parse(node.attributes["usury"]);
        }
    }
}
