/*
 * Drives the cinematic sequence actions for burnout smoke and braking audio against a spawned
 * player car, then checks the car's particle systems and engine sound. Each test spawns a car
 * through SpawnCar and runs an action entry through Sequence, with the car bound to a named
 * variable. It then inspects the result, using Smoking to list the emitters that are on. The tests
 * require smoke emitters to sit under the driven wheels only. They also require an unbound
 * variable, or a car without a model, to be skipped quietly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CinematicCarTests : GameTest
{
	/// <summary>
	/// Starts a game, makes the car active in the profile and plays 0.2 seconds so the car exists
	/// under PlayerCar before it is looked up by id.
	/// </summary>
	static GameObject SpawnCar(string carId)
	{
		StartGame();
		Profile.Instance.SetActiveCarId(carId);
		Engine.Play(0.2f);
		return Find("PlayerCar/" + carId);
	}

	static void Sequence(string action, string entry, string variable, object value)
	{
		// Binds exactly one sequence variable and runs the named entry of the action; tests pass
		// null here to stand for a variable with no car.
		EB.Sequence.Runtime.Action.Run(action, entry, new Dictionary<string, object> { [variable] = value });
	}

	/// <summary>
	/// Names of the car's particle systems whose emission is enabled, in hierarchy order, which
	/// matters where an array is compared directly.
	/// </summary>
	static string[] Smoking(GameObject car) => car.GetComponentsInChildren<ParticleSystem>()
		.Where(p => p.enableEmission).Select(p => p.name).ToArray();

	[Fact]
	public void BurnoutSmokeTurnsOnAndOffOnTheDrivenWheels()
	{
		GameObject car = SpawnCar("hatch_gti");
		Assert.Empty(Smoking(car));
		Sequence("SequenceAction_ToggleBurnoutSmoke", "SmokeOn", "CarGameObject", car);
		// For hatch_gti only the front pair smokes, listed front-right before front-left, and each
		// emitter hangs under its wheel.
		Assert.Equal(new[] { "Cinematic_Burnout_Smoke_FR", "Cinematic_Burnout_Smoke_FL" }, Smoking(car));
		Assert.Equal("Wheel_FR", Find("Cinematic_Burnout_Smoke_FR").transform.parent.name);
		Assert.Contains("Sequence trigger 'Out' fired", Log.ToString());
		Sequence("SequenceAction_ToggleBurnoutSmoke", "SmokeOff", "CarGameObject", car);
		Assert.Empty(Smoking(car));
	}

	[Theory]
	[InlineData("muscle_gt", new[] { "Cinematic_Burnout_Smoke_RR", "Cinematic_Burnout_Smoke_RL" })]
	[InlineData("rally_evo", new[] { "Cinematic_Burnout_Smoke_FR", "Cinematic_Burnout_Smoke_FL", "Cinematic_Burnout_Smoke_RR", "Cinematic_Burnout_Smoke_RL" })]
	public void SmokeGoesOnlyOnTheWheelsTheDifferentialDrives(string carId, string[] smoking)
	{
		GameObject car = SpawnCar(carId);
		Sequence("SequenceAction_ToggleBurnoutSmoke", "SmokeOn", "CarGameObject", car);
		Assert.Equal(smoking.OrderBy(s => s), Smoking(car).OrderBy(s => s));
		// Two particle systems per smoking wheel in total means emitters were created only on
		// driven wheels: 2 wheels give 4, 4 wheels give 8.
		Assert.Equal(smoking.Length * 2, car.GetComponentsInChildren<ParticleSystem>().Length);
	}

	[Fact]
	public void BrakingAudioTurnsThePlayerCarsEngineSoundOffAndOn()
	{
		GameObject car = SpawnCar("muscle_gt");
		AudioSource engineSound = car.GetComponent<AudioSource>();
		Assert.True(engineSound.isPlaying);
		Sequence("SequenceAction_ToggleBraking", "TurnBrakingAudioOff", "_PlayerCar", car);
		Assert.False(engineSound.isPlaying);
		Sequence("SequenceAction_ToggleBraking", "TurnBrakingAudioOn", "_PlayerCar", car);
		Assert.True(engineSound.isPlaying);
	}

	[Fact]
	public void UnsetCarVariablesAndACarWithoutAModelAreSkipped()
	{
		GameObject car = SpawnCar("rally_evo");
		// A null _AiCar must leave the player's engine sound playing. A null car for smoke must
		// turn nothing on but still fire the 'Out' trigger.
		Sequence("SequenceAction_ToggleBraking", "TurnBrakingAudioOff", "_AiCar", null);
		Assert.True(car.GetComponent<AudioSource>().isPlaying);
		Sequence("SequenceAction_ToggleBurnoutSmoke", "SmokeOn", "Unbound", null);
		Assert.Empty(Smoking(car));
		Assert.Contains("Sequence trigger 'Out' fired", Log.ToString());

		// Renaming the prefab's Model child to Body removes the model the smoke attaches to, so
		// the respawned car must get no particle systems at all.
		EB.Util.GetObjectExactMatch((GameObject)Resources.Load("Cars/muscle_gt"), "Model").name = "Body";
		Profile.Instance.SetActiveCarId("muscle_gt");
		Engine.Play(0.2f);
		car = Find("PlayerCar/muscle_gt");
		Sequence("SequenceAction_ToggleBurnoutSmoke", "SmokeOn", "CarGameObject", car);
		Assert.Empty(car.GetComponentsInChildren<ParticleSystem>());
	}
}
