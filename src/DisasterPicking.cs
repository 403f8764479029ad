using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picking state for disasters: pressing or holding cuts down the debris that DisasterCollided last
/// gathered, and updates the cursor's particle state.
/// </summary>
public class DisasterPicking : IPickingState {
	// Constructor
	public DisasterPicking() {}



	//Members
	static private List<DisasterObject> m_disasterObjectList = new List<DisasterObject>();
    private bool m_isCutDownOnHeld = false;

	// Properties;
	public Vector3 MouseRayOffset {
		get {
			return Vector3.zero;
		}
	}

	// Methods
	public void Hover(RaycastHit hit) {
	}

	public void NoHover() {
	}

	public void OnEnter() {
        m_isCutDownOnHeld = false;
        // The disaster cursor is set only when no other state has locked the animation. It is
        // locked afterwards so that later states keep it.
        if (!Main.Instance.cursor.isAnimStateLocked()) {
			Main.Instance.cursor.SetFixDisaster(DisasterManager.instance.currentDisaster.model.disasterType, false, true);
		}
		Main.Instance.cursor.LockAnimState(true);
	}

	public void OnEnd() {
        m_isCutDownOnHeld = false;
        Main.Instance.cursor.LockAnimState(false);
	}

	public void ActionReleased(RaycastHit hit) {
		//Manage particule system
		Main.Instance.cursor.SetFixDisaster(DisasterManager.instance.currentDisaster.model.disasterType, false, true);
        m_isCutDownOnHeld = false;
	}

	public void ActionPressed(RaycastHit hit) {
		ManageCutDown(true);
		// Manage Particule System
		if (DisasterManager.instance.currentDisaster.model.m_cutDownOnPressed) {
			Main.Instance.cursor.SetFixDisaster(DisasterManager.instance.currentDisaster.model.disasterType, true, false);
		}
	}

	public void ActionHeld(Ray mouseRay) {
		ManageCutDown(false);

		// Manage Particule System
		if (DisasterManager.instance.currentDisaster.model.m_cutDownOnPressed) {
			Main.Instance.cursor.SetFixDisaster(DisasterManager.instance.currentDisaster.model.disasterType, false, false);
		}
		else {
			Main.Instance.cursor.SetFixDisaster(DisasterManager.instance.currentDisaster.model.disasterType, true, true);
		}
	}

    /// <summary>
    /// Cuts every gathered object. _isOnPressed is true for the press and false for each held
    /// frame, and m_isCutDownOnHeld records a held cut.
    /// </summary>
    public void ManageCutDown(bool _isOnPressed) {
        List<DisasterObject> _disasterObjectList = GetDisasterObjectList();
        // We want to cut these objects
        if (_disasterObjectList != null && _disasterObjectList.Count > 0) {
            m_isCutDownOnHeld = !_isOnPressed;
            Log.Print("DISASTER CutDown: " + _disasterObjectList.Count, 2048);

            foreach (DisasterObject disaster in _disasterObjectList) {
                disaster.CutDown(_isOnPressed);
            }
        }
    }

	public void MouseMoving(Ray mouseRay) {
	}
	
	public void SetEditionMode(bool editMode) {
	}

	public void SecondActionPressed() {}

	public bool CanChange() {
		return true;
	}

	public bool IsHoldingObject() {
		// Always true while active, which reports an object as held for as long as this state
		// lasts.
		return true;
	}

	public void AskCircle() {}

	public void UpdateZoom(float zoom) {
	}

    /// <summary>
    /// Matches by id rather than by reference and removes only the first match.
    /// </summary>
    public static void RemoveDisasterObject(DisasterObject disasterObject) {
        if (m_disasterObjectList != null && disasterObject != null) {
            for(int i=0; i < m_disasterObjectList.Count; i++) {
                DisasterObject disasterElem = m_disasterObjectList[i];
                if (disasterElem!=null && disasterElem.id == disasterObject.id) {
                    m_disasterObjectList.RemoveAt(i);
                    break;
                }
            }
        }
    }
	// Manage the disasters
	static public List<DisasterObject> GetDisasterObjectList() {
        return m_disasterObjectList;
	}

