using UnityEngine;

/// <summary>
/// Base of the loading screens that LoadingScreenManager shows. A context that never clears
/// _readyToRemove can be removed as soon as it is hidden.
/// </summary>
public class LoadingScreen_Context : MonoBehaviour
{
	/// <summary>The context's name and the init data it was shown with.</summary>
	public WindowManager.WindowInfo WindowInfo;

	protected bool _readyToRemove = true;

	internal bool ReadyToRemove => _readyToRemove;

	public virtual void SetupContext()
	{
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>A destroying hide destroys the screen, any other deactivates it.</summary>
	public virtual void Hide(bool destroy)
	{
		if (destroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
