/*
 * Sends a promo code to the server as part of the request path, reads the JSON reply and reports
 * the outcome to an optional popup. ReceiveResult first applies any pending item data to the
 * current player, then branches on the returned code type. A negative type reports failure, zero
 * decodes a packed friend record through InitDataFriend and ReceiveFriend and adds that friend,
 * and one reports success alone. Transport errors go to ReceiveError instead, and both handlers
 * finish by passing the call to the base class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;



public class WSRequestConsumeCode : WSRequestModel {

	/// <summary>
	/// Optional popup told of the result; when null, results are processed with no popup feedback.
	/// </summary>
	PopupPromoCode																															m_popup						= null;
	/// <summary>
	/// Ordered field layout of a packed friend record, rebuilt before each decode; its order fixes
	/// the index of each value in the decoded array.
	/// </summary>
	List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>>												dataFriend					= new List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>>();


    /// <summary>
    /// The code is appended to the path unchanged, so code ABC gives the path game/consumecode/ABC.
    /// </summary>
    public WSRequestConsumeCode ( string code, PopupPromoCode popup = null ) : base ("game/consumecode/" + code, string.Empty, null, true) {

		m_popup			= popup;

    }


    public override void ReceiveResult ( string result ) {
		
		// Starts at -1 so an empty reply, or one without code_type, is handled as a failure below.
		int				user_code_type					= -1;
		string			user_code_data					= string.Empty;
		string			user_code_pendingItemsData		= string.Empty;

		if( !string.IsNullOrEmpty(result) ) {

			JSONInStream oStream = new JSONInStream(result);

			oStream.ContentOptional("code_type", ref user_code_type);
			oStream.ContentOptional("code_data", ref user_code_data);

			if (oStream.Has("pendingItemsData")) {
				oStream.Content("pendingItemsData", out user_code_pendingItemsData);
			}	

		}
		
		// Pending items are applied before the code type is checked, so they reach the player even
		// when the code itself is reported as failed.
		if( user_code_pendingItemsData != null && user_code_pendingItemsData != string.Empty && Main.Instance.Player != null ) {
			
			Main.Instance.Player.DecodePendingItem( user_code_pendingItemsData, false );
		}

		if( user_code_type < 0 ) {

			if( m_popup != null ) {

				m_popup.ConfirmRequest( false, (WSConst.CodeType)user_code_type );
				
			}

		}else if( user_code_type == 0 ) {

			// Type zero carries a friend record in code_data, which is decoded and added before
			// the popup hears of success.
			ReceiveFriend( user_code_data );
			if( m_popup != null ) {
				
				m_popup.ConfirmRequest( true, (WSConst.CodeType)user_code_type );
				
			}

		}else if( user_code_type == 1 && m_popup != null ) {

				// Type one needs no extra work here; types above one reach no branch, and the
				// popup is not called.
				m_popup.ConfirmRequest( true, (WSConst.CodeType)user_code_type );

		}

        // Dispatch
        base.ReceiveResult(result);
    }

	/// <summary>
	/// Clears the list first so repeated decodes do not append to an old layout. Each entry pairs a
	/// field with its data type and a size, and only the string entries use a nonzero size of 64.
	/// </summary>
	private void InitDataFriend (){
		
		dataFriend.Clear();
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_ID, 					new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_STATUS, 				new WSManager.DataSize(WSConst.DataType.CHAR,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_TIMESTAMP, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_NAME, 				new WSManager.DataSize(WSConst.DataType.STRING,	64) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LEVEL, 				new WSManager.DataSize(WSConst.DataType.INT,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_SKIN, 			new WSManager.DataSize(WSConst.DataType.CHAR,	0) ) );

		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_HAIR, 			new WSManager.DataSize(WSConst.DataType.CHAR,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_EYES, 			new WSManager.DataSize(WSConst.DataType.CHAR,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE_HAIR, 		new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_HAIR, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );

		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_NOSE, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_MOUTH, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EARS, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EYES, 			new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_CUSTOM_FACE, 		new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );

		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_ADD_WASTE, 		new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_REMAINING_WASTE, 		new WSManager.DataSize(WSConst.DataType.CHAR,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_GIFT_TIMESTAMP, 	new WSManager.DataSize(WSConst.DataType.LONG,	0) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, 			new WSManager.DataSize(WSConst.DataType.STRING,	64) ) );
		dataFriend.Add( new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, 			new WSManager.DataSize(WSConst.DataType.STRING,	64) ) );

	}

	/// <summary>
	/// Decodes the text to bytes and converts them using the layout sizes in list order. The
	/// resulting values are then mapped onto a new PlayerModel.
	/// </summary>
	private void ReceiveFriend (string stringFriend) {
		InitDataFriend();
		List<WSManager.DataSize> list = new List<WSManager.DataSize> ();

		foreach (KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize> tempPair in dataFriend) {
			list.Add (tempPair.Value);
		}

		object[]		param;
		byte[]			stockBytes				= WSManager.DecodeByte(stringFriend);
		param = WSBinaryString.ConvertByte (list, stockBytes);

		// Values are read by fixed positions from this offset, matching the InitDataFriend order;
		// for example, position 3 is the name and 4 the level.
		int	startIndex	= 0;

		PlayerModel m				= new PlayerModel ();
		// Each numeric value is unboxed as int before conversion to UInt32, so the converter must
		// return these fields as boxed ints.
		m.id						= (UInt32)(int)param[startIndex + 0];
		m.status					= (char)param [startIndex + 1];
		m.perfectManName			= (string)param [startIndex + 3];
		m.InitLevel					( (int)param [startIndex + 4] );
		m.currentSkinColor			= (char)param [startIndex + 5];

		m.currentEyes				= (UInt32)(int)param [startIndex + 14];
		m.currentEyesColors			= (char)param [startIndex + 7];
		m.currentMouth				= (UInt32)(int)param [startIndex + 12];
		m.currentHairs				= (UInt32)(int)param [startIndex + 10];
		m.currentBeard				= (UInt32)(int)param [startIndex + 9];
		m.currentHairsColors		= (char)param [startIndex + 6];

		// Face, ears and nose shapes are stored in currentHead, keyed by item type, rather than in
		// separate fields.
		m.currentHead.Add			( (UInt32)ItemModel.ItemType.MORPH_FACE_TYPE,	(UInt32)(int)param [startIndex + 8] );
		m.currentHead.Add			( (UInt32)ItemModel.ItemType.MORPH_EARS_TYPE,	(UInt32)(int)param [startIndex + 13] );
		m.currentHead.Add			( (UInt32)ItemModel.ItemType.MORPH_NOSE_TYPE,	(UInt32)(int)param [startIndex + 11] );

		Main.Instance.AddFriendPlayer (m, true);
	}

	private void ReceiveGift (string idMeta) {

		// UInt32.Parse throws on text that is not an unsigned integer in range.
		UInt32	idSpecialItem	= UInt32.Parse (idMeta);

		Main.Instance.GainItem (idSpecialItem);

	}
    /// <summary>
    /// Every error, whatever its type or code, is reported to the popup as a failed request before
    /// the base class handles it.
    /// </summary>
    public override void ReceiveError(int errorType, int errorCode, string result) {
		
		if( m_popup != null ) {

			m_popup.ConfirmRequest( false, WSConst.CodeType.USERCODE_ERROR_REQUEST_FAILED );

		}

        // Dispatch
        base.ReceiveError(errorType, errorCode, result);
    }
}
