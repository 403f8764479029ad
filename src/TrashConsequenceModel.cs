/*
 * Trashes the player's object with a given item id, except in a friend's place, and logs the id
 * the trash call returns. The id comes from the single parameter or from the editor.
 */
using UnityEngine;

public class TrashConsequenceModel : ConsequenceModel
{
	private uint		idToTrash;
	private uint		elemTrashedID;
	
	public TrashConsequenceModel () : base (CONSEQUENCE_TYPE.TRASH, 1)
	{
	}
	
	public override string GetInfosForExportExcel ()
	{
		ItemModel item = ItemModel.GetItemModel(idToTrash);
		return "Trash " + (item != null ? item.ToString() : "?");
	}
	
	protected override bool SpecificInitParams (string[] _strParamsList)
	{
		// Returns false on a non-numeric or negative id; idToTrash is then 0, so applying does
		// nothing.
		return uint.TryParse(_strParamsList[0], out idToTrash);
	}
	
	public uint GetIdToTrash()
	{
		return idToTrash;
	}
	
	public override string GetStringParams ()
	{
		return idToTrash.ToString();
	}
	
	public override void SetSpecificExteriorParam (object param)
	{
		idToTrash = (uint)param;
	}
	
	protected override void SendConsequenceToWS(uint fromId, int consequenceId, float progress)
	{
		ActionLoggerManager.instance.AddAction(new ConsequenceTrashItemLog(m_consequenceCategory, fromId, consequenceId, (int)progress, elemTrashedID));
	}
	
	protected override bool SpecificApplyConsequence (Character perfectman, float percent = 1.0f)
	{
		// Id 0 means nothing to trash. When the call is skipped, elemTrashedID keeps its previous
		// value, 0 at first, for the log.
		if(idToTrash > 0 && Main.Instance.IsFriendPlace == false)
		{
			elemTrashedID = perfectman.PlayerInfo.TrashObjectByItemId(idToTrash, false);
 		}
		return true;
	}	
}
