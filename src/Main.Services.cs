/*
 * Runs game-side services for Main: it adds or clears wastes after a reconnection, frees elements
 * held by the character's activity, sends items to shop popups, preloads tagged animation and
 * sound bundles, settles store purchase transactions, prices and toggles the clean-all button,
 * takes screenshots and opens common popups. Most methods hand work to shared singletons
 * (PopupManager, ActionLoggerManager, HoneyTracksUtil, MissionsManager) and log each game change
 * as an action. The clean button is driven in two steps: CheckCleanButton only raises
 * m_CheckCleanButton, and a later ManageCleanButton call recounts waste and dirt and shows or
 * hides the button. For purchases, ConsumeTransactions picks a handler per status, and currency
 * handlers set TransactionSate only once their popup returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using MelviFen.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

//---------------------------------------------------------------------------
// My Perfect Man
//---------------------------------------------------------------------------
public partial class Main : MonoBehaviour
{

	/// <summary>
	/// Callback signature that receives a list of player models together with the untyped parameter
	/// the caller supplied.
	/// </summary>
	public delegate void	CallBackFriend( List< PlayerModel> model, object param );

	/// <summary>
	/// Pairs an element with two public flags, one about centering the camera and one about putting
	/// it on the scene.
	/// </summary>
	public class ElemOnScene {
		public Element		elem;
		public bool			centerCamera;
		public bool			putOnScene;
	}

	/// <summary>
	/// With _reset, destroys every waste element and returns the ids it destroyed; otherwise,
	/// unless the character's AI is disabled, spawns wastes in proportion to the offline time and
	/// returns null. Example: 3600 s offline gives 60 minutes; with reco_wasteFrequencyMin 15 that
	/// is 4 wastes, of which Random.Range(0, 2) puts 0 or 1 on a wall and the rest goes to the
	/// cloth, food and other types.
	/// </summary>
	public List<uint> UpdateWastesOnReconnexion(double _timeNotConnectedSec, bool _reset)
	{
		List<uint> listDeletedElemIds = null;
		// Converts the offline duration from seconds to minutes, the unit of
		// reco_wasteFrequencyMin.
		float timeNotConnected = (float)(_timeNotConnectedSec/60.0f);
		if (_reset)
		{
			List< Element > listElements = new List<Element>();
			listElements.AddRange( FindElementListByItemType<ItemModel.ItemTypeWastes>( null ) );
			listDeletedElemIds = new List<uint>(listElements.Count);
			foreach( Element box in listElements )
			{
				// The id is read before DestroyElemModel so the returned list still names every
				// removed waste.
				listDeletedElemIds.Add(box.ElemModel.id);
				box.ElemModel.DestroyElemModel(false);
			}
		}
		else
		{
			if (!m_player.GetState(PMState.TYPE.IADISABLE))
			{
				int nbWasteToAdd = 0;
				// A zero or negative frequency spawns no waste and also avoids a division by zero.
				if (GDModel.instance.reco_wasteFrequencyMin > 0)
					nbWasteToAdd = (int)(timeNotConnected / GDModel.instance.reco_wasteFrequencyMin);
				if (nbWasteToAdd > 0)
				{
					List< ItemModel.ItemType > listWasteTypesToAdd = new List<ItemModel.ItemType>();
					// Cloth waste is a possible type only while the character wears a top or
					// pants.
					if (myPerfectMan.IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_TOP) || myPerfectMan.IsDressedWithClothType(ItemModel.ItemType.CLOTH_OBJECT_PANTS))
						listWasteTypesToAdd.Add(ItemModel.ItemType.WASTE_CLOTH);
					listWasteTypesToAdd.Add(ItemModel.ItemType.WASTE_FOOD);
					listWasteTypesToAdd.Add(ItemModel.ItemType.WASTE_OTHER);
					// The integer Random.Range excludes its upper bound, so at most half minus one
					// go on a wall, and 0 or 1 total wastes give no wall waste.
					int nbWasteWallToAdd = UnityEngine.Random.Range(0, nbWasteToAdd/2);
					List<ElementModel> listAddedElem = new List<ElementModel>();
					
					
					List<Room> tmpListRoom = new List<Room>();
					foreach (Room room in m_gridGame.listRooms)
					{
						// Rooms whose id is UInt32.MaxValue are left out as wall-waste targets.
						if (room.id != UInt32.MaxValue)
							tmpListRoom.Add(room);
					}
					Room chosenRoom = tmpListRoom[UnityEngine.Random.Range(0, tmpListRoom.Count)];
					List<ElementModel> listAdded = SpawnItemsOnWallInRoom(chosenRoom, ItemModel.ItemType.WASTE_WALL, (uint)nbWasteWallToAdd);
					if (listAdded != null && listAdded.Count > 0)
						listAddedElem.AddRange(listAdded);
					
					// Whatever wall wastes did not take is spread over the chosen generic waste
					// types.
					listAdded = SpawnItemsTypes(listWasteTypesToAdd, (uint)Mathf.Max(0, nbWasteToAdd - nbWasteWallToAdd));
					if (listAdded != null && listAdded.Count > 0)
						listAddedElem.AddRange(listAdded);
					
					if (listAddedElem != null)
					{
						foreach(ElementModel elem in listAddedElem)
						{
							// Each spawned waste, whether on a wall or elsewhere, is logged as a
							// CreateWasteLog action.
							ActionLoggerManager.instance.AddAction(new CreateWasteLog(elem));
						}
					}
				}
			}
		}
		
		return listDeletedElemIds;
	}
	/// <summary>
	/// Removes the element from the character's activity controller when one exists, and clears
	/// isUsedByActivity in every case so the element can be used again.
	/// </summary>
	public void ReleaseUsedElem( ElementModel _elemModel )
	{
		if( _elemModel != null )
		{
			if( myPerfectMan != null && myPerfectMan.activityController != null )
			{
				myPerfectMan.activityController.RemoveElemUsed( _elemModel );
			}
			_elemModel.isUsedByActivity = false;
		}
	}

	/// <summary>
	/// Overload for scene elements; it forwards the element's model and does nothing on null.
	/// </summary>
	public void OnChangeElem( Element _elem, bool _isElemOn = false )
	{
		if( _elem != null )
		{
			OnChangeElem( _elem.ElemModel, _isElemOn );
		}
	}
	/// <summary>
	/// Ignored while the grid is loading. It releases the element from the activity, then recurses
	/// into the objects placed on it with _isElemOn true, so only the top-level call runs
	/// ManageChangeElem, once for the whole stack.
	/// </summary>
	public void OnChangeElem( ElementModel _elemModel, bool _isElemOn = false )
	{
		if( _elemModel != null && m_gridGame != null && ! m_gridGame.IsGridLoading )
		{
			if( _elemModel.isUsedByActivity )
			{
				if( myPerfectMan != null && myPerfectMan.activityController != null )
				{
					myPerfectMan.activityController.RemoveElemUsed( _elemModel );
				}
				_elemModel.isUsedByActivity = false;
			}
			if( _elemModel.listObjectOnThisObject != null )
			{
				foreach( Element elem in _elemModel.listObjectOnThisObject )
				{
					OnChangeElem( elem, true );
				}
			}
			if( _isElemOn == false && myPerfectMan != null )
			{
				myPerfectMan.ManageChangeElem();
			}
		}
	}

	/// <summary>
	/// Forwards a breakage to the activity controller only when the broken element is currently
	/// used by an activity.
	/// </summary>
	public void OnElemBroke( ElementModel _elemModel )
	{
		if( _elemModel != null && _elemModel.isUsedByActivity && myPerfectMan != null && myPerfectMan.activityController != null )
		{
			myPerfectMan.activityController.OnElemBroke( _elemModel );
		}
	}

	/// <summary>
	/// A shop named by a mission objective for this item takes priority over the item's own shop.
	/// The shop's category chooses which purchase popup opens with the item id, and the matching
	/// HUD shop button is then clicked by simulation.
	/// </summary>
	public void GoToShopItem( ItemModel _item )
	{
		ShopModel shop;
		ShopModel.TYPE_SHOP2 type;
		uint idMission;
		int idObjective = 0;
		if(MissionsManager.Instance != null && MissionsManager.Instance.GetMissionIdAndShopWithItemSpec(_item.id, out type, out idMission, out idObjective) )
		{
			shop = ShopModel.GetShop( type );
		}
		else
		{
			shop = ShopModel.GetShopItem( _item.id );
		}
		
		// Without a shop no popup opens and no button is clicked.
		if( shop == null ) return;

		if( shop != null )
		{
			switch( shop.TypeShop )
			{
			case ShopModel.TYPE_SHOP2.SHOP_HOBBY:
			case ShopModel.TYPE_SHOP2.SHOP_DECORATION:
			case ShopModel.TYPE_SHOP2.SHOP_LIVINGROOM:
			case ShopModel.TYPE_SHOP2.SHOP_BATHROOM:
			case ShopModel.TYPE_SHOP2.SHOP_BEDROOM:
			case ShopModel.TYPE_SHOP2.SHOP_KITCHEN:
				PopupManager.instance.OpenPopup( "popup_furnitures_shop", new object[] { _item.id } );
				break;
			case ShopModel.TYPE_SHOP2.SHOP_BUILD:
				PopupManager.instance.OpenPopup( "popup_build_shop", new object[] { _item.id } );
				break;
			case ShopModel.TYPE_SHOP2.SHOP_MARKET:
				PopupManager.instance.OpenPopup("popup_feeding", new object[] { _item.id } );
				break;
			// SimulateClickOnBtnShop has no clothes case, so after this popup it is called with an
			// empty name and GUI_ELEM_TYPE.NONE.
			case ShopModel.TYPE_SHOP2.SHOP_CLOTHES:
				PopupManager.instance.OpenPopup("popup_buy_wardrobe", new object[] { _item.id });
				break;
			default:
				Debug.LogError("Unknown shop to go : " + shop.TypeShop.ToString());
				break;
			}
		}

		// Runs for every shop type that reached the switch, including those that only logged an
		// error.
		SimulateClickOnBtnShop( shop.TypeShop );
	}

	/// <summary>
	/// Looks for an item of the given type in every shop except SHOP_FORBIDDEN. The break only
	/// leaves the inner loop, so when several shops hold a match, the match from the last shop
	/// enumerated is the one opened.
	/// </summary>
	public void GoToShopItemType( ItemModel.ItemType _itemType )
	{
		ItemModel item = null;
		foreach( KeyValuePair< ShopModel.TYPE_SHOP2, ShopModel > kpShop in ShopModel.GetShops() )
		{
			if( kpShop.Key == ShopModel.TYPE_SHOP2.SHOP_FORBIDDEN )
			{
				continue;
			}

			ShopModel shop = kpShop.Value;
			foreach( ItemModel i in shop.GetItemsSort( true, 0, true, 0, true ) )
			{
				if( i.itemTypeId == (uint)_itemType )
				{
					item = i;
					break;
				}
			}
		}

		if( item != null )
			GoToShopItem( item );
	}

	/// <summary>
	/// Maps a shop category to the HUD button name and GUI type that TriggerManager clicks;
	/// unlisted types keep the empty name and NONE.
	/// </summary>
	void SimulateClickOnBtnShop( ShopModel.TYPE_SHOP2 _typeShop )
	{
		string strName = string.Empty;
		GUIManager.GUI_ELEM_TYPE eType = GUIManager.GUI_ELEM_TYPE.NONE;
		switch( _typeShop )
		{
		case ShopModel.TYPE_SHOP2.SHOP_HOBBY:
		case ShopModel.TYPE_SHOP2.SHOP_DECORATION:
		case ShopModel.TYPE_SHOP2.SHOP_LIVINGROOM:
		case ShopModel.TYPE_SHOP2.SHOP_BATHROOM:
		case ShopModel.TYPE_SHOP2.SHOP_BEDROOM:
		case ShopModel.TYPE_SHOP2.SHOP_KITCHEN:
			strName = "btn_furnitures";
			eType = GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP;
			break;
		case ShopModel.TYPE_SHOP2.SHOP_BUILD:
			strName = "btn_build";
			eType = GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP;
			break;
		case ShopModel.TYPE_SHOP2.SHOP_MARKET:
			strName = "btn_feeding";
			eType = GUIManager.GUI_ELEM_TYPE.POPUP_CIRCLE_SHOP;
			break;
		}
		TriggerManager.instance.SimulateClick( strName, eType );
	}

// PRELOAD ANIMS
	public IEnumerator PreloadPMAnims( List< int > _tagsToLoad )
	{
		if( _tagsToLoad == null )
		{
			yield break;
		}

		string strAnimLoaded = string.Empty;
		foreach( int id in _tagsToLoad )
		{
			strAnimLoaded += id.ToString() + "  ";
		}

		if( Character3D.animationModel != null )
		{
			yield return StartCoroutine( PreloadAnims( Character3D.animationModel, _tagsToLoad ) );
		}
		else
		{
			yield return StartCoroutine( PreloadAnims( "android/Anim_pm", _tagsToLoad ) );
		}
	}

    /// <summary>
    /// Does nothing for unknown or non-animated items; otherwise it preloads from the item's own
    /// animation file.
    /// </summary>
    public IEnumerator PreloadItemAnims(uint _ItemID, List<int> _tagsToLoad)
	{
		if( _tagsToLoad == null )
		{
			yield break;
		}

		ItemModel itemModel = ItemModel.GetItemModel( _ItemID );
		if( itemModel == null || itemModel.animated == false )
		{
			yield break;
		}

		yield return StartCoroutine( PreloadAnims( AnimationModel.getAnimationFilename( _ItemID, true), _tagsToLoad ) );
	}

    /// <summary>
    /// Loads the animation description, waits for it, parses it into an AnimationModel and then
    /// preloads its tagged clips through the model overload.
    /// </summary>
    public IEnumerator PreloadAnims(string _strAnimXMLPath, List<int> _tagsToLoad)
	{
		if( _tagsToLoad == null )
		{
			yield break;
		}

		WwwRes loaderAnimInformation = ObjectFactory.instance.GetXmlLoader( _strAnimXMLPath, false );
		yield return loaderAnimInformation.Wait();

		XMLParser xmlParser = new XMLParser();
        string xmlToParse = loaderAnimInformation.text;
        // The loader's bytes are unzipped, and the XML is parsed from the unzipped text.
        xmlToParse = ZipUtils.UnzipFileFromByteArray(loaderAnimInformation.bytes);
        XMLNode xmlDoc = xmlParser.Parse(xmlToParse);
		AnimationModel animModel = new AnimationModel( xmlDoc );

		yield return StartCoroutine( PreloadAnims( animModel, _tagsToLoad ) );

	}

    /// <summary>
    /// For each sequence whose tag is requested, every element not already present as a scene
    /// animation clip is downloaded in turn, "anim 3d" from the animation bundle path and "sound"
    /// from the sounds path, and saved through SaveBundle; other element types are skipped.
    /// </summary>
    public IEnumerator PreloadAnims(AnimationModel _animModel, List<int> _tagsToLoad)
	{
		// Trace
		string strAnimLoaded = string.Empty;
		foreach( int id in _tagsToLoad )
		{
			strAnimLoaded += id.ToString() + "  ";
		}

		if( _animModel == null || _tagsToLoad == null )
		{
			yield break;
		}

		foreach( AnimationModel.AnimSequence sequence in _animModel.ListStep )
		{
			if( _tagsToLoad.Contains( sequence.tagID ) )
			{
				foreach( AnimationModel.AnimElem elem in sequence.list )
				{
					if( ResUtils.FindSceneAssetsAnimationClip( elem.name ) == null )
					{
						WwwRes loader = null;
						if( elem.type == "anim 3d" )
						{
							loader = ObjectFactory.instance.GetBundleLoader( "3d/android/perso_anim/", elem.name );
						}
						else if( elem.type == "sound" )
						{
							loader = ObjectFactory.instance.GetSoundLoader( "audio/android/sounds/", elem.name );
						}
						if( loader != null )
						{
							// Each download is awaited before the next one starts, so clips load
							// one after another.
							yield return loader.Wait();
							ObjectFactory.instance.SaveBundle( loader );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only transactions whose details are store-compatible for this platform are handled; each one
	/// goes to the handler for its status.
	/// </summary>
	public void ConsumeTransactions(WSRequestPurchaseBase.TransactionStatusData[] _transactions)
	{
		foreach (WSRequestPurchaseBase.TransactionStatusData transaction in _transactions)
		{
			// on ignore les transactions non compatibles
			if (transaction.details != null && transaction.details.IsPlatformStoreCompatible)
			{
				switch (transaction.status)
				{
					case WSRequestPurchaseBase.TransactionStatus.Ready: // La transaction est valide
						MobileTransaction.ConsumeTransaction(transaction);
						break;
					case WSRequestPurchaseBase.TransactionStatus.Failed: // La transaction est invalide
						TransactionFailed(transaction);
						break;
					case WSRequestPurchaseBase.TransactionStatus.ToRemove: // La transaction la plus vieille à purger, on n'informe pas sur le popup 
						TransactionToRemove(transaction);
						break;
					default: // pending, c'est un état qu'on n'a pas a gerer
						break;
				}
			}
		}
	}

	/// <summary>
	/// Handles each data entry of a ready transaction: coins and SIL send tracking events and
	/// credit through the currency overload, and items are added directly as a new element to
	/// place.
	/// </summary>
	public void ConsumeTransactionCurrency(WSRequestPurchaseBase.TransactionStatusData _transaction)
	{
		foreach (WSRequestPurchaseBase.TransactionData transactionData in _transaction.data)
		{
			// il faut récupérer le productId car on doit l'envoyer à Honeytracks
			string productId = string.Empty;
			// The product id sent to tracking depends on the store, with mpmProductCode used for
			// any store other than AppStore and GooglePlay.
			if (_transaction.details.store == WSRequestTransactionDetails.PlatformStore.AppStore)
				productId = _transaction.details.iosProductId;
			else if (_transaction.details.store == WSRequestTransactionDetails.PlatformStore.GooglePlay)
				productId = _transaction.details.androidProductId;
			else
				productId = _transaction.details.mpmProductCode;

			// contexte d'Honeytracks
			switch (transactionData.type)
			{
				case WSConst.DataTransactionType.DATA_TRANSACTION_COINS:
					Debug.Log("CONSUME TRANSACTION -> money " + transactionData.value);
					HoneyTracksUtil.CurrencyReceived_Packs(CharacterConstants.TYPE_GAINS.MONEY, transactionData.value.ToString() + HoneyTracksUtil.getCurrencySuffix(CharacterConstants.TYPE_GAINS.MONEY), transactionData.value);
					HoneyTracksUtil.Buying_SCPack(transactionData.value.ToString() + HoneyTracksUtil.getCurrencySuffix(CharacterConstants.TYPE_GAINS.MONEY), HoneyTracksUtil.PARAM_PLAYER_LEVEL, transactionData.value);
					ConsumeTransactionCurrency(_transaction.code, transactionData.index, transactionData.value, Const.TYPE_CURRENCY.COINS, transactionData.nbTransactionSucceeded, productId, _transaction.details.mpmProductCode, _transaction.details.price, _transaction.details.currency);
					break;
				case WSConst.DataTransactionType.DATA_TRANSACTION_SIL:
					Debug.Log("CONSUME TRANSACTION -> love " + _transaction.value);
					HoneyTracksUtil.CurrencyReceived_Packs(CharacterConstants.TYPE_GAINS.LOVE_POINTS, transactionData.value.ToString() + HoneyTracksUtil.getCurrencySuffix(CharacterConstants.TYPE_GAINS.LOVE_POINTS), transactionData.value);
					HoneyTracksUtil.Buying_SILPack(transactionData.value.ToString() + HoneyTracksUtil.getCurrencySuffix(CharacterConstants.TYPE_GAINS.LOVE_POINTS), HoneyTracksUtil.PARAM_PLAYER_LEVEL, transactionData.value);
					ConsumeTransactionCurrency(_transaction.code, transactionData.index, transactionData.value, Const.TYPE_CURRENCY.SO_IN_LOVE, transactionData.nbTransactionSucceeded, productId, _transaction.details.mpmProductCode, _transaction.details.price, _transaction.details.currency);
					break;
				case WSConst.DataTransactionType.DATA_TRANSACTION_ITEM:
					// The item path sets the success state right away, whereas the currency path
					// sets it only from its popup callback.
					TransactionSate = FOLLOW_TRANSACTION.SUCCEED_ITEM;
					HoneyTracksUtil.Inapp_Purchase(transactionData.nbTransactionSucceeded, productId);
					// l'item est ajouté directement au perso :
					ElementModel newItemToLocate = new ElementModel(ItemModel.GetItemModel(_transaction.value), Element.DEFAULT_POS, "front1", 0, ElementModel.ElemState.NORMAL);
					AddElemModelToLocate(newItemToLocate);
					// Item purchases are logged with zero balances and the item id as the value.
					ActionLoggerManager.instance.AddAction(new UseTransactionLog(_transaction.code, _transaction.index, 0, 0, _transaction.value));
					break;
			}
		}
	}

	// fin consomation de l'achat d'argent virtuel
	public void ConsumeTransactionCurrency(string strTransactionCode, int nTransactionIndex, int nValue, Const.TYPE_CURRENCY nCurrency, int nbTransactionSucceeded, string productId, string mpmProductCode,float price, string currency)
	{
		// Tracking, the UseTransactionLog with the current balances and the SUCCEED_CURENCY state
		// all come from this callback when the earn-currency popup returns. With nValue 0 no popup
		// opens, only the log is written, and TransactionSate is left as it was.
		CallBackItemUseResultMethod cbOnResult = (_useItem, _giftBack) =>
		{
			HoneyTracksUtil.VirtualCurrencyPurchase(nCurrency == Const.TYPE_CURRENCY.SO_IN_LOVE ? CharacterConstants.TYPE_GAINS.LOVE_POINTS : CharacterConstants.TYPE_GAINS.MONEY,
			                                        nValue, mpmProductCode, price, currency);
			// envoyer ce que a acheté l'utilisateur, après avoir validé le popup
			HoneyTracksUtil.Inapp_Purchase(nbTransactionSucceeded, productId);
			ActionLoggerManager.instance.AddAction(new UseTransactionLog(strTransactionCode, nTransactionIndex, myPerfectMan.PlayerInfo.LovePoints, myPerfectMan.PlayerInfo.Money, 0));
			TransactionSate = FOLLOW_TRANSACTION.SUCCEED_CURENCY;
			return true;
		};
		//si le joueur achete 0 coins on ne met pas de popup
		if (nValue > 0)
			Instance.openPopup_EARN_CURRENCY(nValue, UTextManager.GetText("txt_buy_finish_title"), nCurrency, false, false, null, cbOnResult);
		else
			ActionLoggerManager.instance.AddAction(new UseTransactionLog(strTransactionCode, nTransactionIndex, myPerfectMan.PlayerInfo.LovePoints, myPerfectMan.PlayerInfo.Money, 0));
	}

	/// <summary>
	/// Marks the purchase as delayed and shows an OK popup; confirming it starts a
	/// pending-transaction check after 60 seconds.
	/// </summary>
	public void TransactionDelayed()
	{
		CallBackBtnMethod cbOnResult = (object o) =>
		{
			StartCoroutine(CheckAwaitingPurchases(60, true));
			return true;
		};
		TransactionSate = FOLLOW_TRANSACTION.DELAYED;
		Instance.openPopupOK(UTextManager.GetText("txt_purchase_delayed"), cbOnResult);
	}

	/// <summary>
	/// Shows the failure popup. When it is closed, the callback reports the purchase as hacked if
	/// its error appears in TransactionErrorHackList, always reports the failure code, logs removal
	/// of the transaction status and sets FAILED.
	/// </summary>
	public void TransactionFailed(WSRequestPurchaseBase.TransactionStatusData _transaction)
	{
		Debug.Log("Transaction failed: " + _transaction.code);
		CallBackBtnMethod cbOnResult = (object o) =>
		{
			int error = (int)_transaction.error;
			if (Array.IndexOf(WSRequestPurchaseBase.TransactionErrorHackList, _transaction.error) != -1)
				HoneyTracksUtil.Inapp_PurchaseHacked(Player.id.ToString());
			HoneyTracksUtil.Inapp_PurchaseFailed(Player.id.ToString(), error.ToString());
			ActionLoggerManager.instance.AddAction(new RemoveTransactionStatusLog(_transaction.code));
			TransactionSate = FOLLOW_TRANSACTION.FAILED;
			return true;
		};

		// The popup_ok arguments are message, user parameter and callback, in the same order that
		// openPopupOK uses.
		PopupManager.instance.OpenPopup("popup_ok", new object[]{ UTextManager.GetText("txt_purchase_failed"), null, cbOnResult });
	}

	/// <summary>
	/// Purges the transaction without any popup: it logs removal of its status and sets
	/// FAILED_DELETED.
	/// </summary>
	public void TransactionToRemove(WSRequestPurchaseBase.TransactionStatusData _transaction)
	{
		Debug.Log("Transaction to remove: " + _transaction.code);
		ActionLoggerManager.instance.AddAction(new RemoveTransactionStatusLog(_transaction.code));
		TransactionSate = FOLLOW_TRANSACTION.FAILED_DELETED;
	}

	/// <summary>
	/// Waits the given number of seconds and then asks MobileTransaction to check pending
	/// transactions again.
	/// </summary>
	public IEnumerator CheckAwaitingPurchases(float _fWaitSeconds, bool bPurchaseRetry = false)
	{
		yield return new WaitForSeconds( _fWaitSeconds );

		MobileTransaction.CheckPendingTransactions();
	}


	/// <summary>
	/// Reports the price before anything changes, because GetCleanAllPrice reads m_wasteCount and
	/// m_dirtCount, which are reset at the end. It then destroys every waste, resets the dirt
	/// timer, logs the clean with the current money, sends both cleaning objectives for each
	/// cleaned element and schedules a button recount.
	/// </summary>
	public void CleanAll()
	{
		HoneyTracksUtil.CurrencySpent_OtherFeatures(CharacterConstants.TYPE_GAINS.MONEY, "clean all house", GetCleanAllPrice());
		
		List< Element > listToClean = new List<Element>();
		listToClean.AddRange( FindElementListByItemType<ItemModel.ItemTypeWastes>( null ) );
		List< uint > listToCleanID = new List<uint>();
		foreach (Element elem in listToClean)
		{
			if( elem != null )
			{
				listToCleanID.Add(elem.id);
				elem.ElemModel.DestroyElemModel(true);
			}
		}
		// Sets resetDirtTime to the current DirtTime.
		Player.resetDirtTime = Player.DirtTime;
		
		ActionLoggerManager.instance.AddAction(new CleanAllLog(listToCleanID, Main.Instance.Player.Money));

		CleanAllLog log = new CleanAllLog(listToCleanID, Main.Instance.Player.Money);
		if(listToClean != null) foreach( Element elem in listToClean ) {
			// Each cleaned element triggers both the OBJECT_CLEAN and the CLEAN_TRASH mission
			// objective events.
			log.AddObjectivesInfoList( MissionsManager.Instance.ManageObjectiveEvent( MissionsConstants.Objectif.OBJECT_CLEAN, elem ) );
			log.AddObjectivesInfoList( MissionsManager.Instance.ManageObjectiveEvent( MissionsConstants.Objectif.CLEAN_TRASH, elem ) );
		}
		
		m_wasteCount = 0;
		m_dirtCount = 0;
		
		CheckCleanButton();
	}
	
	/// <summary>
	/// Each count times its unit price is clamped at zero, a non-negative minimum is added, and a
	/// non-negative maximum caps the total. Example: 3 wastes at 10 and 2 dirt at 5 give 40; a
	/// minimum of 20 makes 60, and a maximum of 50 brings it to 50.
	/// </summary>
	public int GetCleanAllPrice()
	{
		int price = 0;
		int priceW = m_wasteCount * GDModel.instance.cleanButton_WastePrice;
		priceW = Math.Max(0, priceW);
		int priceD = m_dirtCount * GDModel.instance.cleanButton_DirtPrice;
		priceD = Math.Max(0, priceD);
		
		price = priceW + priceD;
		if(GDModel.instance.cleanButton_MinPrice >= 0)
			price += GDModel.instance.cleanButton_MinPrice;
		if(GDModel.instance.cleanButton_MaxPrice >= 0)
			price = Math.Min(GDModel.instance.cleanButton_MaxPrice, price);
		
		return price;
	}
	
	/// <summary>
	/// Only flags a recount; ManageCleanButton does the work on its next call.
	/// </summary>
	public void CheckCleanButton()
	{
		m_CheckCleanButton = true;
	}
	
	/// <summary>
	/// When flagged, recounts wastes and dirty elements on the grid plus dirty furniture in
	/// FurnituresCave. An element that is both waste and dirty counts as waste only. The button
	/// shows when either non-negative threshold is reached, stays hidden in a friend's place, and
	/// the flag is then cleared.
	/// </summary>
	public void ManageCleanButton()
	{
		if(m_CheckCleanButton)
		{
			m_wasteCount = 0;
			m_dirtCount = 0;
			if(m_scenePlayer != null && grid != null && !IsFriendPlace)
			{
				foreach (Element elem in grid.elementList)
				{
					if (elem.IsWaste())
						m_wasteCount++;
					else if(elem.IsDirty())
						m_dirtCount++;
				}
				
				foreach (ElementModel elemModel in m_scenePlayer.FurnituresCave)
				{
					if(elemModel.IsDirty())
						m_dirtCount++;
				}
			}
			
			bool showCleanButton = false;
			if(!IsFriendPlace && (GDModel.instance.cleanButton_WasteCountMin >= 0 || GDModel.instance.cleanButton_DirtCountMin >= 0)) {
				if(GDModel.instance.cleanButton_WasteCountMin >= 0 && GDModel.instance.cleanButton_WasteCountMin <= m_wasteCount) {
					showCleanButton = true;
				}
				
				if(GDModel.instance.cleanButton_DirtCountMin >= 0 && GDModel.instance.cleanButton_DirtCountMin <= m_dirtCount) {
					showCleanButton = true;
				}
			}
			
			if(showCleanButton) {
				hud.hudFooter.ShowCleanButton();
			}else{
				hud.hudFooter.HideCleanButton();
			}
			
			m_CheckCleanButton = false;
		}	
	}
	
	/// <summary>
	/// Captures the whole screen, encodes it as PNG, destroys the temporary texture and returns the
	/// image as a Base64 string; ReadPixels reads the current render target, so the frame should
	/// already be drawn.
	/// </summary>
	public string ScreenShotGame()
	{
		Texture2D tmpTexture = ScreenShotTexture();
		byte[] jpg = tmpTexture.EncodeToPNG();
		Destroy(tmpTexture);
		tmpTexture = null;
		return System.Convert.ToBase64String(jpg);
	}
	
	/// <summary>
	/// A negative width or height means the full screen size. The texture is RGB24 with no mipmaps,
	/// and Apply uploads the read pixels.
	/// </summary>
	private Texture2D ScreenShotTexture( int _startX = 0, int _startY = 0, int _width = -1, int _height = -1 )
	{
		if( _width < 0 ) _width = Screen.width;
		if( _height < 0 ) _height = Screen.height;
		
		Texture2D tmpTexture = new Texture2D( _width, _height, TextureFormat.RGB24, false );
		
		tmpTexture.ReadPixels( new Rect( _startX, _startY, _width, _height ), 0, 0 );
		tmpTexture.Apply();
		return tmpTexture;
	}
	
	/// <summary>
	/// Clears the room's ScreenShotOnceOver flag and starts the capture coroutine with the room's
	/// position and size.
	/// </summary>
	public void ScreenShotRoom(Room toScreenShot)
	{
		toScreenShot.GetInfoRoom().ScreenShotOnceOver = false;
		RoomInformation infos = toScreenShot.GetInfoRoom();
		StartCoroutine(CoroutineScreenShot(infos.Position, (int)infos.SizeX, (int)infos.SizeY));
	}
	
	/// <summary>
	/// Hides the GUI, waits a frame and then the end of the next frame so the scene is drawn
	/// without the GUI, captures the full screen and restores the GUI. One frame later it hands the
	/// texture to the share popup, which then holds it.
	/// </summary>
	public IEnumerator CoroutineScreenShot( Vector2 _posCentre, int _sizeX = 0, int _sizeY = 0)
	{
		GUIManager.Instance.SetGUIVisible( false );
		yield return false;
		
		yield return new WaitForEndOfFrame();
		
		int beginX = 0;
		int width = -1;
		int beginY = 0;
		int height = -1;
		Texture2D myScreenShot = ScreenShotTexture( beginX, beginY, width, height );
		
		GUIManager.Instance.SetGUIVisible( true );
		yield return false;
		
		PopupManager.instance.OpenPopup( "popup_share_screen_shot", new object[] { PopupShareScreenShot.ShareType.IMAGE_ROOM, myScreenShot } );
	}

	/// <summary>
	/// True when any debug tool or GUI layer reports the pointer over it, or when SetMouseOverGUI
	/// has raised the shared flag.
	/// </summary>
	public static bool isMouseOverGUI()
	{
		if (	AnimationPreview.isMouseOver() || 
		    	AIViewer.isMouseOver() ||
				GUIDecorMode.isMouseOver() ||
				GUIAddPlane.isMouseOver() ||
				GUIAnimTagEdition.isMouseOver() ||
				GUIMissionAdd.isMouseOver() ||
				DebugParserView.isMouseOver() ||
                GUIManager.isMouseOver() ||
				InteractionManager.isMouseOver() ||
				HoneyTracksViewer.isMouseOver() ||
				m_isMouseOverGUI )
			return true;
		return false;
	}
	
	/// <summary>
	/// True when any of these debug or GUI singletons exists.
	/// </summary>
	public static bool IsGUIDebugEnabled()
	{
		if (	AnimationPreview.instance != null || 
				AIViewer.instance != null || 
				GUIDecorMode.instance != null || 
				GUIAddPlane.instance != null || 
				GUIAnimTagEdition.instance != null ||
				GUIMissionAdd.instance != null ||
				DebugParserView.instance != null ||
				GUIManager.Instance != null ||
				InteractionManager.Instance != null ||
				HoneyTracksViewer.Instance != null  )
			return true;
		return false;
	}
	
	/// <summary>
	/// Raises the static flag that isMouseOverGUI reports.
	/// </summary>
	public static void SetMouseOverGUI()
	{
		m_isMouseOverGUI = true;
	}

	/// <summary>
	/// Both overloads only forward the wish to the HUD.
	/// </summary>
	public void ShowPerfectManWish( ItemModel _item, bool _fromMission = false ) { m_hud.ShowPerfectManWish( _item, _fromMission ); }
	public void ShowPerfectManWish( ElementModel _elem, bool _fromMission = false ) { m_hud.ShowPerfectManWish( _elem, _fromMission ); }


	// Popup
	public PopupBase openPopup_EARN_CURRENCY(int _quantity, string _message, Const.TYPE_CURRENCY _type, bool _isGift = false, bool _isGiveBackEnable = false, AvatarDesc _avatarDesc = null, CallBackItemUseResultMethod _onResult = null, CallBackItemUseMethod _onUse = null)
	{
		// The argument array order is what popup_earn_currency reads, so it must match the
		// parameter order of this method.
		return PopupManager.instance.OpenPopup( "popup_earn_currency", new object[] { _quantity, _message, _type, _isGift, _isGiveBackEnable, _avatarDesc, _onResult, _onUse } );
	}
	
	public PopupBase openPopup_ITEM_GIFT(ElementModel _elementModel, bool _isGiveBackEnable, AvatarDesc _avatarDesc, CallBackItemUseResultMethod _onResult = null, CallBackItemUseMethod _onUse = null)
	{
		// Passes the gift popup its arguments in the order that popup expects.
		return PopupManager.instance.OpenPopup( "popup_item_gift", new object[] { _elementModel, _isGiveBackEnable, _avatarDesc, _onResult, _onUse } );
	}

	public PopupBase openPopup_FriendSelector(PopupSelectFriend.MODE _mode, PopupSelectFriend.OnSelectFriendResult _callbackResult, object _callbackParam = null, string _title = null, string _subtitle = null, bool _isMultiselection = true, int _maxRecipients = 50, List<PlayerModel> _excludeList = null)
	{
		// Passes the friend selector its mode, callback and options in the order that popup
		// expects.
		return PopupManager.instance.OpenPopup( "popup_get_friend_list", new object[] { _mode, _callbackResult, _callbackParam, _title, _subtitle, _isMultiselection, _maxRecipients, _excludeList } );
	}
	
	public PopupBase openPopupOK(string _message, CallBackBtnMethod _onOK = null, object _cbUserParam = null)
	{
		return PopupManager.instance.OpenPopup( "popup_ok", new object[] { _message, _cbUserParam, _onOK } );
	}

	/// <summary>
	/// In a friend's place, spawns the remaining friend wastes by calling SpawnItemsTypes with a
	/// third argument going down from 7 to 0, stopping once enough have spawned. It then stores the
	/// spawned count in remainingFriendWaste and plays the flies effect on each.
	/// </summary>
	public void SpawnFriendWastes()
	{
		if( IsFriendPlace && m_scenePlayer.remainingFriendWaste > 0 )
		{
			int nTypeLengh = 7;
			int nCountNeeded = m_scenePlayer.remainingFriendWaste;
			List< ElementModel > listSpawned = new List< ElementModel >( nCountNeeded );

			for( ; nCountNeeded > 0 && nTypeLengh >= 0; nTypeLengh-- )
			{
				List< ElementModel > listSpawnedThisType = SpawnItemsTypes(Utils.GetEnumValuesList<ItemModel.ItemTypeFriendWastes>(), (uint)nCountNeeded, nTypeLengh );
				listSpawned.AddRange( listSpawnedThisType );
				nCountNeeded -= listSpawnedThisType.Count;
			}
			m_scenePlayer.remainingFriendWaste = listSpawned.Count;
			if( listSpawned != null)
			{
				foreach( ElementModel i in listSpawned )
				{
					i.element.PlayFx("FX/FX_FX_anim_pm_elements_flies_mc_anime_fly", 0, 0, 0, 1, 1, true);
				}
			}
		}
	}
	
	/// <summary>
	/// Forwards a changed name to the HUD, the player and the mailbox popup, skipping a missing HUD
	/// or player.
	/// </summary>
	public void OnFacebookUpdatePlayerInfo( string facebookId, string name ) 
	{
		if (hud != null)
			hud.UpdateInfoPlayer(facebookId, name);
		
		if( m_player != null)
			m_player.OnFacebookUpdatePlayerInfo(facebookId, name);
		
		PopupMailBox.OnFacebookUpdatePlayerInfo(facebookId, name);
	}
	
	/// <summary>
	/// Stamps the friend's lastInvitationTimestamp with today's date as a Unix timestamp, logs the
	/// invitation even for an unknown friend and informs the HUD.
	/// </summary>
	public void OnInviteFriend(string _friendIdPlatform)
	{
		PlayerModel friend = Player.GetAnyFacebookFriend( _friendIdPlatform );
		if( friend != null )
		{
			friend.lastInvitationTimestamp = Utils.DateTimeToUnixTimeStamp( DateTime.Today );
		}
		ActionLoggerManager.instance.AddAction(new FriendSetInvitationLog(_friendIdPlatform));
		
		if( hud != null )
			hud.OnInviteFriend(_friendIdPlatform);
	}
	
	/// <summary>
	/// Forwards a changed picture URL to the HUD and the player when they exist.
	/// </summary>
	public void OnFacebookUpdatePictureUrl( string facebookId, string urlPicture ) 
	{
		Log.Print("Main.OnFacebookUpdatePictureUrl( facebookId " + facebookId + ", urlPicture " + urlPicture, Log.ZONE.ZONE_CONNECTION);
		if (hud != null)
			hud.UpdatePictureUrl(facebookId, urlPicture);
		
		if(m_player != null)
			m_player.OnFacebookUpdatePictureUrl(facebookId, urlPicture);

	}
	
	/// <summary>
	/// Restarts the three-second wait after which the mailbox-full warning is flagged.
	/// </summary>
	public void PreventPlayerMailboxIsFull()
	{
		StopCoroutine("PreventPlayerMailboxIsFullAsync");
		StartCoroutine(PreventPlayerMailboxIsFullAsync());
	}

	IEnumerator PreventPlayerMailboxIsFullAsync()
	{
		yield return new WaitForSeconds(3);
		
		// Raises the flag that asks for the mailbox-full warning to be shown.
		m_isPopupMailFullWarningMustBeDisplayed = true;
	}

	/// <summary>
	/// Logs the player id, instance id and game time, then marks the game as waiting for a resync.
	/// </summary>
	public void OnResynchNeeded(EventResynchNeeded _eventResynchNeedede)
	{
		if( m_player != null )
		{
			Log.Print("OnResynchNeeded Player("+m_player.id+"-"+m_player.instanceId+") GameTime: "+m_player.GameTime, Log.ZONE.ZONE_GENERAL_ERROR );
		}

		m_isWaitingResynch = true;
	}

	bool IsWaitingResynch()
	{
		return m_isWaitingResynch;
	}

	/// <summary>
	/// Takes an object and returns true so it can act as a button callback; it opens the app's
	/// store page through the market scheme.
	/// </summary>
	public bool updateGameVersion(object param){
		Application.OpenURL("market://details?id=com.example.myperfectman");
		return true;
	}
}
