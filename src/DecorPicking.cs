/*
 * Lets the player pick and edit outdoor decor objects. Hovering highlights the object under the
 * ray. Releasing on it, outside edition mode, opens the cursor's choice circle. While editing, the
 * held object follows the mouse until a release places, applies or destroys it. The held object is
 * either an OutsideObject being moved or an ObjectPreview whose model is applied to another
 * object. Hover, MouseMoving, ActionReleased and the editedObject setter all share _pickedObject,
 * _oldPickedObject and _editedObject. CanChange refuses a state switch while an object is held,
 * and replace mode highlights the same-type element under the held object.
 */
using UnityEngine;

public class DecorPicking : IPickingState {
	/// <summary>
	/// True while an object is being edited; it is passed to selectObject so the hover highlight
	/// reflects edition.
	/// </summary>
	bool _editionMode;
	OutsideObject _pickedObject;
	OutsideObject _oldPickedObject;
    /// <summary>
    /// The held object, either an OutsideObject or an ObjectPreview; other types are only ever
    /// destroyed or cleared.
    /// </summary>
    MonoBehaviour _editedObject;
    Cursor _cursor;
	bool    _replaceMode;

	/// <summary>
	/// The element highlighted as a replacement target, kept so it can be deselected when another
	/// is found or none is.
	/// </summary>
	OutsideObject _replaceHovered;
	
	/// <summary>
	/// The last occupation position checked by CheckReplaceHighlight, so an unchanged position
	/// skips the scan.
	/// </summary>
	Vector2 _groundPositionHovered;

	//to keep the element on the ground if I've catch it before. 
	Vector2 _decalPosition;

	public DecorPicking() {
		_editionMode = false;
		_pickedObject = null;
		_oldPickedObject = null;
        _editedObject = null;
		_replaceHovered = null;
		_replaceMode = false;
        //ensemble de tous nos curseurs et de leur état.
        _cursor = Cursor.Instance;
	}
	
	
	public Vector3 MouseRayOffset {
		get {
            return Vector3.zero;
        }
	}

	public void OnEnter() {
	}
	

	
	/// <summary>
	/// In a friend's place, hovering never changes the selection.
	/// </summary>
	public void Hover(RaycastHit hit) {

		// Now we want to check if we have hit an a object
		if (Main.Instance.IsFriendPlace)
			return;

		// A hit with no collider or no Rooter counts as empty ground: both picked references are
		// deselected and cleared.
		Rooter rooter = hit.collider == null ? null : hit.collider.gameObject.GetComponent<Rooter>();
		if (rooter == null) {
            if(_oldPickedObject != null) {
				_oldPickedObject.deselectObject();
				_oldPickedObject = null;
			}
			
			if(_pickedObject != null) {
				_pickedObject.deselectObject();
				_pickedObject = null;
			}
			
			_cursor.SetRegularCursor();
            return;
        } else {
			// A root element that is not an OutsideObject gives null, so the old object is
			// deselected and nothing new is selected.
			_pickedObject = rooter.rootElement as OutsideObject;
			
            // While editing, a hit on the held object moves it to the hit point. A hit on anything
            // else also moves it and returns early, so hovered objects are not highlighted during
            // a drag.
            if (_editedObject != null && _pickedObject == _editedObject) {
                (_editedObject as OutsideObject).move(Utils.getGroundPositionFromWorldPosition(hit.point));
			} else if(_editedObject != null && _pickedObject != _editedObject) {
				//!!!tmp!!! temporary replacing object
				if(_editedObject is ObjectPreview) {
	                // The preview is placed in GUI camera space at depth 820, not on the ground.
	                Vector3 vec = GUIManager.Instance.GUICamera.ScreenToWorldPoint(_cursor.GetScreenPosition());
	                Vector3 vec2 = new Vector3(vec.x , vec.y, 820);
	                (_editedObject as ObjectPreview).position = vec2;
                } else {
                    (_editedObject as OutsideObject).move(Utils.getGroundPositionFromWorldPosition(hit.point));
				}
				return;
			}
            
            // Hovering the same object again does not deselect it; only a change of target does.
            if (_oldPickedObject != null && _oldPickedObject != _pickedObject) {
				_oldPickedObject.deselectObject();
			}
			
			_oldPickedObject = _pickedObject;
			
			
			if (_pickedObject != null) {
				_pickedObject.selectObject(_editionMode);
			}
			
            _cursor.SetShakeCursor();

		}
	}

	
	public void NoHover() {
	}

	
	/// <summary>
	/// _editedObject is left untouched, and a held object that is also the hovered one is not
	/// deselected.
	/// </summary>
	public void OnEnd() {
			if(_pickedObject != null && _pickedObject != _editedObject) {
				_pickedObject.deselectObject();
            }
            _pickedObject = null;
			_oldPickedObject = null;
			
			_cursor.SetRegularCursor();
	}

	
	public void ActionPressed(RaycastHit hit) {

	}
	
	
	
