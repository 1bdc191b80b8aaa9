using UnityEngine;
using System.Collections;

public class BaseLoader : MonoBehaviour
{
	// Asset bundles are the engine's: nothing to set up before loading.
	protected IEnumerator Initialize()
	{
		yield break;
	}

	// Loads the scene by its name; the bundle it came in is the engine's business.
	protected IEnumerator LoadLevel(string assetBundle, string sceneName, bool additive)
	{
		if (additive)
			Application.LoadLevelAdditive(sceneName);
		else
			Application.LoadLevel(sceneName);
		yield return null;
	}
}
