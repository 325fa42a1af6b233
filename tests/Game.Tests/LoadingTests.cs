/*
 * Exercises LoadingScreenManager and the boot, default, chapter, track, pre-race and Privetor
 * loading screens as the game advances frame by frame. Manager.Show takes a screen name, init data
 * and any number of loading events built with Until. A screen stays up until its events complete,
 * then plays its outro and is removed. The manager keeps running totals of events and completed
 * events across every shown screen, and resets them only once all screens are gone. Tests drive
 * completion by changing local flags or counters that the Until predicates read, then stepping
 * Engine.
 */
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

public class LoadingTests : GameTest
{
	static LoadingScreenManager Manager => LoadingScreenManager.Instance;

	/// <summary>
	/// A widget counts as shown when its child named exactly Visible is active itself, whatever its
	/// parents are.
	/// </summary>
	static bool Visible(Location_Widget widget) => EB.Util.GetObjectExactMatch(widget.gameObject, "Visible").activeSelf;

	[Fact]
	public void BootScreenShowsWhileDataLoadsThenMainMenuOpens()
	{
		// Starting with zero seconds leaves loading unfinished, so the boot screen can be seen
		// before the main menu replaces it.
		Setup setup = StartGame(seconds: 0f);
		Engine.Frame();
		Assert.NotNull(Find("BootLoading_Context/SplashImage"));
		Assert.NotNull(Find("BootLoading_Context/LogoImage"));
		Assert.True(setup.FirstLoadingScreenDisplayed);
		Assert.Empty(WindowManager.Instance.GetStack(FastWindowLayer.Screen));

		Engine.Play(0.2f);
		Assert.Null(Find("BootLoading_Context"));
		Assert.Equal("MainMenu_Screen", WindowManager.Instance.GetStack(FastWindowLayer.Screen).Peek().name);
	}

	[Fact]
	public void DefaultScreenShowsATipOnlyWhenAllowedAndAvailable()
	{
		StartGame();
		// Shows the default screen and records whether a non-empty tip label appeared. It then
		// completes the screen's only event and plays it out, so each call starts with no screen
		// up.
		bool TipShown(object initData)
		{
			bool done = false;
			Manager.Show("DefaultLoading_Context", initData, Until(() => done));
			GameObject tip = Find("LoadingTips/Label_Tip");
			Assert.NotNull(Find("DefaultLoading_Context/Label_Loading"));
			Assert.NotNull(Find("DefaultLoading_Context/LoadingSpin"));
			bool shown = tip != null && tip.GetComponent<UILabel>().text.Length > 0;
			done = true;
			Engine.Play(0.2f);
			return shown;
		}

		// A tip shows for null or true init data. It does not show for false, before the first
		// loading screen has been displayed, or when the tip list is empty.
		Assert.True(TipShown(null));
		Assert.True(TipShown(true));
		Assert.False(TipShown(false));
		Setup.Instance.FirstLoadingScreenDisplayed = false;
		Assert.False(TipShown(null));
		Setup.Instance.FirstLoadingScreenDisplayed = true;
		LoadingTipDB.TipIds.Clear();
		Assert.False(TipShown(null));
	}