	public void ActionHeld(Ray mouseRay) {
	}
	
	
	/// <summary>
	/// SetEditionMode(false) runs after every branch, so any release ends edition mode.
	/// </summary>
	public void ActionReleased(RaycastHit hit) {
        //if the user his pressing the circle, we choose wich one between move and copy
        if (!_cursor.IsCircleShow) {
            if (_editionMode) {
                //lachement d'un objet
                if (_editedObject != null && _editedObject is OutsideObject) {
                    // In replace mode the moved object itself is discarded on release.
                    if (_replaceMode) {
                        DestroyEditedObject();
                    } else {
                        //if the position I choosen is allowed.
                        RaycastHit guiHit;
                        // The object stays where it was dropped only if setEditionMode(false)
                        // accepts the spot and the release was not over the masked GUI layers;
                        // otherwise it is destroyed.
                        if ((_editedObject as OutsideObject).setEditionMode(false) && !RayCastManager.Instance.GetGUIRayCastHit(264192, out guiHit)) {
                            //we put it in back to normal.
                            
                        } else {
                            DestroyEditedObject();
                        }
                    }
                    _editedObject = null;
                }
                //replacing item
                else if (_editedObject is ObjectPreview) {
                    RaycastHit hitItem;
                    // A hit on a game object picks it and applies the preview's model to it. The
                    // preview is then destroyed.
                    if (RayCastManager.Instance.GetGameRayCastHit(RayCastManager.DEFAULT, out hitItem)) {
                        _pickedObject = hitItem.collider.GetComponent<Rooter>().rootElement as OutsideObject;
                        if (_pickedObject != null) {
                            _pickedObject.SetTexture((_editedObject as ObjectPreview).itemModel);
                        }
                    } else {
                        // With no game hit, the model goes to the last picked object. If there is
                        // none, a GUIAddPlane is created at the ground point under the cursor.
                        if (_pickedObject != null) {
                            _pickedObject.SetTexture((_editedObject as ObjectPreview).itemModel);
                        } else {
                            GUIAddPlane guiplane = Main.Instance.parentGameScene.gameObject.AddComponent<GUIAddPlane>();
                            guiplane.SetParameter(Utils.getGroundPositionFromWorldPosition(Camera.main.ScreenPointToRay(_cursor.GetScreenPosition()).origin), (_editedObject as ObjectPreview).itemModel);
                        }
                    }
                    // The preview is destroyed in every case once its model is handed on.
                    DestroyEditedObject();
                }

                _cursor.SetRegularCursor();
            } else if (_pickedObject != null) {
                //passage en mode edition d'un object
                AskCircle();
            }
        }    //the circle is there, we close it if we cliked on the element selected
        else if (_cursor.elemSelected != null && _pickedObject == _cursor.elemSelected) {
            _cursor.CloseChoiceCircle();
        }

        SetEditionMode(false);
    }

    /// <summary>
    /// The held object is moved here only when nothing is hovered; Hover moves it otherwise.
    /// </summary>
    public void MouseMoving(Ray mouseRay) {
        //si je suis en mode edition, que l'object en edition est bien la
        if (_editionMode && _editedObject != null && _pickedObject == null) {

            if (_editedObject is ObjectPreview) {
                Vector3 vec = GUIManager.Instance.GUICamera.ScreenToWorldPoint(_cursor.GetScreenPosition());
                // Here the preview sits at depth 10000, unlike the 820 used in Hover.
                Vector3 vec2 = new Vector3(vec.x, vec.y, 10000);
                (_editedObject as ObjectPreview).position = vec2;
            } else {
                //on definit la position de l'element sur le sol
                Vector2 mousePos = Utils.getGroundPositionFromWorldPosition(mouseRay.origin);
                // This keeps the grab offset. For an object at (5,3) grabbed with the mouse at
                // (4,1), the offset is (1,2); a mouse at (7,7) then moves the object to (8,9).
                mousePos += _decalPosition;
                (_editedObject as OutsideObject).move(mousePos);
            }
        }
    }
	
	/// <summary>
	/// When leaving while the held OutsideObject is still in edition mode, _editionMode takes
	/// setEditionMode(false)'s result, and the held object is released. Main gets the requested
	/// mode in every case.
	/// </summary>
	public void SetEditionMode(bool mode) {
		//we want to leave the edition mode and we have an edited object
		if(!mode && _editedObject != null && _editedObject is OutsideObject && (_editedObject as OutsideObject).editionMode) {
			//we cannot leave it, it should always have been setted before.
			_editionMode = (_editedObject as OutsideObject).setEditionMode(false);
			_editedObject = null;
		} else {
			//we want to enter the edition mode
			if(mode && _pickedObject != null) {
				// Entering edition drops the hover highlight.
				_pickedObject.deselectObject();
			}
			
			if(mode && _editedObject is OutsideObject && _editedObject != null) {
				(_editedObject as OutsideObject).setEditionMode(mode);
			}
			
			_editionMode = mode;
		}
		
		Main.Instance.SetEditionMode(mode);
	}

	public void SecondActionPressed() {
		if(_editionMode && _editedObject != null && _editedObject is OutsideObject) {
			(_editedObject as OutsideObject).rotate();
		}
	}

