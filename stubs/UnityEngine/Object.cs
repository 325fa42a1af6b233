// Stand-in for the Unity engine's object model: Object (engine null semantics, deferred Destroy,
// Instantiate as a deep copy), GameObject, Component, Behaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get => objectName; set => objectName = value; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => (!a && !b) || (a && ReferenceEquals(a, b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
		public override int GetHashCode() => id;

		/// <summary>Destroyed at the end of the frame, as in the engine.</summary>
		public static void Destroy(Object obj)
		{
			if (obj && !Engine.destroyQueue.Contains(obj))
			{
				Engine.destroyQueue.Add(obj);
			}
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate(original, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
		}

		/// <summary>
		/// The copy keeps the source's name, whereas Unity appends "(Clone)" to the name of the
		/// instantiated object.
		/// </summary>
		static Object Instantiate(Object original, System.Action<GameObject> place)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
			{
				CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			place?.Invoke(copy);
			Engine.ActivationChanged(copy, false);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag };
			copy.activeSelfFlag = source.activeSelfFlag;
			Transform from = source.transform, to = copy.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			to.localEulerAngles = from.localEulerAngles;
			map[source] = copy;
			map[from] = to;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
			}
			foreach (Transform child in from.children)
			{
				CopyTree(child.gameObject, map).transform.SetParent(to, false);
			}
			return copy;
		}

		/// <summary>Copies the serialized (public) fields; references inside the copied tree are
		/// pointed at the copies.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
			{
				// Only public fields are copied here; Unity also copies private fields marked
				// SerializeField.
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						field.SetValue(to, CopyValue(field.GetValue(from), map));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object obj)
			{
				return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			}
			// Only lists other than arrays get a new instance. Arrays and plain class instances
			// are returned as they are, so they are shared with the source, while Unity gives the
			// copy its own serialized arrays and serializable objects.
			if (value is IList list && !(value is Array))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isAsset = Engine.loadingAsset;
		internal bool activeSelfFlag = true;
		public string tag = "Untagged";

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			Attach(new Transform());
			if (!isAsset)
			{
				Engine.objects.Add(this);
			}
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfFlag != value)
			{
				bool wasActive = activeInHierarchy;
				activeSelfFlag = value;
				Engine.ActivationChanged(this, wasActive);
			}
		}

		public bool CompareTag(string other) => tag == other;

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
			if (!isAsset && activeInHierarchy)
			{
				Engine.Awaken(component);
			}
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		/// <summary>This object and its active children, depth first.</summary>
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Engine.Tree(this).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				Engine.Call(behaviour, methodName, value);
			}
		}

		public void SendMessageUpwards(string methodName, object value = null)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				t.gameObject.SendMessage(methodName, value);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// localEulerAngles is a separate field from localRotation here, whereas in Unity both
		/// describe the same rotation.
		/// </summary>
		public Vector3 localEulerAngles;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		/// <summary>
		/// Here rotation is just localRotation; Unity combines it with the parents' rotations.
		/// </summary>
		public Quaternion rotation { get => localRotation; set => localRotation = value; }

		/// <summary>Parent position plus parent scale times local position; no rotation.</summary>
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 offset = point - position, scale = lossyScale;
			return new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
		}

		/// <summary>Like the engine's parent setter, keeps the world position unless told not to.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			// Only the world position is kept here; Unity also keeps the world rotation and scale.
			if (worldPositionStays)
			{
				position = world;
			}
			Engine.ActivationChanged(gameObject, wasActive);
		}
	}
}
