/*
 * Holds one mail message: its kind, sender, text and picture, an optional attached item with its
 * usury and dirt, the read flag, a linked shop and a linked mission. Both constructors and
 * SetMissionModel write every field through SetParameters, so a field a path does not supply takes
 * that path's default.
 */
using UnityEngine;

public class  MailModel 
{
    public enum MailType
    {
        Undefined = 0,
        PlayerMail,
        MissionMail,
        RequestMail,
        PromoMail,
        CountType
    }

    public enum MailItemStatus
    {
        None = 0,
        Available,
        Taken
    }

    static ulong UniqueId = 0;

    public MailType MessageType;
    public uint MessageFor; // fbId
    public string MessageFrom;
    public string MessageContent;
    public string MessageImage;
    public MailItemStatus StatusItem;
    public uint GivenItemId;
    public int GivenItemUsury;
    public int GivenItemDirt;
    public bool IsRead;
    public ShopModel.TYPE_SHOP2 ShowShop;
    public uint MissionLink;

    /// <summary>
    /// Every parameter has a default, so new MailModel() gives an Undefined, unread mail with no
    /// item, item status None and SHOP_NONE.
    /// </summary>
    public MailModel(MailType type = MailType.Undefined, string messageFrom = ""
        , uint messageFor = 0, string messageContent = "", string messageImage = "", uint giventItemId = 0, int givenItemUsury = 0, int giventItemDirt = 0
        , MailItemStatus itemStatus = MailItemStatus.None
        , ShopModel.TYPE_SHOP2 shop = ShopModel.TYPE_SHOP2.SHOP_NONE, uint missionLink = 0, bool isRead = false)
    {
        SetParameters(type, messageFrom, messageFor, messageContent, messageImage, giventItemId, givenItemUsury, giventItemDirt, itemStatus, shop, missionLink ,isRead);
    }
	
	public MailModel(uint idMission, MissionModel.PopupMissionConfig popupConfig, MissionModel.MissionsObj objMission)
	{
		// Mission mails take the sender, text and portrait from the popup config. A null
		// objMission zeroes the item id, usury and dirt, and the mission id goes to MissionLink.
		SetParameters(MailType.MissionMail, popupConfig.title, 0, 
		              popupConfig.text, popupConfig.portrait, objMission != null ? objMission.id : 0, 
		              objMission != null ? objMission.usury : 0, objMission != null ? objMission.dirt : 0,
		              MailItemStatus.None, ShopModel.TYPE_SHOP2.SHOP_NONE, idMission, false);
	}
	
	public void SetMissionModel(MissionModel model)
	{
		// Overwrites every field, resets IsRead to false and marks the item Available. Only the
		// first entry of missionObjectList becomes the attached item, and an empty list gives item
		// id 0.
		SetParameters(MailType.MissionMail, model.introPopup.title, 0, 
		              model.introPopup.text, model.introPopup.portrait, model.missionObjectList.Count > 0 ? model.missionObjectList[0].id : 0 , 
		              model.missionObjectList.Count > 0 ? model.missionObjectList[0].usury : 0, model.missionObjectList.Count > 0 ? model.missionObjectList[0].dirt : 0,
		              MailItemStatus.Available, ShopModel.TYPE_SHOP2.SHOP_NONE, model.id, false); 
	}

    private void SetParameters(MailType type, string messageFrom
        , uint messageFor, string messageContent, string messageImage, uint givenItemId, int givenItemUsury, int giventItemDirt
        , MailItemStatus itemStatus
        , ShopModel.TYPE_SHOP2 shop, uint missionLink, bool isRead)
    {
        MessageType = type;
        MessageFrom = messageFrom;
        MessageFor = messageFor;
        MessageContent = messageContent;
        MessageImage = messageImage;
        GivenItemId = givenItemId;
        GivenItemDirt = giventItemDirt;
        GivenItemUsury = givenItemUsury;
        ShowShop = shop;
        MissionLink = missionLink;
        IsRead = isRead;
        StatusItem = itemStatus;
    }
}
