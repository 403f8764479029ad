using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MelviFen.Unity;

public partial class Main : MonoBehaviour
{
	public void CreateOnScene(ItemModel itemModel, UInt32 qualityMax = 100, bool center = true)
	{
		ElementModel elemModel = null;
		if (itemModel != null)
		{
			elemModel = new ElementModel(itemModel, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
			elemModel.SetQualityMax(qualityMax);
			CreateOnScene(elemModel, center);
		}
	}
	
	public void CreateOnScene(ElementModel elemModel, bool centerCamera = true, bool putOnScene = false)
	{
		Element element = ObjectFactory.instance.createObject(elemModel, parentGameScene, false);
		// While a popup is open, the new element is hidden and queued in ListToPutOnScene with its
		// flags, instead of being placed.
		if (element != null && !PopupManager.instance.IsPopupShown)
		{
			CreateOnScene(element, centerCamera, putOnScene);
		}
		else if (element != null)
		{
			ElemOnScene info = new ElemOnScene();
			info.centerCamera = centerCamera;
			info.elem = element;
			info.putOnScene = putOnScene;
			
			element.SetVisible(false);
			
			ListToPutOnScene.Add(info);
		}
	}
	
	public void CreateOnScene(Element ElemCreated, bool centerCamera = true, bool putOnScene = false)
	{
		if (centerCamera)
		{
			Screen.lockCursor = true;
			Screen.lockCursor = false;
		}
		
		ElemCreated.SetVisible(true);
		bool hasBeenPutOnScene = true;
		
		// Auto-placement is tried first on free ground, then on a support in the same quarter.
		// Only if both fail is the element handed to drag-and-drop.
		if (putOnScene)
		{
			bool putted = false;
			StandardObject standard = ElemCreated as StandardObject;
			if (standard != null)
			{
				// undefinedLocation stays true unless ground placement succeeds. Placement on a
				// support does not clear it here.
				standard.ElemModel.undefinedLocation = true;
				standard.setEditionMode(true);
				standard.ComputeZone(standard.position);
				putted = standard.setEditionMode(false);
				
				if (putted)
				{
					standard.ElemModel.undefinedLocation = false;
				}
				else if (standard.itemModel.posableOnSupport)
				{
					List<Element> list = grid.GetElementsOnQuarter(standard.position);
					if (list != null)
					{
						foreach (Element elem in list)
						{
							if (elem.itemModel.canSupport)
							{
								StandardObject support = elem as StandardObject;
								if (support != null && support.PutOn(standard, true))
								{
									putted = true;
									break;
								}
							}
						}
					}
				}
				
				if (putted)
				{
					hasBeenPutOnScene = false;
				}
			}
		}

		if (hasBeenPutOnScene)
		{
			Camera.main.GetComponent<PickingContext>().DragAndDropElement(ElemCreated, ElemCreated.itemModel);
		}
	}

	public bool isAddRoomMod
	{
		get { return m_isAddRoomMod; }
		set
		{
			m_isAddRoomMod = value;
			CameraBehaviour cam = Camera.main.GetComponent<CameraBehaviour>();
			cam.UpdateZoom();
		}
	}
	
	public bool IsDecorMode
	{
		get { return m_bDecorMode; }
		set
		{
			{
				GUIDecorMode dec = GetComponent<GUIDecorMode>();
				GUIAddPlane add = GetComponent<GUIAddPlane>();
				
				// Entering decor mode keeps the character on the grid with its AI off, so quarter
				// exclusions still apply.
				if (value == true)
				{
					// On rentre en mode décor
					if (m_bDecorMode == false)
					{
						// On est pas déjà en mode décor
						// On permet à la caméra de pouvoir se rapprocher
						CameraBehaviour cam = Camera.main.GetComponent<CameraBehaviour>();
						cam.freeCamera = true;
					}

					// Le perso stop son IA. Il n'est pas effacé pour pouvoir respecter les exclusions du quarter
					if (myPerfectMan != null && myPerfectMan.aiController != null)
					{
						myPerfectMan.aiController.isAIEnabled = false;
					}
					
					PauseGame(true);
					
					// Couleur des zones constructibles
					m_outside.outsideGround.SetEditMod(true);
					
					// Affichage du quadrillage (QUARTER) dans le sol
					if (dec == null)
					{
						gameObject.AddComponent<GUIDecorMode>();
					}
					else if (dec != null)
					{
						Destroy(dec);
					}
					
					m_bDecorMode = value;
				}
				else
				{
					// The flag is cleared before UpdateZoom runs, so the zoom is computed for free
					// mode.
					m_bDecorMode = value;
					// On retourne en mode libre
					// On empêche la caméra de se rapprocher : reviens à la distance la plus rapproché
					{
						CameraBehaviour cam = Camera.main.GetComponent<CameraBehaviour>();
						cam.freeCamera = false;
						cam.UpdateZoom();
					}
					
					PauseGame(false);
					
					// Couleur des zones constructibles
					m_outside.outsideGround.SetEditMod(false);
					
					// Retrait du quadrillage
					if (dec != null)
					{
						Destroy(dec);
					}
					
					if (add != null)
					{
						Destroy(add);
					}
				}
			}
		}
	}
	
	public bool isCameraInputLocked
	{
		get { return m_bCameraInputLocked; }
		set { m_bCameraInputLocked = value; }
	}
	
	public Outside decor
	{
		get { return m_outside; }
	}
	
	private void OnOutSideGroundLoadingComplete(ObjectLoader _loader)
	{
		if(m_outside!=null && _loader!=null)
		{
			m_outside.SetGroundTexture(_loader.texture);
			Destroy(_loader);
		}
	}
	
	public void SetOutSideGroundTextureID(uint _textureID)
	{
		// A zero id falls back to the default ground texture id. A non-zero id is applied only if
		// it names a floor-texture decor item.
		if(_textureID>0)
		{
			ItemModel model = ItemModel.GetItemModel(_textureID);
			
			if(model!=null &&
				model.itemTypeId==105 &&
				model.decorType==ItemModel.TYPE_DECOR.TEXTURE_SOL)
			{
				SetOutSideGroundTexture(model);
			}
		}
		else
		{
			SetOutSideGroundTextureID(383);
		}
	}
	
	public void SetOutSideGroundTexture(ItemModel _model)
	{
		if(_model!=null && m_outside!=null)
		{
			m_outside.textureID = _model.id;
			
			// The texture is loaded asynchronously. The loader component removes itself in
			// OnOutSideGroundLoadingComplete.
			WwwRes resource = ObjectFactory.instance.GetTexturePng("3d/android/textures/",_model.nameResources);
			ObjectLoader loader = gameObject.AddComponent<ObjectLoader>();
			loader.SetParams(resource,string.Empty,typeof(UnityEngine.Texture),new CallBackLoad(OnOutSideGroundLoadingComplete),null);
		}
	}
	
	public OutsideGround GetOutsideGround()
	{
		if(m_outside!=null)
		{
			return m_outside.outsideGround;
		}
		
		return null;
	}
	
	public void ShowArrowTuto(uint _itemModelToArrowId)
	{
		List<Element> list = m_gridGame.FindElementListByItemId(_itemModelToArrowId);
		
		// The arrow points at the first element found and is created once, then reused. Calling
		// this again only moves it.
		if(list.Count>0)
		{
			if(m_arrowTuto==null)
			{
				GameObject arrow = Instantiate(Resources.Load("Models/960x640/FX/FX_FX_tuto_mc_fx_tuto_1")) as GameObject;
				Utils.SetLayerRecursively(arrow,9);
				m_arrowTuto = arrow.GetComponent<UMovieClip>();
				m_arrowTuto.transform.parent = parentGameScene;
				m_arrowTuto.transform.Rotate(Vector3.back,90);
			}
			
			Vector3 position = list[0].transform.position;
			
			// The z value puts the arrow in front of the scene, and it is offset upwards by 40
			// above the element.
			position.z = -20000;
			position.y += 40;
			
			m_arrowTuto.transform.position = position;
		}
	}
	
	public void HideArrow()
	{
		if(m_arrowTuto!=null)
		{
			Destroy(m_arrowTuto.gameObject);
			m_arrowTuto = null;
		}
	}

	public PickingContext pickingContext
	{
		get { return m_picking; }
	}
	
	public void OnFriendSceneLoadingEnd(GridModel _grid)
	{
		StartCoroutine(CoroutineFriendSceneLoadingEnd(_grid));
	}

	public IEnumerator CoroutineFriendSceneLoadingEnd(GridModel _grid)
	{
		if (_grid == null)
			yield break;
		
		LoadGrid(_grid);
		
		if (m_gridGame != null)
		{
			// The host's own wastes and items of type 34 are removed before the friend's wastes
			// are spawned, so only visit waste can be cleaned here.
			List<Element> elemToRemove = new List<Element>();
			elemToRemove.AddRange(m_gridGame.GetElementTypeList<ItemModel.ItemTypeWastes>());
			elemToRemove.AddRange(m_gridGame.GetElementTypeList(34));
			foreach (Element elem in elemToRemove)
			{
				Destroy(elem.gameObject);
			}
			
			// The friend character must exist before the camera focuses on it and before its
			// gauges are set below.
			yield return StartCoroutine(CreatePerfectMan(m_scenePlayer));
			
			m_scenePlayer.perfectMan.ActivateIAController(true);
			
			//focus cam sur perso
			mainCamera.GetComponent<CameraBehaviour>().GoToImmediately(m_scenePlayer.perfectMan.position);


			double lastAddWaste = m_scenePlayer.lastAddFriendWasteTime;
			int newWaste = 0;
			bool manageWasteEnable = true;
			// On the first tutorial visit, waste is seeded once with a fixed count. After that, a
			// tutorial visit with no waste left falls back to the normal daily rule.
			if (m_scenePlayer.id == 0 && m_player.IsTutorial()) // cas special tuto
			{
				manageWasteEnable = false;
				if (m_scenePlayer.remainingFriendWaste == 0)
				{
					if (lastAddWaste == 0)
					{
						newWaste = 1;
						m_scenePlayer.remainingFriendWaste = 3; // merci configuration en dur, tu n'est pas content ?
						m_scenePlayer.lastAddFriendWasteTime = ActualTime;
					}
					else
					{
						manageWasteEnable = true;
					}
				}
			}
			
			if (manageWasteEnable)
			{
				// The tutorial branch above can set newWaste and then disable this branch, so the
				// random refill never overwrites the fixed tutorial count of 3. The refill only
				// happens once a day, 86400 s after the last one, or on the first visit.
				if (lastAddWaste == 0 || lastAddWaste + 86400 < ActualTime) // cas particulier creation, sinon on test avec le delta du jour
				{
					newWaste = 1;
					m_scenePlayer.remainingFriendWaste = UnityEngine.Random.Range(gdModel.friend_wasteMin, gdModel.friend_wasteMax);
					m_scenePlayer.cleanedFriendWaste = 0;
					m_scenePlayer.lastAddFriendWasteTime = ActualTime;
				}
			}
			
			SpawnFriendWastes();
			m_hud.VisitFriend(true, m_scenePlayer);
			
			// temp : on remplit grave les jauges de l'ami
			scenePerfectMan.PlayerInfo.SetGauge(GDConst.GAUGES.HUNGER, 75, 0, false, -1);
			scenePerfectMan.PlayerInfo.SetGauge(GDConst.GAUGES.HAPPINESS, 75, 0, false, -1);
			
			ActionLoggerManager.instance.AddAction(new VisitFriendLog(m_scenePlayer.id, m_scenePlayer.remainingFriendWaste, newWaste));
		}
		
		// On reveille les triggers pour les assets
		TriggerManager.instance.AwakeFriendTriggers();
		
		yield return true;
	}

	public IEnumerator OnMainPlayerSceneLoadingEnd()
	{
		Log.Print("3- Main.OnMainPlayerSceneLoadingEnd(): Player(" + m_player.id + "-" + m_player.instanceId + ") GameTime: " + m_player.GameTime, Log.LogMask.WEB);
		
		yield return StartCoroutine(AddPerfectMan(m_player));
		CameraBehaviour camBehaviour = Camera.main.GetComponent<CameraBehaviour>();
		
		if (camBehaviour != null)
		{
			camBehaviour.InitCamera();
		}
		
		// On reveille les triggers pour les assets
		TriggerManager.instance.AwakeMPMTriggers();
	}
	
	private void OnPmXmlLoaded(ObjectLoader _obj)
	{
		m_pmAnimLoaded = true;
	}

	public void VisitFriend(uint _playerFriendID)
	{
		if (m_player != null && m_player.listFriend != null && m_player.listFriend.Count > 0)
		{
			VisitFriend( m_player.listFriend.Find(delegate(PlayerModel obj) { return obj.id == _playerFriendID; }) );
		}
	}

	public void VisitFriend(List<PlayerModel> _listFriend, object _param)
	{
		if (_listFriend.Count > 0)
		{
			PlayerModel player;
			if (_param != null)
			{
				// _param must be a boxed uint, or the unboxing cast throws. A null _param visits
				// the first friend in the list.
				uint id = (uint)_param;
				player = _listFriend.Find(delegate(PlayerModel obj) { return obj.id == id; });
			}
			else
			{
				player = _listFriend[0];
			}
			
			if (player != null)
			{
				VisitFriend(player);
			}
		}
	}
	
	public void VisitFriend(PlayerModel _playerFriend)
	{
		if (DisasterManager.instance.isDisaster)
			return;
		
		Instance.cursor.CloseChoiceCircle();
		
		if( AIViewer.instance )
			Destroy(AIViewer.instance);
		
		
		// A friend who is not fully linked is never visited directly. For a Facebook friend who
		// has the app, a link request is sent that calls VisitFriend again.
		if(_playerFriend != null && _playerFriend.isFullFriend == false)
		{
			if(_playerFriend.possessApp && _playerFriend.plateformType==PlayerModel.PlateformFromType.FACEBOOK)
			{
				WSRequestLinkFriend request = new WSRequestLinkFriend(_playerFriend,null,VisitFriend);
				request.PostRequest();
			}
			
			return;
		}
		
		// Visiting the friend already on scene, or visiting while paused, does nothing.
		if (_playerFriend == null || isGamePaused || m_scenePlayer == _playerFriend) // cas des ami en temporaire pour le ciment
			return;
			
		if (m_scenePlayer != null && m_scenePlayer.perfectMan != null)
		{
			// When leaving home, the player's character is hidden and paused, not destroyed, so
			// GoHome can resume it. A friend's character is aborted and dropped.
			if (!IsFriendPlace)
			{
				RemoveElement(m_scenePlayer.perfectMan);
				m_scenePlayer.perfectMan.activityController.Pause();
				m_scenePlayer.perfectMan.ActivateIAController(false);
				m_scenePlayer.perfectMan.SetVisible(false);
				
				// Element and room id counters are global. They are saved before the friend's grid
				// loads and restored in GoHome, so ids created at a friend's place do not leak
				// into the player's own house.
				m_scenePlayer.FreeElemId = new List<UInt32>(ElementModel.ListIdFree);
				m_scenePlayer.UniqueElemId = ElementModel.UniqueElemId;
				m_scenePlayer.UniqueRoomId = RoomInformation.UniqueRoomId;
			}
			else
			{
				m_scenePlayer.perfectMan.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
				m_scenePlayer.perfectMan.ActivateIAController(false);
				m_scenePlayer.perfectMan = null;
				ActionLoggerManager.instance.AddAction(new LeaveFriendLog(m_scenePlayer.id));
			}
			
			// on recupere les gains de perso
			m_player.perfectMan.ObtainPopedGainsNow();
		}
		
		//destruction propre de la grille et de tt les children
		if(m_gridGame!=null)
		{
			//save player
			if (!IsFriendPlace)
			{
				// The home grid is saved only when leaving home. Moving from one friend to another
				// keeps the saved home grid.
				m_player.SavedGrid = m_gridGame.SaveGrid();
			}
			
			m_gridGame.Destroy();
			m_gridGame = null;
		}
		
		Element.ClearUniqueElem();
		
		SetScenePlayer(_playerFriend);

		// On load la scene du player
		m_requestData = new WSRequestDataPlayer(m_scenePlayer, "game/player/friend/" + _playerFriend.id, WSRequestDataPlayer.DataType.LOAD_FRIEND_HOUSE, OnFriendSceneLoadingEnd);
	}
	
	public void GoHome()
	{
		if (IsFriendPlace)
		{
			// on recupere les gains de perso
			if(m_player!=null && m_player.perfectMan!=null)
			{
				m_player.perfectMan.ObtainPopedGainsNow();
			}
			
			ActionLoggerManager.instance.AddAction(new LeaveFriendLog(m_scenePlayer.id));
			if (m_scenePlayer != null && m_scenePlayer.perfectMan != null)
			{
				m_scenePlayer.perfectMan.ActivateIAController(false);
				m_scenePlayer.perfectMan.activityController.AbortActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_UNKNOWN);
				m_scenePlayer.perfectMan = null;
			}
			
			if (m_gridGame != null)
			{
				m_gridGame.Destroy();
				m_gridGame = null;
			}
			
			Element.ClearUniqueElem();
			
			SetScenePlayer(m_player);
		
			// The id counters are restored before LoadGrid, so the rebuilt home elements continue
			// the player's own numbering.
			ElementModel.UniqueElemId = m_player.UniqueElemId;
			ElementModel.ListIdFree = new List<uint>(m_player.FreeElemId);
			RoomInformation.UniqueRoomId = m_player.UniqueRoomId;

			LoadGrid(m_player.SavedGrid);
			
			m_player.perfectMan.ActivateIAController(true);
			m_player.perfectMan.SetVisible(true);
			AddElement(m_player.perfectMan);
			m_player.perfectMan.activityController.Resume();
			
			m_hud.VisitFriend(false);
			//focus cam sur perso
			mainCamera.GetComponent<CameraBehaviour>().GoToImmediately(m_scenePlayer.perfectMan.position);
			
			// On sommeil et reveille les triggers
			TriggerManager.instance.SleepAllTriggers();
			TriggerManager.instance.AwakeMPMTriggers();
		}
	}

