using UnityEngine;
using System;
using System.Collections.Generic;
using MelviFen.Unity;

/// <summary>
/// A placeable object that may also act as a support: it keeps parallel lists of receiver slots
/// (grid position, visual ground position, transform, occupant id), all indexed alike.
/// </summary>
public class StandardObject : EditableObject {

	protected const float RECEIVER_DIFF_LIMIT = 100f;

	/// <summary>
	/// Kept sorted by GetObjectCapacity; the index into this list is what idPosOnOject and
	/// PutOnSupportLog refer to.
	/// </summary>
	public List<Vector2> _receiverGridPosList;
	protected List<Vector2> _receiverVisualPosList;
	protected List<Transform> _receiverTransformList;
	/// <summary>
	/// Zero means the slot is free; otherwise it holds the id of the element sitting on it.
	/// </summary>
	protected List<uint> _receiverOccupancy;
	protected StandardObject _originObjOn;
	protected UMovieClipLayer _layerPose;
	/// <summary>
	/// Set when rotation mode starts so the zone is rebuilt in LateUpdate, after the frame's own
	/// updates have run.
	/// </summary>
	bool _lateUpdateZone = false;
	
	
	public bool isOnItemInTheScene()
	{
		return _originObjOn != null;
	}
	
	/**
	 * Initialise les attributs de l'objet.
	 */
	public override void SetElement(uint id, ElementModel model, Transform parent, ResParam bundleLoader, params object[] parameters)
	{
		// Clamped to at least 1 so a zero-sized model still gets a non-zero capacity for the
		// receiver lists.
		var width = Math.Max(model.width,1);
		var height = Math.Max(model.height,1);

		_receiverGridPosList = new List<Vector2>((int)(width  * height));
		_receiverTransformList = new List<Transform>((int)(width * height));
		_receiverVisualPosList = new List<Vector2>((int)(width * height));		
		_receiverOccupancy = new List<uint>((int)(width * height));
		
		// The lists are allocated before the base call, which may reach GetObjectCapacity through
		// the graphicObject setter.
		base.SetElement(id, model, parent, bundleLoader,parameters);
	}

	void LateUpdate() {
		if(_lateUpdateZone) {
			UpdateZoneObject();
			_lateUpdateZone = false;
		}
	}

	protected override void OnDestroy ()
	{
		// Objects resting on this one are destroyed before it leaves its own support.
		RemoveAllObjectsOn();
		
		if(_model.isOnAnotherObject && _model.objectThisIsOn != null && !_model.objectThisIsOn._destroyed)
		{
			// The support's z is reset before this object is detached from its receivers.
			_model.objectThisIsOn.ReinitZ();			
			RemoveFromReceiver();			
		}
		
		foreach (StandardObject obj in m_objectToPutOnLoad)
		{
			if(obj != null)
			{
				Destroy(obj.gameObject);
			}
		}
		
		m_objectToPutOnLoad.Clear();

		base.OnDestroy();
	}
	
	/// <summary>
	/// Returns a list of all the remaining empty receiver positions
	/// </summary>
	/// <returns>A list of all the remaining empty receiver positions</returns>
	public List<Vector2> GetEmptyReceiverPosList() 
	{
		// Returns null, not an empty list, when the receiver lists were never set up.
		if(_receiverGridPosList == null || _receiverOccupancy == null) return null;

		List<Vector2> emptyReceiverList = new List<Vector2>(_receiverGridPosList.Count);
		
		int i = 0;
		// Relies on _receiverOccupancy being index-aligned with _receiverGridPosList.
		foreach(uint occup in _receiverOccupancy) {
			if (occup == 0) {
				emptyReceiverList.Add( _receiverGridPosList[i] );
			}
			i++;
		}
		
		return emptyReceiverList;
	}
	
	/// <summary>
	/// Gets a receiver position by its number in ReceiverGridPosList
	/// </summary>
	/// <param name="numPos">The number of the receiver</param>
	/// <returns>The position of the receiver</returns>
	public Vector2 GetReceiverPosition (int numPos)
	{
		// Receivers are rebuilt on every call so the answer matches the support's current
		// orientation and mode.
		GetObjectCapacity();
		
		// An out-of-range index yields Vector2.zero rather than throwing; callers cannot tell this
		// from a real slot at the origin.
		if (numPos < 0 || numPos > _receiverGridPosList.Count-1) return Vector2.zero;
		
		return _receiverGridPosList [numPos];
	}
		
