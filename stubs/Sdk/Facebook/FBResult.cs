// Stand-in for the Facebook Unity SDK (global FBResult): the answer handed to a FacebookDelegate, the reply
// text (JSON) and an error message (null when none).
public class FBResult {
	public FBResult(string text, string error = null) {
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}
