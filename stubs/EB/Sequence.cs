// Stand-in for the maker's cinematic sequence player (EB.Sequence): it does not play sequences;
// a fired event is logged.
using System;
using UnityEngine;

namespace EB.Sequence
{
	public static class Component
	{
		public static void Activate(GameObject target, string eventName, Type eventType)
		{
			UnityEngine.Debug.Log("Sequence event " + eventType.Name + " '" + eventName + "' fired on " + target.name);
		}
	}
}
