/*
 * Opens a window by loading its prefab from UI/Windows/, placing it under the UI root's child
 * named after its layer, pushing its info on that layer's stack and starting the window's open
 * sequence. Window.CloseWindow removes that info again. Awake must run before any Open, since it
 * sets Instance and creates the UI root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Opens windows by name from UI/Windows/ under their layer of the UI root, one stack a layer.
/// </summary>
public class WindowManager : MonoBehaviour
{
	/// <summary>Later layers lie above earlier ones.</summary>
	public enum WindowLayer
	{
		Screen,
		Popup,
	}

	public class WindowInitInfo
	{
		public string sourceName;
		public object data;
	}

	public class WindowInfo
	{
		public string name;
		public WindowInitInfo initData;
		public WindowLayer layer;
		public Window window;
		/// <summary>Called when the window closes.</summary>
		public EB.Action<WindowInfo> callback;
	}

	public static WindowManager Instance;

	public GameObject uiRoot;
	/// <summary>
	/// Filled on demand by GetStack, so a layer that has never had a window gets an empty stack.
	/// </summary>
	readonly Dictionary<WindowLayer, EB.Collections.Stack<WindowInfo>> stacks = new Dictionary<WindowLayer, EB.Collections.Stack<WindowInfo>>();

	void Awake()
	{
		Instance = this;
		uiRoot = (GameObject)Instantiate(Resources.Load("UI/UIRoot"));
	}

	public EB.Collections.Stack<WindowInfo> GetStack(WindowLayer layer)
	{
		if (!stacks.ContainsKey(layer))
		{
			stacks[layer] = new EB.Collections.Stack<WindowInfo>();
		}
		return stacks[layer];
	}

	public void Open(WindowLayer layer, string name, WindowInitInfo initInfo)
	{
		Open(layer, name, initInfo, null);
	}

	/// <param name="callback">Called with the window's info when it closes.</param>
	public void Open(WindowLayer layer, string name, WindowInitInfo initInfo, EB.Action<WindowInfo> callback)
	{
		var prefab = Resources.Load("UI/Windows/" + name) as GameObject;
		if (prefab == null)
		{
			EB.Debug.LogError("WindowManager > Open > No window named " + name);
			return;
		}
		// The layer's enum name, such as "Popup", picks the child of the UI root with exactly that
		// name.
		GameObject go = NGUITools.AddChild(EB.Util.GetObjectExactMatch(uiRoot, layer.ToString()), prefab);
		var info = new WindowInfo { name = name, initData = initInfo, layer = layer, window = go.GetComponent<Window>(), callback = callback };
		// The info is pushed before the window opens, so the window is already on its stack during
		// its own setup.
		GetStack(layer).Push(info);
		info.window.Open(info);
	}

	public void CloseAll(WindowLayer layer)
	{
		// A copy is walked because each CloseWindow removes from the stack; reversing it closes
		// the top window first.
		foreach (WindowInfo info in GetStack(layer).ToArray().Reverse())
		{
			info.window.CloseWindow();
		}
	}

	public void BroadcastToWindows(string eventName, object parameter = null)
	{
		// A copy is taken so a handler that opens or closes a window does not change a collection
		// being walked.
		foreach (WindowInfo info in stacks.Values.SelectMany(s => s).ToArray())
		{
			info.window.HandleBroadcastEvent(eventName, parameter);
		}
	}

	public void ShowError(string message)
	{
		Generic_Popup.Open("ID_UI_ERROR_TITLE", message, false, new[] { "ID_UI_COMMON_OK" }, null);
	}

	/// <summary>The top window of the highest layer that has one.</summary>
	public Window TopWindow()
	{
		// Layers are checked in reverse declared order, so with two Screen windows and one Popup,
		// the Popup is returned.
		return Enum.GetValues<WindowLayer>().Reverse().Select(GetStack).Where(s => s.Count > 0).Select(s => s.Peek().window).FirstOrDefault();
	}
}

/// <summary>The game's window layers.</summary>
public static class FastWindowLayer
{
	public const WindowManager.WindowLayer Screen = WindowManager.WindowLayer.Screen;
	public const WindowManager.WindowLayer Popup = WindowManager.WindowLayer.Popup;
}
