/*
 * Checks the options screen: legal and external links, the login popup, the player name and
 * version labels, the platform leaderboard and achievement buttons, and the music and effects
 * sliders. OpenOptions starts a game from a given data file and opens Options_Screen;
 * signed_out.json gives a signed-out player. Results are read from the log, which Count tallies,
 * and from labels found by name.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	static void OpenOptions(string data = "example.json")
	{
		StartGame(data);
		WindowManager.Instance.Open(FastWindowLayer.Screen, "Options_Screen", null);
		Engine.Frame();
	}

	static string TopPopup => WindowManager.Instance.GetStack(FastWindowLayer.Popup).Peek().name;

	/// <summary>
	/// Counts literal occurrences in the whole log; the text is escaped so regex characters match
	/// as themselves.
	/// </summary>
	static int Count(string text) => Regex.Matches(Log.ToString(), Regex.Escape(text)).Count;

	[Fact]
	public void LinksOpenTheirPopupsAndAddressesAndTheLoginPopupRefreshesOnClose()
	{
		OpenOptions();
		Click("Legal");
		Assert.Equal("Legal_Popup", TopPopup);
		Click("Privacy");
		Click("TermsOfService");
		Click("Help");
		Assert.Contains("OpenURL: https://privacy.publisher.example/mobile/app/privacy-policy.html", Log.ToString());
		Assert.Contains("OpenURL: https://www.publisher.example/terms-of-service", Log.ToString());
		// The help address carries the signed-in player's name as a query parameter.
		Assert.Contains("OpenURL: https://support.publisher.example/contact?player=Kai", Log.ToString());

		Assert.Equal("Log in", Find("LoginButton/Label").GetComponent<UILabel>().text);
		Click("LoginButton");
		Assert.Equal("LoginOptions", TopPopup);
		// Changing the auth name before closing the login popup checks that the screen refreshes
		// its label when that popup closes.
		EB.Sparx.Hub.Instance.LoginManager.AuthData.Name = "Mira";
		Top<Window>(FastWindowLayer.Popup).CloseWindow();
		Assert.Equal("Playing as Mira", Find("PlayingAsLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void SignedInShowsTheNameAndPlatformButtonsSignedOutHidesThem()
	{
		OpenOptions();
		Assert.Equal("Playing as Kai", Find("PlayingAsLabel").GetComponent<UILabel>().text);
		Assert.Equal("Version: " + EB.Version.GetVersion(), Find("VersionLabel").GetComponent<UILabel>().text);
		Click("GooglePlay_Leaderboard");
		Engine.Play(0.3f);
		Click("GooglePlay_Achivements");
		Engine.Play(0.3f);
		Assert.Equal(1, Count("Google Play: showing the leaderboards"));
		Assert.Equal(1, Count("Google Play: showing the achievements"));

		OpenOptions("signed_out.json");
		Assert.Null(Find("GooglePlay"));
		Assert.Null(Find("PlayingAsLabel"));
		Assert.Null(Find("VersionLabel"));
	}

	[Fact]
	public void RepeatedPlatformTapsCollapseToOneCallPer200Milliseconds()
	{
		OpenOptions();
		Engine.Play(0.2f);
		// Opening the screen and waiting must leave exactly one click handler per platform button,
		// so a single tap can never call twice.
		Assert.Single(UIEventListener.Get(Find("GooglePlay_Leaderboard")).onClick.GetInvocationList());
		Assert.Single(UIEventListener.Get(Find("GooglePlay_Achivements")).onClick.GetInvocationList());
		// Taps on either button within the window collapse into one pending call, and a tap 0.1
		// seconds later still joins it. Nothing is logged until the delay has run.
		Click("GooglePlay_Leaderboard");
		Click("GooglePlay_Leaderboard");
		Click("GooglePlay_Achivements");
		Engine.Play(0.1f);
		Click("GooglePlay_Leaderboard");
		Assert.Equal(0, Count("Google Play: showing"));
		Engine.Play(0.2f);
		Assert.Equal(1, Count("Google Play: showing"));
		Click("GooglePlay_Achivements");
		Engine.Play(0.3f);
		Assert.Equal(1, Count("Google Play: showing the achievements"));
	}

	[Fact]
	public void SlidersStartAtTheStoredLevelsAndStoreChanges()
	{
		// The level is stored before the screen opens, so the slider must read it at open time.
		AudioControl.MusicLevel = 0.5f;
		OpenOptions();
		Assert.Equal(0.5f, Find("MusicSlider").GetComponent<UISlider>().value);
		Find("MusicSlider").GetComponent<UISlider>().value = 0.2f;
		Find("SFXSlider").GetComponent<UISlider>().value = 0.7f;
		Assert.Equal((0.2f, 0.7f), (AudioControl.MusicLevel, AudioControl.SFXLevel));

		// Reopening shows the effects level the slider stored, not a default.
		Top<Window>(FastWindowLayer.Screen).CloseWindow();
		WindowManager.Instance.Open(FastWindowLayer.Screen, "Options_Screen", null);
		Assert.Equal(0.7f, Find("SFXSlider").GetComponent<UISlider>().value);
	}
}
