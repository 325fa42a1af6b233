// Stand-in for the Unity engine's small services (Time, Debug, Application, PlayerPrefs, Input)
// and the plain components the scripts touch (Camera, BoxCollider, MeshRenderer, Material,
// textures, ParticleSystem, AudioSource). Nothing is drawn or played: state is kept and logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime => Engine.FrameTime;
		/// <summary>Follows the engine clock, which the host plays at real-time pace.</summary>
		public static float realtimeSinceStartup => time;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
	}

	public static class Application
	{
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public static float GetFloat(string key, float defaultValue) => floats.TryGetValue(key, out float value) ? value : defaultValue;
		public static void SetFloat(string key, float value) => floats[key] = value;
	}

	public static class Input
	{
		/// <summary>The device tilt; the host's tilt command sets it.</summary>
		public static Vector3 acceleration { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f;
	}

	public class BoxCollider : Component
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial;
		bool ownMaterial;

		/// <summary>Like the engine, the first read gives this renderer its own copy.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material { name = sharedMaterial.name + " (Instance)", mainTexture = sharedMaterial.mainTexture };
					ownMaterial = true;
				}
				return sharedMaterial;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	public class AudioSource : Behaviour
	{
		public string clip;
		public bool isPlaying;
		public void Play() { isPlaying = true; Debug.Log("Audio: playing " + clip); }
		public void Stop() { isPlaying = false; Debug.Log("Audio: stopped " + clip); }
	}
}
