/*
 * Bridges messages with the hosting web page. One instance survives scene loads, and later copies
 * destroy themselves. Incoming text is split on '|' and raised through OnBrowserMessage.
 */
using UnityEngine;

public class BrowserManager : MonoBehaviour
{
	private bool initialized = false;
	
	public BrowserEvent OnBrowserMessage = new BrowserEvent();
	private static BrowserManager instance = null;
	
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			Initialize();
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}
	
	void Initialize()
	{
		if (initialized)
			return;
		
		initialized = true;
	}
	
	void OnMessage(string message) // this gets sent from the html
	{
		if (message == string.Empty || message == null)
			return;
		
		string[] parts = message.Split('|');
		
		if (parts.Length == 0)
			return;
		
		OnBrowserMessage.Invoke(parts);
	}
	
	public void PostMessage(string message) // this gets sent to the html
	{
		Initialize();
		// Backslashes are escaped first so the ones added for quotes and line breaks aren't
		// doubled; the text then fits inside a single-quoted script string.
		string escaped = message == null ? string.Empty : message.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		// The script posts only when the page runs inside a frame, and it uses '*' as the target
		// origin.
		Application.ExternalEval(string.Format("if(parent!=window)parent.postMessage('{0}','*');", escaped));
	}
	
	public class BrowserEvent : UnityEngine.Events.UnityEvent<string[]> { }
}
