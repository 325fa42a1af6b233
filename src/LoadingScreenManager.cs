using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows loading screens from UI/LoadingScreens/ under the UI root and counts the loading work they
/// wait for. When all of it is done a screen gets a destroying hide, and it is forgotten once it is
/// ready to be removed; the counts start again when no screen is left.
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
	public static LoadingScreenManager Instance;

	public int TotalLoadingEvents { get; private set; }
	public int TotalCompletedLoadingEvents { get; private set; }

	readonly List<LoadingScreen_Context> _contexts = new List<LoadingScreen_Context>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Shows the named context with its init data (null for none); each loading event is a
	/// coroutine that ends when its work is done. The returned coroutine ends once the screen is
	/// removed.
	/// </summary>
	public Coroutine Show(string contextName, object initData, params IEnumerator[] loadingEvents)
	{
		var prefab = (GameObject)Resources.Load("UI/LoadingScreens/" + contextName);
		var context = NGUITools.AddChild(WindowManager.Instance.uiRoot, prefab).GetComponent<LoadingScreen_Context>();
		context.WindowInfo = new WindowManager.WindowInfo { name = contextName, initData = initData == null ? null : new WindowManager.WindowInitInfo { data = initData } };
		_contexts.Add(context);
		context.SetupContext();
		context.Show();
		TotalLoadingEvents += loadingEvents.Length;
		foreach (IEnumerator loadingEvent in loadingEvents)
		{
			StartCoroutine(CountLoadingEvent(loadingEvent));
		}
		return StartCoroutine(RemoveWhenLoaded(context));
	}

	IEnumerator CountLoadingEvent(IEnumerator loadingEvent)
	{
		yield return StartCoroutine(loadingEvent);
		TotalCompletedLoadingEvents++;
	}

	IEnumerator RemoveWhenLoaded(LoadingScreen_Context context)
	{
		while (TotalCompletedLoadingEvents < TotalLoadingEvents)
		{
			yield return null;
		}
		yield return null; // the screen gets to see the finished load before it is hidden
		context.Hide(true);
		while (!context.ReadyToRemove)
		{
			yield return null;
		}
		_contexts.Remove(context);
		if (_contexts.Count == 0)
		{
			TotalLoadingEvents = 0;
			TotalCompletedLoadingEvents = 0;
		}
	}
}
