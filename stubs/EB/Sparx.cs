// Stand-in for the maker's server, sign-in and link services (EB.Sparx): nothing is sent anywhere;
// an address the game would open is printed.
using UnityEngine;

namespace EB.Sparx
{
	public class URLManager
	{
		public void HandleUrl(string url) => UnityEngine.Debug.Log("URLManager: opening " + url);
	}

	public class Hub
	{
		public static Hub Instance = new Hub();

		public URLManager URLManager = new URLManager();
	}
}
