/*
 * Waits for BaseLoader's Initialize coroutine to finish, then loads sceneName from
 * sceneAssetBundle, additively if loadLevelAdditive is set.
 */
using UnityEngine;
using System.Collections;

public class SplashLoader : BaseLoader
{
	public bool loadLevelAdditive = false;

	public string sceneAssetBundle = "arena.unity3d";
	public string sceneName = "Arena";

	IEnumerator Start()
	{
		yield return StartCoroutine(Initialize());

		yield return StartCoroutine(LoadLevel(sceneAssetBundle, sceneName, loadLevelAdditive));
	}
}
