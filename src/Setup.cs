using System.Collections;
using UnityEngine;

/// <summary>
/// The start: Awake makes the managers; Start shows the boot loading screen while the data file
/// named by DataPath loads, then opens the main menu.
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
	}

	IEnumerator Start()
	{
		yield return LoadingScreenManager.Instance.Show("BootLoading_Context", null, LoadData());
		WindowManager.Instance.Open(FastWindowLayer.Screen, "MainMenu_Screen", null);
	}

	IEnumerator LoadData()
	{
		GameData.Load(DataPath);
		yield break;
	}
}
