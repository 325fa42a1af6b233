/*
 * Spawns tire burnout smoke on a cinematic car's driven wheels and lets a sequence switch its
 * emission; a second sequence action passes an on or off flag to two cars' engines. Initialize has
 * to run first: it finds the car's CarEngine, whose differential decides whether the front pair,
 * the rear pair or both pairs get smoke. Each pair loads the same particle asset at its two wheel
 * locators and records the emitting systems in one list per pair. ForceBurnoutSmokeOn switches
 * emission on those lists, and SequenceAction_ToggleBurnoutSmoke sets it from a sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CinematicCarController : MonoBehaviour
{
	/// <summary>
	/// The values double as indices into _BurnoutSmokeParticles: REAR is list 0 and FRONT is list
	/// 1.
	/// </summary>
	enum SMOKE_PARTICLE
	{
		REAR = 0,
		FRONT,
	}

	public bool ForceBurnoutSmokeOn
	{
		set
		{
			// The particles are touched only when the value changes, so setting the same value
			// twice does nothing.
			if (_forceBurnoutSmokeOn != value)
			{
				_forceBurnoutSmokeOn = value;
				// Before InitializeBurnoutParticles fills the lists, or without a Model, they are
				// empty and nothing is toggled; the end of that setup applies the flag.
				ToggleEnableParticleEmission(_BurnoutSmokeParticles[(int)SMOKE_PARTICLE.FRONT], _forceBurnoutSmokeOn);
				ToggleEnableParticleEmission(_BurnoutSmokeParticles[(int)SMOKE_PARTICLE.REAR], _forceBurnoutSmokeOn);
			}	
		}
	}

	bool				_burnoutSmokeOn;
	bool				_forceBurnoutSmokeOn;
	CarEngine			_carEngine;
	bool				_initialized;
	bool				_isAI;
	/// <summary>
	/// The outer list holds two inner lists, one per SMOKE_PARTICLE, so indexing it by the enum
	/// stays in range; InitializeBurnoutParticles rebuilds it with the same shape.
	/// </summary>
	List<List<ParticleSystem>> _BurnoutSmokeParticles = new List<List<ParticleSystem>> { new List<ParticleSystem>(), new List<ParticleSystem>() };

	/// <summary>
	/// With stripExtras the car's smoke lists stay empty, so ForceBurnoutSmokeOn toggles nothing.
	/// </summary>
	public IEnumerator Initialize(bool stripExtras)
	{
		// With stripExtras nothing else runs, so _carEngine stays null and no particles are
		// created.
		if (stripExtras)
		{
			yield break;
		}

		// The tag is read from the direct parent, so the car needs a parent transform here; _isAI
		// can only be set to true, never back to false.
		if (gameObject.transform.parent.gameObject.CompareTag("AI"))
		{
			_isAI = true;
		}

		// Searches from the hierarchy root downward, so the engine can sit on any object of the
		// car; its differential and wheel radii are read by the particle setup, so it has to be
		// found first.
		_carEngine = transform.root.GetComponentInChildren<CarEngine>();
		
		// Yielding on the nested coroutine makes Initialize finish only after every particle asset
		// load has finished.
		yield return StartCoroutine(InitializeBurnoutParticles());
	}

	private IEnumerator InitializeBurnoutParticles()
	{
		// Find the Model
		GameObject modelObj = EB.Util.GetObjectExactMatch(gameObject, "Model");
		
		// Early out if we can't find the Model
		if (modelObj == null)
		{
			yield break;
		}

		// Particles
		_BurnoutSmokeParticles.Clear();
		// Starts again from two empty lists, so repeating the setup does not keep entries from an
		// earlier run.
		for (int i = 0; i < 2; ++i)
		{
			_BurnoutSmokeParticles.Add(new List<ParticleSystem>());
		}

		// Only driven wheels get smoke: FWD gives front, BWD gives rear and AWD gives both; any
		// other value leaves both lists empty.
		switch (_carEngine.CarDifferential.Differential)
		{
			case CarDifferential.CAR_DIFFERENTIAL.FWD:
				yield return StartCoroutine(InitializeBurnoutParticles(SMOKE_PARTICLE.FRONT));
				break;
			case CarDifferential.CAR_DIFFERENTIAL.BWD:
				yield return StartCoroutine(InitializeBurnoutParticles(SMOKE_PARTICLE.REAR));
				break;
			case CarDifferential.CAR_DIFFERENTIAL.AWD:
				yield return StartCoroutine(InitializeBurnoutParticles(SMOKE_PARTICLE.FRONT));
				yield return StartCoroutine(InitializeBurnoutParticles(SMOKE_PARTICLE.REAR));
				break;
		}

		// Smoke starts off unless ForceBurnoutSmokeOn was set while the particles loaded.
		ToggleEnableParticleEmission(_BurnoutSmokeParticles[(int)SMOKE_PARTICLE.FRONT], _forceBurnoutSmokeOn);
		ToggleEnableParticleEmission(_BurnoutSmokeParticles[(int)SMOKE_PARTICLE.REAR], _forceBurnoutSmokeOn);
	}

	private IEnumerator InitializeBurnoutParticles(SMOKE_PARTICLE smokeParticle)
	{
		switch (smokeParticle)
		{
			case SMOKE_PARTICLE.FRONT:
				// FrontWheel
				yield return StartCoroutine(CreateNewParticle("fx/particles/fx_p_tire_burnout_02", "Wheel_FR", "Cinematic_Burnout_Smoke_FR", _BurnoutSmokeParticles[(int)smokeParticle], new Vector3(0, -_carEngine.CarWheels.FrontWheelRadius, 0), Vector3.zero, Vector3.one));
				yield return StartCoroutine(CreateNewParticle("fx/particles/fx_p_tire_burnout_02", "Wheel_FL", "Cinematic_Burnout_Smoke_FL", _BurnoutSmokeParticles[(int)smokeParticle], new Vector3(0, -_carEngine.CarWheels.FrontWheelRadius, 0), Vector3.zero, Vector3.one));
				break;
			case SMOKE_PARTICLE.REAR:
				// RearWheel
				yield return StartCoroutine(CreateNewParticle("fx/particles/fx_p_tire_burnout_02", "Wheel_RR", "Cinematic_Burnout_Smoke_RR", _BurnoutSmokeParticles[(int)smokeParticle], new Vector3(0, -_carEngine.CarWheels.RearWheelRadius, 0), Vector3.zero, Vector3.one));
				yield return StartCoroutine(CreateNewParticle("fx/particles/fx_p_tire_burnout_02", "Wheel_RL", "Cinematic_Burnout_Smoke_RL", _BurnoutSmokeParticles[(int)smokeParticle], new Vector3(0, -_carEngine.CarWheels.RearWheelRadius, 0), Vector3.zero, Vector3.one));
				break;
		}
	}

	/// <summary>
	/// Every overload ends in the last one: a string locator is found by exact name under this car,
	/// and omitted transforms default to zero position, zero rotation and unit scale.
	/// </summary>
	private IEnumerator CreateNewParticle(string particleAssetPath, string locatorName, string ParticleGameObjName, List<ParticleSystem> particleList, bool play = false)
	{
		GameObject locatorGameObj = EB.Util.GetObjectExactMatch(gameObject, locatorName);
		yield return StartCoroutine(CreateNewParticle(particleAssetPath, locatorGameObj, ParticleGameObjName, particleList, Vector3.zero, Vector3.zero, Vector3.one, play));
	}

	private IEnumerator CreateNewParticle(string particleAssetPath, GameObject locator, string ParticleGameObjName, List<ParticleSystem> particleList, bool play = false)
	{
		yield return StartCoroutine(CreateNewParticle(particleAssetPath, locator, ParticleGameObjName, particleList, Vector3.zero, Vector3.zero, Vector3.one, play));
	}

	private IEnumerator CreateNewParticle(string particleAssetPath, string locatorName, string ParticleGameObjName, List<ParticleSystem> particleList, Vector3 localPosition, Vector3 localEulerAngles, Vector3 localScale, bool play = false)
	{
		GameObject locatorGameObj = EB.Util.GetObjectExactMatch(gameObject, locatorName);
		yield return StartCoroutine(CreateNewParticle(particleAssetPath, locatorGameObj, ParticleGameObjName, particleList, localPosition, localEulerAngles, localScale, play));
	}

	private IEnumerator CreateNewParticle(string particleAssetPath, GameObject locator, string ParticleGameObjName, List<ParticleSystem> particleList, Vector3 localPosition, Vector3 localEulerAngles, Vector3 localScale, bool play = false)
	{
		// Load Particle
		ResourceRequest request = Resources.LoadAsync(particleAssetPath, typeof(GameObject));
		// Yielding on the request waits across frames until the asynchronous load has finished.
		yield return request;
		
		if (request.asset == null)
		{
			// A missing asset is only logged; this wheel gets no smoke and setup carries on with
			// the next wheel.
			EB.Debug.LogError("Requested asset is null: " + particleAssetPath);
			yield break;
		}
		GameObject particleGO = request.asset as GameObject;
		
		// Create Instance
		ParticleSystem newParentParticle;
		// The instance is created at the locator's world pose and then reparented, and the local
		// values set below replace that pose.
		newParentParticle = Instantiate(particleGO, locator.transform.position, locator.transform.rotation).GetComponent<ParticleSystem>();
		
		// Change transform parent
		newParentParticle.transform.parent = locator.transform;
		
		// Change transform name so we can Identify it
		newParentParticle.name = ParticleGameObjName;
		
		// Adjust parent transform
		newParentParticle.transform.localPosition = localPosition;
		newParentParticle.transform.localEulerAngles = localEulerAngles;
		newParentParticle.transform.localScale = localScale;
		
		// Activate
		ParticleSystem[] particleSystems = newParentParticle.gameObject.GetComponentsInChildren<ParticleSystem>();
		// GetComponentsInChildren also returns the root system; only systems that emit at creation
		// are recorded, so a system with emission off in the prefab is never switched by
		// ToggleEnableParticleEmission.
		for (int i = 0; i < particleSystems.Length; ++i)
		{
			if (particleSystems[i].enableEmission)
			{
				particleList.Add(particleSystems[i]);
				// By default nothing is played here; the emission toggle at the end of setup
				// decides whether smoke shows.
				if (play)
				{
					particleSystems[i].Play();
				}
			}
		}
	}

	private void ToggleEnableParticleEmission(List<ParticleSystem> particleList, bool enabled)
	{
		for (int i = 0; i < particleList.Count; ++i)
		{
			// Skips entries that Unity reports as destroyed since setup.
			if (particleList[i] != null)
			{
				particleList[i].enableEmission = enabled;
			}
		}
	}

	#region Monobehavior
	void Update()
	{
		if (!_initialized)
			return;

		if (_BurnoutSmokeParticles.Count != 0)
		{
			UpdateBurnoutSmoke();
		}
	}

	private void UpdateBurnoutSmoke()
	{
	}
	#endregion
}

/// <summary>
/// Both entries log and then pass the same flag to CarEngine.ToggleEngineSoundOn on the AI car and
/// on the player car.
/// </summary>
[EB.Sequence.MenuItemAttribute(Path = "Actions/Toggle Braking Audio")]
public class SequenceAction_ToggleBraking : EB.Sequence.Runtime.Action
{
	[EB.Sequence.VariableAttribute(ExpectedType = typeof(GameObject))]
	public EB.Sequence.Runtime.Variable _AiCar = EB.Sequence.Runtime.Variable.Null;

	[EB.Sequence.VariableAttribute(ExpectedType = typeof(GameObject))]
	public EB.Sequence.Runtime.Variable _PlayerCar = EB.Sequence.Runtime.Variable.Null;

	[EB.Sequence.EntryAttribute]
	public void TurnBrakingAudioOn()
	{
		EB.Debug.Log("TURNING BRAKING AUDIO ON");
		ToggleBraking((GameObject)_AiCar.Value, true);
		ToggleBraking((GameObject)_PlayerCar.Value, true);
	}

	[EB.Sequence.EntryAttribute]
	public void TurnBrakingAudioOff()
	{
		EB.Debug.Log("TURNING BRAKING AUDIO OFF");
		ToggleBraking((GameObject)_AiCar.Value, false);
		ToggleBraking((GameObject)_PlayerCar.Value, false);
	}

	private void ToggleBraking(GameObject carObj, bool turnBrakingOn)
	{
		// A car variable left unset is skipped, so either car may be missing.
		if (carObj == null)
		{
			return;
		}

		// CarEngine is looked up on the given object itself, not on its children.
		CarEngine carEngine = carObj.GetComponent<CarEngine>();
		if (carEngine != null)
		{
			carEngine.ToggleEngineSoundOn(turnBrakingOn);
		}
	}
}

[EB.Sequence.MenuItemAttribute(Path = "Actions/Toggle Burnout Smoke")]
public class SequenceAction_ToggleBurnoutSmoke : EB.Sequence.Runtime.Action
{
	/// <summary>
	/// Kept after the first successful lookup, so later changes to CarGameObject are ignored.
	/// </summary>
	CinematicCarController _cinematicCarController;

	[EB.Sequence.VariableAttribute(ExpectedType = typeof(GameObject))]
	public EB.Sequence.Runtime.Variable CarGameObject = EB.Sequence.Runtime.Variable.Null;

	[EB.Sequence.TriggerAttribute(EditorName = "Out")]
	public EB.Sequence.Runtime.Trigger Out = new EB.Sequence.Runtime.Trigger();

	[EB.Sequence.EntryAttribute]
	public void SmokeOn()
	{
		ToggleSmoke(true);
		// Out fires even when no controller was found, so the sequence always continues.
		Out.Invoke();
	}

	[EB.Sequence.EntryAttribute]
	public void SmokeOff()
	{
		ToggleSmoke(false);
		Out.Invoke();
	}

	private void ToggleSmoke(bool enable)
	{
		if (_cinematicCarController == null)
		{
			GameObject carObj = (GameObject)CarGameObject.Value;
			if (carObj != null)
			{
				_cinematicCarController = carObj.GetComponent<CinematicCarController>();
			}
		}

		if (_cinematicCarController == null)
		{
			return;
		}

		// If the car's particle setup has not finished yet, the flag is stored and applied when
		// that setup ends.
		_cinematicCarController.ForceBurnoutSmokeOn = enable;
	}
}
