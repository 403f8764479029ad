using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Classe décrivant un avatar
/// </summary>
public class AvatarCache
{
	/// <summary>
	/// La description de cet avatar
	/// </summary>
	public AvatarDesc	avatarDesc;
	
	/// <summary>
	/// Système de snapshot d'avatar à activer
	/// </summary>
	public List<GameObject>		snapshotList	= new List<GameObject>();
	
	/// <summary>
	/// True si attached dans le mc
	/// </summary>
	private bool	isAttached;

	/// <summary>
	/// Starts detached so the first attachAvatar call parents the snapshots.
	/// </summary>
	public AvatarCache(AvatarDesc _avatarDesc)
	{
		avatarDesc	= _avatarDesc;
		isAttached	= false;
	}
	
	/// <summary>
	/// Destroys the cached snapshots, so the cache cannot be attached again until it is rebuilt.
	/// </summary>
	public void Release()
	{
		foreach (GameObject go in snapshotList)
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
		
		snapshotList.Clear();
		isAttached	= false;
	}
	
	/// <summary>
	/// Parents the cached snapshots into the tagged slots of a clip in order. When there are more
	/// slots than snapshots, the extra slots stay empty, and extra snapshots stay where they were.
	/// A second call returns true without moving anything until detachAvatar runs.
	/// </summary>
	public bool attachAvatar(UMovieClip _guiMovieClip)
	{
		if (_guiMovieClip == null)
			return false;
			
		if (isAttached)
			return true;
		
		UMovieClipBase[] bases		= _guiMovieClip.FindAllByTag("buddy_avatar");
		if (bases != null)
		{
			int indice	= 0;
			foreach (UMovieClipBase mc in bases)
			{
				if(indice < snapshotList.Count)
				{
					snapshotList[indice].transform.parent = mc.transform;
					snapshotList[indice].transform.localPosition = Vector3.zero;
					snapshotList[indice].transform.localScale = Vector3.one;
					snapshotList[indice].SetActive(true);
					// Matches the layer of the slot so the snapshot is drawn by the camera that
					// renders that clip.
					Utils.SetLayerRecursively(snapshotList[indice], mc.gameObject.layer);
				}

				indice ++;
			}
		}
		
		if (avatarDesc.isSetText) 
		{
			// Runs even when the cache holds no snapshots.
			AvatarHelper.SetAvatarLegend(_guiMovieClip, avatarDesc.playerModel);
		}
			
		isAttached	= true;
		
		return true;
	}
	
	/// <summary>
	/// Retire l'avatar d'un parent
	/// </summary>
	/// <param name='_parent'>
	/// Le nouveau parent du gameObject, par défaut null
	/// </param>
	public void detachAvatar(Transform _parent = null)
	{
		// Does nothing when not attached, so repeated calls are harmless.
		if(!isAttached)
			return;
		
		foreach (GameObject go in snapshotList)
		{
			// Hides each snapshot and moves it under the given parent, so it survives when the old
			// clip is destroyed.
			go.transform.parent = _parent;
			go.SetActive(false);
		}
		
		isAttached	= false;
	}
}