	static public DisasterObject GetDisasterObject() {
		DisasterObject disasterObject = null;
		if (m_disasterObjectList != null && m_disasterObjectList.Count > 0) {
			// Random.Range with int bounds excludes the maximum, so the index is always valid.
			int id = Random.Range(0, m_disasterObjectList.Count);
			disasterObject = m_disasterObjectList[id];
		}
		return disasterObject;
	}

	/// <summary>
	/// Gathers the disaster objects under the ray, beneath the elements it hits, and on every tile
	/// within CutDownRadius of the ground hit. It keeps at most CutDownCountMax of them in the
	/// shared list and returns whether any were kept.
	/// </summary>
	static public bool DisasterCollided(Ray mouseRay) {
        int cutDownCountMax = DisasterManager.instance.CutDownCountMax;
		// Initialize the disasterObject List
		List<DisasterObject> disasterObjectList = new List<DisasterObject>();

		// Add stuff into the disasterObjectList
		if (DisasterManager.IsInit() && DisasterManager.instance.isDisaster) {

			// We take a look at the element directly hit by the cursor
			RaycastHit hitElemInfo;
			if (RayCastManager.Instance.GetGameRayCastHit(RayCastManager.DEFAULT, out hitElemInfo)) {

				List<RaycastHit> lHitList;
				RaycastHit[] hits = Physics.RaycastAll(mouseRay, 110000f, RayCastManager.DEFAULT);
				int nbHits = hits.Length;

				if (nbHits > 0) {
					RaycastHit guiHit;
					bool bGUIHit = RayCastManager.Instance.GetGUIRayCastHit(256, out guiHit);

					// We receive in guiHit, we are in BUILD mode, it is a toolbox hit?
					Tile targetedTile = null;
					if (bGUIHit) {
						targetedTile = Main.Instance.getTileFromWorldPosition(guiHit.point);
					}

					lHitList = new List<RaycastHit>();
					for (int i = 0; i < nbHits; i++) {
						Rooter rooter = hits[i].collider.GetComponent<Rooter>();
						if (rooter != null && rooter.rootElement != null) {
							//The disaster object has to be checked
							if (rooter.rootElement is OutsideObject || rooter.rootElement is StandardObject
								|| rooter.rootElement is ContainerObject || rooter.rootElement.GetType() == typeof(WallObject)) {
								//We take az account the hit only if we dont build, or the picking item leads to a 1 form size object
								if (!bGUIHit || rooter.rootElement.ElemModel.idPosOnOject != -1) {
									//The hit is valid
									lHitList.Add(hits[i]);
								}
								//Actualy, in the current version of the tool, the toolbox has a unic form, therefor, the hit is done by estimation of the dimensions of the item
								//and this algo is done in the parent class
								else if (targetedTile.position.x < rooter.rootElement.position.x + rooter.rootElement.width) {
									if (targetedTile.position.y < rooter.rootElement.position.y + rooter.rootElement.height) {
										lHitList.Add(hits[i]);
									}
								}
							}
						}
					}

					// If we hit something it's ok, we can use it
					if (lHitList.Count != 0) {
						 List<Rooter> rooterList = new List<Rooter>();
						 foreach (RaycastHit hit in lHitList) {
							 Rooter rooter = hit.collider.GetComponent<Rooter>();
							 rooter.HitDisance = Vector3.Distance(hit.point, rooter.rootElement.worldPosition);
							 rooterList.Add(rooter);
						 }

						// Here we sort the RayCastHit in ascendent order depending on if they are close them to the camera or not
						 rooterList.Sort(delegate(Rooter a, Rooter b) {
							 // Ascending HitDisance, so the closest elements add their disasters
							 // first and are preferred when the list is truncated.
							 return a.HitDisance == b.HitDisance ? 0 : a.HitDisance < b.HitDisance ? -1 : 1;
						 });

						// Then we test each one of the RayCastHit, in ascendent order : we want the closer first
						// We add the object to the disasterObjectList
						foreach (Rooter rooter in rooterList) {
							disasterObjectList.AddRange(CheckForDisastersOnElem(rooter.rootElement));
                        
							// We also check if there's some other disasterObject BENEATH this one
							disasterObjectList.AddRange(CheckForDisastersUnderElem(rooter.rootElement));
						}
					}
				}
			}

			// But we also want to see around our little cursor of pixel
			RaycastHit hitLand;
			bool badHit = RayCastManager.Instance.GetGameRayCastHit(256, out hitLand);
			if (badHit) {
				// Our CUTTER RADIUS
                int nCutterRadius = DisasterManager.instance.CutDownRadius;
				
				// These are our centered coordinate
				Vector2 vectCenter = Utils.getGroundPositionFromWorldPosition(hitLand.point);
				
				// Now we nead to check every square around, in our cutter radius size
				for(int x = -nCutterRadius; x <= nCutterRadius; x++) {
					for(int y = -nCutterRadius; y <= nCutterRadius; y++) {
						// Here we want to take a look at each picking element
						// Get our testedd position
						Vector2 vect = vectCenter;
						vect.x += x;
						vect.y += y;
						
						Quarter quarter = Main.Instance.getQuarterAt(vect);
						if (quarter != null) {
							List<Element> lListElements = quarter.ListElementOnQuarter;
							if(lListElements != null) {
								foreach(Element elem in lListElements) {
									// We add the object to the disasterObjectList
									List<DisasterObject> disasters = new List<DisasterObject>();
									disasters.AddRange(CheckForDisastersOnElem(elem));
									disasterObjectList.AddRange(disasters);
								}

							}
						}
					}
				}
			}

        }
        // One object can be found by several rays and tiles, so duplicates are removed before
        // counting against the limit.
        disasterObjectList = disasterObjectList.Distinct().ToList<DisasterObject>();
        foreach (DisasterObject disasterObject in disasterObjectList) {
            m_disasterObjectList.Remove(disasterObject);
        }
        // The shared list is rebuilt from scratch on every call, so the earlier Remove loop has no
        // lasting effect.
        m_disasterObjectList.Clear();
        //on globalise dans un recordeur commun avec les autres disastres de la meme zone de clics
        if (disasterObjectList.Count > cutDownCountMax) {
            //on priorise les items deja en train d'etre coupe.
            foreach(DisasterObject item in disasterObjectList) {
                 if(item.IsCutingDown){
                    m_disasterObjectList.Add(item);
                    if(m_disasterObjectList.Count == cutDownCountMax)
                        break;
                 }
            }
            //le reste
             if(m_disasterObjectList.Count < cutDownCountMax) {
                foreach(DisasterObject item in disasterObjectList) {
                     if(!item.IsCutingDown){
                        m_disasterObjectList.Add(item);
                        if(m_disasterObjectList.Count == cutDownCountMax)
                            break;
                     }
                }
            }
        } else {
            m_disasterObjectList = disasterObjectList;
        }
        
        	if (m_disasterObjectList.Count == 0) {
			return false;
		} else {
			return true;
		}
    }

