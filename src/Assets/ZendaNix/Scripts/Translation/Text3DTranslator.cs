/*
 * Translates a TextMesh's starting text once in Start through the translator, and can upper-case
 * the result. It keeps the translated copy readable.
 */
using UnityEngine;

public class Text3DTranslator : MonoBehaviour {
	private TextMesh _textMesh;
	private string _text;

	private string _postTranslation;
	public string PostTranslation {
		get { return _postTranslation; }
	}

	public bool ToUpperCase;

	void Start () {
		_textMesh = this.GetComponent<TextMesh> ();
		_text = _textMesh.text;

		Translate ();
	}

	void Translate()
	{
		// Empty source text has nothing to translate, and a mesh that already shows the stored
		// translation is left alone.
		if (string.IsNullOrEmpty (_text) || _postTranslation == _textMesh.text)
		{
			return;
		}

		// PostTranslation keeps the result before upper-casing, even when ToUpperCase changes what
		// is displayed.
		_postTranslation = Translator.Instance.GetCopy (_text);
		if (ToUpperCase) {
			_textMesh.text = _postTranslation.ToUpper ();
		} else {
			_textMesh.text = _postTranslation;
		}
	}
}
