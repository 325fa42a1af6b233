using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game on a fresh scene as the host does, and gives the host's input.</summary>
public abstract class GameTest
{
	protected static StringWriter Log;

	protected static Setup StartGame(string data = "example.json", float seconds = 1f)
	{
		Console.SetOut(Log = new StringWriter());
		Engine.Reset();
		var setup = new GameObject("Setup").AddComponent<Setup>();
		setup.DataPath = Path.Combine(AppContext.BaseDirectory, data);
		Engine.Play(seconds);
		return setup;
	}

	/// <summary>A loading event that ends once the condition holds.</summary>
	protected static IEnumerator Until(Func<bool> done)
	{
		while (!done())
		{
			yield return null;
		}
	}

	protected static GameObject Find(string path) => Engine.Find(path);

	protected static void Click(string path) => Engine.Find(path).SendMessage("OnClick");

	protected static T Top<T>(WindowManager.WindowLayer layer) where T : Window => (T)WindowManager.Instance.GetStack(layer).Peek().window;
}
