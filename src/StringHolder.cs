using UnityEngine;

/// <summary>
/// Asset of a split item bundle ("objects_names"): the names of the variant assets the bundle
/// holds, one per orientation and wear state, read by Element.InstantiateSplitBundle.
/// </summary>
public class StringHolder : ScriptableObject
{
	public string[] content;
}
