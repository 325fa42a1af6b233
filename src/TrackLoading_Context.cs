using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class TrackLoading_Context : LoadingScreen_Context
{
	//How long until we can advance on to the next location
	public float			MaxTimeBetweenLocations;
	//How long until we can advance on to the next outro animation
	public float			MinTimeBetweenOutros;
	//How long until we go to the next state
	public float			TimeAfterOutro;
	
	public GameObject 		LocationWidgetPrefab;
	public List<Location_Widget.Location>	LocationOrder;
	
	/// <summary>
	/// One widget per LocationOrder entry, created on the first Show and kept across shows until a
	/// destroying hide.
	/// </summary>
	List<Location_Widget>	_locations;
	
	GameObject		_locationWidgetHolder;
	
	bool			_initialized;
	
	
	int				_readyLocations;
	
	/// <summary>
	/// setup this loading screen from the screen loaded
	/// </summary>
	public override void SetupContext()
	{
		CacheReferences();
		
		_locations = new List<Location_Widget>();
		
		_readyToRemove = false;
		
		base.SetupContext();
	}
	#region Helper Functions
	private void CacheReferences()
	{
		//Load references
		_locationWidgetHolder = EB.Util.GetObjectExactMatch(gameObject, "LocationWidgetHolder");
	}
	#endregion

	/// <summary>
	/// show loading screen
	/// </summary>
	public override void Show()
	{
		if(!_initialized)
		{
			_initialized = true;
			
			UIRoot uiRoot = EB.Util.FindComponentUpwards<UIRoot>(gameObject);
			Camera camera = EB.Util.FindComponentUpwards<Camera>(gameObject);
			
			float manualWidth = 0f;
			float manualHeight = 0f;
					
			if(uiRoot != null)
			{
				manualHeight = uiRoot.manualHeight;
				manualWidth = camera.aspect * manualHeight;
			}
			
			// Screen height is split evenly, e.g. 720 over 4 locations gives 180 each. An empty
			// LocationOrder gives infinity or NaN here, before ShowLocations reports it.
			float locationHeight = manualHeight / LocationOrder.Count;
			for(int i = 0; i < LocationOrder.Count; i++)
			{
				//Instantiate and initialize location
				GameObject locationGO = NGUITools.AddChild(_locationWidgetHolder, LocationWidgetPrefab);
				Location_Widget locationWidget = EB.Util.FindComponent<Location_Widget>(locationGO);
				
				//Keep reference to location widget
				_locations.Add(locationWidget);
				
				//Initialize
				locationWidget.Init(LocationOrder[i], manualWidth, locationHeight, i, i == 0, string.Empty);
			}
		}
		
		//set that first loading screen been displayed
		if(!Setup.Instance.FirstLoadingScreenDisplayed)
		{
			Setup.Instance.FirstLoadingScreenDisplayed = true;
		}
		
		//Activate gameobject
		base.Show();
		
		//Start up our Location animations
		_readyToRemove = false;
		StartCoroutine(ShowLocations());
		
	}
	
	//This is to handle the different possibility that we immediately close a loading screen with no race loading requests on it:
	// Either because we go back to the LN Career Screen from Customization or we Win/Lose a race
	// (These technically queue new load events, so we hide once the current load request completes).
	public override void Hide(bool destroy)
	{
		// An animated outro only runs while active; otherwise the screen hides at once.
		if(destroy == true && gameObject.activeSelf == true)
		{
			StartCoroutine(HideLocations());
		}
		else
		{
			HideInternal(destroy);
		}
	}
	
	private void HideInternal(bool destroy)
	{
		// The base hide always destroys, even when destroy is false.
		base.Hide(true);

		if(destroy && _locations != null && _locations.Count > 0)
		{
			foreach(Location_Widget location in _locations)
			{
				Object.Destroy(location.gameObject);
			}
			
			_locations.Clear();
		}		
	}

	/// <summary>
	/// Shows locations in order, each once it is ready and the load fraction reaches index/count:
	/// with 4 locations, the 2nd at 25%, the 3rd at 50%.
	/// </summary>
	private IEnumerator ShowLocations()
	{
		//Early out
		if(LocationOrder.Count < 1)
		{
			EB.Debug.LogError("No locations to show in location loading screen");
			_readyToRemove = true;
			yield break;
		}
		
		//Track which location we're currently showing
		int currentLocationIndex = 0;
		
		//How long until the next location may show, whatever the load progress
		float timeUntilNextLocation = MaxTimeBetweenLocations;
		
		//How much progress we've loaded in
		float loadProgress = 0f;
		
		//What our load threshold is for increasing location
		float loadProgressThreshold = (float)currentLocationIndex / _locations.Count;
		
		//While we still have locations left,
		//and after We can start increasing location
		while(currentLocationIndex < LocationOrder.Count)
		{		
			// Widgets may have been cleared by a destroying hide while this runs.
			if(_locations.Count <= currentLocationIndex)
			{
				yield break;
			}
			
			//Calculate our load progress
			if(LoadingScreenManager.Instance.TotalLoadingEvents > 0)
			{
				// Without loading events progress stays 0, so after the first location (threshold
				// 0) the others show as MaxTimeBetweenLocations runs out.
				loadProgress = (float)LoadingScreenManager.Instance.TotalCompletedLoadingEvents / LoadingScreenManager.Instance.TotalLoadingEvents;
			}
			
			//If this location is ready,
			if(_locations[currentLocationIndex].ReadyToShow)
			{
				//And if our load progress has passed our threshold
				//or time threshold has passed,
				if(loadProgress >= loadProgressThreshold || timeUntilNextLocation <= 0f)
				{
					//Show location,
					_locations[currentLocationIndex].Show();
					//Prepare to show next location
					currentLocationIndex++;
					//increase threshold
					loadProgressThreshold = (float)currentLocationIndex / _locations.Count;
					//and reset our timer
					timeUntilNextLocation = MaxTimeBetweenLocations;
					// Continue without yielding lets several ready locations show in the same
					// frame.
					continue;
				}				
			}
			
			//Update timers
			timeUntilNextLocation -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Hides locations last to first with MinTimeBetweenOutros between them, then the first after
	/// TimeAfterOutro, then waits for loading to finish.
	/// </summary>
	private IEnumerator HideLocations()
	{
		int i = _locations.Count - 1;
		// Stops above index 0; the first location is hidden separately with its own delay.
		while(i > 0)
		{
			_locations[i].Hide();
			
			yield return new WaitForSeconds(MinTimeBetweenOutros);
			i--;
		}
		
		yield return new WaitForSeconds(TimeAfterOutro);
		
		if(_locations != null && _locations.Count > 0 && _locations[0] != null)
		{
			_locations[0].Hide();
			
			yield return new WaitForSeconds(TimeAfterOutro);
		}
		
		while(LoadingScreenManager.Instance.TotalCompletedLoadingEvents < LoadingScreenManager.Instance.TotalLoadingEvents)
		{
			yield return new WaitForEndOfFrame();
		}
		
		EB.Sequence.Component.Activate(gameObject, "OnTrackLoadingComplete", typeof(SequenceEvent_GameEvent));
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		_readyToRemove = true;
		HideInternal(true);
	}	
}