	/// <summary>
	/// Returns the position of the object on main grid using its ReceiverGridPosList data
	/// </summary>
	public Vector2 GetPositionOnGrid () {
		if (IsOnAnotherObject && ElemModel != null && ElemModel.objectThisIsOn != null) {
			Vector2 retVect = ElemModel.objectThisIsOn.GetReceiverPosition(ElemModel.idPosOnOject);
			
			return retVect;
		}
		return position;
	}
		
	/// <summary>
	/// gets the UMovieClipBase layer pose of the element
	/// </summary>	
	UMovieClipBase GetLayerPose() {
		_layerPose = _movieClip.FindVisibleByName("layer_pose") as UMovieClipLayer;
		
		if (_layerPose == null) {
			// Falls back to layer_pose_h1 through layer_pose_h4; the trailing digit is later read
			// as the pose height.
			for (int i = 1; i < 5; i++) {
				_layerPose = _movieClip.FindVisibleByName("layer_pose_h" + i) as UMovieClipLayer;
				if (_layerPose != null) { break; }
			}
		}
		
		return _layerPose;
	}
	
	/// <summary>
	/// Gets the object's capacity (receivers) when it's in the scene
	/// </summary>
	private void GetObjectCapacity () {
		// All four receiver lists are cleared and refilled together so their indices stay aligned.
		_receiverGridPosList.Clear();
		_receiverOccupancy.Clear();
		_receiverTransformList.Clear();
		_receiverVisualPosList.Clear();
		
		if (_model.itemModel.canSupport && _movieClip != null && Main.Instance != null) {
			UMovieClipBase layerPose = GetLayerPose();
			if (layerPose == null ) { return; }
			
			int height = 2;
			Vector2 gridPosition, vectGround;
			// Height comes from the last character of the layer name; for plain "layer_pose" the
			// parse fails and 2 is used.
			bool heightInstance = int.TryParse(layerPose.name[layerPose.name.Length-1].ToString(), out height);
			if (!heightInstance) height = 2;
			
			Transform child = layerPose.transform;
			foreach (Transform item in child) {
				if (item.gameObject.activeSelf) {
					Vector3 lastPosInGrid = item.transform.position;
					
					if(m_editionMode)
						lastPosInGrid = Main.Instance.mainCamera.ScreenToWorldPoint(GUIManager.Instance.GUICamera.WorldToScreenPoint(lastPosInGrid)) - ELEVATION_EDITION;
					
					vectGround = Utils.getGroundPositionFromWorldPosition(lastPosInGrid);
					// Drops the point by 43.5 units per height level, giving the grid cell under
					// the slot; for example height 3 lowers it by 130.5.
					lastPosInGrid.y -= height * 43.5f;
					gridPosition = Utils.getGroundPositionFromWorldPosition(lastPosInGrid);
					
					// Duplicate grid cells are skipped, so two pose children on the same cell
					// produce one receiver.
					if (!_receiverGridPosList.Contains(gridPosition)) {
						int insertAt = _receiverGridPosList.Count;
						for (int i = 0; i < _receiverGridPosList.Count; i++) {
							// Sorted insert: the new cell goes before the first entry with a
							// smaller x or y, otherwise at the end.
							if (gridPosition.x < _receiverGridPosList[i].x || gridPosition.y < _receiverGridPosList[i].y) {
								insertAt = i;
								break;
							}
						}
						
						_receiverVisualPosList.Insert(insertAt, vectGround);
						_receiverGridPosList.Insert(insertAt, gridPosition);
						_receiverTransformList.Insert(insertAt, item.gameObject.transform);
						_receiverOccupancy.Insert(insertAt, 0);
					}
				}
			}
			// Occupancy was just reset to zero, so objects already on this support re-mark their
			// slots, then get their draw order.
			ReinitOccupZoneOn();
			OrderObjectOn();
		}
	}
		
	/**
	 * Fonction responsable du passage d'un objet en mode jeu.
	 * Place l'objet sur le layer elements, le parente au game scene, checke les zones des objets qui 
	 * sont déposé sur l'objet
	 * remonte sur le parent le message pour ajouter l'élément à la liste elementOnScene
	 */
	protected override void SwitchToGameScene (Vector2 positionGrid)
	{
		// Layer 9 is the game-scene layer, set on the whole hierarchy.
		_layer = 9;		
		Utils.SetLayerRecursively(gameObject, _layer);

		transform.parent = Main.Instance.parentGameScene;		
		position = positionGrid;
		Scale = Vector3.one;
		if (graphicObject != null) graphicObject.transform.localPosition = Vector3.zero;
		
		// Receivers are recomputed after the object is reparented and positioned, since they are
		// read from world positions.
		GetObjectCapacity();
		
		SendMessageUpwards("AddElement",this,SendMessageOptions.DontRequireReceiver);
	}
	
