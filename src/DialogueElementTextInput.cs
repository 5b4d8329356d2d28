/*
 * Holds a text-input dialogue's default text, length limit and placeholder, plus a result object
 * that receives the text the player confirms.
 */
namespace BRIMELIN {
public class DialogueElementTextInput : DialogueElement {

	public string defaultText;
	public int characterLimit;
	public string placeHolderText;
	public TextInputResult result;
}

public class TextInputResult {
	public string text;
}

} // namespace BRIMELIN
