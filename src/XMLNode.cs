using System.Collections.Generic;

/// <summary>
/// One element of a parsed XML document: its tag, its attributes, its child elements in document
/// order and its text. Comments are kept as children tagged "#comment" with the comment text as
/// content.
/// </summary>
public class XMLNode
{
	public string tag;
	public Dictionary<string, string> attributes = new Dictionary<string, string>();
	public List<XMLNode> children = new List<XMLNode>();
	// Text directly inside the element (text and CDATA pieces joined), trimmed.
	public string content = string.Empty;

	public XMLNode(string _tag)
	{
		tag = _tag;
	}
}