	public override bool setEditionMode(bool p_editionMode)
	{
		bool hasModeChanged = false;		
		base.setEditionMode(p_editionMode);
		
		// Entering edit mode stores the origin position, state, support and the orientations of
		// carried objects so ReinitOldPosition can restore them.
		if (p_editionMode && !editionMode) 
		{
			_originPos = _model.position;
			_originState = _movieClip != null ? _movieClip.CurrentStateName : string.Empty;
			_originStateListOn = new List<string>();
			
			if (IsOnAnotherObject) 
			{
				_originObjOn = _model.objectThisIsOn;
			} 
			else 
			{
				_originObjOn = null;
			}
			
			foreach(StandardObject obj in _model.listObjectOnThisObject) 
			{
				_originStateListOn.Add(obj.Orientation);
			}
					
			// An object rotated while on a support is not lifted, so it stays on its receiver.
			if (!_rotationMode || (_rotationMode && !IsOnAnotherObject))
			{
				transform.Translate(ELEVATION_EDITION);
			}
			_currentZonePosition = _originPos;			
			CreateOccupancyZone();
			m_editionMode = p_editionMode;
			
			_rotationMode = false;
			hasModeChanged = true;

			SwitchToGUIScene();

			// The object is moved to follow the cursor in GUI space, keeping its previous z.
			Vector3 tmpV3 = GUIManager.Instance.GUICamera.ScreenToWorldPoint( Main.Instance.cursor.GetScreenPosition());
			tmpV3.z = worldPosition.z;

			_posZ = tmpV3.z;
			worldPosition = tmpV3;
		} 
		else if (!p_editionMode && editionMode) 
		{
			// Leaving edit mode only commits the move when the target zone is free; otherwise the
			// old placement is restored.
			bool zoneIsFree = checkEditionZone(_currentZonePosition);			
			if (zoneIsFree) 
			{
				if(_currentZonePosition != _model.position)
				{
					_model.position = _currentZonePosition;
				}				

				if (!_rotationMode || (_rotationMode && !IsOnAnotherObject))
				{
					transform.Translate(-ELEVATION_EDITION);
				}
				
				transform.position = new Vector3(transform.position.x, transform.position.y, _posZ);
				DestroyOccupancyZone();
				m_editionMode = p_editionMode;				
				SwitchToGameScene(_model.position);
				hasModeChanged = true;
				
				_originPos = Element.DEFAULT_POS;
				_originState = _model.GetOrientation();
				_originObjOn = null;
				_originStateListOn.Clear();
				_originStateListOn = null;

				// Items of type 101 are never logged to the server.
				if(itemModel.itemTypeId != (uint)ItemModel.ItemType.ROOM)
				{
					if (!_model.yetToBuy) 
					{
						ActionLoggerManager.instance.AddAction(new PutOnFloorLog(_model, new Vector2(_model.position.x, _model.position.y), Orientation));	
						// Carried objects are logged again because their support moved with them.
						foreach(StandardObject obj in _model.listObjectOnThisObject) {
							ActionLoggerManager.instance.AddAction(new PutOnSupportLog(obj.ElemModel, id, obj.ElemModel.idPosOnOject));
						}
					}
				}
			} 
			else 
			{
				hasModeChanged = ReinitOldPosition();
			}			
		}
	
		return hasModeChanged;
	}
	
