/*
 * Checks the main-menu message-of-the-day panel, the billboard that cycles through the same
 * messages, and TexturePoolManager, which loads their images. Tests edit MOTDStateManager's
 * message list after StartGame and reopen the main menu so the panel rebuilds from the edited
 * list. Navigation is driven by sending UI messages to the arrows and the dragger. The current
 * page is read from the title and from whichever scroll dot is white. The pool shares one texture
 * per path among its owners and unloads it only after the last release.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MotdTests : GameTest
{
	const string Tournament = "UI/Textures/MOTD/motd_tournament";

	static string Title => Find("Title").GetComponent<UILabel>().text;

	static List<MOTDData> Messages => MOTDStateManager.Instance.MOTDs;

	/// <summary>
	/// Index of the first scroll dot tinted white, or -1 if none is; that dot marks the message on
	/// show.
	/// </summary>
	static int MarkedDot() => System.Array.FindIndex(Find("ScrollDots").GetComponentsInChildren<UISprite>(), d => d.color.Equals(Color.white));

	/// <summary>
	/// Closes the top screen and opens a fresh main menu, so the panel reads the message list as
	/// edited.
	/// </summary>
	static void ReopenMainMenu()
	{
		Top<Window>(FastWindowLayer.Screen).CloseWindow();
		WindowManager.Instance.Open(FastWindowLayer.Screen, "MainMenu_Screen", null);
		Engine.Play(0.2f);
	}

	/// <summary>
	/// Sends the message with an optional argument, then plays 0.1 seconds so the panel can react.
	/// </summary>
	static void Input(string target, string message, object value = null)
	{
		Find(target).SendMessage(message, value);
		Engine.Play(0.1f);
	}

	[Fact]
	public void PanelShowsTheMessageStepsBothWaysWithWrapAroundAndOpensItsAddress()
	{
		StartGame();
		// Removing the fourth message leaves three, so the dots run 0 to 2 and stepping past
		// either end wraps round.
		Messages.RemoveAt(3);
		ReopenMainMenu();
		Assert.Equal("motd_weekend_cup", Find("ImageRef").GetComponent<UITextureRef>().mainTexture.name);
		Assert.Equal("WEEKEND CUP", Title);
		Assert.Equal("Race the weekend cup for a rare car.", Find("MessageText").GetComponent<UILabel>().text);
		Assert.Equal("ENTER NOW", Find("CallToActionButton/Label").GetComponent<UILabel>().text);
		Assert.Equal(0, MarkedDot());
		Click("CallToActionButton");
		Assert.Contains("URLManager: opening /events/weekend_cup", Log.ToString());

		Input("RightArrow", "OnClick");
		Assert.Equal(("NEW PARTS", 1), (Title, MarkedDot()));
		Click("CallToActionButton");
		Assert.Contains("URLManager: opening /gacha/store", Log.ToString());
		Input("RightArrow", "OnClick");
		// The third message has no call to action, so its button is absent.
		Assert.Null(Find("CallToActionButton"));
		Input("RightArrow", "OnClick");
		Assert.Equal(("WEEKEND CUP", 0), (Title, MarkedDot()));
		Input("LeftArrow", "OnClick");
		Assert.Equal(("TOURNAMENT", 2), (Title, MarkedDot()));

		// A leftward drag followed by drag end steps forward, wrapping from the last message to
		// the first; a rightward drag steps back.
		Find("Dragger").SendMessage("OnDrag", new Vector2(-20f, 0f));
		Input("Dragger", "OnDragEnd");
		Assert.Equal("WEEKEND CUP", Title);
		Input("Dragger", "OnDrag", new Vector2(20f, 0f));
		Input("Dragger", "OnDragEnd");
		Assert.Equal("TOURNAMENT", Title);
	}

	[Fact]
	public void PanelMovesOnByItselfAndAMissingImageGivesWayToTheMessageAfterIt()
	{
		StartGame();
		Tuning.Instance.MOTDScreenUpdateFrequencyInSeconds = 0f;
		// Moves the fourth message, whose texture fails to load, into second place. With a zero
		// update interval the panel skips it for the next message, and only three dots are built.
		Messages.Insert(1, Messages[3]);
		Messages.RemoveAt(4);
		ReopenMainMenu();
		Assert.Equal("WEEKEND CUP", Title);
		Engine.Play(2.2f);
		Assert.Contains("failed to load texture from path: UI/Textures/MOTD/motd_missing", Log.ToString());
		Assert.Equal("NEW PARTS", Title);
		Assert.Equal(3, Find("ScrollDots").transform.childCount);
	}

	[Fact]
	public void PanelHidesItselfWithNoMessages()
	{
		StartGame();
		Messages.Clear();
		ReopenMainMenu();
		Assert.Null(Find("MotdPanel"));
	}

	[Fact]
	public void BillboardCyclesWhileTheMainMenuIsOnTopAndReleasesItsTexturesWhenDestroyed()
	{
		StartGame();
		// With a one-second interval the billboard advances one message per second while the main
		// menu is the top screen, and it holds while another screen covers it.
		Tuning.Instance.BillboardMOTDUpdateFrequencyInSeconds = 1;
		var billboard = (GameObject)Object.Instantiate(Resources.Load("Billboard/MOTDBillboard"));
		Engine.Frame();
		Material material = billboard.GetComponent<MeshRenderer>().sharedMaterial;
		// The billboard uses its own material instance, not the prefab's shared one, so changing
		// the texture leaves the asset alone.
		Assert.NotSame(((GameObject)Resources.Load("Billboard/MOTDBillboard")).GetComponent<MeshRenderer>().sharedMaterial, material);
		Assert.Equal("motd_weekend_cup", material.mainTexture.name);
		Assert.Equal("Weekend Cup is live", billboard.GetComponentInChildren<UILabel>().text);
		Assert.Same(Messages[0], MOTDStateManager.Instance.BillboardMOTD);

		Engine.Play(1.1f);
		Texture newParts = material.mainTexture;
		Assert.Equal("motd_new_parts", newParts.name);
		Assert.Same(Messages[1], MOTDStateManager.Instance.BillboardMOTD);

		WindowManager.Instance.Open(FastWindowLayer.Screen, "Gacha_Screen", null);
		Engine.Play(2.1f);
		Assert.Same(newParts, material.mainTexture);

		Object.Destroy(billboard);
		Engine.Frame();
		// Destroying the billboard releases its texture, which unloads it. The panel's texture
		// stays loaded because the panel still holds it.
		Assert.True(newParts == null);
		Assert.NotNull(Find("ImageRef").GetComponent<UITextureRef>().mainTexture);
	}

	[Fact]
	public void PoolLoadsAPathOnceCountsEachOwnerOnceAndUnloadsAfterTheLastRelease()
	{
		StartGame();
		TexturePoolManager pool = TexturePoolManager.Instance;
		GameObject first = new GameObject("first"), second = new GameObject("second");
		var loaded = new List<Texture2D>();
		pool.LoadTexture(Tournament, first, loaded.Add);
		// The same owner asking twice counts once, so the path ends with two owners. A path with
		// no asset calls back with null.
		pool.LoadTexture(Tournament, first, loaded.Add);
		pool.LoadTexture(Tournament, second, loaded.Add);
		pool.LoadTexture("UI/Textures/MOTD/none", first, loaded.Add);
		Engine.Frame();
		Assert.Equal(4, loaded.Count);
		Assert.True(loaded[0] != null && loaded[1] == loaded[0] && loaded[2] == loaded[0]);
		Assert.Null(loaded[3]);

		// Release takes no owner. Each call drops one count, so the first leaves the texture
		// loaded and the second unloads it.
		pool.ReleaseTexture(Tournament);
		Assert.True(loaded[0] != null);
		pool.ReleaseTexture(Tournament);
		Assert.True(loaded[0] == null);
	}
}
