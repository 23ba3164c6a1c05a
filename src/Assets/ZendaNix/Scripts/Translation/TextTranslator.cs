/*
 * Replaces the text of the Text component on the same GameObject with its translation from
 * Translator.Instance.GetCopy, once on Start and again whenever Translate is called. The last
 * result is kept, so a repeated call on unchanged text does nothing. With SpecialKeys set, the
 * characters ( ) : ! are split off and only the pieces between them are translated.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTranslator : MonoBehaviour {
    private Text mTextToTranslate;

    public bool ToUpperCase;

    /// <summary>
    /// Starts empty, so an empty label counts as already translated and is left alone.
    /// </summary>
    private string mPostTranslation = string.Empty;

    public bool SpecialKeys;
    private static readonly char[] SPECIALKEYS = new char[] { '(', ')', ':', '!' };

    /// <summary>
    /// Gets the translated text.
    /// </summary>
    public string PostTranslation {
        get { return mPostTranslation; }
        set { mPostTranslation = value; }
    }

    private void Start() {
        Translate();
    }

    public void Translate() {
        GetText();

        // Comparing with the last result stops already translated text from being looked up again
        // as a key when Translate runs a second time.
        if (mTextToTranslate == null || mTextToTranslate.text == mPostTranslation) {
            return;
        }

        if (SpecialKeys) {
            // Example: "Play!" splits into "Play" and "!", which gives GetCopy("Play") + "!".
            string[] parts = SplitAndKeepSeparators(mTextToTranslate.text, SPECIALKEYS, System.StringSplitOptions.RemoveEmptyEntries);

            string result = null;

            for (int i = 0; i < parts.Length; i++) {
                // Pieces of one character, including every separator, are kept as they are.
                if (parts[i].Length > 1) {
                    if (ToUpperCase) {
                        parts[i] = Translator.Instance.GetCopy(parts[i]).ToUpper();
                    } else {
                        parts[i] = Translator.Instance.GetCopy(parts[i]);
                    }
                }
                result += parts[i];
            }

            mTextToTranslate.text = result;

        } else {
            if (ToUpperCase) {
                mTextToTranslate.text = Translator.Instance.GetCopy(mTextToTranslate.text).ToUpper();
            } else {
                mTextToTranslate.text = Translator.Instance.GetCopy(mTextToTranslate.text);
            }
        }

        mPostTranslation = mTextToTranslate.text;
    }

    /// <summary>
    /// Validates if the text to be translated is null and assigns to mTextToTranslate
    /// </summary>
    private void GetText() {
        if (mTextToTranslate != null) {
            return;
        }

        mTextToTranslate = this.gameObject.GetComponent<Text>();
        if (mTextToTranslate == null) {
            Debug.LogError("Couldn't find text component to translate.");
            return;
        }
    }

    /// <summary>
    /// Works like string.Split but keeps each separator as its own entry. With RemoveEmptyEntries,
    /// "(Hi):" gives "(", "Hi", ")", ":" with no empty strings between adjacent separators. Spaces
    /// are not trimmed, so "Score: 10" gives "Score", ":", " 10".
    /// </summary>
    private string[] SplitAndKeepSeparators(string value, char[] separators, System.StringSplitOptions splitOptions) {
        System.Collections.Generic.List<string> splitted = new System.Collections.Generic.List<string>();

        int lastPosition = 0;

        for (int currentPosition = 0; currentPosition < value.Length; currentPosition++) {
            for (int separatorIndex = 0; separatorIndex < separators.Length; separatorIndex++) {
                if (separators[separatorIndex] == value[currentPosition]) {
                    if (!(lastPosition == currentPosition && splitOptions == System.StringSplitOptions.RemoveEmptyEntries)) {
                        splitted.Add(value.Substring(lastPosition, currentPosition - lastPosition));
                    }

                    lastPosition = currentPosition + 1;
                    splitted.Add(separators[separatorIndex].ToString());
                    break;
                }
            }
        }

        if (!(lastPosition == value.Length && splitOptions == System.StringSplitOptions.RemoveEmptyEntries)) {
            splitted.Add(value.Substring(lastPosition, value.Length - lastPosition));
        }

        return splitted.ToArray();
    }

}
