/*
 * Turns off best-fit resizing on this object's UI Text when the translator language is Korean or
 * Traditional Chinese.
 */
using UnityEngine;
public class DisableBestfitOriental : MonoBehaviour {
	public void Start() {
		if (Translator.Instance.Language == SystemLanguage.Korean.ToString() || 
        Translator.Instance.Language == SystemLanguage.ChineseTraditional.ToString()) {
			GetComponent<UnityEngine.UI.Text>().resizeTextForBestFit = false;
		}
	}
}