	private bool ReinitOldPosition()
	{
		bool retValue = false;
		
		// Items in the player's FurnituresCave are not restored; the call reports no change.
		if (Main.Instance.Player.FurnituresCave.Contains(ElemModel)) 
		{
			return false;
		}
		
		if (_originPos != Element.DEFAULT_POS && !_model.undefinedLocation) 
		{		
			m_editionMode = false;	
			
			// An object that came from a support is put back on it, which restores its receivers
			// and occupancy.
			if(_originObjOn != null) 
			{
				Orientation = _originState;
				position = _originPos;
				
				_currentZonePosition = _originPos;
				_originObjOn.PutOn(this,true);
			}
			else
			{
				transform.Translate(-ELEVATION_EDITION);
				transform.position = new Vector3(transform.position.x, transform.position.y, _posZ);
				DestroyOccupancyZone();
				
				// replacement des states des objets sur cet objet
				Orientation = _originState;
				int objectStateInc = 0;
				foreach(StandardObject obj in _model.listObjectOnThisObject) {
					// Relies on the carried list being in the same order as when
					// _originStateListOn was filled.
					obj.Orientation = _originStateListOn[objectStateInc++];
				}
				
				SwitchToGameScene(_originPos);					
			}
			
			Scale = Vector3.one;
			graphicObject.transform.localPosition = Vector3.zero;			
			retValue = true;
		}
		
		return retValue;
	}
		
	/**
	 * permet d'orienter un objet
	 */ 
	public override void rotate()
	{
		if(_movieClip != null)
		{
			// Carried objects are rotated before the receivers are rebuilt, so ReinitOccupZoneOn
			// sees their new orientation.
			base.rotate();
			RotateAllObjectOn();
			GetObjectCapacity();
		}
	}
	
	public override void UpdateZoneObject()
	{
		if (m_editionMode || _rotationMode) 
		{
			DestroyOccupancyZone();
			CreateOccupancyZone();
			if (_rotationMode && _originObjOn != null) 
			{
				// If _originPos is no longer a receiver, IndexOf gives -1 and the index into the
				// visual list is out of range.
				CheckReceiverZone(_originObjOn, _originObjOn._receiverGridPosList.IndexOf(_originPos));
			} 
			else 
			{
				checkEditionZone(_currentZonePosition);
			}
		
		}
		ResetInteractionPoints();
		// Toggled off then on so the highlight is reapplied to the rebuilt visuals.
		highlight = false;
		highlight = true;
		ShowLayer(_layerFlashVisible);
	}
			
	public void SetRotationMode(bool rotation)
	{
		if (rotation && !_rotationMode) 
		{			
			bool wasOnAnotherObj = IsOnAnotherObject;
			
			_originPos = position;
			_originState = _movieClip != null ? _movieClip.CurrentStateName : string.Empty;
			if (IsOnAnotherObject) 
			{
				_originObjOn = _model.objectThisIsOn;
			} 
			else 
			{
				_originObjOn = null;
			}	
			
			_originStateListOn = new List<string> ();
			foreach(StandardObject obj in _model.listObjectOnThisObject) 
			{
				_originStateListOn.Add(obj.Orientation);
			}
			
			_currentZonePosition = _originPos;			
			CreateOccupancyZone();
			
			// While rotating, the object is taken out of the scene's element list; it is added
			// back when the rotation is committed.
			SendMessageUpwards("RemoveElement", this, SendMessageOptions.DontRequireReceiver);
			_lateUpdateZone = true;

			if (!m_editionMode && !wasOnAnotherObj) 
			{
				transform.Translate(ELEVATION_EDITION);
			}
		} 
		else if (!rotation && _rotationMode) 
		{
			if (_originObjOn != null) 
			{
				// Putting it back on its support failed, so the pre-rotation placement is restored
				// instead.
				if(!_originObjOn.PutOn(this, true)) 
				{
					ReinitOldPosition();
				}
			} 
			else if (checkEditionZone(_currentZonePosition)) 
			{
				DestroyOccupancyZone();
				
				if (!m_editionMode && !IsOnAnotherObject) 
				{
					transform.Translate(-ELEVATION_EDITION);
				}
				
				graphicObject.transform.localPosition = Vector3.zero;
				Scale = Vector3.one;			
				
				GetObjectCapacity();
				SendMessageUpwards("AddElement", this, SendMessageOptions.DontRequireReceiver);
				
				ActionLoggerManager.instance.AddAction(new PutOnFloorLog (_model, new Vector2(_model.position.x, _model.position.y), Orientation));
				
				foreach(StandardObject obj in _model.listObjectOnThisObject) {
					ActionLoggerManager.instance.AddAction(new PutOnSupportLog (obj.ElemModel, id, obj.ElemModel.idPosOnOject));
				}
			}
			else
			{
				ReinitOldPosition();
			}
			
			deselectObject();			
		}		
		
		_rotationMode = rotation;
	}
	
