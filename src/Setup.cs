using System.Collections;
using UnityEngine;

/// <summary>
/// The start: Awake makes the managers; Start shows the boot loading screen while the data file
/// named by DataPath loads, then shows the active car in the garage and opens the main menu.
/// </summary>
public class Setup : MonoBehaviour
{
	public static Setup Instance;

	public string DataPath;

	[HideInInspector] public bool FirstLoadingScreenDisplayed;

	void Awake()
	{
		Instance = this;
		gameObject.AddComponent<WindowManager>();
		gameObject.AddComponent<LoadingScreenManager>();
		gameObject.AddComponent<TexturePoolManager>();
		gameObject.AddComponent<UIAudioManager>();
		gameObject.AddComponent<Garage>();
		BusyBlockerManager.Instance = new BusyBlockerManager();
	}

	IEnumerator Start()
	{
		yield return LoadingScreenManager.Instance.Show("BootLoading_Context", null, LoadData());
		Garage.Instance.SpawnCar(Profile.Instance.ActiveCarId);
		WindowManager.Instance.Open(FastWindowLayer.Screen, "MainMenu_Screen", null);
	}

	IEnumerator LoadData()
	{
		GameData.Load(DataPath);
		yield break;
	}
}
