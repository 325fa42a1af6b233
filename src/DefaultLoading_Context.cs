using UI;
using UnityEngine;


/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class DefaultLoading_Context : LoadingScreen_Context
{

	//bg
	UISprite _bg;
		
	//loading label
	UILabel _loadingLabel;
	UILabel _tipLabel;

	GameObject _loadingTips;
	GameObject _loadingSpin;
	
	/// <summary>
	/// setup this loading screen from the screen loaded
	/// </summary>
	public override void SetupContext()
	{
		_loadingLabel = EB.Util.GetObjectExactMatch(gameObject, "Label_Loading").GetComponent<UILabel>();
		
		_loadingSpin = EB.Util.GetObjectExactMatch(gameObject, "LoadingSpin");
		
		_loadingTips = EB.Util.GetObjectExactMatch(gameObject, "LoadingTips");
		_tipLabel = EB.Util.GetObjectExactMatch(_loadingTips, "Label_Tip").GetComponent<UILabel>();
		
		base.SetupContext();
		
	}
	
	/// <summary>
	/// show loading screen
	/// </summary>
	public override void Show()
	{	
		//Activate gameobjects
		NGUITools.SetActive(_loadingLabel.gameObject, true);
		NGUITools.SetActive(_loadingSpin, true);
		
		//Determine whether we should show this context's tips.
		bool showTips = true;
		
		
		//Takes random in Localised Tips
		string randomTip = LoadingTipDB.GetRandomLocalizedTip();

		//Check whether Tips are suppressed.
		if(WindowInfo.initData != null && !((bool) WindowInfo.initData.data))
		{
			showTips = false;
		}
		//Or elsewhere (if this context has no tip entries or this is the first loading screen as first loading screen goes before splash screen and we do not want it there)
		else
		{
			showTips = !(string.IsNullOrEmpty(randomTip) || !Setup.Instance.FirstLoadingScreenDisplayed);
		}
			
		
		_loadingTips.SetActive(showTips);
		
		//Set up tip text.
		if(showTips)
		{
			_tipLabel.text = randomTip;
		}
		
		
		base.Show();
	}
}
