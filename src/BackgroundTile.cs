/*
 * Tracks the element models assigned to one background tile and the elements already created from
 * them; comparing the two counts tells how much is left to load or unload.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using XElement = System.Xml.Linq.XElement;

public class BackgroundTile : MonoBehaviour
{
	public List<Element> _associatedElements;

	private List<ElementModel> _associatedElementModels;
	private List<ElementModel> _destructionBuffer;
	private List<ElementModel> _additionBuffer;

	public int _visibilityReferences;

	public bool _isVisible;

	private List<BackgroundTile> _nearbyTiles;
	
	public int elementsToLoad
	{
		// Example: 5 assigned models with 2 created elements gives 3 still to load.
		get { return _associatedElementModels.Count - _associatedElements.Count; }
	}

	public int elementsToUnload
	{
		get { return _associatedElements.Count; }
	}

	public List<ElementModel> AssociatedElementModels
	{
		get { return _associatedElementModels; }
	}
}
