using UnityEngine;

/// <summary>
/// While started, offsets its local position from where it rested by its depth times the device
/// tilt; stopping puts it back at rest.
/// </summary>
public class ParallaxingItem : MonoBehaviour
{
	public float depth;

	Vector3 _restPosition;
	bool _parallaxing;

	public void StartParallax()
	{
		if (!_parallaxing)
		{
			_restPosition = transform.localPosition;
			_parallaxing = true;
		}
	}

	public void StopParallax()
	{
		if (_parallaxing)
		{
			_parallaxing = false;
			transform.localPosition = _restPosition;
		}
	}

	void Update()
	{
		if (_parallaxing)
		{
			transform.localPosition = _restPosition + new Vector3(Input.acceleration.x, Input.acceleration.y) * depth;
		}
	}
}