	public void MoveOn(StandardObject objToMoveOn, Vector3 hitPoint)
	{		
		float minDist = float.MaxValue;	
		List<Vector2> listGrids = objToMoveOn._receiverGridPosList;		
		List<Vector2> listVisuals = objToMoveOn._receiverVisualPosList;
		
		Vector2 closestPos = new Vector2(float.MaxValue,float.MaxValue);
		Vector2 hitPos = Utils.getGroundPositionFromWorldPosition(hitPoint);
		int closestIndex = 0;
		int currentLimit = 0;
		
		//calcul de la position la plus proche du point d'impact
		foreach(Vector2 receiver in listVisuals) 
		{
			if(minDist > Vector2.Distance(receiver,hitPos)) 
			{
				closestPos = receiver;
				minDist = Vector2.Distance(receiver,hitPos);
				closestIndex = currentLimit;
			}
				
			currentLimit ++;
		}
			
		//pour les zones
		if(m_initialized)
			CheckReceiverZone(objToMoveOn,closestIndex);
		
		position = listGrids[closestIndex];
			
		Vector3 worldPosInitial = Utils.getWorldPositionFromQuarter(closestPos);
		Vector3 screenPos = Main.Instance.mainCamera.WorldToScreenPoint(worldPosInitial);
		Vector3 guiPos = GUIManager.Instance.GUICamera.ScreenToWorldPoint(screenPos);

		// renderQueue is saved and restored around setting worldPosition.
		float z_pos = renderQueue;
		worldPosition = guiPos;
		renderQueue = z_pos;

		var lp = transform.localPosition;
		// Fixed local depth keeps the dragged object in front on the GUI layer.
		lp.z = 820f;
		transform.localPosition = lp;

		ResetInteractionPoints();
	}
	
	/// <summary>
	/// Checks if receiver array can accepts an object
	/// </summary>
	/// <param name="position">An array containing grid positions covered by the object</param>
	/// <param name="width">Width of the object</param>
	/// <param name="height">Height of the object</param>
	/// <returns>True if receiver array can accepts an object</returns>
	public bool CanAcceptObj (Vector2 position, uint width, uint height, ItemModel item)
	{
		bool retValue = false;
		
		if (_model.itemModel.canSupport && item != null && item.posableOnSupport) 
		{
			retValue = true;			

			// Type 34 items skip the occupancy check, so they can share already occupied slots.
			bool zoneCarpetCase = item.itemTypeId == 34;
			
			// Every cell of the width by height footprint, counted from the anchor, must be a
			// receiver on this support.
			for (int i = 0; i < width; i++) 
			{
				for (int j = 0; j < height; j++) 
				{
					Vector2 currentPos = position + new Vector2(i, j);

					//L'élément posé a des receivers sortants de l'objet support 
					//on return un false directement
					if (!_receiverGridPosList.Contains(currentPos))
					{
						return false;
					}
					
					uint currentOccup = _receiverOccupancy[_receiverGridPosList.IndexOf(currentPos)];
					
					if (currentOccup != 0 && !zoneCarpetCase) 
					{
						return false;
					}
				}
			}
		}
		
		return retValue;
	}

	public void PutOnLoad(StandardObject objToPutOn)
	{
		if(_movieClip != null) 
		{		
			GetObjectCapacity();
			// idPosOnOject must be a valid index after GetObjectCapacity, otherwise this throws.
			objToPutOn.position = _receiverGridPosList [objToPutOn.ElemModel.idPosOnOject];

			if(!PutOn(objToPutOn,false))
			{				
				Debug.LogError("Error, instance id "+objToPutOn.id + " unable to put on "+ id);
				Destroy(objToPutOn);
			}
		} 
		else 
			m_objectToPutOnLoad.Add(objToPutOn);
	}	

	#region public methods
	
