/*
 * Moves game elements into the player's fridge, cave or wardrobe, trashes or sells them, grants
 * gifted items, logs the first setup of the perfect man and runs shop purchases. The overloads
 * that take a scene Element hand the work to the ElementModel overloads and only remove and
 * destroy the GameObject when those return true. When a target container has no free slot, a
 * confirmation popup offers to open that container in cleaning mode. Purchases check funds, spend
 * money or love points, queue logs on ActionLoggerManager, and leave state in fields
 * (m_popupToReopen, m_readyToReopenPopup, m_isReplaceItemBuy, m_lastItemBuy) that ReopenShop later
 * reads to reopen a popup or retry a purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Main : MonoBehaviour
{
	#region Stock
	/// <summary>
	/// The scene object is removed and destroyed only when the model overload reports success,
	/// which covers both eating the food and putting it in the fridge; when the fridge is full the
	/// element stays on the grid.
	/// </summary>
	public bool StoreFood(Element elem)
	{
		bool result = false;
		if (this.StoreFood(elem.ElemModel))
		{
			m_gridGame.RemoveElement(elem);
			Destroy(elem.gameObject);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Only edible and stockable models are handled; a null model or any other item returns false.
	/// sendWs is passed on to AddElemToFridge only, not to the eating path.
	/// </summary>
	public bool StoreFood(ElementModel elem, bool sendWs = true)
	{
		bool result = false;
		if ((elem != null) && (elem.itemModel.isEdible) && (elem.itemModel.stockable))
		{
			// With the energy gauge exactly 0, food that gives energy is eaten at once instead of
			// stored. For example, energy 0 and energyPercent 10 means eaten; energy 5 means it
			// goes to the fridge if there is a free slot.
			if ((m_player.GetGauge(GDConst.GAUGES.ENERGY) == 0) && (elem.itemModel.energyPercent>0))
			{
				Instance.myPerfectMan.Eat(elem, true, true, default(Character.AdditionalInfo));
				result = true;
			}else if (m_player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.FRIDGE))
			{
				m_player.AddElemToFridge(elem, sendWs);
				result = true;
			}
			else
			{
				// result stays false here, so callers keep the element where it was while the
				// player decides whether to clean the fridge.
				ConfirmCleanContainerForStorage(elem.itemModel);
			}
		}
		
		return result;
	}

	/// <summary>
	/// An element carrying other objects is refused before anything else is touched. The implicit
	/// bool test uses Unity's conversion, which is also false for a destroyed object.
	/// </summary>
	public bool StoreObject(Element elem, bool sendWS = true)
	{
		if (elem)
		{
			if (elem.hasObjectOn())
				return false;
		}
		
		bool result = false;
		if(elem != null)
		{
			result = this.StoreObject(elem.ElemModel, sendWS);
			if(result)
			{
				PlayPopFX(elem);
				m_gridGame.RemoveElement(elem);
				Destroy(elem.gameObject);
				// Object.Destroy only takes effect after the current frame's update, so OnChange
				// still runs on a live component here.
				elem.OnChange();
			}
		}
		return result;
	}

	/// <summary>
	/// Every stockable item goes to the cave in this overload, whatever its type, and only when
	/// nothing is placed on it. A full cave leads to the cleaning popup and a false result.
	/// </summary>
	public bool StoreObject(ElementModel elem, bool sendWS = true)
	{
		bool result = false;
		if (elem.listObjectOnThisObject.Count == 0)
		{
			if (elem.itemModel.stockable)
			{
				if (m_player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.CAVE))
				{
					PlayPopFX(elem.element);
					m_player.AddElemToCave(elem, sendWS);
					result = true;
				}
				else
				{
					ConfirmCleanContainerForStorage(elem.itemModel);
				}
			}
		}
		
		return result;
	}

	/* Action cleaning (stock object in container)*/
	public bool ConfirmCleanContainerForStorage(ItemModel itemModelToStock)
	{
		// The callback expects an ItemModel; any other payload casts to null,
		// GetContainerForItemModel then returns null and nothing opens. Cleaning mode is set
		// before showPopup so the container opens in that mode.
		CallBackBtnMethod confCall = new CallBackBtnMethod ((object objToStock) => {

			ItemModel item = objToStock as ItemModel;
			ContainerObject cont = GetContainerForItemModel(item);
			if (cont != null)
			{
				cont.isCleaningMod = true;
				cont.showPopup();
			}
			return true;
		});

		CallBackBtnMethod annulCall = new CallBackBtnMethod ((object obj) => {
			return true;
		});

		PopupManager.instance.OpenPopup("popup_gen", "txt_popup_clean_confirm", itemModelToStock, confCall, annulCall);

		// true only means the popup was requested, not that a slot was freed.
		return true;
	}

	/* Pers change state popup */
	public bool SetPMInLove(object objToStock)
	{
		// One love point is spent and logged before the AI switches to IN_LOVE. With no perfect
		// man or zero love points nothing changes, yet true is still returned.
		if (myPerfectMan != null && Player.LovePoints > 0)
		{
			Player.LovePoints = Player.LovePoints - 1;
			ActionLog act = new UsePointInLoveLog();
			ActionLoggerManager.instance.AddAction(act);	
			myPerfectMan.aiController.SetPMState(PMState.TYPE.IN_LOVE, true, false);
		}

		return true;
	}

	/// <summary>
	/// Returns null for a null item, when visiting a friend's place, when no grid exists, or for
	/// non-stockable items. Clothing and head items map to the wardrobe, food to the fridge and
	/// every other type to the cave. The as cast yields null if the grid object is not a
	/// ContainerObject.
	/// </summary>
	public ContainerObject GetContainerForItemModel(ItemModel _itemModel)
	{
		if (_itemModel == null)
			return null;

		if (IsFriendPlace || grid == null)
			return null;

		if (!_itemModel.stockable)
			return null;
		ContainerObject container = null;
		switch((ItemModel.ItemType)_itemModel.itemTypeId)
		{
			case ItemModel.ItemType.CLOTH_OBJECT_TOP:
			case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
			case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
			case ItemModel.ItemType.ACCESSORY_HEAD:
			case ItemModel.ItemType.HAT_TYPE:
				container = grid.WardRobe as ContainerObject;
				break;
			case ItemModel.ItemType.FOOD:
				container = grid.Fridge as ContainerObject;
				break;
			default:
				container = grid.Cave as ContainerObject;
				break;
		}

		return container;
	}
	#endregion
	#region Trash
	/// <summary>
	/// After the model is trashed or sold, objects resting on a StandardObject are removed, then
	/// the element leaves the outside area if it is DECOR or the game grid otherwise, and is
	/// destroyed.
	/// </summary>
	public bool  TrashSellObject(Element _elem, bool _sendServer = true, bool _canSell = true, bool _isGift = false, bool _force = false)
	{
		bool result = false;
		if(_elem != null)
		{
			result = this.TrashSellObject(_elem.ElemModel, _sendServer, _canSell, _isGift, _force);
			if(result)
			{
				if (_elem is StandardObject)
				{
					(_elem as StandardObject).RemoveAllObjectsOn(true);
				}
				if(_elem.ElemModel.itemModel.itemTypeId == (uint)ItemModel.ItemType.DECOR)
                {
                    m_outside.RemoveElement(_elem);
                }
                else
                {
                    m_gridGame.RemoveElement(_elem);
                }
                Destroy(_elem.gameObject);
			}
		}
		return result;
	}

	public bool TrashSellObject(ElementModel _elemModel, bool _sendServer = true, bool _canSell = true, bool _isGift = false, bool _force = false)
	{
		// Forcing bypasses both checks. A sellable item sent as a gift passes even with _canSell
		// false, but it earns no money below, since paying requires !_isGift.
		if ( _elemModel == null)
		{
			return false;
		}

		//TRASH OR SELL THE ELEM
		if (_force || _elemModel.IsTrashable() || 
		    (_elemModel.IsSellable() && (_canSell || _isGift)))
		{
			uint itemType = _elemModel.itemModel.itemTypeId;
			uint itemId = _elemModel.itemModel.id;

			// The model is released and unlinked from its scene element before the container lists
			// are cleaned up.
			ElementModel.ReleaseElem(_elemModel);

			_elemModel.element = null;

			//REMOVE SKILL BONUS
			if(_elemModel.itemModel.listCategoryBonus.Count > 0)
			{
				foreach(ItemModel.CategoryBonus bonus in _elemModel.itemModel.listCategoryBonus)
				{
					if(bonus.category != 0)
					{
						// Category 0 means no bonus; other values are one-based, so category 3
						// removes the bonus from SKILLS index 2.
						m_player.RemoveSkillBonus((GDConst.SKILLS)(bonus.category-1), bonus.bonus);
					}
				}
			}

			// The fridge and cave lists are searched only when the wardrobe removal returns false,
			// and at most one of them is changed. Only those two branches call SetStocked(false)
			// here.
			if (!m_player.RemoveElemFromWardRobe(_elemModel))
			{
				if (m_player.FridgeElemModelList.Contains(_elemModel) )
				{
					m_player.FridgeElemModelList.Remove(_elemModel);
					_elemModel.SetStocked(false);
				}else if( m_player.FurnituresCave.Contains(_elemModel) )
				{
					m_player.FurnituresCave.Remove(_elemModel);
					_elemModel.SetStocked(false);
				}
			}

			//GAIN MONEY IF NEEDED
			bool sell = false;
			if(_elemModel.IsSellable() && _canSell && !_isGift)
			{
				sell = true;
				if (m_player != null )
				{
					// At home, with the perfect man present and not OUT, the sale goes through
					// PopGains with item tracking names. Otherwise a positive sell price is added
					// straight to Money.
					if (myPerfectMan != null && !IsFriendPlace && !m_player.GetState(PMState.TYPE.OUT))
					{
						myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.SELLING, 
						                                          HoneyTracksUtil.GetHoneyTrackItemCategoryName(itemId), 
						                                          HoneyTracksUtil.GetHoneyTrackItemName(itemId),
						                                          string.Empty),
						                      CharacterConstants.TYPE_GAINS.MONEY, _elemModel.GetSellPrice());
					}
					else if (_elemModel.GetSellPrice()>0)
					{
						m_player.Money += _elemModel.GetSellPrice();
					}
				}
			}
			if (_sendServer)
			{
				// The log is built after any money change, so it carries the updated Money and
				// LovePoints totals.
				ActionLoggerManager.instance.AddAction(new TrashSellLog(_elemModel, m_player.Money, m_player.LovePoints, sell, _isGift));
			}

			return true;
		}
		else
		{
			// Nothing is released or changed on this path and the method returns false.
			Debug.LogError("TrashSellObject failed : IsTrashable="+ _elemModel.IsTrashable()+"  IsSellable="+_elemModel.IsSellable()+" canSell"+_canSell);
		}
		return false;
	}

	/// <summary>
	/// Looks the id up in order: wardrobe, fridge, cave, mission mailbox, the pending
	/// ListToPutOnScene and finally the game grid. The first match wins and later sources are not
	/// searched. An unknown id returns false.
	/// </summary>
	public bool TrashSellObject(uint _idElem, bool _sendServer = true, bool _canSell = true, bool _isGift = false, bool _force = false)
	{
		ElementModel _elemModel = null;

		Element _element = null;

		bool result = false;


		_elemModel = m_player.ElemsWardrobe.Find(delegate(ElementModel obj)
		                                        {
			                                        return obj.id == _idElem;
		                                        });
		if (_elemModel == null)
		{
			_elemModel = m_player.FridgeElemModelList.Find(delegate(ElementModel obj)
			                                               {
				                                               return obj.id == _idElem;
			                                               });
		}

		if (_elemModel == null)
		{
			_elemModel = m_player.FurnituresCave.Find(delegate(ElementModel obj)
		    {
				return obj.id == _idElem;
			});
		}

		if (_elemModel == null)
		{
			_elemModel = m_player.RemoveElemMissionInMailBox(_idElem);
		}

		if(_elemModel == null && ListToPutOnScene != null)
		{
			foreach(ElemOnScene elem in ListToPutOnScene)
			{
				if(elem.elem.id == _idElem)
				{
					_elemModel = elem.elem.ElemModel;
					// Breaking right after Remove keeps the foreach from moving on over a modified
					// list, which would throw InvalidOperationException.
					ListToPutOnScene.Remove(elem);
					break;
				}
			}
		}

		if (_elemModel == null)
		{
			// The grid is searched only when no model was found elsewhere. A grid match goes
			// through the Element overload so its GameObject is destroyed as well.
			_element = m_gridGame.FindElementByElemModelId(_idElem);

		}



		if (_element != null)
		{
			result = this.TrashSellObject(_element, _sendServer, _canSell, _isGift, _force);
		}
		else if (_elemModel != null)
		{
			result = this.TrashSellObject(_elemModel, _sendServer, _canSell, _isGift, _force);
		}



		return result;
	}
	#endregion

	#region Gain
	/// <summary>
	/// Builds a fresh model at the default position on layer "front1" from the item metadata id and
	/// passes it to the model overload.
	/// </summary>
	public void GainItem(uint idMeta)
	{
		// temp id = 0, pos 0
		ElementModel model = new ElementModel(ItemModel.GetItemModel(idMeta), Element.DEFAULT_POS, "front1");
		GainItem(model);
	}

	public void GainItem(ElementModel model)
	{
		// Items whose type id equals 400 are not placed. Their GainValue is popped as a
		// back-office gift gain of type TypeGift, the model is released and its use is logged by
		// model id. Every other model, null included, goes to CreateOnScene.
		if (model != null && model.itemModel.itemTypeId == 400)
		{
			myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.GAIN_BACKOFFICE_GIFT, string.Empty, string.Empty, string.Empty), 
			                      model.itemModel.TypeGift, model.itemModel.GainValue);
			
			ElementModel.ReleaseElem(model);
			
			ActionLog act = new UseGiftItemlog(model.id);
			ActionLoggerManager.instance.AddAction(act);
		}
		else
		{
			CreateOnScene(model);
		}
	}
	#endregion

	#region Init
	/// <summary>
	/// First-time setup of the perfect man. The first-action flag is reset and the login log is
	/// queued before any other log. Each starting item is then created, logged, added to the
	/// wardrobe and worn, and the appearance, shape and name logs follow. INITIALIZED is set last,
	/// after all logs are queued.
	/// </summary>
	public void InitPerfectMan()
	{
		m_player.perfectMan.WearInitClothes();
		ItemModel[] testmodelItems =  m_player.perfectMan.InstanciateTry();

		ElementModel[] testmodels = new ElementModel[testmodelItems.Length];

		Dictionary<uint, uint> clothDictInit = new Dictionary<uint, uint>();
		ActionLog.resetFirstActionLogSent();
		ActionLoggerManager.instance.AddAction(new LoginFirstActionLog(m_player, DirtTime, UsuryTime, false));

		m_player.LogFenvidorType();

		int order = 0;
		while (order < testmodelItems.Length)
		{
			testmodels[order] = new ElementModel(testmodelItems[order], Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);

			InitGlassesLog initGlassesLog = new InitGlassesLog(testmodels[order].itemModel.id);
			ActionLoggerManager.instance.AddAction(initGlassesLog);
			
			m_player.AddElemToWardRobe(testmodels[order], true);
			m_player.perfectMan.WearCloth(testmodels[order], true, true);

			// The dictionary is keyed by item type id, so two starting items of the same type
			// would make Add throw an ArgumentException.
			clothDictInit.Add(testmodels[order].itemModel.itemTypeId, testmodels[order].id);
			order++;
		}
		// One ChangeClothesLog sums up every starting item as type id to element id, after the
		// per-item logs.
		ActionLoggerManager.instance.AddAction(new ChangeClothesLog(clothDictInit));
		
		m_player.perfectMan.SendInitApparenceToWS();

		// save appearance (it's the first appearance but no money has been consumed)
		m_player.perfectMan.SaveTempPlayer();
		
		//Log Shape init
		InitShape log = new InitShape(m_player.shapeType, m_player.ShapeValue);
		ActionLoggerManager.instance.AddAction(log);
		
		//Set myPerfectManName
		ActionLog logName = new SetNameLog(m_player.perfectManName);
		ActionLoggerManager.instance.AddAction(logName);

		HoneyTracksUtil.EnergyBarReceived_Tutorial(HoneyTracksUtil.PARAM_PLAYER_LEVEL, m_player.GetGauge(GDConst.GAUGES.ENERGY));

		m_player.SetState(PMState.TYPE.INITIALIZED, true, true, false);
	}
	#endregion

	#region Market
	/// <summary>
	/// The three color keys are priced from GDModel. Any other key treats its value as an item id,
	/// and unknown ids cost nothing. Payment is all or nothing: with eyes 50 plus an item at 100
	/// coins and 2 love against Money 120, 150 exceeds 120, so nothing is deducted and false is
	/// returned. An empty dictionary costs 0 and returns true.
	/// </summary>
	public bool BuyAppearance(Dictionary<int,int> dico)
	{
		Int32 priceMoney = 0;
		Int32 priceLove = 0;
		bool result = true;

		foreach (KeyValuePair<int, int> pair in dico)
		{
			//first item in pair is property if appearance value
			//second is appearance value
			
			WSConst.AppearanceChange key = (WSConst.AppearanceChange)pair.Key;
			switch(key)
			{
				case WSConst.AppearanceChange.PHYSIC_COLOR_EYES:
				{
					priceMoney += GDModel.instance.priceColorEyes;
					break;
				}
				case WSConst.AppearanceChange.PHYSIC_COLOR_HAIR:
				{
					priceMoney += GDModel.instance.priceColorHair;
					break;
				}
				case WSConst.AppearanceChange.PHYSIC_COLOR_SKIN:
				{
					priceMoney += GDModel.instance.priceColorSkin;
					break;
				}
				default:
				{
					ItemModel item = ItemModel.GetItemModel((uint)pair.Value);
					if(item != null)
					{
						priceMoney += item.GetCoinPrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
						priceLove += item.GetLovePrice(false, ShopModel.TYPE_SHOP2.SHOP_NONE);
					}
					break;
				}
			}
		}

		result = m_player.Money >= priceMoney && m_player.LovePoints >= priceLove;

		if (result)
		{
			m_player.Money-= priceMoney;
			m_player.LovePoints-= priceLove;
		}

		return result;
	}

	/// <summary>
	/// ReopenShop waits for this to reach SUCCEED_CURENCY before retrying a remembered purchase;
	/// the furniture branch of BuyItem resets it to NONE.
	/// </summary>
	public FOLLOW_TRANSACTION TransactionSate 
	{
		get { return m_transactionState; }
		set { m_transactionState = value; }
	}

	public bool BuyItem(ItemModel itemToBuy, ShopModel.TYPE_SHOP2 currentShopType, bool _isGift = false)
	{
		ElementModel emptyElementModel = null;

		// Same purchase; the created model is discarded.
		return BuyItem (itemToBuy, currentShopType, out emptyElementModel, _isGift);
	}


	public bool BuyItem(ItemModel itemToBuy, ShopModel.TYPE_SHOP2 currentShopType, out ElementModel elemBuy, bool _isGift = false)
	{
		// Buying requires a real shop type because prices and promotions come from that shop.
		if (currentShopType == ShopModel.TYPE_SHOP2.SHOP_NONE && itemToBuy != null)
		{
			elemBuy = null;
			Debug.LogError ("Can't buy item id " + itemToBuy.id + " in shop type NONE");
			return false;
		}

		bool result = false;
		elemBuy = null;
		bool isPromoConsum = false;

		// Current mission
		uint missionId = 0;
		bool isMissionOnShopItem = false;
		ShopModel.TYPE_SHOP2 missionShop = ShopModel.TYPE_SHOP2.SHOP_NONE;
		int buyedMissionCount = 0;
		bool        shouldKeepShopPopupOpen          = true;

		m_isGiftElemCurrentlyBuying = _isGift;


		if ((itemToBuy != null) && (m_player != null))
		{
			if (MissionsManager.Instance != null)
			{
				// The mission lookup only fills log fields (mission id, shop, flag); it does not
				// change the price.
				isMissionOnShopItem = MissionsManager.Instance.GetMissionIdAndShopWithItemSpec(itemToBuy.id, out missionShop, out missionId, out buyedMissionCount);
			}

			ShopModel shop = ShopModel.GetShop(currentShopType);

			// The shop's promo percent is cast to float before dividing, so 25 gives 0.25 instead
			// of integer division's 0.
			float promoRate = (float)shop.GetItemPromo(itemToBuy) / 100;
			Int32 priceMoney = (Int32)itemToBuy.GetCoinPrice(true,currentShopType);
			Int32 priceLove = (Int32)itemToBuy.GetLovePrice(true,currentShopType);

			switch((ItemModel.ItemType)itemToBuy.itemTypeId)
			{
				case ItemModel.ItemType.FOOD : 
				{
					if (CheckEnoughMoney(m_player, priceMoney , priceLove, true))
					{
						// Non-stockable food is eaten right away unless it is a gift, and the shop
						// popup is not kept open for it.
						if(!itemToBuy.stockable)
						{
							elemBuy = new ElementModel (0, itemToBuy, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
							elemBuy.shopFrom = currentShopType;
							if(!_isGift)
							{
								// Gift models skip InitId; the same rule applies in the other
								// branches below.
								elemBuy.InitId();
							}
						
							isPromoConsum = ConsumMoneyAndLovePoint(itemToBuy, m_player, promoRate);
							// The logged amount is the love price when ConsumMoneyAndLovePoint
							// reports that love was spent, otherwise the coin price. The same flag
							// becomes info.isUseLove when eating.
							ActionLog log = new BuyItemLog(elemBuy, (int)currentShopType, (isPromoConsum)?priceLove:priceMoney, isPromoConsum, m_player.Money, m_player.LovePoints, isMissionOnShopItem, missionId, missionShop, _isGift);
							ActionLoggerManager.instance.AddAction(log);
							result = true;

							if (!_isGift)
							{
								Character.AdditionalInfo info = new Character.AdditionalInfo();
								info.isUseLove = isPromoConsum;
								info.fromShop = (int)currentShopType;
                                info.catchId = 0;

								myPerfectMan.Eat(elemBuy, true, false, info);
							}

							//HonetTracks 
							//Wish item
							if (itemToBuy.isWishItem)
							{
								HoneyTracksUtil.WishItemPurchase(itemToBuy.id);
							}

							//Boost
							if (itemToBuy.boost_inlove || itemToBuy.boost_factor>1)
							{
								HoneyTracksUtil.BuyBoost(itemToBuy.id);
							}
							shouldKeepShopPopupOpen = false;
						}
						else
						{
							//Back to the shop
							this.SetPopupToReopen("popup_feeding");

							if (!m_player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.FRIDGE) && !_isGift)
							{
								this.ConfirmCleanContainerForStorage(itemToBuy);
							}
							else
							{
								elemBuy = new ElementModel (0, itemToBuy, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
								elemBuy.shopFrom = currentShopType;
								if(!_isGift)
								{
									elemBuy.InitId();
								}
								
								isPromoConsum = ConsumMoneyAndLovePoint(itemToBuy, m_player, promoRate);
								ActionLog log = new BuyItemLog(elemBuy, (int)currentShopType, (isPromoConsum)?priceLove:priceMoney, isPromoConsum, m_player.Money, m_player.LovePoints, isMissionOnShopItem, missionId, missionShop, _isGift);
								ActionLoggerManager.instance.AddAction(log);
								result = true;

								if (!_isGift)
								{
									// StoreFood may still eat the item straight away when the
									// energy gauge is at 0 and the item gives energy.
									this.StoreFood(elemBuy);
								}

								//HonetTracks 
								//Wish item
								if (itemToBuy.isWishItem)
								{
									HoneyTracksUtil.WishItemPurchase(itemToBuy.id);
								}
								
								//Boost
								if (itemToBuy.boost_inlove || itemToBuy.boost_factor>1)
								{
									HoneyTracksUtil.BuyBoost(itemToBuy.id);
								}
							}
							// Set on both paths, so ReopenShop can bring the feeding popup back
							// even when nothing was bought.
							m_readyToReopenPopup = true;
						}
					}
					break;
				}
				case ItemModel.ItemType.CLOTH_OBJECT_TOP :
				case ItemModel.ItemType.CLOTH_OBJECT_PANTS :
				case ItemModel.ItemType.CLOTH_OBJECT_SHOES :
				case ItemModel.ItemType.ACCESSORY_HEAD :
				case ItemModel.ItemType.HAT_TYPE :
				{
					if (CheckEnoughMoney(m_player, priceMoney, priceLove, true))
					{
						// Clothing follows the stockable-food pattern but with the wardrobe: a
						// full wardrobe on a normal purchase only prompts for cleaning, otherwise
						// the item is paid for and added.
						SetPopupToReopen("popup_wardrobe");

						if (!m_player.isContainerEmptySlots(PlayerModel.CONTAINER_TYPE.WARDROBE) && !_isGift)
						{
							this.ConfirmCleanContainerForStorage(itemToBuy);
						}
						else
						{
							elemBuy = new ElementModel (0, itemToBuy, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
							elemBuy.shopFrom = currentShopType;
							if(!_isGift)
							{
								elemBuy.InitId();
							}
						
							isPromoConsum = ConsumMoneyAndLovePoint(itemToBuy, m_player, promoRate);
							ActionLog log = new BuyItemLog(elemBuy, (int)currentShopType, (isPromoConsum)?priceLove:priceMoney, isPromoConsum, m_player.Money, m_player.LovePoints, isMissionOnShopItem, missionId, missionShop, _isGift);
							ActionLoggerManager.instance.AddAction(log);
							result = true;

							if (!_isGift)
							{
								m_player.AddElemToWardRobe(elemBuy);
							}
						}
					}
					break;
				}
				default:
				{
					// Furniture without enough funds is remembered here. ReopenShop retries the
					// purchase once the currency purchase has succeeded.
					if (!CheckEnoughMoney(m_player, priceMoney, priceLove, false))
					{
						m_isReplaceItemBuy = true;
						m_lastItemBuy      = itemToBuy;
						m_lastItemShopType = currentShopType;
						this.TransactionSate = FOLLOW_TRANSACTION.NONE;
					}

					// For gifts the method returns the result of confirming
					// m_elemModelCurrentlyBuying, the model stored by the last AskConfirmBuy, not
					// anything created here.
					if (_isGift)
					{
						return OnConfirmBuy(m_elemModelCurrentlyBuying);
					}

					// No money is spent in this branch and result stays false. The model is marked
					// yetToBuy and carries promoRate so payment can happen when the placement is
					// confirmed.
					shouldKeepShopPopupOpen = false;
					{
						elemBuy = new ElementModel (0, itemToBuy, Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
						elemBuy.shopFrom = currentShopType;
						elemBuy.promo = promoRate;

						elemBuy.yetToBuy = true;

						// TO BUY is preview
						MonoBehaviour monoGraphElement = null;
						// Walls, grounds and floor decor get a GUI preview on the PreviewItem
						// layer; every other item is spawned in the game scene.
						if (itemToBuy.itemTypeId == (uint)ItemModel.ItemType.WALL_TYPE ||
						    itemToBuy.itemTypeId == (uint)ItemModel.ItemType.GROUND_TYPE ||
						    (itemToBuy.itemTypeId == (uint)ItemModel.ItemType.DECOR && itemToBuy.decorType == ItemModel.TYPE_DECOR.ELEMENT_SOL))
						{
							monoGraphElement = ObjectFactory.instance.createObjectPreview(elemBuy, parentGUI.gameObject, true, 40, (int)Config.Layers.PreviewItem);
						}
						else
						{
							monoGraphElement = ObjectFactory.instance.createObject(elemBuy, parentGameScene, false);
						}

						if (monoGraphElement != null )
						{
							bool upgradeInsteadOfPlacement = false;
							// Buying a container when one of the same type is already placed asks
							// to upgrade the first one found instead of starting drag-and-drop.
							if (itemToBuy.isContainer)
							{
								List<Element> elementInFrontList = FindElementListByItemType(itemToBuy.itemTypeId);
								if (elementInFrontList != null && elementInFrontList.Count>0)
								{
									ContainerObject container = monoGraphElement as ContainerObject;
									if(container != null)
									{
										container.AskForUpgrade(elementInFrontList[0]);
										upgradeInsteadOfPlacement = true;
									}
								}
							}
							if (!upgradeInsteadOfPlacement)
							{
								mainCamera.GetComponent<PickingContext>().DragAndDropElement(monoGraphElement, itemToBuy);
							}
						}
						//Used to notice handleSelect that its not a false placement
						m_justBought = true;
					}
					break;
				}
			}
		}

		// Only purchases that keep the shop open (stockable food and clothing) reach this. If the
		// AI takes the new item as a wanted item, the reopen target is cleared and the ready flag
		// is dropped.
		if (elemBuy != null && shouldKeepShopPopupOpen)
		{
			//Try to consume wish item
			if ( !_isGift && myPerfectMan.aiController.ManageItemWanted(ref elemBuy, true ))
			{
				SetPopupToReopen(String.Empty);
				m_readyToReopenPopup = false;
			}
		}

		if (_isGift)
		{
			// Gift purchases never hand a model back to the caller.
			elemBuy = null;
		}
		return result;
	}

	public void SetPopupToReopen(String name)
	{
		// An empty name means there is nothing to reopen; ReopenShop checks for it.
		m_popupToReopen = name;
	}

	public void ReopenShop()
	{
		// Does nothing unless a reopen is pending, a popup name is set and no popup is currently
		// shown, so calls made while these are unmet leave all state as it is.
		if (m_readyToReopenPopup && m_popupToReopen != String.Empty && !PopupManager.instance.IsPopupShown)
		{
			if(m_isReplaceItemBuy)
			{
				// In retry mode the purchase is replayed only once the currency transaction has
				// succeeded; both flags are cleared first so the replay is not triggered twice.
				if(this.TransactionSate == FOLLOW_TRANSACTION.SUCCEED_CURENCY)
				{
					m_readyToReopenPopup = false;
					m_isReplaceItemBuy = false;
					this.BuyItem(m_lastItemBuy, m_lastItemShopType);
				}
			}
			else
			{
				m_readyToReopenPopup = false;
				List<object> list = new List<object>();
				// Only the fridge popup gets an argument, the player's current fridge container.
				if(m_popupToReopen == "popup_fridge")
				{
					list.Add(m_player.GetCurrentContainer(PlayerModel.CONTAINER_TYPE.FRIDGE));
				}
				PopupManager.instance.OpenPopupWhenPossible(0, m_popupToReopen, list.ToArray());
			}
		}
	}

	/// <summary>
	/// Stores the pending purchase in fields that the confirm and cancel callbacks read, so a new
	/// call replaces any earlier pending one. Containers are confirmed through OnConfirmContainer
	/// and everything else goes straight to OnConfirmBuy. The game is paused while the cursor asks.
	/// </summary>
	public void AskConfirmBuy(MonoBehaviour elemGraph, ElementModel modelToBuy, EditableObject toPutOn = null, RoomInformation tempRoom = null)
	{
		m_elemModelCurrentlyBuying = modelToBuy;
		m_isGiftElemCurrentlyBuying = false;
		m_roomCurrentlyBuying = tempRoom;
		m_grahicViewElemCurrentlyBuying = elemGraph;
		m_toPutOnWhenBuyed = toPutOn;
		CallBackBtnMethod confCall = null;
		if (modelToBuy.itemModel.isContainer)
		{
			confCall = OnConfirmContainer;
		}
		else
		{
			confCall = OnConfirmBuy;
		}
		m_cursor.AskConfirmBuy(m_grahicViewElemCurrentlyBuying as Element, modelToBuy, confCall, OnAnnullBuy);
		PauseGame(true);
	}

	/// <summary>
	/// When upgrading to a container with fewer slots, a warning popup asks again before buying.
	/// For example, old nbContainer 20 and new 10 opens "txt_popup_small_container" and returns
	/// true, while an equal or larger container confirms directly.
	/// </summary>
	private bool OnConfirmContainer(object param)
	{
		Element graphicElem = m_grahicViewElemCurrentlyBuying as Element;
		if (graphicElem != null)
		{
			ElementModel oldModel = graphicElem.upgradingElemModel;
			if ( oldModel != null && oldModel.itemModel.nbContainer > graphicElem.itemModel.nbContainer)
			{
				PopupManager.instance.OpenPopup("popup_gen", "txt_popup_small_container", m_elemModelCurrentlyBuying, new CallBackBtnMethod(OnConfirmBuy), new CallBackBtnMethod(OnAnnullBuy));
				return true;
			}
		}
		return OnConfirmBuy(param);
	}
	#endregion
}
