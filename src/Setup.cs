using System.Collections;
using UnityEngine;

/// <summary>
/// The start: Awake makes the managers, Start loads the data file named by DataPath and opens the
/// main menu.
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
	}

	IEnumerator Start()
	{
		GameData.Load(DataPath);
		yield return null;
		WindowManager.Instance.Open(FastWindowLayer.Screen, "MainMenu_Screen", null);
	}
}