	public bool PutOn (StandardObject objToPutOnThisOne, bool sendServer = true)
	{	
		bool retValue = false;
		// Uses the position already written to the object as the anchor receiver.
		bool canPutOn = CanAcceptObj(objToPutOnThisOne.position,objToPutOnThisOne.width,objToPutOnThisOne.height,objToPutOnThisOne.itemModel);
		
		if (canPutOn) 
		{			
			objToPutOnThisOne.IsOnAnotherObject = true;		
			objToPutOnThisOne.SwitchToGameScene(objToPutOnThisOne.ElemModel.position);
			
			int receiverPos = _receiverGridPosList.IndexOf(objToPutOnThisOne.position);

			// The idpos < 0 when we delete a carpet model when there is nothing on top
			if(receiverPos < 0)
			{
				receiverPos = 0;
			}

			objToPutOnThisOne.transform.position = _receiverTransformList[receiverPos].position;
			objToPutOnThisOne.transform.parent = transform;
			objToPutOnThisOne.transform.localScale = Vector3.one;
			objToPutOnThisOne.m_editionMode = false;			
			objToPutOnThisOne.ElemModel.idPosOnOject = receiverPos;

			//reinit à la position de départ
			objToPutOnThisOne._originPos = Element.DEFAULT_POS;			
			objToPutOnThisOne._originState = _movieClip != null ? _movieClip.CurrentStateName : string.Empty;
			objToPutOnThisOne._originObjOn = null;
			objToPutOnThisOne.DestroyOccupancyZone();
			
			if(!_model.listObjectOnThisObject.Contains(objToPutOnThisOne)) 
			{
				_model.listObjectOnThisObject.Add(objToPutOnThisOne);
			}

			// Type 34 items leave occupancy unchanged, matching the check in CanAcceptObj.
			if(objToPutOnThisOne.itemModel == null || objToPutOnThisOne.itemModel.itemTypeId != 34)
			{
				//La zone du receiver ciblé, on update l'occupancy
				for (int i = 0; i < objToPutOnThisOne.width; i++) 
				{
					for (int j = 0; j < objToPutOnThisOne.height; j++) 
					{
						int receiverInc = _receiverGridPosList.IndexOf(_receiverGridPosList [receiverPos] + new Vector2(i, j));
						// Every footprint cell exists, because CanAcceptObj already checked them.
						_receiverOccupancy [receiverInc] = objToPutOnThisOne.ElemModel.id;
					}
				}			
			}		

			objToPutOnThisOne.ElemModel.objectThisIsOn = this;
			objToPutOnThisOne.ElemModel.idObjectThisIsOn = _model.id;
			objToPutOnThisOne.ElemModel.roomId = roomId;
			objToPutOnThisOne.ResetInteractionPoints();

			renderQueue = _renderQueue;
			
			// For type 101 supports, nothing is logged and false is returned even though the
			// object was placed.
			if(itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM) 
			{
				return retValue;
			}
			
			if(sendServer && !objToPutOnThisOne.ElemModel.yetToBuy) {					
				ActionLoggerManager.instance.AddAction(new PutOnSupportLog (objToPutOnThisOne.ElemModel, ElemModel.id, receiverPos));
			}
						
			retValue = true;
		} 
		else if(objToPutOnThisOne.editionMode)
		{
			// A failed drop restores the old place only if the object actually moved or changed
			// support.
			if(objToPutOnThisOne._originPos != objToPutOnThisOne.position || objToPutOnThisOne._originObjOn != this)
			{
				retValue = objToPutOnThisOne.ReinitOldPosition();
			}			
		}

		return retValue;
	}	

	#endregion
	#region private methods

	private void RotateAllObjectOn () 
	{
		if (_movieClip == null || _movieClip.NbStates <= 1 || _model.listObjectOnThisObject.Count <= 0) {
			return;
		}
		
		string[] states = new string[_movieClip.NbStates];
		for (int x = 0; x < states.Length; x++) {
			// State names hold a ":" followed by extra text; only the part before it is kept.
			states[x] = _movieClip.states[x].Substring(0, _movieClip.states[x].IndexOf(":"));
		}
		
		foreach(StandardObject obj in _model.listObjectOnThisObject) {
			// A carried object with a different state count gets its orientation from this
			// mapping; one with the same count just rotates with the support.
			if (obj._movieClip.NbStates != _movieClip.NbStates) {
				switch(obj.Orientation) {
					case "front1":
						if (Orientation == "front1") {
							obj.Orientation = "front2";
						} else if (Orientation == "front2") {
							obj.Orientation = "back2";
						}
					break;
					case "front2":
						if (Orientation == "front1") {
							obj.Orientation = "back1";
						} else if (Orientation == "front2") {
							obj.Orientation = "front1";
						}					
					break;
					case "back1":
						if (Orientation == "front1") {
							obj.Orientation = "back2";
						} else if (Orientation == "front2") {
							obj.Orientation = "front2";
						}					
					break;
					case "back2":
						if (Orientation == "front1") {
							obj.Orientation = "front1";
						} else if (Orientation == "front2") {
							obj.Orientation = "back1";
						}					
					break;						
				}
			} else {
				obj.rotate();
			}
		}		
	}	
	