	public bool IsFriendPlace
	{
		get
		{
			// At a friend's place, the scene player is a different object from the local player.
			// Reference equality is used, not id.
			return (m_player != null && m_scenePlayer != null && m_scenePlayer != m_player); 
		}
	}
	
	public void ClickCleanWaste(Element _waste)
	{
		if (!IsFriendPlace)
		{
			SoundManager.Instance.PlaySFX("clean_waste");
			uint destroyed_id = _waste.id;
			_waste.ElemModel.DestroyElemModel(true);
			
			ActionLoggerManager.instance.AddAction(new CleanWasteLog(_waste.ElemModel));
			// Test pour connaître le type de déchet qu'on viens de nettoyer
			// On joue un son relatif
			if (_waste.itemModel.itemTypeId != 102)
				SoundManager.Instance.PlaySFX("garbage_pick_up");
			else
				SoundManager.Instance.PlaySFX("clothes_pick_up");
		}
	}
	
	public void ClickCleanFriendPlace(Element _waste)
	{
		if (IsFriendPlace)
		{
			SoundManager.Instance.PlaySFX("clean_waste");
			m_scenePlayer.CleanFriendWaste();

			// gain visite ami
			if (m_scenePlayer.remainingFriendWaste <= 0)
			{
				if (m_player.IsCleanFriendLoveGainPossible())
				{
					int loveGain = m_player.AddCleanFriendLoveGain(_waste);
					PopupManager.instance.OpenPopup("popup_share_visit", m_scenePlayer, loveGain);
				}
				else // On affiche une pop popop avec le gain moindre. limite de jeu en visite a taper un max de love
				{
					m_player.perfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.CLEAN_FRIEND_PLACE, string.Empty, string.Empty, string.Empty), 
						gdModel.friend_cleanTypeGainFinal, gdModel.friend_cleanGainFinal, false, false, true, _waste.worldPosition);
				}
			}
			else
			{
				m_player.perfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.CLEAN_FRIEND_PLACE, string.Empty, string.Empty, string.Empty),
					gdModel.friend_cleanTypeGain, gdModel.friend_cleanGain, false, false, true, _waste.worldPosition);
			}
			ActionLoggerManager.instance.AddAction(new CleanFriendPlaceLog(m_scenePlayer.id, 1, m_player.Money, m_player.LovePoints, m_player.GetCleanFriendLoveGainCount()));
			// The element model is destroyed last, because the gain and log above still read
			// _waste.
			_waste.ElemModel.DestroyElemModel(true);
		}
	}

	public ElementModel FindElemModelByItemId(uint _itemId)
	{
		if (m_player != null)
		{
			return m_player.FindElemModelByItemId(_itemId);
		}
		
		return null;
	}

	public List<uint> GetAllHelperRoomExcept(uint _idRoom)
	{
		List<uint> friendIdList = new List<uint>();
		
		foreach (Room room in m_gridGame.listRooms)
		{
			// Helpers of completed rooms and of the excluded room are skipped. Duplicates across
			// rooms are kept.
			if (room.id != _idRoom && room.Status != Room.RoomStatus.COMPLETE)
			{
				friendIdList.AddRange(room.ListHelper);
			}
		}

		return friendIdList;
	}
	
	public List<uint> GetAllHelpersRoom()
	{
		List<uint> friendIdList = new List<uint>();
		
		foreach (Room room in m_gridGame.listRooms)
		{
			if(room.Status == Room.RoomStatus.COMPLETE)
			{
				continue;
			}
			friendIdList.AddRange(room.ListHelper);
		}
		
		return friendIdList;
	}

	public List<PlayerModel> ConvertFriendList(List<uint> _friendIdList)
	{
		List<PlayerModel> friendNotInRoomList = new List<PlayerModel>();
		
		if (_friendIdList != null)
		{
			for (int i = 0; i < _friendIdList.Count; i++)
			{
				// Ids with no matching friend are dropped, and the result keeps the order of the
				// ids.
				for (int j = 0; j < Player.listFriend.Count; j++)
				{
					if (_friendIdList[i] == Player.listFriend[j].id)
					{
						friendNotInRoomList.Add(Player.listFriend[j]);
						break;
					}
				}
			}
		}

		return friendNotInRoomList;
	}

	public void AddRoomFriendHelper(List<PlayerModel> _helpers, object _idRoom)
	{
		Room room = GetRoom((uint)_idRoom);
		// Helpers are only added while the room is in AREA status. Unlinked Facebook friends who
		// have the app get a link request that calls this method again.
		if (room.Status == Room.RoomStatus.AREA)
		{
			List<PlayerModel> listHelpers = new List<PlayerModel>();
			foreach (PlayerModel player in _helpers)
			{
				if (player.isFullFriend)
				{
					listHelpers.Add(player);
				}
				else if(player.possessApp && player.plateformType==PlayerModel.PlateformFromType.FACEBOOK)
				{
					WSRequestLinkFriend request = new WSRequestLinkFriend(player,_idRoom,AddRoomFriendHelper);
					request.PostRequest();
				}
			}
			
			room.AddFriendHelpers(listHelpers);
			
			foreach (PlayerModel player in listHelpers)
			{
				//ok a ne pas toucher, ne pas casser
				int userNumber = room.ListHelper.IndexOf(player.id);
				ActionLoggerManager.instance.AddAction(new AddHelperRoomLog(room.id, player.id, userNumber));
			}
		}
	}
	
	
	//ok a ne pas toucher, ne pas casser
	public void SendRequestFriend(List<PlayerModel> _toSendAll, object _itemToHave)
	{
		List<PlayerModel> toSend = new List<PlayerModel>();
		List<uint> notTofacebook = new List<uint>();
		
		foreach (PlayerModel player in _toSendAll)
		{
			if (player.isFullFriend)
			{
				notTofacebook.Add(player.id);
			}
			else
			{
				toSend.Add(player);
			}
		}
		
		foreach (PlayerModel player in toSend)
		{
			//ok le message doit etre send via la boxe
			//ok pour l'instantnous faisons expres d'envoyer une requete par facebook friend, car le systeme
			WSRequestLinkFriend request = new WSRequestLinkFriend(player,_itemToHave,SendRequestFriend);
			request.PostRequest();
		}
		
		// _itemToHave must convert to a 16-bit value. A value of zero sends no mail logs.
		uint itemId = Convert.ToUInt16(_itemToHave);
		
		if(itemId!=0)
		{
			foreach (uint id in notTofacebook)
			{
				ActionLoggerManager.instance.AddAction( new MailSendRequestLog(id,UTextManager.GetText("txt_mail_request_help"),itemId) );
			}
			
			ItemModel itemModel = ItemModel.GetItemModel(itemId);
		}
	}

	//ok a ne pas toucher, ne pas casser
	public void OnPlayerReconnexion(bool _resetTime)
	{
		Log.Print("4- Main.OnPlayerReconnexion() Player(" + m_player.id + "-" + m_player.instanceId + ") GameTime: " + m_player.GameTime, Log.LogMask.WEB);
		
		// This flag is raised only while this method runs and is lowered at the end. An exception
		// in between would leave it set.
		m_isOnReconnexion = true;
		bool isResetDirty = false;
		double elapsedTimeF = 0.0f;

		if (m_player != null)
		{
			m_player.CheckLevel(); // fix check si il a pas savegarde en logout le player levelUp (energie boost), ou version bug

			m_player.CalculateSkillStage(true);
			MissionsManager.Instance.SetPlayer(m_player);
			
			if (_resetTime)
			{
				double now = ActualTime;
				if (m_player.lastActionTime == 0)
				{
					m_player.lastActionTime = now;
				}
				// Elapsed time is floored to whole seconds and clamped at zero, so a clock that
				// moved backwards never subtracts game, usury or dirt time. A zero lastActionTime
				// is set to now first, giving zero elapsed time instead of the whole clock value.
				elapsedTimeF = Math.Floor(now - m_player.lastActionTime);
				if (elapsedTimeF < 0)
				{
					elapsedTimeF = 0f;
				}
				
				// on applique pas le cheat de gameTime si player au forcefeed
				Log.Print("Reco GDForce="+m_player.IsGDForceEnabled(), Log.LogMask.DEBUG);
				// on avait power en mode debug a 10 pour les tests, mais du coup on est sur que ca depasse pas la durée de vie d'une equation
				float elapsedTime = (float)Math.Floor(elapsedTimeF * GDModel.instance.gameTimeFactorLogOut);
				m_player.GameTime += elapsedTime;
				
				// Usury and dirt are not advanced during the tutorial, but game time still is.
				if (!m_player.IsTutorial())
				{
					m_player.UsuryTime += (float)Math.Floor(elapsedTimeF * GDModel.instance.usuryTimeFactorLogOut);
					m_player.DirtTime += (float)Math.Floor(elapsedTimeF * GDModel.instance.dirtTimeFactorLogOut);
				}
				
				// Met à jour l'energie au réveil
				bool start = false;
				if (!m_player.IsTutorial())
				{
					start = true;
					
					// ############## Energie ##############
					int EnergyGainTemps = m_player.GetEnergyForGameTime(m_player.GameTime, elapsedTime);
					m_player.SetGauge(GDConst.GAUGES.ENERGY, EnergyGainTemps, 0, false, Mathf.Floor(m_player.GameTime));

					// Consequence de sommeil
					Element ElemForSleep = myPerfectMan.activityController.FindElemForActivity(3);
					float frequency = SleepConsequenceModel.GetSleepFrequency(ElemForSleep, Player.level);
					int EnergyGainSomn = 0;
					if (frequency > 0)
					{
						EnergyGainSomn = Mathf.FloorToInt((float)elapsedTimeF / frequency);
					}
					m_player.evolveGauge(GDConst.GAUGES.ENERGY, EnergyGainSomn, false); // etat correct a la reconnexion, pas besoin d'envoyer une alerte
				}
				// #####################################
				
				ActionLog.resetFirstActionLogSent();
				//Info a ajouter a l'XML avant la liste de ActionLog 
				ActionLoggerManager.instance.AddAction(new LoginFirstActionLog(m_player, DirtTime, UsuryTime, start));
				
				// Reset saleté
				float elapsedRealDay = (float)elapsedTimeF / 86400;
				if (elapsedRealDay >= gdModel.reco_resetMaxDays && !Player.GetState(PMState.TYPE.TUTORIAL))
				{
					isResetDirty = true;
					Player.resetDirtTime = DirtTime;
					Player.resetUsuryTime = UsuryTime;
				}
				
				// Si le player à été absent un certain nombre de jours, on supprime tout les déchets
				List<uint> listWasteToDestroy = UpdateWastesOnReconnexion(Math.Floor(elapsedTimeF * GDModel.instance.dirtTimeFactorLogOut), isResetDirty);
				if (isResetDirty)
				{
					ActionLoggerManager.instance.AddAction(new LoginResetLog(listWasteToDestroy));
				}
				
				// le log de fin va ecrase les logs precedent, donc ajouter ce log pour indiquer 
				// que les actions a suivre sont dues au reset (ex depllacement de hard temp)
				// retrouver ce log pour permettre de reactualiser toute la grille sans provoque de recalcul (ex: item temp a replacer)
				ActionLoggerManager.instance.AddAction(new LoginResetTempLog());
				
				// Maj des etats du perso + reactivate perso si il etait sale a logout en mode saleté extreme
				UpdatePMOnReconnexion(isResetDirty);
			}

			// These run even when _resetTime is false, with isResetDirty false and elapsedTimeF
			// zero.
			DisasterManager.instance.OnReconnexion(isResetDirty);
			ScenarioManager.instance.OnReconnexion(isResetDirty, elapsedTimeF);
			CheckObjectUpdate();
			// mise a jour missions
			MissionsManager.Instance.Update();
		}
		else
		{
			Debug.LogError("Player null OnPlayerReconnexion => new gameTime, usuryTime, DirtTime calcul impossible");
		}
		
		m_isOnReconnexion = false;
	}

	private void CheckObjectUpdate()
	{
		// Changement d'encombrement des objets, ont doit les déplacer dans un quarter dispo
		List<Element> listElemChanged = new List<Element>();
		foreach (Element elem in m_gridGame.elementList)
		{
			// A zero stored quarter size means none has been recorded yet, so only sizes that were
			// recorded and differ from the item model count as changed.
			if ((elem.ElemModel.QuarterWidth != 0 && elem.itemModel.zonewidth != elem.ElemModel.QuarterWidth) || (elem.ElemModel.QuarterHeight != 0 && elem.ElemModel.QuarterHeight != elem.itemModel.zoneheight))
			{
				listElemChanged.Add(elem);
			}
		}
		
		// Changed elements are gathered first and moved afterwards, because RemoveElement would
		// otherwise change elementList while it is being enumerated.
		foreach (Element elem in listElemChanged)
		{
			ActionLoggerManager.instance.AddAction(new ChangeElemLog(elem.ElemModel));
			
			elem.ElemModel.QuarterWidth = elem.itemModel.zonewidth;
			elem.ElemModel.QuarterHeight = elem.itemModel.zoneheight;
			RemoveElement(elem);
			// The model goes to the to-locate queue, where undefinedLocation is set. The player
			// then places it again through the out-of-room popup.
			AddElemModelToLocate(elem.ElemModel);
			Destroy(elem);
		}
		
		// Stored furniture is not on the grid, so only its sizes are updated and logged. It is not
		// queued for placement.
		foreach (ElementModel elem in m_player.FurnituresCave)
		{
			if((elem.QuarterWidth != 0 && elem.QuarterWidth != elem.itemModel.zonewidth) ||
				(elem.QuarterHeight != 0 && elem.QuarterHeight != elem.itemModel.zoneheight))
			{
				elem.QuarterWidth = elem.itemModel.zonewidth;
				elem.QuarterHeight = elem.itemModel.zoneheight;
				ActionLoggerManager.instance.AddAction(new ChangeElemLog(elem));
			}
		}
	}
	
	//methode up pm etat au log in
	private void UpdatePMOnReconnexion(bool _reset)
	{
		if (m_player == null)
		{
			return;
		}
		
		if (_reset)
		{
			m_player.SetBitState(PMState.TYPE.IN_LOVE, false, false);
			
			//ok special gdx au demarrage c'est un reset, donc on repasse hurt a 0
			m_player.SetBitState(PMState.TYPE.HURT, false, false);
			m_player.SetBitState(PMState.TYPE.SICK, false, false);
			m_player.SetBitState(PMState.TYPE.DIRTY, false, false);
			m_player.SetBitState(PMState.TYPE.CLOTHES_DIRTY, false, false);
			m_player.SetBitState(PMState.TYPE.BORED, false, false);
			m_player.SetBitState(PMState.TYPE.HUNGRY, false, false);
			m_player.SetBitState(PMState.TYPE.STRONG, false, false);
			m_player.SetBitState(PMState.TYPE.IADISABLE, false, false);
		}
		else
		{
			// dans le reco state 
			m_player.SetBitState(PMState.TYPE.IN_LOVE, false, false);
		}
		
		// Remet à jour les grosses maladies et troubles (potentiellement le perso est IA desactivé)
		bool bIADisable = m_player.GetState(PMState.TYPE.IADISABLE);
		m_player.InitPMState(true);
		
		// On met à jour les jauges et le state du pm dans le log, on fait pas l'action TYPE.STATE_CHANGE
		UpdateGaugesOnReconnexion(_reset);
	}
	
	
	public void UpdateGaugesOnReconnexion(bool _reset)
	{
		if (m_player != null)
		{
			if (_reset)
			{
				m_player.ResetGauges();
			}
			else
			{
				//ok special gdx au demarrage, on check juste la jauge de bonheur le temps genere les gameTime a 0
				//default veut dire que c'est l'actio du jeu
				if (m_player.GetState(PMState.TYPE.IADISABLE))
					return;
				
				int happinessGain = m_player.GetHappinessForGameTime(gameTime);
				m_player.SetGauge(GDConst.GAUGES.HAPPINESS, happinessGain, 0, true, Mathf.Floor(gameTime));
			}
		}
	}

	
	public uint TrashObjectToLocateByItemId(uint itemId, bool canSell = true)
	{
		uint id = 0;
		ElementModel cElem = null;
		if (m_elemModelToLocateList != null)
		{
			foreach (ElementModel elem in m_elemModelToLocateList)
			{
				// Only the first queued model with this item id that TrashSellObject accepts is
				// removed. If none is accepted, 0 is returned.
				if (elem.itemModel.id == itemId && TrashSellObject(elem, false, canSell))
				{
					cElem = elem;
					break;
				}
			}
		}
		
		if (cElem != null)
		{			
			RemoveElemModelToLocate(cElem);
			id = cElem.id;
		}
		
		
		return id;
	}
	
	
	public void ManageElemToLocate()
	{
		if (m_elemModelToLocateList != null && 
			m_elemModelToLocateList.Count > 0 &&
			!isGamePaused &&
			!IsFriendPlace &&
			m_player != null &&
			!m_player.GetState(PMState.TYPE.OUT) &&
			!ScenarioManager.instance.isScenario &&
			!DisasterManager.instance.isDisaster && 
			!PopupManager.instance.IsPopupShown
			)
		{
			// Only the head of the queue is offered, and only when no pause, visit, outing,
			// scenario, disaster or popup is in progress.
			PopupManager.instance.OpenPopup("popup_item_outofroom",m_elemModelToLocateList[0]);
		}
	}
	
	
	public bool IsReadyToDisplayPopup()
	{
		if (PopupManager.instance.IsPopupShown)
		{
			return false;
		}
		
		if (Instance.GetEditionMode())
		{
			return false;
		}
		
		if (m_elemModelToLocateList != null && m_elemModelToLocateList.Count > 0)
		{
			return false;
		}
		
		if (isGamePaused )
		{
			return false;
		}
		
		if (m_player == null || IsFriendPlace)
		{
			return false;
		}
		
		if (m_player.GetState(PMState.TYPE.OUT))
		{
			return false;
		}
		
		if (m_player.IsPMGrabbed())
		{
			return false;
		}
		
		// A disaster blocks popups, so a sick-character popup never appears together with a
		// disaster.
		if (DisasterManager.instance.isDisaster) // On attend la fin du desastre (!! pas de pop up Pm malade ET desastre eco en meme temps, l'un ou l'autre mais pas les 2)
		{
			return false;
		}
		
		return true;
	}
	
	public void RemoveElemModelToLocate(ElementModel _elemModel)
	{
		if (_elemModel != null && m_elemModelToLocateList != null)
		{
			_elemModel.undefinedLocation = false;
			m_elemModelToLocateList.Remove(_elemModel);
		}
	}
	
	public void AddElemModelToLocate(ElementModel _elemModel)
	{
		if (_elemModel != null)
		{
			if (m_elemModelToLocateList == null)
			{
				m_elemModelToLocateList = new List<ElementModel>();
			}
			
			_elemModel.undefinedLocation = true;
			
			// Queue entries are unique. Queuing again only sets undefinedLocation again.
			if (m_elemModelToLocateList.Contains(_elemModel) == false)
			{
				m_elemModelToLocateList.Add(_elemModel);
			}
		}
	}
	
	public ElementModel GetElemToLocate(int _id)
	{
		ElementModel eModel = null;
		// Ids of zero or less never match.
		if (m_elemModelToLocateList != null && _id > 0)
		{
			foreach (ElementModel em in m_elemModelToLocateList)
			{
				if (em.id == _id)
				{
					eModel = em;
					break;
				}
			}
		}
		return eModel;
	}
	
	public void ResetElemModelsToLocate()
	{
		if (m_elemModelToLocateList != null)
		{
			m_elemModelToLocateList.Clear();
		}
	}
}
