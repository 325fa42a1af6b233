// Stand-in for the Unity engine's player loop: the scene's objects, the messages (Awake, Start,
// Update, OnDestroy), coroutine scheduling, the deferred destroys and the clock. The host and the
// tests call Frame, Play and Reset in place of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static bool loadingAsset;
		internal static bool inFrame;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static int frameCount { get; private set; }

		/// <summary>Every live scene object, in the order it was made.</summary>
		public static IEnumerable<GameObject> Objects => objects.ToArray();

		/// <summary>Plays one frame: Start, Update, coroutines, end of frame, destroys.</summary>
		public static void Frame()
		{
			inFrame = true;
			frameCount++;
			Time.time = frameCount * FrameTime;
			var live = Behaviours().ToArray();
			foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
			{
				if (Running(behaviour) && !behaviour.started)
				{
					behaviour.started = true;
					if (Call(behaviour, "Start") is IEnumerator routine)
					{
						behaviour.StartCoroutine(routine);
					}
				}
			}
			foreach (MonoBehaviour behaviour in live.Where(b => b.started))
			{
				if (Running(behaviour))
				{
					Call(behaviour, "Update");
				}
			}
			foreach (Coroutine routine in routines.ToArray().Where(r => r.Ready(false)))
			{
				routine.Step();
			}
			foreach (Coroutine routine in routines.ToArray().Where(r => r.Ready(true)))
			{
				routine.Step();
			}
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
			inFrame = false;
		}

		/// <summary>Plays frames for the given seconds; at real-time pace if asked.</summary>
		public static void Play(float seconds, bool realTime = false)
		{
			for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
			{
				Frame();
				if (realTime)
				{
					Thread.Sleep((int)(FrameTime * 1000));
				}
			}
		}

		/// <summary>Clears the scene and the clock for a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			Resources.cache.Clear();
			frameCount = 0;
			Time.time = 0f;
		}

		/// <summary>The last-made active object of that name; "A/B" asks for a B below an A.</summary>
		public static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			return objects.LastOrDefault(go => go.activeInHierarchy && go.name == names[^1] && Below(go.transform.parent, names, names.Length - 2));
		}

		static bool Below(Transform t, string[] names, int i)
		{
			for (; i >= 0 && t != null; t = t.parent)
			{
				if (t.name == names[i])
				{
					i--;
				}
			}
			return i < 0;
		}

		static IEnumerable<MonoBehaviour> Behaviours() => objects.SelectMany(go => go.components.OfType<MonoBehaviour>());

		static bool Running(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
			{
				foreach (GameObject go in Tree(child.gameObject))
				{
					yield return go;
				}
			}
		}

		internal static void Awaken(Component component)
		{
			if (component is MonoBehaviour behaviour && !behaviour.awake)
			{
				behaviour.awake = true;
				Call(behaviour, "Awake");
			}
		}

		/// <summary>Wakes what has become active; stops the coroutines of what has gone inactive.</summary>
		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.activeInHierarchy == wasActive)
			{
				return;
			}
			foreach (GameObject member in Tree(go).ToArray())
			{
				foreach (Component component in member.components.ToArray())
				{
					if (member.activeInHierarchy)
					{
						Awaken(component);
					}
					else if (component is MonoBehaviour behaviour)
					{
						behaviour.StopAllCoroutines();
					}
				}
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			if (obj is Component component)
			{
				component.gameObject.components.Remove(component);
				Release(component);
				return;
			}
			var root = (GameObject)obj;
			root.transform.parent?.children.Remove(root.transform);
			foreach (GameObject go in Tree(root).ToArray())
			{
				go.destroyed = true;
				objects.Remove(go);
				go.components.ForEach(Release);
			}
		}

		static void Release(Component component)
		{
			component.destroyed = true;
			if (component is MonoBehaviour behaviour)
			{
				behaviour.StopAllCoroutines();
				if (behaviour.awake)
				{
					Call(behaviour, "OnDestroy");
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				}
				methods[(type, name)] = method;
			}
			return method;
		}

		/// <summary>Sends a message; like the engine, an exception in it is logged and play goes on.</summary>
		internal static object Call(MonoBehaviour behaviour, string name, object value = null)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), name);
			try
			{
				return method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