	/// <summary>
	/// Reinitializes the occupying zone, only called by the owning object when it needs to re-locate it's receivers
	/// </summary>
	public void ReinitOccupZoneOn () {
		int idpos;
		foreach (StandardObject obj in _model.listObjectOnThisObject) {
			idpos = obj.ElemModel.idPosOnOject;
			
			// Indices that are negative or beyond the rebuilt list are skipped, leaving the object
			// unplaced.
			if (idpos > -1 && idpos < _receiverGridPosList.Count) {
				obj.ResetInteractionPoints();
				obj.position = _receiverGridPosList[idpos];
				obj.worldPosition = _receiverTransformList[idpos].position;
				obj.roomId = roomId;
				
				//Occupation receiver courant
				for (int i = 0; i < obj.width; i++) 
				{
					for (int j = 0; j < obj.height; j++) 
					{
						int indno = _receiverGridPosList.IndexOf(_receiverGridPosList[idpos]+new Vector2(i,j));
						
						//Item de carpet toujours tout à gauche donc pas de soucis d'index je crois
						if(indno > -1 && indno < _receiverOccupancy.Count)
							_receiverOccupancy[indno] = obj.id;
					}
				}				
			}
		}
	}
	
	/// <summary>
	/// Order the list of objects placed on the object pane that contains this class, then set its z position
	/// </summary>	
	private void OrderObjectOn () 
	{
		// Sorted by slot index; on the same slot, a type 34 item goes before the other object.
		_model.listObjectOnThisObject.Sort(delegate (StandardObject x, StandardObject y) {
			// In case both element are located at the same place
			if(x.ElemModel.idPosOnOject == y.ElemModel.idPosOnOject)
			{
				if(x.itemModel.itemTypeId == 34)
				{
					return x.ElemModel.idPosOnOject + 1 - y.ElemModel.idPosOnOject;
				}
				else
				{
					if(y.itemModel.itemTypeId == 34)
					{
						return x.ElemModel.idPosOnOject - (y.ElemModel.idPosOnOject + 1);
					}
				}
			}
			
			return x.ElemModel.idPosOnOject - y.ElemModel.idPosOnOject;
		});

		// Carried objects are drawn just below this object, one step lower each in list order.
		float inc = _renderQueue - 1f;
		foreach(Element element in _model.listObjectOnThisObject) 
		{
			element.renderQueue = inc;
			--inc;
		}
	}
	
	/// <summary>
	/// Checks if placing the object can be made elsewhere than where the cursor currently is.
	/// It's called when the hitting point point to a wrong position, but we must compare the
	/// object and the receiver to see if they can possibly match somewhere other than the receiver
	/// pointed by indexObj.
	/// </summary>
	/// <param name="theoricReceiverObj">The potential object that will be put on the receiver object pointed by the cursor.</param>
	/// <param name="indexObj">The index of the receiver object currently pointed by the cursor.</param>
	/// <returns>True if the object can be placed, false otherwise.</returns>
	public bool CheckReceiverZone (StandardObject theoricReceiverObj, int indexObj) 
	{
			
		// Builds the edition zone around the pointed receiver; every footprint cell must map onto
		// a free receiver of that support.
		ComputeZone(theoricReceiverObj._receiverVisualPosList[indexObj]);	
		bool retValue = true;		
		uint receiverOccup = uint.MaxValue;		
		bool isWrongPosition = false;
		
		Quarter currentQuarter = null;		
		for (int i = 0; i < width; i++) 
		{
			for (int j = 0; j < height; j++) 
			{
				KeyValuePair<GameObject, Vector2> editionZone = _editionZone [i, j];
				currentQuarter = null;
				if (editionZone.Key == null) continue;

				//Si l'objet potentiellement en dessous contient le test position shadow,
				//on recupere son occupancy pour ce receiver
				int theoReceiverInd = theoricReceiverObj._receiverVisualPosList.IndexOf(editionZone.Value);
				// Cells with no matching receiver or an occupied one are shown as wrong and make
				// the check fail.
				if (theoReceiverInd < 0 || theoricReceiverObj._receiverOccupancy[theoReceiverInd] != 0) 
				{
					//La position ne correspond pas 
					editionZone.Key.renderer.material.color = Const.WRONG_ZONE_COLOR;
					retValue = false;
				} 
				else 
				{
					editionZone.Key.renderer.material.color = Const.SUPERPOSITION_ZONE_COLOR;
				}
			}
		}
		
		return retValue;
	}
	
