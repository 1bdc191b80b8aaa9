/*
 * Holds static ready and lite flags for other code to poll. Awake sets ready and not-lite at once.
 * A browser message whose first part is "TG" sets the same state, and the coroutine sets ready
 * after one second.
 */
using UnityEngine;
using System.Collections;

public class BrandManager : MonoBehaviour
{
	static bool isReady = false;
	static bool isLite = true;

	public BrowserManager browserManager;
	
	public static bool IsReady()
	{
		return isReady;
	}

	public static bool IsLite()
	{
		return isLite;
	}

	void Awake ()
	{
		DontDestroyOnLoad(gameObject);

		isLite = false;
		isReady = true;
	}

	void OnBrowserMessage(string[] messageParts)
	{
		if (messageParts.Length < 1)
			return;
		
		if (messageParts[0] != "TG") // echo
			return;

		isLite = false;
		isReady = true;
	}

	IEnumerator CheckIFrameFailedToRespond()
	{
		yield return new WaitForSeconds(1);
		isReady = true;
	}
}
