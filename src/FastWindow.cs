/*
 * A window that collects every ParallaxingItem under it after the base setup, starts them all once
 * the intro transition completes, and stops them when the outro begins.
 */
using UnityEngine;

public class FastWindow : Window
{
	ParallaxingItem[] parallaxingItems;
	
	protected override void SetupWindow()
	{
		base.SetupWindow();
		parallaxingItems = EB.Util.FindAllComponents<ParallaxingItem>(gameObject);
	}
	
	protected override void OnIntroTransitionComplete() 
	{
		base.OnIntroTransitionComplete();
		foreach(ParallaxingItem item in parallaxingItems)
		{
			item.StartParallax();
		}
	}
	
	protected override void OnOutroTransitionBegin() 
	{
		base.OnOutroTransitionBegin();
		foreach(ParallaxingItem item in parallaxingItems)
		{
			item.StopParallax();
		}
	}
}
