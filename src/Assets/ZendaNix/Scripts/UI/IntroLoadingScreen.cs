/*
 * Loads the Main scene asynchronously from Start and shows the progress as a percentage each
 * frame. It lets the scene activate once loading reaches 90%.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroLoadingScreen : MonoBehaviour {
	public Text TextLoading;
	public Text TextPercent;

	private void Start () {
		TextPercent.text = string.Format("{0:P}", 0);
		StartCoroutine(StartLoadingScene());
	}

	IEnumerator StartLoadingScene() {
		AsyncOperation loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main");
		loading.allowSceneActivation = false;

		while (!loading.isDone) {
			Logger.Log("Progress ---- " + loading.progress, 1, LogTag.Default);
			TextPercent.text = string.Format("{0:P}", loading.progress);
			// Unity holds progress at 0.9 while activation is off, so this threshold releases it;
			// isDone becomes true only after activation.
			if (loading.progress >= .9f) {
				loading.allowSceneActivation = true;
			}
			yield return null;
		}

		Logger.Log ("Loading scene Main",1,LogTag.Default);
	}
}
