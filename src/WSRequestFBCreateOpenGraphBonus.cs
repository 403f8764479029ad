/// <summary>
/// Posts an item id and count, each cast to float, to the ogbonus endpoint with the action id
/// appended to its path.
/// </summary>
public class WSRequestFBCreateOpenGraphBonus : WSRequestModel
{
	public WSRequestFBCreateOpenGraphBonus(string strOGActionId, uint nItemId, uint nItemCount) : base("game/facebook/ogbonus/" + strOGActionId, string.Empty, null, true)
	{
		JSONOutStream jsonOutStream = new JSONOutStream();
		jsonOutStream.Content("itemId", (float)nItemId).Content("itemCount", (float)nItemCount);
		json = jsonOutStream.Serialize();
	}
}
