// Stand-in for the maker's framework (EB): delegates, object lookups, owner-safe callbacks,
// logging, coroutines on a shared runner, the string table, a stack and asset loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace EB
{
	public delegate void Action();
	public delegate void Action<T>(T a);
	public delegate void Action<T1, T2>(T1 a, T2 b);
	public delegate void Action<T1, T2, T3, T4, T5, T6>(T1 a, T2 b, T3 c, T4 d, T5 e, T6 f);

	public static class Util
	{
		/// <summary>The object itself or the first object below it, active or not, with exactly
		/// this name; null when there is none or no object is given.</summary>
		public static GameObject GetObjectExactMatch(GameObject go, string name)
		{
			return go == null ? null : go.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject;
		}

		public static T FindComponent<T>(GameObject go) where T : class
		{
			return go == null ? null : go.GetComponentsInChildren<T>(true).FirstOrDefault();
		}

		public static T FindComponent<T>(GameObject go, string name) where T : class => FindComponent<T>(GetObjectExactMatch(go, name));

		public static T FindComponentUnder<T>(GameObject go, string name) where T : class => FindComponent<T>(go, name);

		public static T FindComponentUpwards<T>(GameObject go) where T : class
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static T[] FindAllComponents<T>(GameObject go) where T : class => go.GetComponentsInChildren<T>(true);

		public static T[] GetEnumValues<T>() => (T[])Enum.GetValues(typeof(T));
	}

	public static class UIUtils
	{
		public static void SetLabelContents(GameObject go, string name, string text)
		{
			Util.FindComponent<UILabel>(go, name).text = text;
		}

		/// <summary>The UI dependencies on the component's object and below.</summary>
		public static List<UIDependency> GetUIDependencies(UnityEngine.Component component)
		{
			return component.gameObject.GetComponentsInChildren<UIDependency>(true).ToList();
		}

		/// <summary>Calls back once every dependency is ready.</summary>
		public static void WaitForUIDependencies(Action callback, List<UIDependency> dependencies)
		{
			Coroutines.Run(WaitForDependencies(callback, dependencies));
		}

		static IEnumerator WaitForDependencies(Action callback, List<UIDependency> dependencies)
		{
			while (!dependencies.All(d => d.IsReady))
			{
				yield return null;
			}
			callback();
		}

		/// <summary>Tints the widgets on the object and below; with a name, only those so named.</summary>
		public static void ApplyTints(GameObject go, string widgetName, Color color)
		{
			foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true).Where(w => string.IsNullOrEmpty(widgetName) || w.name == widgetName))
			{
				widget.color = color;
			}
		}
	}

	public static class SafeAction
	{
		/// <summary>The wrapped call does nothing once its owner is destroyed.</summary>
		public static Action Wrap(UnityEngine.Object owner, Action action) => () => { if (owner) action(); };
		public static Action<T> Wrap<T>(UnityEngine.Object owner, Action<T> action) => a => { if (owner) action(a); };
		public static Action<T1, T2> Wrap<T1, T2>(UnityEngine.Object owner, Action<T1, T2> action) => (a, b) => { if (owner) action(a, b); };
	}

	public static class Debug
	{
		public static void Log(string message, params object[] args) => UnityEngine.Debug.Log(Text(message, args));
		public static void LogWarning(string message, params object[] args) => UnityEngine.Debug.LogWarning(Text(message, args));
		public static void LogError(string message, params object[] args) => UnityEngine.Debug.LogError(Text(message, args));
		static string Text(string message, object[] args) => args.Length == 0 ? message : string.Format(message, args);
	}

	public static class Coroutines
	{
		static MonoBehaviour runner;

		public static Coroutine Run(IEnumerator routine)
		{
			if (!runner)
			{
				runner = new GameObject("EB.Coroutines").AddComponent<MonoBehaviour>();
			}
			return runner.StartCoroutine(routine);
		}

		/// <summary>Calls the action after the given milliseconds of engine time.</summary>
		public static Coroutine SetTimeout(Action action, int milliseconds) => Run(Timeout(action, milliseconds / 1000f));

		static IEnumerator Timeout(Action action, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}
	}

	/// <summary>The string table: "ID=text" lines of Resources/Localization/English.txt; an unknown
	/// id comes back as itself.</summary>
	public static class Localizer
	{
		static Dictionary<string, string> strings;

		public static string GetString(string id)
		{
			strings ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "English.txt"))
				.Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
			return id != null && strings.TryGetValue(id, out string text) ? text : id;
		}

		public static string Format(string id, params object[] args) => string.Format(GetString(id), args);
	}

	/// <summary>Every asset is at hand here, so a load calls back at once.</summary>
	public static class Assets
	{
		public static void LoadAsync(string path, Type type, Action<UnityEngine.Object> callback, bool background)
		{
			callback(Resources.Load(path, type));
		}
	}
}

namespace EB.Collections
{
	/// <summary>A stack that can also be walked bottom to top and have an entry taken out.</summary>
	public class Stack<T> : List<T>
	{
		public void Push(T item) => Add(item);
		public T Peek() => this[Count - 1];
	}
}
