using UnityEngine;

/// <summary>Which wheels the engine drives.</summary>
public class CarDifferential : MonoBehaviour
{
	public enum CAR_DIFFERENTIAL
	{
		FWD,
		BWD,
		AWD,
	}

	public CAR_DIFFERENTIAL Differential;
}

public class CarWheels : MonoBehaviour
{
	public float FrontWheelRadius;
	public float RearWheelRadius;
}

/// <summary>A car's engine: its drivetrain and wheels (components beside it) and its engine sound,
/// the car's AudioSource, which runs from the start.</summary>
public class CarEngine : MonoBehaviour
{
	public CarDifferential CarDifferential => GetComponent<CarDifferential>();
	public CarWheels CarWheels => GetComponent<CarWheels>();

	void Awake()
	{
		ToggleEngineSoundOn(true);
	}

	public void ToggleEngineSoundOn(bool on)
	{
		AudioSource engineSound = GetComponent<AudioSource>();
		if (on)
		{
			engineSound.Play();
		}
		else
		{
			engineSound.Stop();
		}
	}
}
