/*
 * Holds the data for one mailbox entry: its kind, its sender (a player model or a non-player name
 * and picture), the message, the attached element, the love-box state and a filterMask bit set.
 * CreateMailInfo fills these fields, sets overrideQuantity to -1 and then calls UpdateFilterMask,
 * which derives the mask from the love-box state and the attached item. A caller that later
 * changes isLoveBox, isLoveBoxOpened or elemModel must call UpdateFilterMask again, or the mask
 * stays stale.
 */
using UnityEngine;

public class MailInfo
{
	public enum TYPE
	{
		INVITE_ENERGY,
		INVITE_GIFT,
		ENERGY,
		GIFT,
		MISSION,
		BACKOFFICE_GIFT
    };

	/// <summary>
	/// Each value is a separate bit so they can be OR-ed into filterMask; UpdateFilterMask sets at
	/// most one of them.
	/// </summary>
	public enum FILTER
	{
		ENERGY = 0x0001,
		FOOD = 0x0002,
		ITEM = 0x0004,
	};
	
	//General mail info
	public MailInfo.TYPE type;
    public string pendingItem_uuid;
    public string date;

	//From info
	public PlayerModel senderPlayerModel;
	public string senderPnjVignette;
	public string senderPnjName;
	
	//Mail MSG
    public string message;

	//Item info
	public ElementModel elemModel;
    /// <summary>
    /// Stays 0 when there is no element and the mail is not an unopened love box.
    /// </summary>
    public uint filterMask;
	
	//Love box
	public bool isLoveBox;
	public bool isGiftBack;
	public bool isLoveBoxOpened;
	
	public int overrideQuantity;

	public MailInfo()
	{
	}

    //----------------------------------
    public static MailInfo CreateMailInfo(MailInfo.TYPE _type, string _message, ElementModel _elemModel, bool _isLoveBox=false, bool _isLoveBoxOpened=false, string _pendingItem_uuid = "")
    {
        MailInfo mailInfo = new MailInfo();

        mailInfo.type = _type;
        mailInfo.message = _message;
        mailInfo.elemModel = _elemModel;
        mailInfo.pendingItem_uuid = _pendingItem_uuid;
        mailInfo.isLoveBox = _isLoveBox;
        mailInfo.isLoveBoxOpened = _isLoveBoxOpened;
        mailInfo.overrideQuantity = -1;    
        mailInfo.UpdateFilterMask();
        
        return mailInfo;
    }

    public void UpdateFilterMask()
    {        
        // Reset first so a repeat call replaces the bits instead of adding to the old ones.
        filterMask = 0;

        // set filter for love box
        if (isLoveBox && !isLoveBoxOpened)
        {
            filterMask |= (uint)FILTER.ITEM;
        }
        // set filter for elemModel
        else if(elemModel != null)
        {
            // Items of type 400 sort by their gift kind: energy gifts go to ENERGY, food goes to
            // FOOD, and anything else goes to ITEM.
            if(elemModel.itemModel.itemTypeId == 400u)
            {
                if(elemModel.itemModel.TypeGift == CharacterConstants.TYPE_GAINS.ENERGY)
                {
                    filterMask |= (uint)FILTER.ENERGY;
                }
                else if (elemModel.itemModel.IsFood())
                {
                    filterMask |= (uint)FILTER.FOOD;
                }
                else
                {
                    filterMask |= (uint)FILTER.ITEM;
                }
            }
            else if(elemModel.itemModel.IsFood())
            {
                // Other food goes to FOOD unless its food type is Special.
                if (elemModel.itemModel.GetFoodType() == PopupConstants.TypeFood.Special)
                {
                    filterMask |= (uint)FILTER.ENERGY; // considere foreign food as energy
                }
                else
                {
                    filterMask |= (uint)FILTER.FOOD;
                }
            }
            else
            {
                filterMask |= (uint)FILTER.ITEM;
            }
        }
    }
}
