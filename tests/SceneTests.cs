/*
 * Builds single-level scenes in code through Engine and checks the showroom and menu scripts: car
 * choice, wheel spin, and switching car, controls and environment. Play resets Engine with a fresh
 * PlayerPrefs file, registers build as level 0 and loads it, so each component wakes with its
 * fields already set. Loading level 0 again reruns build, which reassigns the captured locals, so
 * after a reload the test reads the new components. A button press set by Engine.Press takes
 * effect on the next Engine.Frames.
 */
using System;
using System.IO;
using System.Linq;
using TransformCar;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class SceneTests
{
	// A fresh phone: new PlayerPrefs file, one level built by build, loaded and woken.
	static void Play (Action build)
	{
		// A new temp file means PlayerPrefs starts empty, so every saved choice begins unset.
		Engine.Reset (Path.GetTempFileName ());
		// Build runs again on every load of this level, not just the first.
		Engine.AddLevel ("Race", build);
		Engine.LoadLevel (0);
	}

	[Fact]
	public void ShowroomShowsOnlyTheChosenCar ()
	{
		GameObject[] cars = null;
		Play (() => {
			CarSelector selector = new GameObject ("CarSelector").AddComponent<CarSelector> ();
			cars = Example.Row ("Car", 7);
			foreach (GameObject car in cars)
				car.transform.parent = selector.transform;
			selector.cars = cars;
			// "03" shows only the third car, at index 2.
			selector.selectedCar = "03";
		});
		Assert.Equal (new[] { false, false, true, false, false, false, false }, cars.Select (c => c.activeSelf));
	}

	[Fact]
	public void WheelTurnsByVeloTimesFiftyEachFrame ()
	{
		CarWheel wheel = null;
		Play (() => {
			TransformCarController car = new GameObject ("Car01").AddComponent<TransformCarController> ();
			car.velo = car.MaxSpeed = 2;
			wheel = new GameObject ("Wheel").AddComponent<CarWheel> ();
			wheel.car = car;
		});
		Engine.Frames (1);
		// For example, velo 2 times 50 turns the wheel 100 degrees in one frame. Four frames make
		// 400, which eulerAngles reports as 40.
		Assert.Equal (100, wheel.transform.localRotation.eulerAngles.x);
		Engine.Frames (3);
		Assert.Equal (40, wheel.transform.localRotation.eulerAngles.x);
	}

	[Fact]
	public void ChangeCarShowsTheSavedCarAndStepsToTheNext ()
	{
		ChangeCar change = null;
		Play (() => {
			change = new GameObject ("ChangeCar").AddComponent<ChangeCar> ();
			change.Cars = Example.Row ("Car", 7);
			foreach (GameObject car in change.Cars)
				car.AddComponent<TransformCarController> ();
			change.gui = new GameObject ("CarGUI").AddComponent<CarGUI> ();
			change.DummyCameraTarget = new GameObject ("Target").AddComponent<DummyTarget> ();
			change.DummyCameraTarget2 = new GameObject ("Target2").AddComponent<DummyTarget> ();
		});
		// With nothing saved, the first car is chosen.
		Assert.Equal ("01", change.selectedCar);

		PlayerPrefs.SetString ("SelectedCar", "04");
		Engine.LoadLevel (0);
		GameObject fourth = change.Cars [3];
		// The reload shows the saved fourth car and hands it to the GUI and both camera targets.
		Assert.Equal (new[] { false, false, false, true, false, false, false }, change.Cars.Select (c => c.activeSelf));
		Assert.Same (fourth.GetComponent<TransformCarController> (), change.gui.car);
		Assert.Same (fourth, change.DummyCameraTarget.car);
		Assert.Same (fourth, change.DummyCameraTarget2.car);
		Engine.Frames (1);
		// After a frame the camera target has moved to the car's z.
		Assert.Equal (fourth.transform.position.z, change.DummyCameraTarget.transform.position.z);

		ChangeCar before = change;
		Engine.Press ("ChangeCar");
		Engine.Frames (1);
		Assert.Equal ("01", PlayerPrefs.GetString ("SelectedCar", null));
		// The press reloads the level, so build reruns and change now refers to a new ChangeCar.
		Assert.NotSame (before, change);
		Assert.True (change.Cars [0].activeSelf);

		PlayerPrefs.SetString ("SelectedCar", "05");
		Engine.LoadLevel (0);
		Engine.Press ("ChangeCar");
		Engine.Frames (1);
		Assert.Equal ("05", PlayerPrefs.GetString ("SelectedCar", null));
		Assert.True (change.Cars [4].activeSelf);
	}

	[Fact]
	public void ChangeControlSwitchesAndSavesTheControls ()
	{
		ChangeControl control = null;
		Play (() => {
			control = new GameObject ("ChangeControl").AddComponent<ChangeControl> ();
			control.Ctrls = new[] { new GameObject ("Tilt"), new GameObject ("Analog") };
		});
		// With no saved controller, the first control object is shown.
		Assert.Equal (new[] { true, false }, control.Ctrls.Select (c => c.activeSelf));
		Engine.Press ("ChangeCtrls");
		Engine.Frames (1);
		// One press saves isAnalog and shows the second control object.
		Assert.Equal ("isAnalog", PlayerPrefs.GetString ("Controller", null));
		Assert.Equal (new[] { false, true }, control.Ctrls.Select (c => c.activeSelf));
	}

	[Fact]
	public void ChangeEnvStepsTheSavedEnvironment ()
	{
		ChangeEnv change = null;
		Play (() => {
			change = new GameObject ("ChangeEnv").AddComponent<ChangeEnv> ();
			change.Envs = Example.Row ("Env", 3);
		});
		// With no saved environment, the first one is shown.
		Assert.Equal (new[] { true, false, false }, change.Envs.Select (e => e.activeSelf));
		Engine.Press ("ChangeEnv");
		Engine.Frames (1);
		// Each press saves the next environment and shows only that one.
		Assert.Equal ("02", PlayerPrefs.GetString ("SelectedEnv", null));
		Assert.Equal (new[] { false, true, false }, change.Envs.Select (e => e.activeSelf));
		Engine.Press ("ChangeEnv");
		Engine.Frames (1);
		Assert.Equal (new[] { false, false, true }, change.Envs.Select (e => e.activeSelf));
	}
}