	[Fact]
	public void ChapterScreenShowsTheNextStoryRaceThenFiresCompleteAndGoes()
	{
		StartGame();
		bool done = false;
		Manager.Show("ChapterLoading_Context", null, Until(() => done));
		Engine.Play(0.2f);
		Assert.Equal("Harbour Night Run", Find("Location_Widget/Visible/Description").GetComponent<UILabel>().text);
		Assert.Null(Find("ChapterLoading_Context/Label_Tip"));
		var chapter = Find("ChapterLoading_Context").GetComponent<ChapterLoading_Context>();
		// Hiding and showing the same screen again must rebuild it without leaving a second
		// Location_Widget behind.
		chapter.Hide(false);
		chapter.Show();
		Engine.Play(0.2f);
		Assert.Single(Find("LocationWidgetHolder").GetComponentsInChildren<Location_Widget>(true));

		done = true;
		Engine.Play(0.2f);
		Assert.Contains("'OnTrackLoadingComplete' fired on ChapterLoading_Context", Log.ToString());
		Assert.Null(Find("ChapterLoading_Context"));
		Assert.Equal(0, Manager.TotalLoadingEvents);

		// With the parameters of race index 1 cleared, the chapter screen falls back to a
		// non-empty tip label instead of a location.
		RaceDB.Races[1].RaceParameters.Clear();
		Manager.Show("ChapterLoading_Context", null);
		Assert.NotEmpty(Find("ChapterLoading_Context/Label_Tip").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TrackScreenShowsLocationsAsLoadingProgressesAndHidesThemLastToFirst()
	{
		StartGame();
		int completed = 0;
		// Three events cover three locations: the first widget is visible before any event
		// completes, and each completion reveals the next.
		Manager.Show("TrackLoading_Context", null, Until(() => completed > 0), Until(() => completed > 1), Until(() => completed > 2));
		Engine.Play(0.2f);
		Location_Widget[] widgets = Find("LocationWidgetHolder").GetComponentsInChildren<Location_Widget>(true);
		Assert.Equal(new[] { true, false, false }, widgets.Select(Visible));

		completed = 1;
		Engine.Play(0.2f);
		Assert.Equal(new[] { true, true, false }, widgets.Select(Visible));

		completed = 2;
		Engine.Play(0.2f);
		Assert.Equal(new[] { true, true, true }, widgets.Select(Visible));

		// Once every event is done, the outro hides the widgets from last to first over the
		// following frames, then fires OnTrackLoadingComplete and destroys the screen with its
		// widgets.
		completed = 3;
		Engine.Play(0.1f);
		Assert.Equal(new[] { true, true, false }, widgets.Select(Visible));
		Engine.Play(0.2f);
		Assert.Equal(new[] { true, false, false }, widgets.Select(Visible));
		Engine.Play(1f);
		Assert.Contains("'OnTrackLoadingComplete' fired on TrackLoading_Context", Log.ToString());
		Assert.Null(Find("TrackLoading_Context"));
		Assert.True(widgets.All(w => w == null));

		// With fewer events than locations, the last ones show when loading ends, before the outro hides them.
		Manager.Show("TrackLoading_Context", null, Until(() => completed > 3), Until(() => completed > 4));
		Engine.Play(0.2f);
		widgets = Find("LocationWidgetHolder").GetComponentsInChildren<Location_Widget>(true);
		// Completing both events reveals the remaining location, and 0.3 seconds later the outro
		// has already hidden the last two.
		completed = 5;
		Engine.Play(0.3f);
		Assert.Equal(new[] { true, false, false }, widgets.Select(Visible));
	}

	[Fact]
	public void TrackScreenWithNoLocationsLogsAndCanStillBeRemoved()
	{
		StartGame();
		((GameObject)Resources.Load("UI/LoadingScreens/TrackLoading_Context")).GetComponent<TrackLoading_Context>().LocationOrder.Clear();
		// The prefab's LocationOrder was emptied, so the screen only logs and removes itself,
		// leaving the manager's total at zero.
		Manager.Show("TrackLoading_Context", null);
		Engine.Play(1f);
		Assert.Contains("No locations to show in location loading screen", Log.ToString());
		Assert.Null(Find("TrackLoading_Context"));
		Assert.Equal(0, Manager.TotalLoadingEvents);
	}

	[Fact]
	public void PreRaceAndPrivetorScreensShowAndHideThroughTheBase()
	{
		StartGame();
		bool done = false;
		Manager.Show("PreRaceLoading_Context", null, Until(() => done));
		var preRace = Find("PreRaceLoading_Context").GetComponent<PreRaceLoading_Context>();
		// Hiding a pre-race screen with a pending event only deactivates it. It is destroyed
		// within two frames once the event completes.
		preRace.Hide(false);
		Engine.Frame();
		Assert.True(preRace != null && !preRace.gameObject.activeSelf);
		done = true;
		Engine.Frame();
		Engine.Frame();
		Assert.True(preRace == null);

		// A Privetor screen whose event never completes is still destroyed on the frame after
		// Hide.
		Manager.Show("PrivetorLoading_Context", null, Until(() => false));
		var privetor = Find("PrivetorLoading_Context").GetComponent<PrivetorLoading_Context>();
		privetor.Hide(false);
		Engine.Frame();
		Assert.True(privetor == null);
	}

	[Fact]
	public void ManagerCountsEveryScreensEventsAndForgetsAScreenOnlyWhenReadyToRemove()
	{
		StartGame();
		int completed = 0;
		// One event plus two events make a total of three. Completing two of them leaves the
		// pre-race screen in place until its removal runs.
		Manager.Show("PreRaceLoading_Context", null, Until(() => completed > 0));
		Manager.Show("ChapterLoading_Context", null, Until(() => completed > 1), Until(() => completed > 2));
		Engine.Frame();
		Assert.Equal(3, Manager.TotalLoadingEvents);
		completed = 2;
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(2, Manager.TotalCompletedLoadingEvents);
		Assert.NotNull(Find("PreRaceLoading_Context"));

		completed = 3;
		Engine.Frame();
		Assert.NotNull(Find("ChapterLoading_Context"));
		// The pre-race screen's events stay in the totals while the chapter screen remains; both
		// totals drop to zero only after the last screen is removed.
		while (Find("PreRaceLoading_Context") != null)
		{
			Engine.Frame();
		}
		Assert.Equal(3, Manager.TotalLoadingEvents);
		Engine.Play(0.2f);
		Assert.Null(Find("ChapterLoading_Context"));
		Assert.Equal(0, Manager.TotalLoadingEvents);
		Assert.Equal(0, Manager.TotalCompletedLoadingEvents);
	}
}
