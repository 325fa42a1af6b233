using UnityEngine;

/// <summary>
/// Base of every window. WindowManager.Open calls OnAddedToStack, then InitializeEndPointCalls,
/// whose OnEndPointCallsReady leads to SetupWindow and then WindowReady; the base WindowReady runs
/// the intro, which has no animation here, and OnIntroTransitionComplete.
/// </summary>
public class Window : MonoBehaviour
{
	public WindowManager.WindowInfo windowInfo;

	internal void Open(WindowManager.WindowInfo info)
	{
		windowInfo = info;
		OnAddedToStack();
		InitializeEndPointCalls();
	}

	public virtual void OnAddedToStack()
	{
	}

	/// <summary>A window that asks for data first calls OnEndPointCallsReady once it has it.</summary>
	protected virtual void InitializeEndPointCalls()
	{
		OnEndPointCallsReady();
	}

	protected void OnEndPointCallsReady()
	{
		SetupWindow();
		WindowReady();
	}

	protected virtual void SetupWindow()
	{
	}

	protected virtual void WindowReady()
	{
		OnIntroTransitionComplete();
	}

	protected virtual void OnIntroTransitionComplete()
	{
	}

	protected virtual void OnOutroTransitionBegin()
	{
	}

	protected virtual void TeardownWindow()
	{
	}

	/// <summary>Called when the window above this one has closed.</summary>
	public virtual void WindowReEntry()
	{
	}

	public virtual void HandleBroadcastEvent(string eventName, object parameter)
	{
	}

	/// <summary>
	/// Runs the outro and teardown, takes the window off its stack and destroys it, reports back to
	/// whoever opened it, then re-enters the window now on top. Closing a closed window does nothing.
	/// </summary>
	public void CloseWindow()
	{
		EB.Collections.Stack<WindowManager.WindowInfo> stack = WindowManager.Instance.GetStack(windowInfo.layer);
		if (!stack.Contains(windowInfo))
		{
			return;
		}
		OnOutroTransitionBegin();
		TeardownWindow();
		stack.Remove(windowInfo);
		Destroy(gameObject);
		windowInfo.callback?.Invoke(windowInfo);
		WindowManager.Instance.TopWindow()?.WindowReEntry();
	}
}