	public bool CanChange() {
		return ! IsHoldingObject();
	}

	public bool IsHoldingObject() {
		return _editedObject != null;
	}
    public void AskCircle() {
        //on affiche le choice circle
        _cursor.ShowChoiceCircle(_pickedObject);
    }


    /// <summary>
    /// The zoom scales x and y uniformly and keeps z at 1.
    /// </summary>
    public void UpdateZoom(float zoom) {
		if(_editionMode && _editedObject != null && _editedObject is OutsideObject) {
			(_editedObject as OutsideObject).Scale = new Vector3(zoom, zoom, 1);
		}
	}


    public MonoBehaviour editedObject {
		get {
			return _editedObject;
		}
		set {
			// Any previously held object is destroyed before the new one is taken.
			DestroyEditedObject();
			_editedObject = value;


			if(_editedObject is OutsideObject) {
                Vector2 posSouris = Utils.getGroundPositionFromWorldPosition(Main.Instance.mainCamera.ScreenToWorldPoint(_cursor.GetScreenPosition()));
                (_editedObject as EditableObject).setEditionMode(true);

                //the position of the element on the ground
                if ((_editedObject as EditableObject).position != Element.DEFAULT_POS) {
                    // The offset between the object and the mouse lets MouseMoving keep the grab
                    // point. An object still at DEFAULT_POS gets a zero offset and snaps to the
                    // cursor.
                    _decalPosition = (_editedObject as EditableObject).position - posSouris;
                }
                else
                    _decalPosition = Vector2.zero;
            }
		}
	}

	public OutsideObject pickedObject {
		get {
			return _pickedObject;
		}
		set {
			_pickedObject = value;
		}
	}

	public bool ReplaceMode {
		get {
			return _replaceMode;
		}
		set {
			_replaceMode = value;
		}
	}

    /// <summary>
    /// An OutsideObject is removed through DestroyElement(false) and a preview by destroying its
    /// GameObject.
    /// </summary>
    void DestroyEditedObject() {
        if (_editedObject != null) {
            if (_editedObject is OutsideObject) {
                (_editedObject as OutsideObject).DestroyElement(false);
            } else if (_editedObject is ObjectPreview) {
                GameObject.Destroy(_editedObject.gameObject);
            }
            _editedObject = null;
        }
    }

	public void CheckReplaceHighlight() {

		bool isHovered = false;
        if (_replaceMode && _editedObject is ObjectPreview) {
            CheckReplaceForPreview();
            return;
        }

		if(_replaceMode && _editedObject != null) {
			OutsideObject editedOutside = null;
			if(_editedObject is OutsideObject) {
				editedOutside = _editedObject as OutsideObject;
			} else {
				// In replace mode, a held object that is neither a preview nor an OutsideObject is
				// logged and ignored.
				Debug.LogError("Wrong object type.");
				return;
			}

			// An unchanged occupation position keeps the current highlight without rescanning.
			if(_groundPositionHovered == editedOutside.GetOccupationZonePosition()) {
				return;
			}
			_groundPositionHovered = editedOutside.GetOccupationZonePosition();

			// Only elements of the held object's decor type are checked. The first one whose inner
			// positions contain the occupation position becomes the highlighted target.
			foreach(Element elem in Main.Instance.decor.listOutsideElements) {
				if(editedOutside.ElemModel.itemModel.decorType != elem.ElemModel.itemModel.decorType)
					continue;

				foreach(Vector2 vec in (elem as OutsideObject).PositionInsideElement()) {
					if(editedOutside.GetOccupationZonePosition() == vec) {
						//We find an element of the same time under the mouse
						if(_replaceHovered != (elem as OutsideObject)) {
							if(_replaceHovered != null)
								_replaceHovered.deselectObject();
							_replaceHovered = elem as OutsideObject;
							_replaceHovered.selectObject(true);
						}
						return;
					}
				}
			}
		}

		// When no element matched, the previous highlight is cleared.
		if(! isHovered && _replaceHovered != null) {
			_replaceHovered.deselectObject();
			_replaceHovered = null;
		}
	}


    /// <summary>
    /// Only ground elements are tested, by raycasting their first child collider with the game
    /// mouse ray. Each hit replaces the highlight, so the last one in list order wins, and a miss
    /// keeps the previous highlight.
    /// </summary>
    void CheckReplaceForPreview() {
        foreach(Element element in Main.Instance.decor.listOutsideElements) {
			if(element.ElemModel.itemModel.decorType != ItemModel.TYPE_DECOR.ELEMENT_SOL)
				continue;

            Ray ray = RayCastManager.Instance.GameMouseRay;
			RaycastHit raycastHit;
			if(element.GetComponentInChildren<Collider>().Raycast(ray, out raycastHit, 100000.0f)) {

				if(_replaceHovered != null) {
					_replaceHovered.deselectObject();
				}
				_replaceHovered = element as OutsideObject;
				_replaceHovered.selectObject(true);
			}
		}
    }

}
