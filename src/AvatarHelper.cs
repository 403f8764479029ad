/*
 * Fills the "buddy_avatar" tagged clips of a movie clip with avatar visuals. For a friend, meaning
 * a desc with a PlayerModel, it builds one CharacterSnapShot per tagged clip. The snapshot is
 * either parented straight into the clip, or collected unparented in an AvatarCache's snapshotList
 * so that attachAvatar can place it later. For a non-player character, meaning a desc with
 * pnjImage, it builds a textured plane per tagged clip and loads one texture that all the planes
 * share. Level and name legends go into other tagged clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Classe à utiliser pour afficher un avatar
/// </summary>
public class AvatarHelper
{
	/// <summary>
	/// Crée un avatar dans le mc fourni en paramètre avec sa description
	/// </summary>
	/// <param name='_guiMovieClip'>
	/// Le mc qui contiendra l'avatar : il est cherché dans les tags
	/// </param>
	/// <param name='_desc'>
	/// les informations sur le model à utiliser
	/// </param>
	public static bool createAvatar(UMovieClip _guiMovieClip, AvatarDesc _desc)
	{
		if (_desc == null)
			return false;
			
		// playerModel takes precedence, so a desc carrying both a model and a pnjImage is shown as
		// a friend.
		if(_desc.playerModel != null)
			return FriendSnapshot(_guiMovieClip, _desc);
		else if(!string.IsNullOrEmpty(_desc.pnjImage))
			return PnjSnapshot(_guiMovieClip, _desc.pnjImage);
		
		// Reached when neither a player model nor a non-empty image name is set.
		return false;
	}
	
	public static bool createAvatar(UMovieClipBase[] _guiMovieClipTab, AvatarDesc _desc)
	{
		bool success	= false;
		
		if (_desc == null)
			return success;
		
		if (_guiMovieClipTab == null)
			return success;
			
		if(_desc.playerModel != null)
		{
			// Results are OR-ed, so true means at least one clip got an avatar; an element that is
			// not a UMovieClip becomes null through the as cast and just yields false for that
			// element.
			foreach(UMovieClipBase _baseClip in _guiMovieClipTab)
				success |= FriendSnapshot(_baseClip as UMovieClip, _desc);
		}
		else if(!string.IsNullOrEmpty(_desc.pnjImage))
		{
			foreach(UMovieClipBase _baseClip in _guiMovieClipTab)
				success |= PnjSnapshot(_baseClip as UMovieClip, _desc.pnjImage);
		}
		
		return success;
	}
	
	/// <summary>
	/// Créer le cache d'avatar associé à la description d'un avatar
	/// </summary>
	/// <returns>
	/// Le cache d'avatar
	/// </returns>
	/// <param name='_guiMovieClip'>
	/// Un mc donnant la taille du snapshot
	/// </param>
	/// <param name='_desc'>
	/// La description de l'avatar
	/// </param>
	public static AvatarCache createAvatarCache(UMovieClip _guiMovieClip, AvatarDesc _desc)
	{
		if (_desc == null)
			return null;
		
		AvatarCache _avatarCache	= new AvatarCache(_desc);
		// Only friend avatars get snapshots; a non-player desc returns a cache whose snapshotList
		// stays empty.
		if (_desc.playerModel != null)
		{
			FriendSnapshot(_guiMovieClip, _avatarCache.avatarDesc, _avatarCache);
		}
		
		return _avatarCache;
	}

	/// <summary>
	/// Crée un avatar ami dans le mc du popup fourni en paramettre
	/// </summary>
	private static bool FriendSnapshot(UMovieClip _guiMovieClip, AvatarDesc _avatarDesc, AvatarCache _avatarCache = null)
	{
		if (_avatarDesc.playerModel == null || _guiMovieClip == null)
			return false;
		
		//Récupérer le avatar clip
		UMovieClipBase[] bases	= _guiMovieClip.FindAllByTag("buddy_avatar");
		
		// Cache mode rebuilds the list from scratch; the GameObjects previously listed are dropped
		// from it here but not destroyed.
		if (_avatarCache != null)
			_avatarCache.snapshotList.Clear();
		
		if (bases != null)
		{
			foreach (UMovieClipBase _baseMC in bases)
			{
				// Direct mode only: removes snapshots and "pnj" planes left under this clip by
				// earlier calls, so repeated calls do not stack visuals.
				if (_avatarCache == null)
				{
					CharacterSnapShot[]	_snaphots		= _baseMC.GetComponentsInChildren<CharacterSnapShot>(true);
					if (_snaphots != null)
					{
						foreach (CharacterSnapShot snapshot in _snaphots)
						{
							UnityEngine.Object.DestroyImmediate(snapshot.gameObject);
						}
					}
					ClearPnjPlanes(_baseMC);
				}
				
				// The measured size is written back into the shared desc, so only the first clip
				// is measured and every later clip and later call reuses that value instead of the
				// auto marker.
				if(_avatarDesc.snapshotSize == AvatarDesc.SNAPSHOT_SIZE_AUTO)
				{
					_avatarDesc.snapshotSize = DeterminateSnapshotSize(_baseMC);
				}
				
				GameObject go					= new GameObject("Snapshot");
				CharacterSnapShot snapShot		= go.AddComponent<CharacterSnapShot>();
				
				PlayerModel	component			= _avatarDesc.playerModel;
				
				snapShot.SetParameters(component, 128, 128, _avatarDesc.snapshotSize, true, true);
				
				Utils.SetLayerRecursively(go, _baseMC.gameObject.layer);
				
				//Attach it to mc
				if (_avatarCache == null)
					go.transform.parent				= _baseMC.transform;
					
				// In cache mode the object has no parent yet, so these values apply in world space
				// until attachAvatar reparents it and sets them again.
				go.transform.localPosition		= Vector3.zero;
				go.transform.localScale			= Vector3.one;
				
				//Load Avatar picture
				if(!string.IsNullOrEmpty(_avatarDesc.playerModel.urlImage))
				{
					snapShot.SetUrl(_avatarDesc.playerModel.urlImage);
				}
				
				// The direct cast assumes every tagged base is a UMovieClip.
				Utils.SetClipLayerVisible((UMovieClip)_baseMC, "layer_holder", false);
				
				if (_avatarCache != null)
					_avatarCache.snapshotList.Add(go);
			}
		}
		
		// Cache mode skips the legend; attachAvatar writes it when the cache is attached to a
		// clip.
		if (_avatarCache == null && _avatarDesc.isSetText) 
		{
			SetAvatarLegend(_guiMovieClip, _avatarDesc.playerModel);
		}
		
		// Returns true even when no tagged clip was found.
		return true;
	}
	
	public static void SetAvatarLegend(UMovieClip _guiMovieClip, PlayerModel _playerModel)
	{
		if (_guiMovieClip 	!= null
		&&  _playerModel	!= null)
		{
			UMovieClipBase[] _bases	= _guiMovieClip.FindAllByTag("txt_nbr_xp_buddy");
			// A level of 0 or below is shown as empty text rather than "0".
			Utils.SetTabClipText(_bases, _playerModel.level > 0 ? _playerModel.level.ToString() : string.Empty);
			
			_bases					= _guiMovieClip.FindAllByTag("mc_txt_buddy_name");
			Utils.SetTabClipTextAutofit(_bases, _playerModel.facebookName);
		}
	}
	
	/// <summary>
	/// Crée un pnj dans le mc;
	/// </summary>
	private static bool PnjSnapshot(UMovieClip _guiMovieClip, string _pnjImage)
	{
		if (string.IsNullOrEmpty(_pnjImage) || _guiMovieClip == null)
			return false;
			
		UMovieClipBase[] bases		= _guiMovieClip.FindAllByTag("buddy_avatar");
		List<GameObject> goList		= new List<GameObject>();
		if (bases != null)
		{
			
			foreach (UMovieClipBase mc in bases)
			{
				ClearPnjPlanes(mc);
				
				//Remise à plat des game struct
				Vector3 _pos			= mc.transform.position;
				// Offsets the plane one unit along world z from the clip's position.
				_pos.z					-= 1;
				
				//gameObject pour empêcher déformation iphone
				GameObject gameObject	= new GameObject("pnj");
				gameObject.transform.parent		= mc.transform;
				gameObject.transform.position	= _pos;
				gameObject.layer				= mc.gameObject.layer;
				
				MeshFilter filter		= gameObject.AddComponent<MeshFilter>();
				filter.mesh				= ObjectFactory.instance.createPlane(30);
				
				gameObject.AddComponent<MeshRenderer>();
				gameObject.renderer.material.shader	= Shader.Find("Unlit/Transparent");
				
				goList.Add(gameObject);
			}
		}
		
		// The texture is loaded under the name with "popup" replaced by "mission", for example
		// "x_popup" becomes "x_mission", while the name lookup below still uses the unmodified
		// name.
		string _pnjImageAlt				= _pnjImage.Replace("popup", "mission");
		if (goList.Count > 0)
		{
			// A single loader on the first plane serves every tagged clip: its callback assigns
			// the loaded texture to all planes in goList.
			ObjectLoader			_loader	= goList[0].AddComponent<ObjectLoader>();
			WwwRes 					_file	= ObjectFactory.instance.GetTexturePng("pnj/android/", _pnjImageAlt);
			CallBackLoad 			func	=
			(ObjectLoader obj) =>
			{
				for (int i=0; i<goList.Count; ++i)
					goList[i].renderer.material.SetTexture("_MainTex", obj.TextureNonReadable);
			};
			_loader.SetParams(_file, string.Empty, typeof(Texture), func, null);
		}
		
		// Non-player avatars show no level, so the XP icon and level text layers are hidden.
		Utils.SetClipLayerVisible(_guiMovieClip, "layer_xp_icon", false);
		Utils.SetClipLayerVisible(_guiMovieClip, "layer_mc_txt_nbr_xp_buddy", false);
		
		string pnjName					= string.Empty;
		GDModel.instance.GetPnjName(_pnjImage, ref pnjName);
		
		Utils.SetClipText(_guiMovieClip, "mc_txt_buddy_name", pnjName, Utils.TextFlag.Autofit);
		
		return true;
	}
	
	private static void ClearPnjPlanes(UMovieClipBase _baseMC)
	{
		// Iterates backwards because DestroyImmediate removes the child at once, which would shift
		// the indices of later children in a forward loop.
		for (int i = _baseMC.transform.childCount - 1; i >= 0; --i)
		{
			Transform _child = _baseMC.transform.GetChild(i);
			if (_child.name == "pnj")
			{
				// The material read here is the per-object instance that PnjSnapshot created by
				// accessing renderer.material, so it is destroyed along with the object.
				if (_child.renderer != null && _child.renderer.sharedMaterial != null)
					UnityEngine.Object.DestroyImmediate(_child.renderer.sharedMaterial);
				UnityEngine.Object.DestroyImmediate(_child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Returns half of the smaller side of the first child mesh's bounds, measured in the clip
	/// parent's space; for example 80 by 60 gives 30. Falls back to 35 when no mesh is found, and
	/// requires the clip to have a parent.
	/// </summary>
	private static float DeterminateSnapshotSize(UMovieClipBase _snapShotClip)
	{
		float defSize = AvatarDesc.SNAPSHOT_SIZE_DEFAULT;
		
		if (_snapShotClip != null)
		{
			MeshFilter[] jr = _snapShotClip.GetComponentsInChildren<MeshFilter>(true);
			if (jr != null && jr.Length > 0)
			{
				MeshFilter	jf_img = jr[0] as MeshFilter;
				Mesh		jm_img = jf_img.mesh;
				
				if (jm_img != null)
				{
					Vector3 jv1  = jf_img.transform.TransformPoint(jm_img.bounds.min.x, jm_img.bounds.min.y, 0);
					Vector3 jv2  = jf_img.transform.TransformPoint(jm_img.bounds.max.x, jm_img.bounds.max.y, 0);

					Vector3	jv1p = _snapShotClip.transform.parent.InverseTransformPoint(jv1);
					Vector3	jv2p = _snapShotClip.transform.parent.InverseTransformPoint(jv2);

					float width		= Mathf.Abs(jv2p.x - jv1p.x);
					float height	= Mathf.Abs(jv2p.y - jv1p.y);

					defSize			= Mathf.Min(width, height) / 2f;
				}
			}
		}
		
		return defSize;
	}
}
