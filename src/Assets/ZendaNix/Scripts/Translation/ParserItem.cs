/*
 * Wraps a required UI Text so the translator can read and replace its string and font. It
 * registers itself with the translator in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ParserItem : MonoBehaviour {
	public string mKey;

	Text mText;
	void Start() {
		mText = GetComponent<Text>();
		Translator.Instance.AddItem(this);
	}

	public string GetText() {
		return mText.text;
	}

	public void SetText(string i_text) {
		mText.text = i_text;
	}

	public void SetFont(Font font) {
		// A null font is ignored and the current font stays.
		if (font == null) {
			return;
		}
		mText.font = font;
	}
}
