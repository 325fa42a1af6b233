using System.Collections;
using UnityEngine;

/// <summary>
/// The garage scene: shows the active car, from its prefab Cars/&lt;carId&gt;, under the PlayerCar
/// holder, readies its cinematic controller, and tells the windows when a new car has replaced the
/// old one.
/// </summary>
public class Garage : MonoBehaviour
{
	public static Garage Instance;

	GameObject _holder;
	GameObject _car;

	void Awake()
	{
		Instance = this;
	}

	public void SpawnCar(string carId)
	{
		StartCoroutine(RespawnCar(carId));
	}

	IEnumerator RespawnCar(string carId)
	{
		ResourceRequest request = Resources.LoadAsync("Cars/" + carId, typeof(GameObject));
		yield return request;
		if (request.asset == null)
		{
			EB.Debug.LogError("Garage > No car prefab for " + carId);
			yield break;
		}
		if (_car != null)
		{
			_car.SetActive(false);
			Destroy(_car);
		}
		if (_holder == null)
		{
			_holder = new GameObject("PlayerCar");
		}
		_car = NGUITools.AddChild(_holder, (GameObject)request.asset);
		CinematicCarController controller = _car.GetComponent<CinematicCarController>();
		if (controller != null)
		{
			yield return controller.StartCoroutine(controller.Initialize(false));
		}
		WindowManager.Instance.BroadcastToWindows("GarageRespawnCarComplete");
	}
}
