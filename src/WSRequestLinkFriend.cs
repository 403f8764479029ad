/*
 * Links a friend by platform id and fills the given PlayerModel from the binary "bin" string of
 * the reply. InitDataFriend lays out the expected field types in order. ReceiveFriend decodes the
 * string against that layout and copies values by position into the model, marks it a full friend,
 * updates Facebook info when relevant and passes a one-item list to the callback. Errors reach the
 * base handler and the optional error callback with the caller's parameter.
 */
using System.Collections.Generic;

public class WSRequestLinkFriend : WSRequestModel
{
	public const int ERRORCODE_PLAYER_NOTFOUND = 100001;
	private PlayerModel m_modelToFill;
	private Main.CallBackFriend m_callBack;
	private Main.CallBackFriendError m_callBackError;
	private object m_paramCallback;
	/// <summary>
	/// This list is rebuilt before every decode, and its order decides the index of each decoded
	/// value.
	/// </summary>
	private List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>> dataFriend = new List<KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>>();
	public WSRequestLinkFriend(PlayerModel modelToFill, object paramCallBack, Main.CallBackFriend callBack, Main.CallBackFriendError callBackError = null) : base("game/linkfriend/" + modelToFill.idPlateform, string.Empty, null, false)
	{
		this.m_modelToFill = modelToFill;
		this.m_callBack = callBack;
		this.m_callBackError = callBackError;
		this.m_paramCallback = paramCallBack;
	}
	private void InitDataFriend()
	{
		// Clearing first keeps repeated decodes from appending a second copy of the layout.
		this.dataFriend.Clear();
		// There are 21 entries in all, for indices 0 to 20: id 0, status 1, timestamp 2, name 3,
		// level 4, skin 5, hair colour 6, eye colour 7, face 8, face hair 9, hair 10, nose 11,
		// mouth 12, ears 13, eyes 14, and the rest after. Strings carry size 64 and other types
		// carry 0.
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_ID, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_STATUS, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_TIMESTAMP, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_NAME, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LEVEL, new WSManager.DataSize(WSConst.DataType.INT, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_SKIN, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_HAIR, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_COLOR_EYES, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_FACE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_HAIR, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_NOSE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_MOUTH, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EARS, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_SHAPE_EYES, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_CUSTOM_FACE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_ADD_WASTE, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_REMAINING_WASTE, new WSManager.DataSize(WSConst.DataType.CHAR, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_LAST_GIFT_TIMESTAMP, new WSManager.DataSize(WSConst.DataType.LONG, 0)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
		this.dataFriend.Add(new KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize>(WSConst.DataFriendInfo.DATA_FRIEND_EXTRADATA1, new WSManager.DataSize(WSConst.DataType.STRING, 64)));
	}
	private void ReceiveFriend(string stringFriend)
	{
		this.InitDataFriend();
		List<WSManager.DataSize> list = new List<WSManager.DataSize>();
		foreach (KeyValuePair<WSConst.DataFriendInfo, WSManager.DataSize> current in this.dataFriend)
		{
			list.Add(current.Value);
		}
		// The decoded array holds one value per layout entry, in layout order.
		object[] array = WSBinaryString.ConvertByte(list, WSManager.DecodeByte(stringFriend));
		// num is a base offset of 0, and every index below is relative to it.
		int num = 0;
		// Unboxing with (int) needs these LONG slots to come back as boxed int; a boxed value of
		// any other type throws InvalidCastException.
		this.m_modelToFill.id = (uint)((int)array[num]);
		this.m_modelToFill.status = (char)array[num + 1];
		this.m_modelToFill.perfectManName = (string)array[num + 3];
		this.m_modelToFill.InitLevel((int)array[num + 4]);
		this.m_modelToFill.currentSkinColor = (char)array[num + 5];
		this.m_modelToFill.currentEyes = (uint)((int)array[num + 14]);
		this.m_modelToFill.currentEyesColors = (char)array[num + 7];
		this.m_modelToFill.currentMouth = (uint)((int)array[num + 12]);
		this.m_modelToFill.currentHairs = (uint)((int)array[num + 10]);
		this.m_modelToFill.currentBeard = (uint)((int)array[num + 9]);
		this.m_modelToFill.currentHairsColors = (char)array[num + 6];
		// Face, ears and nose shapes (slots 8, 13 and 11) go into currentHead under fixed keys
		// instead of into named fields.
		this.m_modelToFill.currentHead.Add(52u, (uint)((int)array[num + 8]));
		this.m_modelToFill.currentHead.Add(54u, (uint)((int)array[num + 13]));
		this.m_modelToFill.currentHead.Add(53u, (uint)((int)array[num + 11]));
		this.m_modelToFill.isFullFriend = true;
		// The Main.Instance null check lets decoding finish even when no Main exists.
		if (this.m_modelToFill.plateformType == PlayerModel.PlateformFromType.FACEBOOK && Main.Instance != null)
		{
			Main.Instance.OnFacebookUpdatePlayerInfo(this.m_modelToFill.idPlateform, this.m_modelToFill.facebookName);
		}
		if (this.m_callBack != null)
		{
			// The filled model is wrapped in a one-element list to match the list-taking callback.
			List<PlayerModel> list2 = new List<PlayerModel>();
			list2.Add(this.m_modelToFill);
			this.m_callBack(list2, this.m_paramCallback);
		}
	}
	public override void ReceiveResult(string result)
	{
		base.ReceiveResult(result);
		string text = string.Empty;
		JSONInStream jSONInStream = new JSONInStream(result);
		// If "bin" is absent, text stays string.Empty and is still passed on to ReceiveFriend.
		jSONInStream.ContentOptional("bin", ref text);
		this.ReceiveFriend(text);
	}
	public override void ReceiveError(int errorType, int errorCode, string result)
	{
		base.ReceiveError(errorType, errorCode, result);
		if (this.m_callBackError != null)
		{
			// The error callback gets the caller's parameter, not the server result.
			this.m_callBackError(errorType, errorCode, this.m_paramCallback);
		}
	}
}
