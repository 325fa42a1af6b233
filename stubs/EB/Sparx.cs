// Stand-in for the maker's server, sign-in and link services (EB.Sparx): nothing is sent anywhere.
// The account comes from the data file, handed over at start; the screens and addresses the
// services would open are printed.
using System;
using System.Linq;

namespace EB.Sparx
{
	/// <summary>The signed-in account as the server would report it.</summary>
	public class Account
	{
		public string Id;
		public string Name;
		public string Email;
		public bool GooglePlaySignedIn;
		/// <summary>The support address; {0} takes the player's name, or id when there is none.</summary>
		public string SupportUrl;
	}

	public class AuthData
	{
		public string Name;
		public string Email;
	}

	public class Manager
	{
	}

	public class LoginManager : Manager
	{
		public AuthData AuthData;
		internal Account account;

		public void GetSupportUrl(Action<string, string> callback)
		{
			callback(null, string.Format(account.SupportUrl, Uri.EscapeDataString(account.Name ?? account.Id)));
		}
	}

	public abstract class PlatformManagerAbstract : Manager
	{
		public bool IsLoggedIn;
		public abstract void ShowLeaderboardUI();
		public abstract void ShowAchievementsUI();
	}

	public class GooglePlayGamesManager : PlatformManagerAbstract
	{
		public override void ShowLeaderboardUI() => UnityEngine.Debug.Log("Google Play: showing the leaderboards");
		public override void ShowAchievementsUI() => UnityEngine.Debug.Log("Google Play: showing the achievements");
	}

	public class URLManager
	{
		public void HandleUrl(string url) => UnityEngine.Debug.Log("URLManager: opening " + url);
	}

	public class Hub
	{
		public static Hub Instance = new Hub(new Account());

		public URLManager URLManager = new URLManager();
		public LoginManager LoginManager = new LoginManager();
		public GooglePlayGamesManager GooglePlayGamesManager = new GooglePlayGamesManager();

		public Hub(Account account)
		{
			LoginManager.account = account;
			LoginManager.AuthData = new AuthData { Name = account.Name, Email = account.Email };
			GooglePlayGamesManager.IsLoggedIn = account.GooglePlaySignedIn;
		}

		public T GetManager<T>() where T : Manager => new Manager[] { LoginManager, GooglePlayGamesManager }.OfType<T>().FirstOrDefault();
	}
}
