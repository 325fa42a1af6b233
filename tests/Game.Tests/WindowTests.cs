/*
 * Checks window behaviour under WindowManager: the main menu's tilt parallax, and the order of
 * lifecycle callbacks on open and close. RecordingWindow overrides each lifecycle hook to append
 * its layer and hook name to a static list, so tests can assert the exact order. The list is
 * shared by every instance and must be cleared before each check.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RecordingWindow : Window
{
	public static readonly List<string> calls = new List<string>();

	/// <summary>
	/// The layer prefix tells calls from a screen instance apart from a popup instance.
	/// </summary>
	void Record(string call) => calls.Add(windowInfo.layer + " " + call);

	public override void OnAddedToStack() => Record("OnAddedToStack");
	/// <summary>
	/// InitializeEndPointCalls and WindowReady still call the base, keeping its behaviour; the
	/// other hooks only record.
	/// </summary>
	protected override void InitializeEndPointCalls() { Record("InitializeEndPointCalls"); base.InitializeEndPointCalls(); }
	protected override void SetupWindow() => Record("SetupWindow");
	protected override void WindowReady() { Record("WindowReady"); base.WindowReady(); }
	protected override void OnIntroTransitionComplete() => Record("OnIntroTransitionComplete");
	protected override void OnOutroTransitionBegin() => Record("OnOutroTransitionBegin");
	protected override void TeardownWindow() => Record("TeardownWindow");
	public override void WindowReEntry() => Record("WindowReEntry");
}

public class WindowTests : GameTest
{
	[Fact]
	public void MainMenuParallaxFollowsTiltUntilClosed()
	{
		StartGame();
		var menu = Top<FastWindow>(FastWindowLayer.Screen);
		Assert.Equal("MainMenu_Screen", menu.windowInfo.name);
		Transform skyline = Find("Skyline").transform, showroom = Find("Showroom").transform;

		// A sideways tilt moves both layers right, the showroom further than the skyline, which
		// gives the parallax its depth.
		Input.acceleration = new Vector3(0.5f, 0f);
		Engine.Frame();
		Assert.True(skyline.localPosition.x > 0f);
		Assert.True(showroom.localPosition.x > skyline.localPosition.x);

		menu.CloseWindow();
		// After closing, a new tilt no longer moves the showroom, and the menu is destroyed by the
		// next frame.
		Input.acceleration = new Vector3(0f, 1f);
		Engine.Frame();
		Assert.Equal(0f, showroom.localPosition.x);
		Assert.Equal(0f, showroom.localPosition.y);
		Assert.True(menu == null);
		// Acceleration is set back to zero so later tests start level.
		Input.acceleration = Vector3.zero;
	}

	[Fact]
	public void OpenAndCloseRunInOrderReportBackAndReEnterTheWindowBeneath()
	{
		StartGame();
		List<string> calls = RecordingWindow.calls;
		calls.Clear();
		WindowManager.Instance.Open(FastWindowLayer.Screen, "RecordingWindow", null);
		// Opening runs every hook in this order before Open returns.
		Assert.Equal(new[] { "Screen OnAddedToStack", "Screen InitializeEndPointCalls", "Screen SetupWindow", "Screen WindowReady", "Screen OnIntroTransitionComplete" }, calls);

		WindowManager.Instance.Open(FastWindowLayer.Popup, "RecordingWindow", null, info => calls.Add("closed " + info.name));
		var popup = Top<RecordingWindow>(FastWindowLayer.Popup);
		calls.Clear();
		// The second CloseWindow must be ignored: the hooks and the close callback run once, the
		// callback before the screen beneath re-enters, and the popup object lasts until the next
		// frame.
		popup.CloseWindow();
		popup.CloseWindow();
		Assert.Equal(new[] { "Popup OnOutroTransitionBegin", "Popup TeardownWindow", "closed RecordingWindow", "Screen WindowReEntry" }, calls);
		Assert.Empty(WindowManager.Instance.GetStack(FastWindowLayer.Popup));
		Engine.Frame();
		Assert.True(popup == null);
	}
}
