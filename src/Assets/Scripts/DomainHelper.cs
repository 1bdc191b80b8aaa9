/*
 * Reduces a page URL to its last two host labels, and builds URLs that differ on each call outside
 * the editor and local files.
 */
using UnityEngine;

public class DomainHelper : MonoBehaviour
{
	public static string GetDomain(string url)
	{
		if (url.StartsWith("file://"))
		{
			return "localhost";
		}
		else if (!url.StartsWith("http://") && !url.StartsWith("https://"))
		{
			return "unknown";
		}
		
		url = url.ToLower();

		if (url.StartsWith("http://"))
		{
			url = url.Remove(0, 7);
		}
		else if (url.StartsWith("https://"))
		{
			url = url.Remove(0, 8);
		}
		
		int index = url.IndexOf("/");
		
		if (index != -1)
		{
			url = url.Remove(index, url.Length - index);
		}
		
		index = url.IndexOf(":");
		
		if (index != -1)
		{
			url = url.Remove(index, url.Length - index);
		}
		
		index = url.IndexOf(".");
		
		while (index != -1)
		{
			string temp = url.Remove(0, index + 1);
			index = temp.IndexOf(".");
			if (index != -1)
			{
				url = temp;
			}
		}
		
		return url;
	}

	public static string MakeUrlUnique(string url)
	{
		if (Application.isEditor || GetDomain(Application.absoluteURL) == "localhost")
			return url;

		// Random.Range with ints excludes the upper bound, so each number is 1 to 99999.
		return url + "?" + Random.Range(1, 100000) + "a" + Random.Range(1, 100000);
	}
}
