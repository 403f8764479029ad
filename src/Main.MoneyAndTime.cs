/*
 * Runs the confirm and cancel steps of a pending shop purchase, checks and charges coins and love
 * points, values the player's home and body, and keeps the game's pause flags and clock. A
 * purchase lives in shared fields (the element model, its graphic view, the support to put it on,
 * the room and the gift flag). OnConfirmBuy checks the price with CheckEnoughMoney, validates
 * placement, charges through ConsumMoneyAndLovePoint, logs through ActionLoggerManager, and then
 * clears those fields itself or through DestroyItemCurrentlyBuy. Four pause flags combine in
 * isGamePaused, and each setter calls OnPause to push the result to the character and HUD.
 * UpdatePause tracks pause transitions for pauseDeltaTime, and ActualTime adds the elapsed time to
 * the last server time.
 */
using MelviFen.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Core;

public partial class Main : MonoBehaviour
{
    /// <summary>
    /// Confirms the pending purchase and returns true on every path. param must be the very same
    /// object as m_elemModelCurrentlyBuying, compared by reference. On a mismatch, a null model or
    /// a shortfall, nothing is bought and the pending item is destroyed at the end.
    /// </summary>
    bool OnConfirmBuy(object param)
    {
        bool consumMoney = false;
        // Starts true so every branch that does not complete a purchase ends in
        // DestroyItemCurrentlyBuy. It is cleared only once placement has passed, and rooms set it
        // back to true.
        bool destroyNotUsedItem = true;
        bool upgrade = false;
        UInt32 missionId = 0;
        ShopModel.TYPE_SHOP2 shopType = ShopModel.TYPE_SHOP2.SHOP_NONE;
        bool isMission = false;
        Int32 shopItemIdx = 0;
        // Unpauses the game through PauseGame, which only clears this one flag. Focus, external or
        // inactivity pauses stay in force.
        PauseGame(false);
        mainCamera.GetComponent<CameraBehaviour>().LockZoom = false;
        if (param != m_elemModelCurrentlyBuying) // test
        {
            Debug.Log("Error elem buy confirmation incorrect");
        }
        else
        {
            if (m_elemModelCurrentlyBuying != null)
            {
                Debug.Log("OnConfirmBuy " + m_elemModelCurrentlyBuying.ToString());
                // Applies the promo factor before rounding. For example, promo 0.8 on a coin price
                // of 13 gives 10.4, which rounds to 10. Mathf.RoundToInt sends halves to the even
                // integer, so 0.5 × 5 = 2.5 gives 2.
                int moneyPrice = Mathf.RoundToInt(m_elemModelCurrentlyBuying.promo * m_elemModelCurrentlyBuying.itemModel.GetCoinPrice());
                int lovePrice = Mathf.RoundToInt(m_elemModelCurrentlyBuying.promo * m_elemModelCurrentlyBuying.itemModel.GetLovePrice());
                // Passes false so CheckEnoughMoney opens no popup, because the else branch below
                // opens its own popup with a cancel callback. Both currencies must be covered at
                // once.
                if (CheckEnoughMoney(m_player, moneyPrice, lovePrice, false))
                {
                    // check placement possibility 
                    if (m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.GROUND_TYPE &&
                         m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.WALL_TYPE &&
                         m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.ROOM) // check just for elements not wall or floor paint or room
                    {
                        // Putting the item on a support needs all three: a target, a target that
                        // can support, and an item posable on supports. If PutOn refuses, the
                        // purchase is dropped and the method returns early.
                        // DestroyItemCurrentlyBuy has already cleared every pending field at that
                        // point.
                        if (m_toPutOnWhenBuyed != null && m_toPutOnWhenBuyed.ElemModel.itemModel.canSupport &&
                            m_elemModelCurrentlyBuying.itemModel.posableOnSupport)
                        {
                            if (!((StandardObject)m_toPutOnWhenBuyed).PutOn((StandardObject)m_grahicViewElemCurrentlyBuying))
                            {
                                DestroyItemCurrentlyBuy();
                                return true;
                            }
                        }
                        else
                        {
                            // Otherwise the view is taken as an EditableObject. Leaving edition
                            // mode validates its spot, and a false result from
                            // setEditionMode(false) drops the purchase.
                            EditableObject elem = m_grahicViewElemCurrentlyBuying as EditableObject;
                            if (elem.editionMode && !elem.setEditionMode(false))
                            {
                                DestroyItemCurrentlyBuy();
                                return true;
                            }
                        }
                    }
                    else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM)
                    {
                        // A room can only be bought when it exists and reports PositionOk.
                        // Otherwise the purchase is dropped with no charge.
                        if (m_roomCurrentlyBuying == null || !m_roomCurrentlyBuying.PositionOk)
                        {
                            DestroyItemCurrentlyBuy();
                            return true;
                        }
                    }
                    // From here on the purchase is accepted. The model stops being marked
                    // yetToBuy, and the view is kept instead of destroyed.
                    m_elemModelCurrentlyBuying.yetToBuy = false;
                    destroyNotUsedItem = false;
                    if (MissionsManager.Instance != null)
                    {
                        // Fills the shop type, mission id and shop item index for the logs below.
                        // Without a MissionsManager, the defaults stay in place: isMission false,
                        // missionId 0 and SHOP_NONE.
                        isMission = MissionsManager.Instance.GetMissionIdAndShopWithItemSpec(m_elemModelCurrentlyBuying.itemModel.id, out shopType, out missionId, out shopItemIdx);
                    }

                    if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM)
                    {
                        if (m_roomCurrentlyBuying != null && m_roomCurrentlyBuying.PositionOk)
                        {
                            // The room gets its id and a start time from ActualTime before AddRoom
                            // registers it.
                            m_roomCurrentlyBuying.InitId();
                            m_roomCurrentlyBuying.StartTime = ActualTime;
                            m_roomCurrentlyBuying.ScreenShotOnceOver = true;
                            AddRoom(m_roomCurrentlyBuying);

                            SoundManager.Instance.PlaySFX("buy_room");


                            // consumMoney holds whether love points were charged, not whether any
                            // payment happened.
                            consumMoney = ConsumMoneyAndLovePoint(m_elemModelCurrentlyBuying.itemModel, m_player, m_elemModelCurrentlyBuying.promo);


                        }
                        // Rooms still end through DestroyItemCurrentlyBuy. For ROOM items that
                        // destroys m_grahicViewElemCurrentlyBuying, while the Room object has
                        // already been handed to AddRoom.
                        destroyNotUsedItem = true;
                    }
                    else
                    {
                        // Every purchase other than a room is charged here, before its sound plays
                        // and before the logs read the balances.
                        consumMoney = ConsumMoneyAndLovePoint(m_elemModelCurrentlyBuying.itemModel, m_player, m_elemModelCurrentlyBuying.promo);
                        // Furniture-like types play "buy_furniture", clothing and head types play
                        // "buy_food", and all other types play nothing.
                        switch ((ItemModel.ItemType)m_elemModelCurrentlyBuying.itemModel.itemTypeId)
                        {
                            case ItemModel.ItemType.BED:
                            case ItemModel.ItemType.WARDROBE:
                            case ItemModel.ItemType.LIGHT:
                            case ItemModel.ItemType.CHAIR:
                            case ItemModel.ItemType.SOFA:
                            case ItemModel.ItemType.TABLE:
                            case ItemModel.ItemType.DESK:
                            case ItemModel.ItemType.ELECTRO_HIFI:
                            case ItemModel.ItemType.FRIDGE:
                            case ItemModel.ItemType.SINK:
                            case ItemModel.ItemType.DIVERS_KITCHEN:
                            case ItemModel.ItemType.SHOWER:
                            case ItemModel.ItemType.BATHTUB:
                            case ItemModel.ItemType.TOILETS:
                            case ItemModel.ItemType.DIVER_BATHROOM:
                            case ItemModel.ItemType.CARPET:
                            case ItemModel.ItemType.PLANTS:
                            case ItemModel.ItemType.GAMES:
                            case ItemModel.ItemType.BALL:
                            case ItemModel.ItemType.OTHER:
                            case ItemModel.ItemType.SPORT:
                                SoundManager.Instance.PlaySFX("buy_furniture");
                                break;
                            case ItemModel.ItemType.CLOTH_OBJECT_TOP:
                            case ItemModel.ItemType.CLOTH_OBJECT_PANTS:
                            case ItemModel.ItemType.CLOTH_OBJECT_SHOES:
                            case ItemModel.ItemType.ACCESSORY_HEAD:
                            case ItemModel.ItemType.HAT_TYPE:
                                SoundManager.Instance.PlaySFX("buy_food");
                                break;
                            default:
                                break;

                        }

                        if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.GROUND_TYPE)
                        {
                            // Painting a floor records the new item id on the room found by the
                            // GroundPlane's roomId. If no room matches, this is skipped.
                            Room room = GetRoom(((GroundPlane)m_grahicViewElemCurrentlyBuying).roomId);
                            if (room != null)
                            {
                                room.floorItemId = m_elemModelCurrentlyBuying.itemModel.id;
                            }
                        }
                    }

                    if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.WALL_TYPE)
                    {
                        WallSection wallSection = (WallSection)m_grahicViewElemCurrentlyBuying;
                        // The logged Money and LovePoints are read after the charge above, so they
                        // are the balances after the purchase.
                        ActionLoggerManager.instance.AddAction(new ChangeWallPaintLog(wallSection.roomId, wallSection.orientation, m_elemModelCurrentlyBuying, (int)m_elemModelCurrentlyBuying.shopFrom, m_elemModelCurrentlyBuying.itemModel.isLovePrice, m_player.Money, m_player.LovePoints, isMission, missionId, shopType));

                        // Runs cleanWastes on the repainted wall section once its paint log is
                        // queued.
                        wallSection.cleanWastes();
                    }
                    else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.GROUND_TYPE)
                    {
                        // The ground paint log passes the literal 1 where the other logs pass the
                        // shop the item came from.
                        ActionLoggerManager.instance.AddAction(new ChangeGroundPaintLog(((GroundPlane)m_grahicViewElemCurrentlyBuying).roomId, m_elemModelCurrentlyBuying, 1, m_elemModelCurrentlyBuying.itemModel.isLovePrice, m_player.Money, m_player.LovePoints, isMission, missionId, shopType));
                    }
                    else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM)
                    {
                        if (m_roomCurrentlyBuying != null && m_roomCurrentlyBuying.PositionOk)
                        {
                            // Guarded by the same PositionOk test as the charge, so a room log is
                            // only written when the room was added and paid for.
                            ActionLoggerManager.instance.AddAction(new BuyRoomLog(m_elemModelCurrentlyBuying.position, m_roomCurrentlyBuying, (int)m_roomCurrentlyBuying.Id, (int)m_elemModelCurrentlyBuying.shopFrom, m_elemModelCurrentlyBuying.itemModel.isLovePrice, m_player.Money, m_player.LovePoints, isMission, missionId, shopType));
                        }
                    }
                    else
                    {
                        uint previousIdItemUpgr = 0;
                        ElementModel oldElementModel = null;

                        // A non-null upgradingElemModel on the new element means it replaces an
                        // existing element.
                        Element elemNewItem = m_elemModelCurrentlyBuying.element;

                        if (elemNewItem != null)
                        {
                            oldElementModel = elemNewItem.upgradingElemModel;
                            if (oldElementModel != null)
                            {
                                // The replaced model's id is read before ConfirmUpgrade(true)
                                // runs, so the log can name it. upgrade takes ConfirmUpgrade's
                                // result, and that result picks the log type below.
                                previousIdItemUpgr = oldElementModel.id;

                                upgrade = elemNewItem.ConfirmUpgrade(true);
                            }
                        }

                        // update model
                        m_elemModelCurrentlyBuying.InitId();

                        if (m_elemModelCurrentlyBuying.element != null)
                        {
                            // Adds the element's skill bonus once the purchase is final. The
                            // cancel path never reaches this.
                            m_elemModelCurrentlyBuying.element.AddSkillBonus();
                        }

                        if (m_elemModelCurrentlyBuying.isOnAnotherObject && m_toPutOnWhenBuyed != null)
                        {
                            ((StandardObject)m_toPutOnWhenBuyed).ReinitOccupZoneOn();
                        }
                        // add action to Logger
                        if (upgrade)
                        {
                            // Logs an upgrade with the replaced item's id in place of a price.
                            ActionLoggerManager.instance.AddAction(new UpgradeItemLog(m_elemModelCurrentlyBuying, previousIdItemUpgr, (int)m_elemModelCurrentlyBuying.shopFrom, consumMoney, m_player.Money, m_player.LovePoints, isMission, missionId, shopType));
                        }
                        else
                        {
                            // Logs the love price when love points were charged and the coin price
                            // otherwise. For example, coin 200 and love 0 logs 200. An item with
                            // both prices logs only its love price.
                            ActionLoggerManager.instance.AddAction(new BuyItemLog(m_elemModelCurrentlyBuying, (int)m_elemModelCurrentlyBuying.shopFrom, consumMoney ? lovePrice : moneyPrice, consumMoney, m_player.Money, m_player.LovePoints, isMission, missionId, shopType));
                        }
                        // Picks one placement log: on a support if it sits on another object, else
                        // on a wall for wall objects and decorations, else on the floor with its x
                        // and y position and orientation.
                        if (m_elemModelCurrentlyBuying.itemModel.posableOnSupport && m_elemModelCurrentlyBuying.isOnAnotherObject)
                        {
                            ActionLoggerManager.instance.AddAction(new PutOnSupportLog(m_elemModelCurrentlyBuying, m_elemModelCurrentlyBuying.objectThisIsOn.ElemModel.id, m_elemModelCurrentlyBuying.idPosOnOject));
                        }
                        else if (m_elemModelCurrentlyBuying.itemModel.wallObject || m_elemModelCurrentlyBuying.itemModel.wallDecoration)
                        {
                            ActionLoggerManager.instance.AddAction(new PutOnWallLog(m_elemModelCurrentlyBuying));
                        }
                        else
                        {
                            ActionLoggerManager.instance.AddAction(new PutOnFloorLog(m_elemModelCurrentlyBuying, new Vector2(m_elemModelCurrentlyBuying.position.x, m_elemModelCurrentlyBuying.position.y), m_elemModelCurrentlyBuying.GetOrientation()));
                        }
                        // A bought gift is removed from the received gifts, first by id. If that
                        // call returns false, the model overload of TrashSellObject is tried. The
                        // gift flow then drops any popup waiting to reopen.
                        if (m_isGiftElemCurrentlyBuying)
                        {
                            // destroy the gift from end of received gifts
                            if (!Instance.TrashSellObject(m_elemModelCurrentlyBuying.id, true))
                            {
                                Instance.TrashSellObject(m_elemModelCurrentlyBuying, true);
                            }
                            m_readyToReopenPopup = false;
                            SetPopupToReopen(String.Empty);
                        }
                        else
                        {
                            // A normal purchase ends the character's boredom and hands it the new
                            // element.
                            myPerfectMan.aiController.bored = false;
                            myPerfectMan.NewBuyedElement(m_elemModelCurrentlyBuying.element);
                        }
                    }

                    // re-init the wanting list
                    if (!m_isGiftElemCurrentlyBuying)
                    {
                        // Runs for every accepted non-gift purchase, rooms and paints included.
                        // The field is passed by ref, so ManageItemWanted can replace it before
                        // the cleanup below.
                        myPerfectMan.aiController.ManageItemWanted(ref m_elemModelCurrentlyBuying, true);
                    }
                }
                else
                {
                    // On a shortfall, a popup is only marked to reopen when m_justBought is set.
                    if (m_justBought)
                        m_readyToReopenPopup = true;
                    PopupNoMoney.CallBackPopupNoMoney callBackPopupNoMoney =
                    delegate(PopupNoMoney.RESULT result, System.Object cbparam)
                    {
                        if (result == PopupNoMoney.RESULT.CANCEL)
                        {
                            // Closing the no-money popup without buying credits drops the replace-item mode.
                            m_isReplaceItemBuy = false;
                        }
                    };
                    // open the popup to sell
                    PopupManager.instance.OpenPopup("popup_no_money", new object[] { PopupNoMoney.MODE.ADD, (m_player.Money < moneyPrice), (m_player.LovePoints < lovePrice), callBackPopupNoMoney });
                }
            }
        }

        // authorize scroll background
        CameraBehaviour cbehaviour = mainCamera.GetComponent<CameraBehaviour>();
        cbehaviour.LockZoom = false;

        // A discarded purchase is rolled back by DestroyItemCurrentlyBuy. A kept one only has its
        // references cleared, which leaves its view in the scene. Either way the gift flag is
        // reset.
        if (destroyNotUsedItem)
        {
            DestroyItemCurrentlyBuy();
        }
        else
        {
            m_isGiftElemCurrentlyBuying = false;
            m_elemModelCurrentlyBuying = null;
            m_grahicViewElemCurrentlyBuying = null;
            m_toPutOnWhenBuyed = null;
            m_roomCurrentlyBuying = null;
        }
        return true;
    }

    /// <summary>
    /// Cancels the pending purchase and rolls back its preview. Unlike a confirm, it always marks
    /// the previous popup to reopen and always leaves replace-item mode.
    /// </summary>
    bool OnAnnullBuy(object param)
    {
        PauseGame(false);
        // authorize scroll background
        CameraBehaviour cbehaviour = mainCamera.GetComponent<CameraBehaviour>();
        cbehaviour.LockZoom = false;
        DestroyItemCurrentlyBuy();
        m_readyToReopenPopup = true;
        m_isReplaceItemBuy = false;
        return true;
    }

    /// <summary>Ends the purchase in progress as its cancel does (a room let go where it cannot stand).</summary>
    public void AnnullBuy()
    {
        OnAnnullBuy(null);
    }


    /// <summary>
    /// Rolls back the preview of a pending purchase according to its type. A room's view is
    /// destroyed. Wall and floor paint get their old item back through RestoreOldItem. Other
    /// elements undo any upgrade with ConfirmUpgrade(false), leave the grid and are destroyed.
    /// </summary>
    void DestroyItemCurrentlyBuy()
    {
        if (m_elemModelCurrentlyBuying != null)
        {
            if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.ROOM)
            {
                Destroy(m_grahicViewElemCurrentlyBuying);
            }
            else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.WALL_TYPE)
            {
                WallSection wsTmp = m_grahicViewElemCurrentlyBuying as WallSection;
                if (wsTmp != null)
                {
                    wsTmp.RestoreOldItem();
                }
            }
            else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId == (uint)ItemModel.ItemType.GROUND_TYPE)
            {
                GroundPlane wsTmp = m_grahicViewElemCurrentlyBuying as GroundPlane;
                if (wsTmp != null)
                {
                    wsTmp.RestoreOldItem();
                }
            }
            else if (m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.WALL_TYPE &&
                m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.GROUND_TYPE &&
                m_elemModelCurrentlyBuying.itemModel.itemTypeId != (uint)ItemModel.ItemType.ROOM)
            {
                Element elemTmp = m_grahicViewElemCurrentlyBuying as Element;
                if (elemTmp != null)
                {
                    elemTmp.ConfirmUpgrade(false);
                }
                m_gridGame.RemoveElement(elemTmp);
                Destroy(m_grahicViewElemCurrentlyBuying);
            }
        }
        // These fields are cleared even when no model was pending, so calling this twice is
        // harmless.
        m_grahicViewElemCurrentlyBuying = null;
        m_elemModelCurrentlyBuying = null;
        m_roomCurrentlyBuying = null;
        m_toPutOnWhenBuyed = null;
        m_isGiftElemCurrentlyBuying = false;
    }

    /// <summary>
    /// A null player counts as not enough and opens no popup. Both prices must fit: with Money 100
    /// and LovePoints 5, a price of 100 coins and 6 love is refused, and the popup flags are false
    /// for coins and true for love.
    /// </summary>
    public bool CheckEnoughMoney(PlayerModel playerToTest, int coinPrice, int lovePrice, bool _openPopupNoMoney = true)
    {
        if (playerToTest == null)
        {
            return false;
        }
        bool bEnoughMoney = (lovePrice <= playerToTest.LovePoints) && (coinPrice <= playerToTest.Money);

        if (_openPopupNoMoney && (!bEnoughMoney))
        {
            PopupManager.instance.OpenPopup("popup_no_money",
                new object[] { PopupNoMoney.MODE.ADD, (playerToTest.Money < coinPrice), (playerToTest.LovePoints < lovePrice) });
            // Marks the previous popup to reopen once the no-money popup closes. This only happens
            // when the popup was opened.
            m_readyToReopenPopup = true;
        }
        return bEnoughMoney;
    }

    /// <summary>
    /// A null or non-buyable item is refused with no popup. Prices come from GetCoinPrice(true) and
    /// GetLovePrice(true), and no promo factor is applied.
    /// </summary>
    public bool CheckEnoughMoney(PlayerModel playerToTest, ItemModel _itemModel, bool _openPopupNoMoney)
    {
        if (_itemModel == null || !_itemModel.isBuyable)
        {
            return false;
        }
        int coinPrice = _itemModel.GetCoinPrice(true);
        int lovePrice = _itemModel.GetLovePrice(true);

        return CheckEnoughMoney(playerToTest, coinPrice, lovePrice, _openPopupNoMoney);
    }

    /// <summary>
    /// Same check against the main player through the Player property, and opening the popup by
    /// default.
    /// </summary>
    public bool CheckEnoughMoney(ItemModel _itemModel, bool _openPopupNoMoney = true)
    {
        if (_itemModel == null || !_itemModel.isBuyable)
        {
            return false;
        }
        int coinPrice = _itemModel.GetCoinPrice(true);
        int lovePrice = _itemModel.GetLovePrice(true);

        return CheckEnoughMoney(Player, coinPrice, lovePrice, _openPopupNoMoney);
    }

    /// <summary>
    /// Charges a promo-adjusted price and reports the purchase to HoneyTracksUtil. It returns
    /// whether love points were charged. A null item charges nothing, reports nothing and returns
    /// false.
    /// </summary>
    public bool ConsumMoneyAndLovePoint(ItemModel itemToBuy, PlayerModel buyingPlayer, float percentPromo)
    {
        if (itemToBuy == null)
        {
            return false;
        }

        // Rounds the same way as OnConfirmBuy, so the charge equals the amount that was checked.
        int coinPrice = Mathf.RoundToInt(percentPromo * itemToBuy.GetCoinPrice());
        int lovePrice = Mathf.RoundToInt(percentPromo * itemToBuy.GetLovePrice());

        // Any non-zero love price makes the purchase count as a love-point spend, and its love
        // price becomes the reported cost.
        CharacterConstants.TYPE_GAINS currency = (lovePrice > 0) ? CharacterConstants.TYPE_GAINS.LOVE_POINTS : CharacterConstants.TYPE_GAINS.MONEY;
        int cost = (lovePrice > 0) ? lovePrice : coinPrice;
        uint itemId = itemToBuy.id;

        // The first matching category wins: energy items, then love potions, then skill boosts
        // with boost_factor above 1, then ordinary items. For example, an item with energyPercent
        // set and boost_inlove also set is reported as an energy drink only.
        if (itemToBuy.energyPercent != 0)
        {
            HoneyTracksUtil.CurrencySpent_EnergyDrinks(currency, HoneyTracksUtil.GetHoneyTrackItemName(itemId), cost);
            HoneyTracksUtil.BuyPotion(HoneyTracksUtil.category_Energy, HoneyTracksUtil.GetHoneyTrackItemName(itemId),
                HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
        }
        else if (itemToBuy.boost_inlove)
        {
            HoneyTracksUtil.CurrencySpent_LovePotion(currency, HoneyTracksUtil.GetHoneyTrackItemName(itemId), cost);
            HoneyTracksUtil.BuyPotion(HoneyTracksUtil.category_LovePotion, HoneyTracksUtil.GetHoneyTrackItemName(itemId),
                HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
        }
        else if (itemToBuy.boost_factor > 1)
        {
            HoneyTracksUtil.CurrencySpent_SkillBoosts(currency, HoneyTracksUtil.GetHoneyTrackItemName(itemId), cost);
            HoneyTracksUtil.BuyPotion(HoneyTracksUtil.category_SkillBoosts, HoneyTracksUtil.GetHoneyTrackItemName(itemId),
                HoneyTracksUtil.PARAM_PLAYER_LEVEL, 1);
        }
        else
        {
            // Ordinary items are reported as bought with HC when paid in love points and with SC
            // when paid in coins, then reported again as a currency spend.
            if (currency == CharacterConstants.TYPE_GAINS.LOVE_POINTS)
            {
                HoneyTracksUtil.BuyingItemWithHC(HoneyTracksUtil.GetHoneyTrackItemCategoryName(itemId),
                    HoneyTracksUtil.GetHoneyTrackItemName(itemId), HoneyTracksUtil.PARAM_PLAYER_LEVEL, cost);
            }
            else
            {
                HoneyTracksUtil.BuyingItemWithSC(HoneyTracksUtil.GetHoneyTrackItemCategoryName(itemId),
                    HoneyTracksUtil.GetHoneyTrackItemName(itemId), HoneyTracksUtil.PARAM_PLAYER_LEVEL, cost);
            }

            HoneyTracksUtil.CurrencySpent_BuyingItem(
                currency,
                HoneyTracksUtil.GetHoneyTrackItemCategoryName(itemId),
                HoneyTracksUtil.GetHoneyTrackItemName(itemId), cost);
        }

        // The analytics calls above run before the charge and do not depend on its result.
        return ConsumMoneyAndLovePoint(buyingPlayer, coinPrice, lovePrice);
    }

    /// <summary>
    /// Charges each non-zero price. Both currencies can be taken in one call. It returns true when
    /// a love price was given, whatever the coin price, and false for a null player.
    /// </summary>
    public bool ConsumMoneyAndLovePoint(PlayerModel buyingPlayer, int coinPrice, int lovePrice = 0)
    {
        if (buyingPlayer == null)
        {
            return false;
        }

        bool paidLovePoint = false;

        if (lovePrice != 0)
        {
            if (m_player == buyingPlayer)
            {
                // The main player pays through PopGains with a negative love gain.
                Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.CONSUME_MONEY), CharacterConstants.TYPE_GAINS.LOVE_POINTS, -lovePrice);
            }
            else
            {
                // for visitors
                buyingPlayer.LovePoints = Mathf.Max(0, buyingPlayer.LovePoints - lovePrice);
            }
            paidLovePoint = true;
        }

        if (coinPrice != 0)
        {
            if (m_player == buyingPlayer)
            {
                Instance.myPerfectMan.PopGains(new Const.SGainInfo(Const.GAINFROM.CONSUME_MONEY), CharacterConstants.TYPE_GAINS.MONEY, -coinPrice);
            }
            else
            {
                // for visitors
                buyingPlayer.Money = Mathf.Max(0, buyingPlayer.Money - coinPrice);
            }
        }
        return paidLovePoint;


    }

    /// <summary>
    /// Sums the full catalogue prices of everything the player owns in the home. That covers
    /// floors, room models, painted wall sections, floor and wall elements, and the items kept in
    /// the cave, fridge and wardrobe. Both outputs start at zero, and no promo factor is applied.
    /// </summary>
    public void GetRoomPrice(out int nbCoins, out int nbLove)
    {
        nbCoins = 0;
        nbLove = 0;

        ItemModel itemModel;

        foreach (Room room in m_gridGame.listRooms)
        {
            // A floorItemId of 0 means no floor paint, so that room adds nothing for its floor.
            if (room.floorItemId != 0)
            {
                itemModel = ItemModel.GetItemModel(room.floorItemId);
                nbCoins += itemModel.GetCoinPrice();
                nbLove += itemModel.GetLovePrice();
            }

            if (room.RoomModel != null)
            {
                itemModel = room.RoomModel;
                nbCoins += itemModel.GetCoinPrice();
                nbLove += itemModel.GetLovePrice();
            }

            // for the walls
            foreach (WallSection wallSection in room.listWallSections)
            {
                // Wall sections with itemId 0 carry no paint and add nothing.
                if (wallSection.itemId != 0)
                {
                    itemModel = wallSection.itemModel;
                    nbCoins += itemModel.GetCoinPrice();
                    nbLove += itemModel.GetLovePrice();
                }
            }

            foreach (Element elem in room.listElements)
            {
                itemModel = elem.itemModel;
                nbCoins += itemModel.GetCoinPrice();
                nbLove += itemModel.GetLovePrice();
            }

            // the grisgris belongs to the walls
            foreach (Element elem in room.listWallElements)
            {
                itemModel = elem.itemModel;
                nbCoins += itemModel.GetCoinPrice();
                nbLove += itemModel.GetLovePrice();
            }
            
        }


        foreach (ElementModel elemModel in m_player.FurnituresCave)
        {
            nbCoins += elemModel.itemModel.GetCoinPrice();
            nbLove += elemModel.itemModel.GetLovePrice();
        }

        foreach (ElementModel foodItem in m_player.FridgeElemModelList)
        {
            nbCoins += foodItem.itemModel.GetCoinPrice();
            nbLove += foodItem.itemModel.GetLovePrice();
        }

        foreach (ElementModel clothingItem in m_player.ElemsWardrobe)
        {
            nbCoins += clothingItem.itemModel.GetCoinPrice();
            nbLove += clothingItem.itemModel.GetLovePrice();
        }
    }

    /// <summary>
    /// Sums the catalogue prices of the body parts the player currently wears: beard, eyes, hair,
    /// every non-zero head slot and mouth. An id of 0 means nothing is worn there and adds nothing.
    /// </summary>
    public void GetPlayerPrice(out int nbCoins, out int nbLove)
    {
        nbCoins = 0;
        nbLove = 0;

        ItemModel itemModel;

        if (m_player.currentBeard != 0)
        {
            itemModel = ItemModel.GetItemModel(m_player.currentBeard);
            nbCoins += itemModel.GetCoinPrice();
            nbLove += itemModel.GetLovePrice();
        }
        if (m_player.currentEyes != 0)
        {
            itemModel = ItemModel.GetItemModel(m_player.currentEyes);
            nbCoins += itemModel.GetCoinPrice();
            nbLove += itemModel.GetLovePrice();
        }
        if (m_player.currentHairs != 0)
        {
            itemModel = ItemModel.GetItemModel(m_player.currentHairs);
            nbCoins += itemModel.GetCoinPrice();
            nbLove += itemModel.GetLovePrice();
        }

        // currentHead maps slots to item ids. Only the item ids in the values are priced.
        foreach (KeyValuePair<uint, uint> pair in m_player.currentHead)
        {
            if (pair.Value != 0)
            {
                itemModel = ItemModel.GetItemModel(pair.Value);
                nbCoins += itemModel.GetCoinPrice();
                nbLove += itemModel.GetLovePrice();
            }
        }

        if (m_player.currentMouth != 0)
        {
            itemModel = ItemModel.GetItemModel(m_player.currentMouth);
            nbCoins += itemModel.GetCoinPrice();
            nbLove += itemModel.GetLovePrice();
        }
    }

    /// <summary>
    /// Writes the current balances and both valuations to the Unity console.
    /// </summary>
    void DumpWealth()
    {
        int nbCoinCurrent = m_player.Money;
        int nbLoveCurrent = m_player.LovePoints;
        int nbRoomCoin, nbRoomLove;
        GetRoomPrice(out nbRoomCoin, out nbRoomLove);

        int nbPlayerCoin, nbPlayerLove;
        GetPlayerPrice(out nbPlayerCoin, out nbPlayerLove);

        Debug.Log("current coin=" + nbLoveCurrent + " love=" + nbCoinCurrent + " room coin=" + nbRoomCoin + " room love=" + nbRoomLove +
                 " body coin=" + nbPlayerCoin + " body love=" + nbPlayerLove + "\n");
    }

    public void CallMenInGrey()
    {
        // The two sums' names are crossed from here on: loveEarned gathers the coins (the rooms' and
        // body's coin prices, minus the coin price of the call) and is logged first, as the money is
        // in every log; coinEarned gathers the love points.
        int coinEarned = m_player.LovePoints;
        int loveEarned = m_player.Money;

        int nbRoomCoin, nbRoomLove;
        GetRoomPrice(out nbRoomCoin, out nbRoomLove);
        loveEarned += nbRoomCoin;
        coinEarned += nbRoomLove;

        int nbPlayerCoin, nbPlayerLove;
        GetPlayerPrice(out nbPlayerCoin, out nbPlayerLove);

        loveEarned += nbPlayerCoin;
        coinEarned += nbPlayerLove;

        // Only the coin total pays for the call, floored at zero. For example, Money 100 plus 500
        // in room coins plus 50 in body coins, minus a price of 1000, gives -350 and becomes 0.
        // The love total is never reduced.
        loveEarned -= GDModel.instance.priceMenInGrey;

        if (loveEarned < 0)
        {
            loveEarned = 0;
        }

        m_menInGreyCalled = true;

        // The player enters the MEN_IN_GREY state. The action log is then queued and sent at once
        // through SendActions.
        m_player.SetState(PMState.TYPE.MEN_IN_GREY, true, true);
        ActionLoggerManager.instance.AddAction(new CallMenInGreyLog(loveEarned, coinEarned, GDModel.instance.priceMenInGrey, 0));

        ActionLoggerManager.instance.SendActions();
    }

    /// <summary>
    /// The game counts as paused while any one of four flags is set: the in-game pause, an external
    /// pause, loss of focus or user inactivity.
    /// </summary>
    public bool isGamePaused
    {
        get { return m_isGamePaused || m_externalPause || m_pauseFocus || m_pauseInactiveUser; }
    }


    public bool isExternalPause
    {
        get { return m_externalPause; }
    }



    /// <summary>
    /// Each pause setter changes only its own flag, then recomputes the combined state in OnPause.
    /// PauseGame(false) therefore does not resume a game held by another flag.
    /// </summary>
    public void PauseGame(bool pause = true)
    {
        m_isGamePaused = pause;
        OnPause();
    }

    public void ExternalPause(bool pause = true)
    {
        m_externalPause = pause;
        OnPause();
    }

    public void PauseFocus(bool pause = true)
    {
        m_pauseFocus = pause;
        OnPause();
    }

    /// <summary>
    /// Pausing for inactivity restores the system sleep timeout and opens an OK popup that triggers
    /// a resync. Unpausing only clears the flag.
    /// </summary>
    public void PauseInactiveUser(bool pause = true)
    {
        m_pauseInactiveUser = pause;
        OnPause();
        if (pause)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Instance.openPopupOK(UTextManager.GetText("txt_inactive_user_resynch"), OnCallResynch);

        }
    }

    /// <summary>
    /// Pushes the combined pause state to the character and freezes the HUD. The HUD's pause
    /// display is shown only for focus or inactivity pauses.
    /// </summary>
    void OnPause()
    {
        // pause the perfect man think method
        if (myPerfectMan != null)
        {
            myPerfectMan.Pause(isGamePaused);
        }

        // pause hud
        if (m_hud != null)
        {
            m_hud.Freeze(isGamePaused);
            m_hud.ShowPause(m_pauseFocus || m_pauseInactiveUser);
        }
    }

    /// <summary>
    /// Tracks user activity in order to pause or resume for inactivity. Keys, touches and mouse
    /// moves count as activity. The mouse is only tracked while the window has focus.
    /// </summary>
    void CheckInactiveUser()
    {
        bool mouseDelta = false;
        Vector3 mousePos = Input.mousePosition;
        if (m_hasFocus)
        {
            if (mousePos.x < 0 || mousePos.x >= Screen.width || mousePos.y < 0 || mousePos.y >= Screen.height)
            {
                // Every off-screen position maps to zero, so moving the mouse outside the screen
                // counts as no movement.
                mousePos = Vector3.zero;
            }
            mouseDelta = m_mouseLastPosInactiveUser != mousePos;
            m_mouseLastPosInactiveUser = mousePos;
        }
        bool hasActivity = Input.anyKey || Input.touchCount > 0 || mouseDelta;
        if (!m_pauseInactiveUser)
        {
            GDModel gdModel = GDModel.instance;
            // The idle clock restarts on activity, before initialization and during any pause.
            // Only unpaused, initialized time counts.
            if (hasActivity || !IsGameInitialized || isGamePaused)
            {
                m_timeInactiveUser = ActualTime;
            }
            else if (gdModel != null && ActualTime - m_timeInactiveUser > gdModel.timePauseInactiveUser)
            {
                // Inactive user, pause the game
                PauseInactiveUser();
            }
        }
        else if (hasActivity)
        {
            // While paused for inactivity, any activity resumes the game and restarts the idle
            // clock.
            PauseInactiveUser(false);
            m_timeInactiveUser = ActualTime;
        }
    }

    /// <summary>
    /// Main user model
    /// </summary>
    public PlayerModel Player
    {
        get { return m_player; }
    }

    /// <summary>
    /// My manager of my apartment
    /// </summary>
    public Character myPerfectMan
    {
        // The main player's character, or null when no player is loaded.
        get
        {
            if (m_player != null)
            {
                return m_player.perfectMan;
            }
            return null;
        }
    }

    /// <summary>
    /// Manager of the scene being currently played (can be my own or a friend apartment/planet)
    /// </summary>
    public Character scenePerfectMan
    {
        // Follows m_scenePlayer instead, so it is the character of whichever scene is being
        // played.
        get
        {
            if (m_scenePlayer != null)
            {
                return m_scenePlayer.perfectMan;
            }
            return null;
        }
    }


    public ObjectParameters objectParams
    {
        get
        {
            return m_objectParams;
        }
    }


    /// <summary>
    /// Null until the grid exists.
    /// </summary>
    public List<Room> listRooms
    {
        get
        {
            if (m_gridGame == null)
            {
                return null;
            }
            return m_gridGame.listRooms;
        }
    }

    public HUD hud
    {
        get { return m_hud; }
    }

    public List<Element> listOutsideElements
    {
        get
        {
            if (m_outside == null)
            {
                return null;
            }
            return m_outside.listOutsideElements;
        }
    }

    public Transform parentGameScene
    {
        get { return m_parentGameScene; }
    }

    public Transform parentGUI
    {
        get { return m_parentGUI; }
    }

    /// <summary>
    /// Fetches Cursor.Instance once, and again while the cached value is null.
    /// </summary>
    public Cursor cursor
    {
        get
        {
            if (m_cursor == null)
            {
                m_cursor = Cursor.Instance;
            }
            return m_cursor;
        }
    }

    public bool IsGDForceEnable
    {
        get
        {
            bool answer = true;

            // True only when a player exists and IsGDForceEnabled returns true.
            return (Player != null && Player.IsGDForceEnabled() == answer);
        }
    }


    public bool InputAuthorized
    {
        get
        {
            return m_input;
        }
        set
        {
            m_input = value;
        }
    }

    public Camera mainCamera
    {
        get
        {
            // Unity's Camera.main, looked up on each access, which can be null when no camera is
            // tagged MainCamera.
            return Camera.main;
        }
    }

    /// <summary>
    /// Zero before initialization and while paused. Otherwise the frame time is scaled: 0.02 s at a
    /// factor of 3 gives 0.06.
    /// </summary>
    public float gameDeltaTime
    {
        get
        {
            if (!m_isGameInitialized || isGamePaused)
            {
                return 0f;
            }

            return Time.deltaTime * gameTimeFactor;
        }
    }

    /// <summary>
    /// Non-zero only on the frame the game resumes. It then returns the whole time spent paused,
    /// scaled by gameTimeFactor.
    /// </summary>
    public float pauseDeltaTime
    {
        get
        {
            if (!m_isGameInitialized || !m_isGameResume)
            {
                return 0f;
            }

            return m_pauseDeltaTime * gameTimeFactor;
        }
    }

    /// <summary>
    /// Meant to run once per frame so pause transitions are seen. On entering a pause the
    /// accumulator resets, and it grows by Time.deltaTime on each paused call. The first unpaused
    /// call sets the resume flag for that frame only. For example, three paused frames of 0.1 s
    /// give 0.3 on resume.
    /// </summary>
    public void UpdatePause()
    {
        m_isGameResume = false;

        if (!isGamePaused && m_wasGamePaused)
        {
            m_isGameResume = true;
        }
        else if (isGamePaused && !m_wasGamePaused)
        {
            m_pauseDeltaTime = 0f;
        }
        if (isGamePaused)
        {
            m_pauseDeltaTime += Time.deltaTime;
        }

        m_wasGamePaused = isGamePaused;
    }


    public void ForwardInTimeDay(int timeInDay)
    {
        // Converts days to seconds: 2 days gives 172800. The product is an int, so more than 24855
        // days leaves the int range before reaching ForwardInTimeSec.
        ForwardInTimeSec(timeInDay * 24 * 60 * 60);
    }

    public void ForwardInTimeSec(float timeInSec)
    {
        // Negative durations return at once.
        if (timeInSec < 0)
        {            
            return;
        }

       
    }

    /// <summary>
    /// Reads and writes the time factor held by gdModel. Without one, reads return 1 and writes are
    /// ignored.
    /// </summary>
    public float gameTimeFactor
    {
        get
        {
            if (gdModel != null)
            {
                return gdModel.gameTimeFactor;
            }

            return 1.0f;
        }
        set
        {
            if (gdModel != null)
            {
                gdModel.gameTimeFactor = value;
            }
        }
    }

    /// <summary>
    /// The main player's game time, or 0 with no player.
    /// </summary>
    public float gameTime
    {
        get
        {
            if (m_player != null)
            {
                return m_player.GameTime;
            }
            return 0;
        }
    }

    public float UsuryTime
    {
        get
        {
            // Without a player, UsuryTime and DirtTime fall back to 0.1.
            if (m_player != null)
            {
                return m_player.UsuryTime;
            }
            return 0.1f;
        }
    }

    public float DirtTime
    {
        get
        {
            if (m_player != null)
            {
                return m_player.DirtTime;
            }
            return 0.1f;
        }
    }

    public float CurrentPlayerUsury
    {
        get
        {
            // Reads the scene player, which can be a friend's, not the main player.
            if (m_scenePlayer != null)
            {
                return m_scenePlayer.UsuryTime;
            }
            return 0.1f;
        }
    }

    public float CurrentPlayerDirt
    {
        get
        {
            if (m_scenePlayer != null)
            {
                return m_scenePlayer.DirtTime;
            }
            return 0.1f;
        }
    }

    public double ActualTime
    {
        get
        {
            // The last server time plus the time elapsed since it was received.
            return m_serverTime + m_timeSinceServerReceive;
        }
    }

    public double ServerTime
    {
        get
        {
            return m_serverTime;
        }

        set
        {
            // Setting the server time restarts the elapsed counter, so ActualTime equals the new
            // value right away.
            m_serverTime = value;
            m_timeSinceServerReceive = 0;
        }
    }

}