    static private List<DisasterObject> CheckForDisastersOnElem(Element elem) {
        List<DisasterObject> disasters = new List<DisasterObject>();
        if (elem != null) {
            if (elem is DisasterObject) {
                if (!disasters.Contains(elem as DisasterObject))
                    disasters.Add(elem as DisasterObject);
            } else {
                if(elem.ElemModel!=null && elem.ElemModel.listObjectOnThisObject != null) {
                    foreach (StandardObject item in elem.ElemModel.listObjectOnThisObject) {
                        disasters.AddRange(CheckForDisastersOnElem(item));
                    }
                }
            }
        }
        return disasters;
    }

    static private List<DisasterObject> CheckForDisastersUnderElem(Element elem) {
        List<DisasterObject> disasters = new List<DisasterObject>();
        if (elem != null) {
            // Scans one tile beyond each side of the element's footprint, e.g. a 2x1 element
            // covers 4x3 tiles.
            for(int x = -1; x < (int)elem.width+1; x++) {
				for(int y = -1; y < (int)elem.height+1; y++) {
					// Here we want to take a look at each picking element
					// Get our testedd position
					Vector2 vect = elem.position;
					vect.x += x;
					vect.y += y;
					
					Quarter quarter = Main.Instance.getQuarterAt(vect);
					if (quarter != null) {
						List<Element> lListElements = quarter.ListElementOnQuarter;
						if(lListElements != null) {
							foreach(Element quarterElem in lListElements) {
								disasters.AddRange(CheckForDisastersOnElem(quarterElem));
							}
						}
					}
				}
			}
        }
        return disasters;
    }

}
