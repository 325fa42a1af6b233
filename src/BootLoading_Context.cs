using UnityEngine;

/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class BootLoading_Context : LoadingScreen_Context
{
	
	//splash screen
	UITextureRef	_splashTexture;
	UITextureRef	_logoTexture;

	/// <summary>
	/// setup this loading screen from the screen loaded
	/// </summary>
	public override void SetupContext()
	{
		GameObject splashTextureObj = EB.Util.GetObjectExactMatch(gameObject, "SplashImage");
		if(splashTextureObj != null)
		{
			_splashTexture = splashTextureObj.GetComponent<UITextureRef>();	
		}
		
		GameObject logoTextureObj = EB.Util.GetObjectExactMatch(gameObject, "LogoImage");
		if(logoTextureObj != null)
		{
			_logoTexture = logoTextureObj.GetComponent<UITextureRef>();	
		}
		
		base.SetupContext();
	}

	/// <summary>
	/// show loading screen
	/// </summary>
	public override void Show()
	{		
		//only works because loading screen is activated before if statement so first loading bool should be false
		if(!Setup.Instance.FirstLoadingScreenDisplayed)
		{
			//set that first loading screen been displayed
			Setup.Instance.FirstLoadingScreenDisplayed = true;
		}
		
		//activate gameobject
		base.Show();
	}
	
	/// <summary>
	/// On destroy the splash and logo objects are destroyed before the base hide.
	/// </summary>
	public override void Hide(bool destroy)
	{
		if(destroy)
		{
			if(_splashTexture != null)
			{
				// Nulling the references keeps a second destroying Hide from touching destroyed
				// objects.
				Object.Destroy(_splashTexture.gameObject);	
				_splashTexture = null;
			}
			
			if(_logoTexture != null)
			{
				Object.Destroy(_logoTexture.gameObject);	
				_logoTexture = null;
			}
		}
		
		base.Hide(destroy);
	}
}
