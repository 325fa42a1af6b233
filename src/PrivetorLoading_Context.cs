using UnityEngine;


/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class PrivetorLoading_Context : LoadingScreen_Context
{
	/// <summary>
	/// setup this loading screen from the screen loaded
	/// </summary>
	public override void SetupContext()
	{
		base.SetupContext();
	}
	

	/// <summary>
	/// show loading screen
	/// </summary>
	public override void Show()
	{		
		base.Show();
	}
	
	/// <summary>
	/// Always destroys, whatever the caller passes.
	/// </summary>
	public override void Hide(bool destroy = true)
	{
		base.Hide(true);
	}
}
