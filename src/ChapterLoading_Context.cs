using System.Collections;
using UI;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class ChapterLoading_Context : LoadingScreen_Context
{
	/// <summary>
	/// Instantiated anew under LocationWidgetHolder on every Show, replacing the previous one.
	/// </summary>
	public GameObject LocationWidgetPrefab;
	
	//Description text used by LoadingScreen_Texture_Widget
	[HideInInspector] public string LocationDescriptionText;
	
	GameObject		_locationWidgetHolder;
	
	Location_Widget _locationWidget;
	
	UILabel			_tipLabel;
	
	/// <summary>
	/// setup this loading screen from the screen loaded
	/// </summary>
	public override void SetupContext()
	{
		CacheReferences();
		
		base.SetupContext();
	}
	#region Helper Functions
	private void CacheReferences()
	{
		//Load references
		_locationWidgetHolder = EB.Util.GetObjectExactMatch(gameObject, "LocationWidgetHolder");
		// Throws if Label_Tip is absent, unlike the holder lookup.
		_tipLabel = EB.Util.GetObjectExactMatch(gameObject, "Label_Tip").GetComponent<UILabel>();
	}
	#endregion

	/// <summary>
	/// show loading screen
	/// </summary>
	public override void Show()
	{
		UIRoot uiRoot = EB.Util.FindComponentUpwards<UIRoot>(gameObject);
		Camera camera = EB.Util.FindComponentUpwards<Camera>(gameObject);
		
		float manualWidth = 0f;
		float manualHeight = 0f;
				
		if(uiRoot != null)
		{
			manualHeight = uiRoot.manualHeight;
			// Width in UI units from the camera aspect, e.g. manualHeight 720 at aspect 16/9 gives
			// 1280. Assumes a Camera exists whenever a UIRoot does.
			manualWidth = camera.aspect * manualHeight;
		}
		
		_readyToRemove = false;
		
		//Hide tip label
		NGUITools.SetActive(_tipLabel.gameObject, false);
		
		//Instantiate and initialize location, in place of one that a hide without destroy left
		if(_locationWidget != null)
		{
			Object.Destroy(_locationWidget.gameObject);
		}
		GameObject locationGO = NGUITools.AddChild(_locationWidgetHolder, LocationWidgetPrefab);
		_locationWidget = locationGO.GetComponent<Location_Widget>();
		_locationWidget.Init(manualWidth, 0, 0, true, GetLocationText());
		
		//Activate gameobject
		base.Show();
		
		// Started by name so Hide can stop it with StopCoroutine by name.
		StartCoroutine("ShowLocation");
	}
	
	public override void Hide(bool destroy)
	{
		StopCoroutine("ShowLocation");
		
		if(destroy == true && _locationWidget != null)
		{
			Object.Destroy(_locationWidget.gameObject);
			_locationWidget = null;
		}
		
		if(!destroy)
		{
			base.Hide(destroy);
		}
		else if(gameObject.activeInHierarchy == true && gameObject.activeSelf == true)
		{
			StartCoroutine(HideOnLoadingEvents());
		}
		else
		{
			_readyToRemove = true;
			base.Hide(true);
		}
	}
	/// <summary>
	/// Waits for loading to finish, fires OnTrackLoadingComplete, then waits two frames before
	/// hiding so listeners can react.
	/// </summary>
	private IEnumerator HideOnLoadingEvents()
	{
		//Hide when animation has finished and all events has been completed
		while(LoadingScreenManager.Instance.TotalLoadingEvents > 0 && LoadingScreenManager.Instance.TotalCompletedLoadingEvents < LoadingScreenManager.Instance.TotalLoadingEvents)
		{
			yield return new WaitForEndOfFrame();
		}
		
		EB.Sequence.Component.Activate(gameObject, "OnTrackLoadingComplete", typeof(SequenceEvent_GameEvent));
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		_readyToRemove = true;
		base.Hide(true);
	}
	private string GetLocationText()
	{
		// Uses the first available story race; with none the location text is a single space.
		List<string> raceIDList = RaceDB.GetNextAvailableRaceIDList(RaceDB.RACE_CATEGORY.STORY);
		
		if(raceIDList.Count > 0)
		{
			//Get Race data
			RaceDB.RaceData raceData = RaceDB.GetRaceData(raceIDList[0]);
			
			if(raceData.RaceParameters.HasRaceParam("LoadingString"))
			{
				return raceData.RaceParameters.GetRaceParam<string>("LoadingString");
			}
			else
			{
				//Setup tips to show
				SetupTips ();
				//Return blank text
				return " ";
			}
		}
		
		return " ";
	}
	
	private void SetupTips()
	{
		//Set a random Tip
		string	randomTip = LoadingTipDB.GetRandomLocalizedTip();
		
		//Apply tip and activate
		if(_tipLabel != null)
		{
			_tipLabel.text = randomTip;
			NGUITools.SetActive(_tipLabel.gameObject, true);
		}
	}
	
	/// <summary>
	/// Shows the widget once it reports ReadyToShow; gives up if the screen is marked for removal
	/// first.
	/// </summary>
	private IEnumerator ShowLocation()
	{
		while(_locationWidget != null && _locationWidget.ReadyToShow == false)
		{
			//Early out
			if(_readyToRemove)
			{
				yield break;
			}
			//Wait until we can show location
			yield return null;
		}
		
		//Early out
		if(_locationWidget == null)
		{
			yield break;
		}
		
		//Show location
		_locationWidget.Show();
	}
}