	public StandardObject objectThisIsOn
	{
		get
		{
			return _model.objectThisIsOn;
		}
		set
		{
			_model.objectThisIsOn = value;
			// Throws on null; RemoveFromReceiver clears the model fields directly instead.
			_model.idObjectThisIsOn = value.ElemModel.id;
		}
	}

	public void RemoveFromReceiver() 
	{		
		// The support frees the slots before idPosOnOject is reset, since it reads that index.
		_model.objectThisIsOn.RemoveObjectOn(this);		
		_model.idPosOnOject = -1;
		IsOnAnotherObject = false;
		_model.objectThisIsOn = null;
		_model.idObjectThisIsOn = 0;
	}
	
	public void RemoveAllObjectsOn (bool _relocateObjects = false) 
	{
		if(_model.listObjectOnThisObject != null)
		{
			// Copie shallow pour éviter la boucle infinie entre RemoveObjectOn et DestroyElement
			List<StandardObject> listOnCopy = new List<StandardObject>(_model.listObjectOnThisObject);

			foreach(StandardObject obj in listOnCopy) {
				if (!obj.isBeingDestroyed) {
					RemoveObjectOn(obj);
					obj.DestroyElement(false);				
					if (_relocateObjects) Main.Instance.AddElemModelToLocate(obj.ElemModel);
				}
			}
		}
	}
	
	public void RemoveObjectOn(StandardObject onObject)
	{
		if(_model.listObjectOnThisObject.Remove(onObject))
		{
			//On libère les receivers occupés par l'objet
			if(!(onObject is DisasterObject))
			{	
				// The slot is freed only while the index is in range; this guards against a
				// shrunken receiver list.
				if(_receiverGridPosList.Count > onObject.ElemModel.idPosOnOject)
				{
					Vector2 onReceiver = _receiverGridPosList[onObject.ElemModel.idPosOnOject];
					
					for(int i = 0 ; i < onObject.width; i++)
					{
						for(int j = 0; j < onObject.height; j++)
						{
							int indno = _receiverGridPosList.IndexOf(onReceiver+ new Vector2(i,j));
							//Item de carpet toujours tout à gauche donc pas de soucis d'index je crois
							if(indno > -1 && indno < _receiverOccupancy.Count)
								_receiverOccupancy[indno] = 0;
						}
					}
				}
				ReinitZ();
			}
		}
	}
	
	#endregion

	#region AccessorsMutators (Accesseurs Mutateurs)
		
	/// <summary>
	/// Gets a value indicating whether this instance can contain other objects.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance can support; otherwise, <c>false</c>.
	/// </value>
	public bool CanSupport {
		get {
			// False until receivers are built, even for items that can support.
			return _model.itemModel.canSupport && _receiverGridPosList.Count > 0;
		}
	}
		
	/// <summary>
	/// Accesseur en lecture seul du _layerPose
	/// </summary>
	public UMovieClipLayer LayerPose {
		get {
			return _layerPose;
		}
	}

	/// <summary>
	/// Objet graphique
	/// </summary>
	public override GameObject graphicObject {
		get {
			return base.graphicObject;
		}
		set {
			base.graphicObject = value;
			// A new graphic provides the pose layer, so receivers are rebuilt and queued objects
			// are then put on.
			GetObjectCapacity();
			
			foreach (StandardObject std in m_objectToPutOnLoad)
			{
				PutOnLoad(std);
			}
			m_objectToPutOnLoad.Clear();
		}
	}
	
	/// <summary>
	/// Scale de l'objet
	/// </summary>
	public override Vector3 Scale {
		set {
			// Objects on a support always keep unit scale.
			if (IsOnAnotherObject) {
				transform.localScale = Vector3.one;
			} else {			
				transform.localScale = value;
			}
		}	
	}
	
	/// <summary>
	/// Position sur la grille 1 m² 
	/// </summary>
	public override Vector2 position {
		get {
			return base.position;
		}
		set {
			// On a support only the model is updated; base.position is bypassed.
			if (IsOnAnotherObject) {
				_model.position = value;
			} else {					
				base.position = value;
			}
		}	
	}
	
	/// <summary>
	/// Accesseur en écriture du renderQueue 
	/// </summary>
	public override float renderQueue {
		get {
			return _renderQueue;
		}
		set {
			base.renderQueue = value;
			// A change of this object's depth is passed on to the objects it carries.
			OrderObjectOn();
		}
	}
	
	#endregion
}
