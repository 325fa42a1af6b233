// Stand-in for the maker's cinematic sequence player (EB.Sequence): it does not play sequences.
// Action.Run makes an action, binds its variables by field name and calls an entry by name, as the
// player would; a fired event or trigger is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

	public class MenuItemAttribute : Attribute
	{
		public string Path;
	}

	public class VariableAttribute : Attribute
	{
		public Type ExpectedType;
	}

	public class EntryAttribute : Attribute
	{
	}

	public class TriggerAttribute : Attribute
	{
		public string EditorName;
	}
}

namespace EB.Sequence.Runtime
{
	public class Variable
	{
		public static readonly Variable Null = new Variable();
		public object Value;
	}

	public class Trigger
	{
		internal string name;

		public void Invoke() => UnityEngine.Debug.Log("Sequence trigger '" + name + "' fired");
	}

	public class Action
	{
		public static Action Run(string actionName, string entry, IDictionary<string, object> variables)
		{
			Type type = typeof(Action).Assembly.GetTypes().Single(t => t.Name == actionName && typeof(Action).IsAssignableFrom(t));
			var action = (Action)Activator.CreateInstance(type);
			foreach (FieldInfo field in type.GetFields())
			{
				if (field.GetCustomAttribute<TriggerAttribute>() is TriggerAttribute trigger)
				{
					((Trigger)field.GetValue(action)).name = trigger.EditorName ?? field.Name;
				}
				if (variables.TryGetValue(field.Name, out object value))
				{
					field.SetValue(action, new Variable { Value = value });
				}
			}
			type.GetMethod(entry).Invoke(action, null);
			return action;
		}
	}
}
