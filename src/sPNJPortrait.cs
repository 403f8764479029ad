/*
 * Pairs a portrait name with an optional preview texture, both empty by default.
 */
using UnityEngine;

public struct sPNJPortrait
{
	public string portrait;
	public Texture2D previewPortrait;

	public sPNJPortrait(string _portrait = "", Texture2D _previewPortrait = null)
	{
		portrait = _portrait;
		previewPortrait = _previewPortrait;
	}
};
