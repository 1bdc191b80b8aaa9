// Stand-in for the namespace JSON_Library of the JSONObject asset, so `using JSON_Library;` compiles.
namespace JSON_Library
{
	internal static class JSONLibrary
	{
	}
}
