// Stand-in for the Unity engine's Resources: "Resources/<path>.prefab" is read from the prefab text
// (one GameObject a line, two spaces of indent a level, "Name: Component field=value ...", a leading
// "!" for an inactive object) into a template that Instantiate copies; "Resources/<path>.png" gives
// a Texture2D (the image is not decoded). A missing path gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Object Load(string path)
		{
			if (!cache.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				if (File.Exists(file + ".prefab"))
				{
					asset = ReadPrefab(file + ".prefab");
				}
				else if (File.Exists(file + ".png"))
				{
					asset = new Texture2D { name = Path.GetFileName(path) };
				}
				cache[path] = asset;
			}
			return asset;
		}

		public static Object Load(string path, Type type) => type.IsInstanceOfType(Load(path)) ? Load(path) : null;

		public static void UnloadAsset(Object asset)
		{
			asset.destroyed = true;
			foreach (string path in cache.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToArray())
			{
				cache.Remove(path);
			}
		}

		/// <summary>
		/// The asset is loaded during the call, so it is already set when LoadAsync returns; in
		/// Unity the request finishes in later frames, and asset is read once isDone is true.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };

		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };

		static GameObject ReadPrefab(string file)
		{
			bool wasLoading = Engine.loadingAsset;
			Engine.loadingAsset = true;
			try
			{
				var parents = new List<GameObject>();
				foreach (string raw in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
				{
					int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
					string line = raw.Trim();
					int colon = line.IndexOf(':');
					var go = new GameObject(line.Substring(0, colon).TrimStart('!')) { activeSelfFlag = line[0] != '!' };
					if (depth > 0)
					{
						go.transform.SetParent(parents[depth - 1].transform, false);
					}
					parents.RemoveRange(depth, parents.Count - depth);
					parents.Add(go);
					Component current = null;
					foreach (string token in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
					{
						int equals = token.IndexOf('=');
						if (equals < 0)
						{
							current = token == "Transform" ? go.transform : go.Attach((Component)Activator.CreateInstance(FindType(token), true));
						}
						else
						{
							SetMember(current, token.Substring(0, equals), token.Substring(equals + 1));
						}
					}
				}
				return parents[0];
			}
			finally
			{
				Engine.loadingAsset = wasLoading;
			}
		}

		static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type type))
			{
				Assembly engine = typeof(Engine).Assembly;
				type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
					.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
					?? throw new InvalidDataException("Unknown component in prefab: " + name);
				types[name] = type;
			}
			return type;
		}

		static void SetMember(Component component, string member, string text)
		{
			FieldInfo field = component.GetType().GetField(member);
			if (field != null)
			{
				field.SetValue(component, Parse(text, field.FieldType));
				return;
			}
			PropertyInfo property = component.GetType().GetProperty(member)
				?? throw new InvalidDataException("Unknown field in prefab: " + component.GetType().Name + "." + member);
			property.SetValue(component, Parse(text, property.PropertyType));
		}

		static object Parse(string text, Type type)
		{
			float[] f = type.IsValueType && !type.IsPrimitive && !type.IsEnum
				? text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray() : null;
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
			if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
			if (type == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
			if (type == typeof(GameObject)) return Load(text) as GameObject;
			if (type == typeof(Material)) return new Material { name = text };
			Type item = type.GetGenericArguments().Single();
			var list = (IList)Activator.CreateInstance(type);
			foreach (string part in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				list.Add(Parse(part, item));
			}
			return list;
		}
	}

	public sealed class ResourceRequest
	{
		public Object asset;
	}
}
