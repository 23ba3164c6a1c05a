// Stand-in of the Unity engine: scene loading (UnityEngine.SceneManagement). A scene is the prefab
// Resources/Scenes/<name>: loading it instantiates it once progress reaches activation.
using System.Collections;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// Loads over the following frames; with allowSceneActivation off it holds at 0.9, as Unity does.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			var runner = new GameObject("SceneLoader:" + sceneName).AddComponent<SceneLoader>();
			runner.StartCoroutine(runner.Load(sceneName, op));
			return op;
		}
	}

	class SceneLoader : MonoBehaviour
	{
		internal IEnumerator Load(string sceneName, AsyncOperation op)
		{
			GameObject prefab = Resources.Load<GameObject>("Scenes/" + sceneName);
			for (op.mProgress = 0f; op.mProgress < 0.9f; op.mProgress += 0.3f)
				yield return null;
			op.mProgress = 0.9f;
			while (!op.allowSceneActivation)
				yield return null;
			if (prefab != null)
				Object.Instantiate(prefab).name = sceneName;
			else
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
			op.mProgress = 1f;
			op.mDone = true;
			Destroy(gameObject);
		}
	}
}

namespace UnityEngine.Analytics
{
	/// Unity Analytics: the game imports the namespace and sends nothing through it.
	static class Analytics { }
}
