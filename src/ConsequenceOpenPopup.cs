/// <summary>
/// Logs a consequence that opens a popup. Serialize writes only the shared header fields. ToString
/// prints every stored field, which helps trace which consequence fired.
/// </summary>
public class ConsequenceOpenPopup : ActionLog {
	private ConsequenceModel.CONSEQUENCE_CATEGORY _from;
	private uint _fromId;
	private int _indiceConsequence;
	private int _progress;

	public ConsequenceOpenPopup(ConsequenceModel.CONSEQUENCE_CATEGORY from, uint fromId, int indiceConsequence, int progress) {
		_from = from;
		_fromId = fromId;
		_indiceConsequence = indiceConsequence;
		_progress = progress;
	}

	public override void Serialize(JSONOutStream outStream) {
		outStream.Content("actionType", (int)WSConsequence.CONSEQUENCE_OPEN_POPUP)
			.Content("from", (int)_from)
			.Content("from_id", (int)_fromId)
			.Content("consequence_pos", _indiceConsequence)
			.Content("progress", _progress);
	}

	public override string ToString() {
		// Prints the category, the source id, the consequence index and the progress.
		return "ConsequenceOpenPopup from='" + _from.ToString() + "' (id=" + _fromId + ") consequenceId=" + _indiceConsequence + " progress=" + _progress;
	}
}
