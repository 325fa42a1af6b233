// The host: plays the engine's part. Makes the Setup object with the data file named by the first
// argument, then runs one command a line from standard input (see README).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using PerformanceUpgrades;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		var setup = new GameObject("Setup").AddComponent<Setup>();
		// Without an argument the example data file under host is used; the path is only stored
		// here.
		setup.DataPath = args.Length > 0 ? args[0] : "host/example.json";
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Words may be separated by several spaces, since empty entries are dropped; tabs stay
			// inside a word.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped without being echoed.
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			try
			{
				Run(words);
			}
			catch (Exception e)
			{
				// ArgumentException, which covers Find's error and Enum.Parse on an unknown name,
				// prints only its message; anything else, such as a FormatException from Number or
				// an IndexOutOfRangeException for a missing word, prints in full with its stack
				// trace.
				Console.WriteLine(e is ArgumentException ? e.Message : "Exception: " + e);
			}
		}
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same under every locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	static GameObject Find(string path) => Engine.Find(path) ?? throw new ArgumentException("no active object " + path);

	static void Run(string[] w)
	{
		switch (w[0])
		{
			case "wait":
				Engine.Play(Number(w[1]), true);
				break;
			case "click":
				Find(w[1]).SendMessage("OnClick");
				break;
			case "drag":
				// The drag sends only a horizontal delta, then ends at once; the object is looked
				// up again for the second message.
				Find(w[1]).SendMessage("OnDrag", new Vector2(Number(w[2]), 0f));
				Find(w[1]).SendMessage("OnDragEnd");
				break;
			case "slide":
				Find(w[1]).GetComponent<UISlider>().value = Number(w[2]);
				break;
			case "tilt":
				Input.acceleration = new Vector3(Number(w[1]), Number(w[2]));
				break;
			case "spawn":
				// A path with no resource loads as null, and copying null fails with a
				// NullReferenceException that is printed in full.
				UnityEngine.Object.Instantiate(Resources.Load(w[1]));
				break;
			case "open":
				WindowManager.Instance.Open(Enum.Parse<WindowManager.WindowLayer>(w[1]), w[2], null);
				break;
			case "close":
				WindowManager.Instance.GetStack(Enum.Parse<WindowManager.WindowLayer>(w[1])).Peek().window.CloseWindow();
				break;
			case "loading":
				// A true or false third word is the optional flag: "loading T true a b" passes
				// true with paths a and b, while "loading T a" passes null and takes the paths
				// from the third word on.
				bool hasData = w.Length > 2 && (w[2] == "true" || w[2] == "false");
				// Path number i, counted from zero, waits i + 1 seconds, so with paths a and b, a
				// loads after 1 second and b after 2.
				LoadingScreenManager.Instance.Show(w[1], hasData ? w[2] == "true" : null, w.Skip(hasData ? 3 : 2).Select((path, i) => LoadingEvent(path, i + 1)).ToArray());
				break;
			case "upgrade":
				var category = Enum.Parse<PerformanceUpgradeManager.UPGRADE_CATEGORY>(w[2]);
				CarUpgradeState state = PerformanceUpgradeManager.Instance.GetCarUpgradeState(w[1]);
				var initInfo = new PerformanceUpgradePurchase_Overlay.InitInfoData { windowXPosition = Number(w[3]), upgradeCategory = category, carUpgradeState = state, upgradePartData = state.GetUpgradeData(category) };
				WindowManager.Instance.Open(FastWindowLayer.Popup, "PerformanceUpgradePurchase_Overlay", new WindowManager.WindowInitInfo { data = initInfo });
				break;
			case "sequence":
				// Every word after the second is name=path. Each path must name an active object;
				// a repeated name makes ToDictionary throw an ArgumentException, and a word
				// without = fails on the missing second part.
				EB.Sequence.Runtime.Action.Run(w[1], w[2], w.Skip(3).Select(v => v.Split('=')).ToDictionary(v => v[0], v => (object)Find(v[1])));
				break;
			case "print":
				// Only active roots are printed, and Print skips inactive children, so a hidden
				// object hides its whole subtree.
				foreach (GameObject root in Engine.Objects.Where(go => go.transform.parent == null && go.activeSelf))
				{
					Print(root.transform, "");
				}
				break;
			default:
				Console.WriteLine("unknown command " + w[0]);
				break;
		}
	}

	/// <summary>One loading event: the n-th path of a loading command is loaded after n seconds.</summary>
	static IEnumerator LoadingEvent(string path, int seconds)
	{
		yield return new WaitForSeconds(seconds);
		ResourceRequest request = Resources.LoadAsync(path);
		yield return request;
		Console.WriteLine("Loaded " + path + (request.asset == null ? " (missing)" : ""));
	}

	static void Print(Transform t, string indent)
	{
		string line = indent + t.name;
		// z is ignored, so an object moved only in depth prints no position.
		if (t.localPosition.x != 0 || t.localPosition.y != 0)
		{
			line += " at " + t.localPosition;
		}
		foreach (Component c in t.gameObject.GetComponents<Component>())
		{
			// Colour is printed only when it differs exactly from white.
			if (c is UIWidget widget && !widget.color.Equals(Color.white))
			{
				line += " color=" + widget.color;
			}
			// Each known component kind adds one detail; any other component adds nothing.
			line += c switch
			{
				UILabel label => " \"" + label.text + "\"",
				UISprite sprite => " flip=" + sprite.flip,
				UITextureRef image => " texture=" + image.mainTexture?.name,
				MeshRenderer renderer => " texture=" + renderer.sharedMaterial?.mainTexture?.name,
				UISlider slider => " value=" + slider.value.ToString(CultureInfo.InvariantCulture),
				ParticleSystem particles => " emission=" + (particles.enableEmission ? "on" : "off"),
				_ => "",
			};
		}
		Console.WriteLine(line);
		foreach (Transform child in Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf))
		{
			Print(child, indent + "  ");
		}
	}
}
