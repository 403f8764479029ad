/*
 * Converts between ground-grid coordinates and world positions through a fixed 2D ground matrix,
 * finds the grid quarter nearest a world point, and bundles static helpers for walking GameObject
 * hierarchies, movie clip states, texts, layers and colors, XML attributes, dates and parsing.
 * initialize() fills groundMatrix and inverseMatrix, and every grid or angle conversion reads
 * them, so it has to run before any of those calls. Quarter lookups also read the grid in
 * Main.Instance.listQuarter. The hierarchy helpers recurse depth-first through Transform children,
 * and the clip text and color helpers funnel into per-UMovieClipBase overloads that act on every
 * matching component below the found clips, inactive ones included.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug=UnityEngine.Debug;
using System.Runtime.InteropServices;
using System.Globalization;


public static class Utils
{
	/// <summary>
	/// Mutable string box. getString(true) substitutes a localized default text when the stored
	/// string is empty.
	/// </summary>
	public class StringHolder
	{
		string _str;
		public StringHolder(string s = "")
		{
			this.setString(s);
		}

		/// <summary>
		/// With the flag set, _str must not be null, because its Length is read before anything
		/// else.
		/// </summary>
		public string getString(bool bgetTextDefault=false)
		{
			if(bgetTextDefault && _str.Length == 0)
				return MelviFen.Unity.UTextManager.GetText("txt_og_share_screenhot");
			
			return _str;
		}

		public void setString(string s)
		{
			_str = s;
		}
	}

	/// <summary>
	/// Filled by initialize(). groundMatrix maps ground-grid space to world space and inverseMatrix
	/// maps back. Until initialize() runs, both are all-zero matrices.
	/// </summary>
	public static Matrix4x4 groundMatrix;
	public static Matrix4x4 inverseMatrix;

	public static Shader transparentShader;
	
	public enum PRODCONFIG
	{
		DEV,
		PP,
		PROD
	};

	/// <summary>
	/// Bit flags for SetClipText. Values are distinct powers of two so they can be OR-ed, e.g.
	/// Autofit | UseTextID = 5.
	/// </summary>
	[Flags]
	public enum TextFlag
	{
		None = 0,
		Autofit = 1,
		VerticalCenter = 2,
		UseTextID = 4,
		AutoDetectTextID = 8,
		OnlyAttribute = 16,
		OutlineBlack = 32,
		OutlineWhite = 64
	};

	/// <summary>
	/// Builds a matrix whose only non-identity part is the 2x2 block in x/y: world.x =
	/// cos(a)*(column - line) and world.y = sin(a)*(line + column), with z passed through. Its
	/// determinant, -2*sin(a)*cos(a), is non-zero for this angle, so the inverse exists.
	/// </summary>
	public static void initialize()
	{
		Utils.groundMatrix = new Matrix4x4();
		float angle = 0.46373397f;
		Utils.groundMatrix.m00 = -Mathf.Cos(angle);
		Utils.groundMatrix.m01 = Mathf.Cos(angle);
		Utils.groundMatrix.m02 = 0f;
		Utils.groundMatrix.m03 = 0f;
		Utils.groundMatrix.m10 = Mathf.Sin(angle);
		Utils.groundMatrix.m11 = Mathf.Sin(angle);
		Utils.groundMatrix.m12 = 0f;
		Utils.groundMatrix.m13 = 0f;
		Utils.groundMatrix.m20 = 0f;
		Utils.groundMatrix.m21 = 0f;
		Utils.groundMatrix.m22 = 1f;
		Utils.groundMatrix.m23 = 0f;
		Utils.groundMatrix.m30 = 0f;
		Utils.groundMatrix.m31 = 0f;
		Utils.groundMatrix.m32 = 0f;
		Utils.groundMatrix.m33 = 1f;
		Utils.inverseMatrix = Utils.groundMatrix.inverse;
	}

	/// <summary>
	/// Rounds the point to the nearest grid cell and indexes the quarter grid directly. It returns
	/// null when the cell lies outside the array bounds or the grid slot is empty.
	/// </summary>
	public static Quarter getQuarterFromWorldPosition(Vector3 vector)
	{
		Quarter quarter = null;
		float num = float.MaxValue;
		Quarter[,] listQuarter = Main.Instance.listQuarter;
		float num2 = 21.75f;
		Vector2 groundPositionFromWorldPosition = Utils.getGroundPositionFromWorldPosition(vector);
		int num3 = Mathf.RoundToInt(groundPositionFromWorldPosition.x);
		int num4 = Mathf.RoundToInt(groundPositionFromWorldPosition.y);
		// Bounds check on both dimensions. Negative or too-large indices fall through to the null
		// result instead of throwing.
		if (num3 >= 0 && num4 >= 0 && num3 < listQuarter.GetLength(0) && num4 < listQuarter.GetLength(1))
		{
			quarter = listQuarter[num3, num4];
		}

		return quarter;
	}

	/// <summary>
	/// Recursive helper that narrows dist and goodQuarter in place. Only walkable Quarters compete.
	/// Tiles are searched through their quarters. A GroundTarget that is closer than the current
	/// best resolves to a quarter from its groundElementRef. Element types other than these three
	/// are ignored.
	/// </summary>
	private static void ComputeCurrentQuarter(GroundElement possible, ref Vector3 vector, ref float dist, ref Quarter goodQuarter)
	{
		if (possible == null)
		{
			return;
		}

		if (possible is Quarter)
		{
			Quarter quarter = possible as Quarter;
			if (possible.walkable)
			{
				Vector3 vector2 = possible.worldPosition - vector;
				if (vector2.magnitude < dist)
				{
					dist = vector2.magnitude;
					goodQuarter = (possible as Quarter);
				}
			}
		}
		else if (possible is Tile)
		{
			// Search inside Tile
			Quarter[,] quarters = (possible as Tile).quarters;
			foreach (Quarter current in quarters)
			{
				ComputeCurrentQuarter(current, ref vector, ref dist, ref goodQuarter);
			}
		}
		else if (possible is GroundTarget)
		{
			// We must pass through GroundTarget ground point to get good Quarter
			Vector3 vector2 = possible.worldPosition - vector;
			if (vector2.magnitude < dist)
			{
				dist = vector2.magnitude;
				GroundTarget groundTarget = (possible as GroundTarget);
				// The reference is resolved with a fresh maximum distance, so the quarter found
				// under groundElementRef replaces goodQuarter regardless of how close it is. Only
				// the target's own distance is kept in dist for the outer comparison. If the
				// reference yields no walkable quarter, dist still shrinks but goodQuarter keeps
				// its previous value.
				float fakeDist = float.MaxValue;
				ComputeCurrentQuarter(groundTarget.groundElementRef, ref vector, ref fakeDist, ref goodQuarter);
			}
		}
	}

	/// <summary>
	/// With a path list, only elements of that list, expanded by ComputeCurrentQuarter, are
	/// candidates. Without one, every non-null cell of the global grid competes on plain world
	/// distance, with no walkable filter. The result is null when nothing qualifies.
	/// </summary>
	public static Quarter getQuarterFromWorldPositionAndPath(Vector3 vector, IList listGround)
	{
		Quarter quarter = null;
		float num = float.MaxValue;

		if (listGround != null)
		{
			foreach (GroundElement possible in listGround)
			{
				ComputeCurrentQuarter(possible, ref vector, ref num, ref quarter);
			}
		}
		else
		{
			Quarter[,] listQuarter = Main.Instance.listQuarter;
			if (listQuarter != null)
			{
				Quarter[,] quarters = Main.Instance.listQuarter;
				// Brute-force scan of the entire grid, so its cost grows with the grid's area.
				foreach (GroundElement possible in quarters)
				{
					if (possible != null)
					{
						Vector3 vector2 = (possible.worldPosition - vector);
						if (vector2.magnitude < num)
						{
							num = vector2.magnitude;
							quarter = (possible as Quarter);
						}
					}
				}
			}
		}

		return quarter;
	}

	public static Vector3 getWorldPositionFromTile(Tile tile)
	{
		return Utils.getWorldPositionFromTile(tile.position);
	}

	public static Vector3 getWorldPositionFromTile(Vector2 position)
	{
		return Utils.getWorldPositionFromTile((int)position.x,(int)position.y);
	}

	/// <summary>
	/// A tile step is 87 units along each axis before the matrix is applied. Line and column are
	/// negated, so growing indices move toward negative ground x/y.
	/// </summary>
	public static Vector3 getWorldPositionFromTile(int line, int column)
	{
		return Utils.groundMatrix.MultiplyPoint(new Vector3((float)(-(float)line)*87f, (float)(-(float)column)*87f, 0f));
	}

	public static Vector3 getWorldPositionFromQuarter(Quarter quarter)
	{
		return Utils.getWorldPositionFromQuarter(quarter.position);
	}

	public static Vector3 getWorldPositionFromQuarter(Vector2 position)
	{
		return Utils.getWorldPositionFromQuarter((int)position.x,(int)position.y);
	}

	/// <summary>
	/// Quarters step 43.5 units, half the tile step, and are shifted by 21.75. Example: quarter
	/// (2,3) maps to ground (-65.25, -108.75) before the matrix.
	/// </summary>
	public static Vector3 getWorldPositionFromQuarter(int line, int column)
	{
		return Utils.groundMatrix.MultiplyPoint(new Vector3((float)(-(float)line)*43.5f+21.75f, (float)(-(float)column)*43.5f+21.75f, 0f));
	}

	public static Vector2 getGroundPositionFromWorldPosition(Vector3 worldPosition)
	{
		Vector3 vector = Utils.inverseMatrix.MultiplyPoint(worldPosition);
		Vector2 vector2 = new Vector2(-(vector.x - 21.75f)/ 43.5f, -(vector.y - 21.75f) / 43.5f);
		return new Vector2(Mathf.RoundToInt(vector2.x),Mathf.RoundToInt(vector2.y));
	}

	public static Vector2 getGroundPositionFromWorldPositionNotRound(Vector3 worldPosition)
	{
		Vector3 vector = Utils.inverseMatrix.MultiplyPoint(worldPosition);
		Vector2 vector2 = new Vector2(-(vector.x - 21.75f) / 43.5f, -(vector.y - 21.75f) / 43.5f);
		vector2.x = Mathf.RoundToInt(vector2.x);
		vector2.y = Mathf.RoundToInt(vector2.y);
		return new Vector2(vector2.x, vector2.y);
	}

	public static GameObject getMCRootElement(GameObject gameObj)
	{
		if(gameObj.GetComponent<MelviFen.Unity.UMovieClip>() != null)
		{
			return gameObj;
		}

		GameObject res = null;
 		foreach (Transform child in gameObj.transform)
		{
			res = getMCRootElement(child.gameObject);
		}

		return res;
	}

	public static string SecondsToDateString(float _seconds)
	{
		return Utils.SecondsToDateString(System.Convert.ToDouble(_seconds), true);
	}

	/// <summary>
	/// Hours are not wrapped at 24 because days are folded back in. Example: 90061.5 s gives
	/// "25h:01m:01s:500ms". The float overload always includes milliseconds.
	/// </summary>
	public static string SecondsToDateString(double _seconds, bool _showMS)
	{
		TimeSpan ts = TimeSpan.FromSeconds(_seconds);
		
		if(_showMS)
		{
			return string.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms",
					ts.Hours + ts.Days * 24,
					ts.Minutes,
					ts.Seconds,
					ts.Milliseconds);
		}
		return string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
				ts.Hours + ts.Days * 24,
				ts.Minutes,
				ts.Seconds);

	}

	/// <summary>
	/// Parses dash-separated numbers in year, month, day, hour, minute, second order. Missing
	/// trailing parts default to 1 for date fields and 0 for time fields. Non-numeric parts make
	/// int.Parse throw. Out-of-range values make the DateTime constructor throw.
	/// </summary>
	public static DateTime StringToDate(string s)
	{
		// An empty string still splits into one empty part, so int.Parse("") throws rather than
		// returning the default year.
		string[] parts = s.Split(new char[]{'-'});

		int year = parts.Length > 0 ? int.Parse(parts[0]) : 1;
		int month = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		int day = parts.Length > 2 ? int.Parse(parts[2]) : 1;
		int hour = parts.Length > 3 ? int.Parse(parts[3]) : 0;
		int min = parts.Length > 4 ? int.Parse(parts[4]) : 0;
		int sec = parts.Length > 5 ? int.Parse(parts[5]) : 0;

		return new DateTime(year, month, day, hour, min, sec);
	}

	/// <summary>
	/// No zero padding and no time part. Feeding the result back into StringToDate gives midnight
	/// of the same day.
	/// </summary>
	public static string DateToString(DateTime date)
	{
	    string sInfo = date.Year.ToString() + '-' + date.Month.ToString() + '-' + date.Day.ToString();

		return sInfo;
	}

	/// <summary>
	/// Replaces every "popup" with "mission". If the name then has more than four
	/// underscore-separated parts, only the first four are kept. Example: popup_a_b_c_d becomes
	/// mission_a_b_c.
	/// </summary>
	public static string GetVignetteNameFromPopupPortraitName(string _popupPortraitName)
	{
		string missionName = _popupPortraitName.Replace("popup", "mission");
		int maxUnderscoreCount = 4;

		string[] tabNames = missionName.Split('_');

		// Split never returns null, so only the length test matters. Names with four or fewer
		// parts are returned after the replacement only.
		if(tabNames != null && tabNames.Length > maxUnderscoreCount)
		{
			missionName = tabNames[0];
			for(int j = 1 ; j < maxUnderscoreCount ; ++j)
			{
				missionName += "_";
				missionName += tabNames[j];
			}
		}

		return missionName;
	}

	/// <summary>
	/// Returns the signed angle in degrees from one vector to another, measured in ground-grid
	/// space. The sign comes from the z component of the 2D cross product, so a counter-clockwise
	/// turn in ground x/y is positive. Only x and y enter the formula.
	/// </summary>
	public static float getAngle(Vector3 from, Vector3 to)
	{
		from = from.normalized;
		to = to.normalized;

		from = Utils.inverseMatrix.MultiplyVector(from);
		to = Utils.inverseMatrix.MultiplyVector(to);

		// Renormalizing is needed because the ground matrix does not preserve lengths, so unit
		// world vectors come back with other lengths.
		from = from.normalized;
		to = to.normalized;

		float angleCos = from.x*to.x+from.y*to.y;

		float sinZ = from.x*to.y-from.y*to.x;

		// Exact equality and exact opposition are handled apart because Acos alone cannot tell 180
		// degrees from -180 degrees, and Sign(0) would pick a sign arbitrarily. Example: ground
		// (1,0) to (0,1) gives sinZ = 1 and cos = 0, which yields +90.
		float angle;
		if(to == from)
		{
			angle = 0.0f;
		}
		else if(from == -to)
		{
			angle = 180.0f;
		}
		else
		{
			angle = (Mathf.Sign(sinZ)*Mathf.Acos(angleCos))*57.29578f;
		}

		return angle;
	}

	/// <summary>
	/// Rotates a world vector by a number of degrees inside the ground plane and keeps z. It uses
	/// the same sign convention as getAngle, so rotating ground (1,0) by 90 gives ground (0,1), and
	/// getAngle reports +90 between them.
	/// </summary>
	public static Vector3 GetVector(Vector3 baseVector, float angle)
	{
		float angleRad =  0.017453292f*angle;

		// The rotation is done in ground space and the result is mapped back with groundMatrix. A
		// plain world-space rotation would not follow the skewed grid axes.
		baseVector = Utils.inverseMatrix.MultiplyVector(baseVector);

		Vector3 resultVector = new Vector3(0f, 0f, baseVector.z);
		resultVector.x = Mathf.Cos(angleRad)*baseVector.x - Mathf.Sin(angleRad)*baseVector.y;
		resultVector.y = Mathf.Sin(angleRad)*baseVector.x + Mathf.Cos(angleRad)*baseVector.y;
		
		
		resultVector = Utils.groundMatrix.MultiplyVector(resultVector);

		return resultVector;
	}

	/// <summary>
	/// Distance in grid units, taken from the elements' position fields, not in world units.
	/// </summary>
	public static float getGroundDistance(GroundElement elem1, GroundElement elem2)
	{
		return (elem1.position - elem2.position).magnitude;
	}

	/// <summary>
	/// Declared with this, so it can also be called as gameObject.SetLayerRecursively(layer). Every
	/// descendant is visited.
	/// </summary>
	public static void SetLayerRecursively(this GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
	
	public static void SetStaticRecursevely(GameObject obj)
	{
		obj.isStatic = true;
		foreach (Transform child in obj.transform)
		{
			SetStaticRecursevely(child.gameObject);
		}
	}
	

	/// <summary>
	/// Returns the longest default clip length found on obj and all its descendants, never less
	/// than the time seed. Only animation.clip is read, not other clips in the component. A null
	/// obj returns 0 even when a seed was given.
	/// </summary>
	public static float GetBiggestAnimationTime(GameObject obj, float time = 0)
	{	
		if(obj==null)
		{
			return 0.0f;
		}

		float result = time;

		if (obj.animation != null && obj.animation.clip != null && obj.animation.clip.length > result)
		{
			result = obj.animation.clip.length;
		}
				
		foreach (Transform child in obj.transform)
		{
			result = GetBiggestAnimationTime(child.gameObject, result);
		}

		return result;
	}

	/// <summary>
	/// Returns obj's own non-zero default clip length if there is one. Otherwise it checks children
	/// in order and stops at the first whose whole subtree, via GetBiggestAnimationTime, gives a
	/// positive value. A positive time seed therefore stops the loop at the first child.
	/// </summary>
	public static float GetUpperAnimationTime(GameObject obj, float time = 0f)
	{	
		if(obj==null)
		{
			return 0.0f;
		}

		float result = time;

		if (obj.animation != null && obj.animation.clip != null && obj.animation.clip.length != 0f)
		{
			return obj.animation.clip.length;
		}
				
		foreach (Transform child in obj.transform)
		{
			result = GetBiggestAnimationTime(child.gameObject, result);
			if(result>0.0f)
			{
				return result;
			}
		}

		return result;
	}

	/// <summary>
	/// Pre-order depth-first search that includes parent itself. The first match in child order
	/// wins when several objects share the name.
	/// </summary>
	public static GameObject FindGameObjectByName(GameObject parent, string name)
	{
		if(parent == null)
		{
			return null;	
		}
	
		if(parent.name == name)
		{
			return parent;	
		}
		
		foreach (Transform child in parent.transform)
		{
			GameObject go = FindGameObjectByName(child.gameObject, name);

			if(go != null)
			{
				return go;
			}
		}
	
		return null;
	}

	/// <summary>
	/// Looks up the state object by name under the clip and takes its longest animation. A missing
	/// state object yields 0.
	/// </summary>
	public static float GetMCStateAnimationTimeString(MelviFen.Unity.UMovieClip _mcClip, string _stateName)
	{
		return GetBiggestAnimationTime(GetGameObjectMCStateString(_mcClip, _stateName));
	}

	public static float GetMCStateAnimationTimeInt(MelviFen.Unity.UMovieClip _mcClip, int _state)
	{
		return GetBiggestAnimationTime(GetGameObjectMCStateInt(_mcClip, _state));
	}

	/// <summary>
	/// Returns the index of the first state whose full name contains _state as an ordinal
	/// substring. Example: states ["idle/n", "walk/s"] with "walk" gives 1. Returns -1 for a null
	/// or empty query or no match.
	/// </summary>
	public static int GetOrientationStateIdx(MelviFen.Unity.UMovieClip _mcClip, string _state)
	{
		int idx = -1;
		int currentIndex = 0;

		if(!string.IsNullOrEmpty(_state))
		{
			foreach(string currentState in _mcClip.states)
			{
				if(currentState.Contains(_state))
				{
					idx = currentIndex;
					break;
				}
				++currentIndex;
			}
		}

		return idx;
	}

	/// <summary>
	/// Maps a short state name back to the first full state name whose short form matches exactly.
	/// Returns an empty string when nothing matches.
	/// </summary>
	public static string GetCompleteStateName(MelviFen.Unity.UMovieClip _mcClip, string _state)
	{
		string completeState = string.Empty;

		if(_mcClip != null && _mcClip.states != null && string.IsNullOrEmpty(_state) == false)
		{
			int modelIndex = 0;
			foreach(string currentMcState in _mcClip.states)
			{
				if(_state == GetShortStateName(_mcClip, modelIndex))
				{
					completeState = _mcClip.states[modelIndex];
					break;
				}
				
				++modelIndex;
			}
		}
		
		return completeState;
	}

	/// <summary>
	/// The short name is the part before the first '/' or ':'. Example: "walk:loop" and "walk/s"
	/// both give "walk". Indices outside 0..NbStates-1 give an empty string.
	/// </summary>
	public static string GetShortStateName(MelviFen.Unity.UMovieClip _mcClip, int _state)
	{
		string stateName = string.Empty;
		if(_mcClip != null && _state >= 0 && _state < _mcClip.NbStates)
		{
			stateName = _mcClip.states[_state];
			string[] parts = stateName.Split (new char[] {'/', ':'});
			
			stateName = parts[0];
		}

		return stateName;
	}

	/// <summary>
	/// Uses the part after the last '/', not the short name, as the child object name. Example:
	/// "walk/s" searches for an object named "s" under the clip.
	/// </summary>
	public static GameObject GetGameObjectMCStateInt(MelviFen.Unity.UMovieClip _mcClip, int _state)
	{
		if(_mcClip != null && _state >= 0 && _state < _mcClip.NbStates)
		{
			string stateName = _mcClip.states[_state];
			string[] parts = stateName.Split(new char[] {'/'});
			stateName = parts[(parts.Length - 1)];
			return GetGameObjectMCStateString(_mcClip, stateName);
		}

		return null;
	}

	/// <summary>
	/// Switches the clip to the requested state only when it differs, so an active state is not
	/// restarted. Then it returns the first UMovieClip found in the state's object subtree, that
	/// object included, or null.
	/// </summary>
	public static MelviFen.Unity.UMovieClip GetMCStateAndSetStateInt(MelviFen.Unity.UMovieClip _mcClip, int _state)
	{
		if(_mcClip != null && _mcClip.CurrentState != _state)
		{
			_mcClip.SetState(_state);
		}

		MelviFen.Unity.UMovieClip state = null;

		GameObject currentState =  Utils.GetGameObjectMCStateInt(_mcClip, _state);
		
		if(currentState != null)
		{
			state = currentState.GetComponentInChildren<MelviFen.Unity.UMovieClip>();
		}

		return state;
	}

	public static GameObject GetGameObjectMCStateString(MelviFen.Unity.UMovieClip _mcClip, string _stateName)
	{
		if(_mcClip != null)
		{
			return FindGameObjectByName(_mcClip.gameObject, _stateName);
		}
		
		return null;
	}

	/// <summary>
	/// If obj has a clip with that name, its length is returned without looking at children, even
	/// when that length is 0. Otherwise the first descendant, searched depth-first, with a non-zero
	/// length supplies the result.
	/// </summary>
	public static float GetAnimationTimeByNameRecursively(GameObject obj,string name)
	{	
		if(obj==null)
		{
			return 0.0f;
		}

		float result = 0.0f;
		bool lookInChildren = false;

		if (obj.animation != null && obj.animation.GetClip(name)!=null)
		{
			lookInChildren = true;
			result = obj.animation.GetClip(name).length;
		}
		
		if (!lookInChildren)
		{		
			foreach (Transform child in obj.transform)
			{
				result = GetAnimationTimeByNameRecursively(child.gameObject, name);
				if (result != 0.0f)
				{
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Recursion stops at objects that carry a UMovieClip. Those get the wrap mode through
	/// SetWrapMode(mode, true) and their children are left to that call. Legacy Animation
	/// components elsewhere are set directly.
	/// </summary>
	public static void SetWrapAnimationRecursively(GameObject obj, WrapMode mode)
	{		
		MelviFen.Unity.UMovieClip clip = obj.GetComponent<MelviFen.Unity.UMovieClip>();
		if(clip != null)
		{
			clip.SetWrapMode(mode, true);
		}
		else
		{
			if (obj.animation != null)
			{
				obj.animation.wrapMode = mode;
			}
			foreach (Transform child in obj.transform)
			{
				SetWrapAnimationRecursively(child.gameObject, mode);
			}
		}
	}

	/// <summary>
	/// Short-circuits on the first playing Animation found depth-first. Returns false only after
	/// the whole subtree has been checked.
	/// </summary>
	public static bool isPlayingRecursively(GameObject obj)
	{	
		if (obj.animation != null)
		{
			if(obj.animation.isPlaying)
			{
				return true;
			}
		}
			
		foreach (Transform child in obj.transform)
		{
			if(isPlayingRecursively(child.gameObject))
			{
				return true;
			}
		}

		return false;
	}

	public static void StopPlayingRecursively(GameObject obj)
	{	
		if (obj.animation != null)
		{
			obj.animation.Stop();
		}
		
		foreach (Transform child in obj.transform)
		{
			StopPlayingRecursively(child.gameObject);
		}
	}

	/// <summary>
	/// Result slots are filled in the order matches are met during a depth-first walk under parent,
	/// not in the order of names. Slots stay null when fewer objects match. Matches beyond
	/// names.Length are dropped. parent itself is never tested.
	/// </summary>
	public static Transform[] getChildren(Transform parent, params string[] names)
	{
		Transform[] children = new Transform[names.Length];
		int index = 0;
		Utils.exploreNames(children, index, parent, names);
		return children;
	}

	public static void exploreNames(Transform[] children, int index, Transform parent, string[] names)
	{
		Utils.exploreNamesCount(children, index, parent, names);
	}

	/// <summary>
	/// Returns the next free slot so that sibling subtrees keep appending after deeper matches.
	/// </summary>
	private static int exploreNamesCount(Transform[] children, int index, Transform parent, string[] names)
	{
		foreach (Transform child in parent)
		{
			foreach(string name in names)
			{
				// A name listed twice fills two slots with the same child.
				if(child.name == name && index < children.Length)
				{
					children[index] = child;
					++index;
				}
			}
			index = Utils.exploreNamesCount(children, index, child, names);
		}
		return index;
	}

	/// <summary>
	/// Texture coordinates are scaled to pixels and truncated. Example: u = 0.5 on a 256-wide
	/// texture reads column 128.
	/// </summary>
	public static Color getPixelColor(Vector2 textureCoord, Texture2D texture)
	{
		int  _x = (int)(textureCoord.x * texture.width);
	 	int  _y = (int)(textureCoord.y * texture.height);
		return texture.GetPixel(_x, _y);
	}

	/// <summary>
	/// Groups items into one list per requested type id. Every requested type gets a list, even an
	/// empty one. Items of other types are dropped. A duplicated id in itemTypeList makes
	/// Dictionary.Add throw.
	/// </summary>
	public static Dictionary<int, List<ItemModel>> FindSpecificTypeItems(List<ItemModel> itemList, List<int> itemTypeList)
	{
		Dictionary<int, List<ItemModel>> resList = new Dictionary<int, List<ItemModel>>();

		foreach(int type in itemTypeList)
		{
			resList.Add(type, new List<ItemModel>());
		}

		foreach(ItemModel item in itemList)
		{
			foreach(int type in itemTypeList)
			{
				if(type == item.itemTypeId)
				{
					resList[type].Add(item);
					break;
				}
			}
		}

		return resList;
	}

	public static List<int> GetEnumValuesList<T>()
	{
		// The cast holds only when T is an enum whose underlying type is int. Enum.GetValues
		// returns the values in ascending order.
		int [] intTabVal = (int[])System.Enum.GetValues(typeof(T));

		List<int> listIntVal = new List<int>(intTabVal);

		return listIntVal;
	}

	/// <summary>
	/// Returns null for a null input, otherwise a new list that keeps input order. Elements without
	/// an itemModel are skipped.
	/// </summary>
	public static List<Element> GetElementTypeList(List<Element> _elemList, uint _itemType)
	{		
		List<Element> resList = null;

		if(_elemList != null)
		{
			resList = new List<Element>(_elemList.Count);

			foreach(Element elem in _elemList)
			{
				if(elem.itemModel != null && elem.itemModel.itemTypeId == _itemType)
					resList.Add(elem);
			}
		}

		return resList;
	}

	/// <summary>
	/// Reorders the list in place by squared distance from _origin. Elements outside the current
	/// room get the room's squared diagonal added, so a far element in the same room can still come
	/// before a near one next door. Example: origin (0,0), same-room A at (3,4) scores 25, and B at
	/// (1,1) in another room with a 10x5 current room scores 2 + 125 = 127, so A sorts first.
	/// </summary>
	public static void SortElementListByDistance(ref List<Element> _elementList, Vector2 _origin, int _currentRoomId)
	{
		if(_elementList != null)
		{
			uint currentRoomOffset = 0;

			if(_currentRoomId >= 0)
			{
				Room currentRoom = Main.Instance.GetRoom((uint)_currentRoomId);

				if(currentRoom != null)
				{
					// Stays 0 when the room id is negative or the room is not found, which leaves
					// all elements unpenalized.
					currentRoomOffset = currentRoom.sizeX * currentRoom.sizeX +  currentRoom.sizeY * currentRoom.sizeY;
				}
			}

			Dictionary<Element, uint> dict = new Dictionary<Element, uint>(_elementList.Count);
			foreach(Element elem in _elementList)
			{
				Vector2 offsetOrigin = elem.position - _origin;
				// Squared distance truncated to an integer. Elements that differ by less than one
				// unit can tie.
				uint distance = (uint) (offsetOrigin.x * offsetOrigin.x + offsetOrigin.y * offsetOrigin.y);

				if(elem.roomId != _currentRoomId)
				{	
					// add room size offset to avoid get priority to element on the next room
					distance += currentRoomOffset;
				}

				// The element is the key, so the same element appearing twice in the list makes
				// Add throw.
				dict.Add(elem, distance);
			}

			List<KeyValuePair<Element, uint>> pairs = new List<KeyValuePair<Element, uint>>(dict);
			// List.Sort is not stable, so elements with equal scores may come out in any order.
			pairs.Sort(
					delegate(KeyValuePair<Element, uint> a, KeyValuePair<Element, uint> b)
					{
						return a.Value == b.Value ? 0 : a.Value < b.Value ? -1 : 1;
					}
			);

			_elementList.Clear();
			foreach(KeyValuePair<Element, uint> pair in pairs)
			{
				_elementList.Add(pair.Key);
			}
		}
	}

	/// <summary>
	/// Searches direct children only and returns the first with the tag, or null.
	/// </summary>
	public static XMLNode GetXMLNodeChild(XMLNode xmlNode, string strTagName)
	{
		XMLNode child = xmlNode.children.Find(
			delegate(XMLNode n){
				return n.tag == strTagName;
			});

		return child;
	}

	/// <summary>
	/// Direct children only. FindAll returns an empty list, never null, when nothing matches.
	/// </summary>
	public static List<XMLNode> GetXMLNodeChildList(XMLNode xmlNode, string strTagName)
	{
		List<XMLNode> childList = xmlNode.children.FindAll(
			delegate(XMLNode n){
				return n.tag == strTagName;
			});

		return childList;
	}

	/// <summary>
	/// Returns the content of the first tagged child whose attribute equals key exactly, or an
	/// empty string.
	/// </summary>
	public static string GetXMLNodeContentAttributeKey(XMLNode xmlNode, string strTagName, string attribute, string key)
	{
		List<XMLNode> childList = GetXMLNodeChildList(xmlNode, strTagName);

		string output = string.Empty;

		if(childList != null)
		{
			foreach(XMLNode current in childList)
			{
				if(current.attributes.ContainsKey(attribute) && current.attributes[attribute] == key)
				{
					output = current.content;
					break;
				}
			}
		}

		return output;
	}

	/// <summary>
	/// Returns the default only when the attribute is absent. An attribute that is present but
	/// empty is returned as an empty string.
	/// </summary>
	public static string GetXMLNodeAttribute(XMLNode xmlNode, string strAttrName, string strDefaultValue="")
	{
		string strAttrValue;

		if (!(xmlNode.attributes.TryGetValue(strAttrName, out strAttrValue)))
		{
			return strDefaultValue;
		}

		return strAttrValue;
	}

	public static int GetXMLNodeAttributeInteger(XMLNode xmlNode, string strAttrName, int nDefaultValue=0)
	{
		string strAttrValue;

		if (!(xmlNode.attributes.TryGetValue(strAttrName, out strAttrValue)))
		{
			return nDefaultValue;
		}

		// A present but non-numeric value throws FormatException instead of falling back to the
		// default. int, uint and bool parsing use the current culture.
		int nAttrValue = int.Parse(strAttrValue);

		return nAttrValue;
	}

	public static uint GetXMLNodeAttributeUInt(XMLNode xmlNode, string strAttrName, uint nDefaultValue=0)
	{
		string strAttrValue;

		if (!(xmlNode.attributes.TryGetValue(strAttrName, out strAttrValue)))
		{
			return nDefaultValue;
		}

		uint nAttrValue = uint.Parse(strAttrValue);
		
		return nAttrValue;
	}

	public static bool GetXMLNodeAttributeBool(XMLNode xmlNode, string strAttrName, bool bDefaultValue=false)
	{
		string strAttrValue;

		if (!(xmlNode.attributes.TryGetValue(strAttrName, out strAttrValue)))
		{
			return bDefaultValue;
		}

		// bool.Parse accepts "true" or "false" in any letter case. "1" or "yes" throws.
		bool bAttrValue = bool.Parse(strAttrValue);
		
		return bAttrValue;
	}

	public static float GetXMLNodeAttributeFloat(XMLNode xmlNode, string strAttrName, float fDefaultValue=0.0f)
	{
		string strAttrValue;

		if (!(xmlNode.attributes.TryGetValue(strAttrName, out strAttrValue)))
		{
			return fDefaultValue;
		}

		// The invariant culture makes "1.5" parse the same on every device locale.
		float fAttrValue = float.Parse(strAttrValue, CultureInfo.InvariantCulture);

		return fAttrValue;
	}

    /// <summary>
    /// Measures word-wrapped height with an IMGUI style copied from the TextMesh font, size and
    /// style, at the width of the text field's Box.
    /// </summary>
    public static float GetHeightText(MelviFen.Unity.UMovieClipText textField, string message)
    {
        TextMesh textMesh = textField.GetComponent<TextMesh>();
        GUIStyle gs = new GUIStyle();       
        gs.font = textMesh.font;
        gs.fontSize = textMesh.fontSize;
        gs.fontStyle = textMesh.fontStyle;
        gs.clipping = TextClipping.Clip;
        gs.wordWrap = true;
        GUIContent gc = new GUIContent(message);
        float result = gs.CalcHeight(gc, textField.Box.size.x);
        return result;
    }

	/// <summary>
	/// Uses the same style as GetHeightText and returns the minimum width reported by
	/// CalcMinMaxWidth.
	/// </summary>
	public static float GetWidthText(MelviFen.Unity.UMovieClipText textField, string message)
	{
		TextMesh textMesh = textField.GetComponent<TextMesh>();
		GUIStyle gs = new GUIStyle();       
		gs.font = textMesh.font;
		gs.fontSize = textMesh.fontSize;
		gs.fontStyle = textMesh.fontStyle;
		gs.clipping = TextClipping.Clip;
		gs.wordWrap = true;
		GUIContent gc = new GUIContent(message);
		float minWidth, maxWidth;
		gs.CalcMinMaxWidth(gc, out minWidth, out maxWidth);
		return minWidth;
	}

    /// <summary>
    /// Shrinks the font one point at a time, re-measuring after each step, until the text fits the
    /// Box height or the size reaches 0. Example: at size 20, text that first fits at 18 ends after
    /// two steps.
    /// </summary>
    public static void SetFontSizeToText(MelviFen.Unity.UMovieClipText textField, string message)
    {
        if(textField == null)
        {
            Debug.LogError("SetFontSizeToText: textField == null !!!");
            return;
        }

        TextMesh textMesh = textField.GetComponent<TextMesh>();

        while (textMesh.fontSize > 0 && GetHeightText(textField, message) > textField.Box.size.y)
        {
            textMesh.fontSize = textMesh.fontSize - 1;
            if (textMesh.fontSize == 0)
            {
                break;
            }
        }
    }

	/// <summary>
	/// Returns a new list, possibly empty, of elements whose item model matches the food type. Each
	/// element's itemModel is dereferenced.
	/// </summary>
	public static List<ElementModel> GetFoodTypeFromListElement(List<ElementModel> baseList, PopupConstants.TypeFood type)
	{	
		List<ElementModel> resList=null;

		resList = baseList.FindAll(
			delegate (ElementModel elem)
			{	
				return elem.itemModel.IsFoodType(type);
			}
		);

		return resList;
	}

	public static List<ItemModel> GetFoodTypeFromListItem(List<ItemModel> baseList, int _shopSheet)
	{
		PopupConstants.TypeFood type = ShopModel.GetFoodTypeFromMarketShopSheet(_shopSheet);
		return GetFoodTypeFromListItem(baseList, type);
	}

	/// <summary>
	/// Same filter for item models. The sheet overload above converts a shop sheet number to a food
	/// type first.
	/// </summary>
	public static List<ItemModel> GetFoodTypeFromListItem(List<ItemModel> baseList, PopupConstants.TypeFood type)
	{	
		List<ItemModel> resList=null;

		resList = baseList.FindAll(
			delegate (ItemModel item)
			{	
				return item.IsFoodType(type);
			}
		);

		return resList;
	}

	public static string OpenFilePanel(string title, string path, string typeFileList)
	{
		return string.Empty;
	}

	/// <summary>
	/// Escapes the whole string, including ':' and '/', so the result fits inside another URL's
	/// parameter rather than serving as a standalone address.
	/// </summary>
	public static string PrepareURLForOpenGraph(string url)
	{
		return WWW.EscapeURL(url);
	}

	/// <summary>
	/// Adds the seconds to the epoch constant and converts the result to local time.
	/// DateTimeToUnixTimeStamp goes the opposite way through universal time.
	/// </summary>
	public static System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		System.DateTime dateTime = Const.DATETIME_EPOCH0.AddSeconds(unixTimeStamp);

		dateTime = dateTime.ToLocalTime();

		return dateTime;
	}

	public static double DateTimeToUnixTimeStamp(System.DateTime dt)
	{
		return (dt.ToUniversalTime() - Const.DATETIME_EPOCH0).TotalSeconds;
	}

	/// <summary>
	/// Orders keys by length first, then by the first position where x holds a digit that differs
	/// from y's character there, returning the character difference. Example: "12" before "103"
	/// because it is shorter, and "20" vs "13" gives '2' - '1' = 1.
	/// </summary>
	public static int compareKey(string x, string y)
	{
		if(x == y)
		{
			return 0;
		}

		if(x.Length < y.Length)
		{	
			return -1;
		}

		if(x.Length > y.Length)
		{	
			return 1;
		}

		for(int i = 0 ; i < x.Length ; i++)
		{
			if (x[i] >= '0' && x[i] <= '9' && x[i] != y[i])
			{
				return (x[i]-y[i]);
			}
		}

		// Keys of six or more characters that tie on digits are ordered by their sixth character,
		// with 'D' before 'N'. Example: "0101D1" vs "0101N1" gives -1.
		if(x.Length <= 5 || y.Length <= 5)
		{
			return -1;
		}

		if(x[5] == 'D' && y[5] == 'N')
		{
			return -1;
		}

		if(x[5] == 'N' && y[5] == 'D')
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Finds the clip by tag and returns the first UMovieClipText under it, inactive ones included,
	/// or null at any missing step.
	/// </summary>
	public static MelviFen.Unity.UMovieClipText GetMovieClipText(MelviFen.Unity.UMovieClip _root, string _clipName)
	{
		if(_root == null)
		{
			return null;
		}

		MelviFen.Unity.UMovieClipBase clip = _root.FindByTag(_clipName);

		if(clip == null)
		{
			return null;
		}

		MelviFen.Unity.UMovieClipText[] tab = clip.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
		if(tab == null || tab.Length == 0)
		{
			return null;
		}

		return tab[0];
	}	

	/// <summary>
	/// DestroyImmediate removes the layer at once, so lookups later in the same frame no longer
	/// find it.
	/// </summary>
	public static void RemoveLayer(MelviFen.Unity.UMovieClip clip, string mcLayerName)
	{
		if(clip == null)
		{
			return;
		}

		MelviFen.Unity.UMovieClipLayer layer = clip.GetLayer(mcLayerName);
		if(layer != null)
		{
			// Only the layer's own GameObject is destroyed. Its children go with it.
			GameObject.DestroyImmediate(layer.gameObject);
		}
	}

	public static void SetClipLayerVisible(MelviFen.Unity.UMovieClip clip, string mcLayerName, bool _visible)
	{
		if(clip == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipLayer layer = clip.GetLayer(mcLayerName);
		if(layer != null)
		{
			layer.Visible = _visible;
		}
	}

	/// <summary>
	/// Hides by collapsing the layer's scale instead of deactivating it. Showing always restores
	/// scale one, not a previous custom scale.
	/// </summary>
	public static void SetClipLayerVisibleByScale(MelviFen.Unity.UMovieClip clip, string mcLayerName, bool _visible)
	{
		if(clip == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipLayer layer = clip.GetLayer(mcLayerName);
		if(layer != null)
		{
			Vector3 newScale;
			if(_visible)
			{
				newScale = Vector3.one;
			}
			else
			{
				newScale = Vector3.zero;	
			}

			layer.transform.localScale = newScale;
		}
	}

	public static void SetClipLayerRendererEnabled(MelviFen.Unity.UMovieClip mc, string strLayerName, bool bRendererEnable, bool bIncludeInactive = false)
	{
		if(mc == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipLayer layer = mc.GetLayer(strLayerName);
		if(layer == null)
		{
			return;
		}

		// Covers the layer and its descendants. Renderers on inactive objects are skipped unless
		// bIncludeInactive is set.
		Renderer[] rendererList = layer.GetComponentsInChildren<Renderer>(bIncludeInactive);
		foreach (Renderer r in rendererList)
		{
			r.enabled = bRendererEnable;
		}
	}

	/// mcName not be null !!! A container for layer is needed (like a mc...) !!! 
	public static void SetClipColor(MelviFen.Unity.UMovieClip _clip, string _mcName, Color _color)
	{
		if(_clip == null || _mcName == null)
		{
			return;
		}

		// Each tagged clip's parent element gets the color, not the clip itself. The Color32
		// overload below instead colors every element under the tagged clips. Which overload runs
		// depends on whether a Color or a Color32 is passed.
		MelviFen.Unity.UMovieClipBase[] tab = _clip.FindAllByTag(_mcName);
		if(tab != null)
		{
			foreach(MelviFen.Unity.UMovieClipBase clip in tab)
			{
				if(clip.transform.parent != null)
				{
					MelviFen.Unity.UMovieClipElement element = clip.transform.parent.GetComponent<MelviFen.Unity.UMovieClipElement>();
					if(element != null)
					{
						element.Color = _color;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Applies the text and flags to every clip carrying the tag, not only the first.
	/// </summary>
	public static void SetClipText(MelviFen.Unity.UMovieClip clip, string mcTextName, string text, TextFlag paramBitfield = TextFlag.None)
	{
		if(clip == null || string.IsNullOrEmpty(mcTextName))
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipBase[] tab = clip.FindAllByTag(mcTextName);
		if(tab != null && tab.Length > 0)
		{
			foreach(MelviFen.Unity.UMovieClipBase clipBase in tab)
			{
				Utils.SetClipText(clipBase, text, paramBitfield);
			}
		}
	}

	public static void SetClipColor(MelviFen.Unity.UMovieClip clip, string mcTextName, Color32 color)
	{
		if(clip == null || string.IsNullOrEmpty(mcTextName))
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipBase[] tab = clip.FindAllByTag(mcTextName);

		if(tab != null && tab.Length > 0)
		{
			foreach(MelviFen.Unity.UMovieClipBase clipBase in tab)
			{
				Utils.SetClipColor(clipBase, color);
			}
		}
	}

	/// <summary>
	/// For each text component under clipBase, inactive ones included, the text is set first and
	/// the attribute flags are applied after. With AutoDetectTextID, a "txt_" prefix in any letter
	/// case, e.g. "TXT_title", is stored as a text id and anything else as literal text.
	/// AutoDetectTextID takes precedence over UseTextID.
	/// </summary>
	public static void SetClipText(MelviFen.Unity.UMovieClipBase clipBase, string text, TextFlag paramBitfield = TextFlag.None)
	{
		if(clipBase == null)
		{
			return;
		}

		MelviFen.Unity.UMovieClipText[] tabText =  clipBase.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
		if(tabText != null)
		{
			foreach(MelviFen.Unity.UMovieClipText t in tabText)
			{
				if(t != null)
				{
					// Set text value
					if((paramBitfield & TextFlag.OnlyAttribute) == 0)
					{
						// OnlyAttribute skips this whole block, leaving the current text
						// untouched.
						if((paramBitfield & TextFlag.AutoDetectTextID) != 0)
						{
							if(text.StartsWith("txt_", StringComparison.OrdinalIgnoreCase))
							{
								t.textId = text;
							}
							else
							{
								t.SetText(text);
							}
						}
						else if((paramBitfield & TextFlag.UseTextID) != 0)
						{
							t.textId = text;
						}
						else
						{
							 t.SetText(text);
						}
					}
					
					// Set text attributes
					if((paramBitfield & TextFlag.Autofit) != 0)
					{
						// Flags only switch attributes on. A call without them does not reset
						// autofit or centering set earlier.
						t.autofit = true;
					}
					if((paramBitfield & TextFlag.VerticalCenter) != 0)
					{
						t.verticalCenter = true;
					}
					if((paramBitfield & TextFlag.OutlineBlack) != 0)
					{
						t.SetOutlineText(true, Color.black, 3f);
					}
					// When both outline flags are given, SetOutlineText is called twice, white
					// after black.
					if((paramBitfield & TextFlag.OutlineWhite) != 0)
					{
						t.SetOutlineText(true, Color.white, 3f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Colors every UMovieClipElement below clipBase, inactive ones and clipBase's own included.
	/// </summary>
	public static void SetClipColor(MelviFen.Unity.UMovieClipBase clipBase, Color32 color)
	{
		if(clipBase == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipElement[] elementBaseList = clipBase.GetComponentsInChildren<MelviFen.Unity.UMovieClipElement>(true);
		if(elementBaseList != null)
		{
			foreach(MelviFen.Unity.UMovieClipElement t in elementBaseList)
			{
				if(t != null)
				{
					t.Color = color;
				}
			}
		}

	}
	
	/// <summary>
	/// Uses the default flags, so the text is always set as literal text, never as a text id.
	/// </summary>
	public static void SetTabClipText(MelviFen.Unity.UMovieClipBase[] clipBaseTab, string text)
	{
		if(clipBaseTab == null)
			return;
		
		foreach(MelviFen.Unity.UMovieClipBase mc in clipBaseTab)
		{
			if(mc != null)
			{
				Utils.SetClipText(mc, text);
			}
		}
	}

	/// <summary>
	/// Sets literal text and turns autofit on for every text component below the clip.
	/// </summary>
	public static void SetClipTextAutoFit(MelviFen.Unity.UMovieClipBase clipBase, string text)
	{
		if(clipBase == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipText[] textBaseList = clipBase.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
		if(textBaseList != null)
		{
			foreach(MelviFen.Unity.UMovieClipText t in textBaseList)
			{
				if(t != null)
				{
					t.SetText(text);
					t.autofit = true;
				}
			}
		}
	}
	
	public static void SetTabClipTextAutofit(MelviFen.Unity.UMovieClipBase[] clipBaseTab, string text) 
	{	
		if(clipBaseTab == null)
			return;
		
		foreach(MelviFen.Unity.UMovieClipBase mc in clipBaseTab)
		{
			if(mc != null)
			{
				Utils.SetClipTextAutoFit(mc, text);
			}
		}
	}

	/// <summary>
	/// Stores the value as a text id on every text component under every clip with the tag.
	/// </summary>
	public static void SetClipTextID(MelviFen.Unity.UMovieClip clip, string mcTextName, string text)
	{
		if(clip == null || mcTextName == null || mcTextName == string.Empty)
		{
			return;
		}

		MelviFen.Unity.UMovieClipBase[] clipBaseList = clip.FindAllByTag(mcTextName);

		if(clipBaseList != null)
		{
			foreach(MelviFen.Unity.UMovieClipBase cb in clipBaseList)
			{
				Utils.SetClipTextID(cb, text);
			}
		}
	}

	public static void SetClipTextID(MelviFen.Unity.UMovieClipBase clipBase, string text)
	{
		if(clipBase == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipText[] textBaseList = clipBase.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
		if(textBaseList != null)
		{
			foreach(MelviFen.Unity.UMovieClipText t in textBaseList)
			{
				if(t != null)
				{
					t.textId = text;
				}
			}
		}
		
	}

	/// <summary>
	/// Unlike the flag route in SetClipText, this can also switch centering off.
	/// </summary>
	public static void SetClipTextVerticalCenter(MelviFen.Unity.UMovieClipBase clipBase, bool bCenter)
	{
		if(clipBase == null)
		{
			return;
		}
		
		MelviFen.Unity.UMovieClipText[] textBaseList = clipBase.GetComponentsInChildren<MelviFen.Unity.UMovieClipText>(true);
		if(textBaseList != null)
		{
			foreach(MelviFen.Unity.UMovieClipText t in textBaseList)
			{
				if(t != null)
				{
					t.verticalCenter = bCenter;
				}
			}
		}
	}

	/// <summary>
	/// Returns a new GUID in its default 36-character hyphenated form.
	/// </summary>
	public static string GetUniqueIdentifier()
	{
		System.Guid guid = System.Guid.NewGuid();

		return guid.ToString();
	}

	/// <summary>
	/// Returns -1 for empty input, an empty format or text that does not match the format exactly.
	/// Surrounding whitespace is allowed.
	/// </summary>
	public static int GetYearFromDate(string _date, string _dateFmt = "MM/dd/yyyy")
	{
		int year = -1;
		System.DateTime dt;

		if(!string.IsNullOrEmpty(_date) && !string.IsNullOrEmpty(_dateFmt) &&
		   System.DateTime.TryParseExact(_date, _dateFmt, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
		{	
			year = dt.Year;
		}

		return year;
	}
	
	public static int GetInt32(string _str, int _default = 0)
	{
		int r = _default;
		
		// TryParse writes 0 into r on failure, so the default has to be restored afterwards.
		bool bParseValueRetCode = int.TryParse(_str, out r);
		if(!bParseValueRetCode)
			r = _default;
		
		return(r);
	}

	public static double GetDouble (string _str, double _default = 0)
	{
		double r = _default;
		
		// Parses with the current culture, unlike GetXMLNodeAttributeFloat, so the decimal
		// separator follows the device locale.
		bool bParseValueRetCode = double.TryParse(_str, out r);
		if(!bParseValueRetCode)
			r = _default;
		
		return(r);
	}

	/// <summary>
	/// Example: type 2, code 5 and param "x" give "[ERROR] type:2 code:5 desc:x".
	/// </summary>
	public static string GetErrorString(int _errorType, int _errorCode, object _param)
	{
		return("[ERROR] type:"+_errorType+" code:"+_errorCode+" desc:"+_param.ToString());
	}

	/// <summary>
	/// Takes 0-255 components and passes them through a normalized Color before converting to
	/// Color32. Alpha defaults to fully opaque.
	/// </summary>
	public static Color32 RGBA(uint _r, uint _g, uint _b, uint _a = 255)
	{
		return (Color32)(new Color(((float)_r) / 255f, ((float)_g) / 255f, ((float)_b) / 255f, ((float)_a) / 255f));
	}

	/// <summary>
	/// Returns _str when it is in the list. Otherwise it returns the first entry if
	/// _ensureGoodValue is set and the list is non-empty, or an empty string.
	/// </summary>
	public static string GetValueOnList(string[] _list, string _str, bool _ensureGoodValue)
	{
		for(int i = 0 ; i < _list.Length ; ++i)
		{	
			if(_list[i] == _str)
			{
				return(_str);
			}
		}

		if(_ensureGoodValue && _list.Length > 0)
		{
			return (_list[0]);
		}

		return string.Empty;
	}

	public static bool IsInOnList(string[] _list, string _str)
	{
		for(int i = 0 ; i < _list.Length ; ++i)
		{	
			if(_list[i] == _str)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Case-insensitive prefix test. An empty string in the list matches every input.
	/// </summary>
	public static bool IsStartsWithOnList(string[] _list, string _str)
	{
		if(_list == null || _str == null)
		{
			return false;
		}

		for(int i = 0 ; i < _list.Length ; ++i)
		{	
			if(_str.StartsWith(_list[i], StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Delegates to the overload below for the first direct &lt;text&gt; child whose name attribute
	/// matches. With no match, textKey stays empty and every entry of texts stays null.
	/// </summary>
	public static bool LoadLocalizedTextInXML(XMLNode xmlRoot, string name, out string textKey, out string[] texts)
	{
		textKey = string.Empty;
		texts = new string[Const.languagesArr.Length];

		foreach (XMLNode child in xmlRoot.children)
		{
			if (child.tag == "text" && child.attributes.ContainsKey("name") && child.attributes["name"] == name)
			{
				return LoadLocalizedTextInXML(child, out textKey, out texts);
			}
		}

		return false;
	}

	/// <summary>
	/// Requires a &lt;text&gt; node with a key attribute. Each &lt;textdata&gt; child's lang code
	/// is looked up in Const.languagesDiminutif and its content stored at that index. Unknown codes
	/// are skipped, and a repeated code overwrites the earlier text.
	/// </summary>
	public static bool LoadLocalizedTextInXML(XMLNode xmlRoot, out string textKey, out string[] texts)
	{
		textKey = string.Empty;
		texts = new string[Const.languagesArr.Length];

		if (xmlRoot.tag == "text" && xmlRoot.attributes.ContainsKey("key"))
		{
			textKey = xmlRoot.attributes["key"];

			List<XMLNode> listText = GetXMLNodeChildList(xmlRoot, "textdata");

			for (int j = 0 ; j < listText.Count ; j++)
			{
				if (listText[j].attributes.ContainsKey("lang"))
				{
					// The index from languagesDiminutif is used in an array sized by languagesArr,
					// so the two constant arrays must stay aligned.
					int lang_index = Array.IndexOf(Const.languagesDiminutif, listText[j].attributes["lang"]);
					if (lang_index >= 0)
					{
						texts[lang_index] = listText[j].content;
					}
				}
			}
		}

		// A key attribute that is present but empty also counts as failure.
		return (textKey != string.Empty);
	}

	/// <summary>
	/// Returns a relative folder prefix. Names that match a preview prefix or sit in the preview
	/// name list go to the preview folder, and all others go to the other folder.
	/// </summary>
	public static string GetPathFromImagePrefix(string _imageName)
	{
		if(Utils.IsStartsWithOnList(Const.ITEM_PREVIEW_PREFIX_LIST, _imageName) || Utils.IsInOnList(Const.ITEM_PREVIEW_UNIQUE_LIST, _imageName))
		{
			return "preview/android/";
		}
		else
		{
			return "pnj/android/";
		}
	}
	/// <summary>
	/// Chooses the environment by substring tests on the web-service base URL in order: development
	/// first, then pre-production, with anything else treated as production.
	/// </summary>
	public static Utils.PRODCONFIG GetProdConfig()
	{
		if (WSConst.BASE_URL.Contains("dev.mpm"))
		{
			return PRODCONFIG.DEV;
		}
		else
			if (WSConst.BASE_URL.Contains("pp.mpm"))
		{
			return PRODCONFIG.PP;
		}
		else
		{
			return PRODCONFIG.PROD;
		}
	}

	/// <summary>
	/// Because the counts match and every key of dic1 is found in dic2, the key sets are identical.
	/// Values are compared with Equals, so each value in dic1 must be non-null.
	/// </summary>
	public static bool DictionaryEquals<K, V>(Dictionary<K, V> dic1, Dictionary<K, V> dic2)
	{
		if(dic1.Count != dic2.Count)
		{
			return false;
		}
		
		foreach (KeyValuePair<K, V> kvp in dic1)
		{
			V v2;
			
			if(dic2.TryGetValue(kvp.Key, out v2)) 
			{
				V v1 = kvp.Value;
				
				if(!v1.Equals(v2))
				{	
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		
		return true;
	}
}
