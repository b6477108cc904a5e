/*
 * Builds a fresh ExampleScene for each test and checks what the AI car sets after Engine.Tick when
 * other cars are reported to it, when it reverses or recovers, in aggressive and debug modes, and
 * when its driver is switched off. Other cars go straight to OnTriggerEnter and OnTriggerExit, so
 * the next tick is the first that sees them.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AIHandlerTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test runs on its own Build, which clears
	/// the engine's scene.
	/// </summary>
	ExampleScene scene = ExampleScene.Build();

	// Another car at a place and heading relative to the AI car, reported as the engine's trigger
	// would.
	Collider NearbyCar(string tag, float right, float ahead, float heading)
	{
		GameObject other = new GameObject("OtherCar");
		other.tag = tag;
		// Car-local offset to world: at build time, with the car at the origin facing +z, right -2
		// and ahead 1 give (-2, 0, 1).
		other.transform.position = scene.Car.transform.TransformPoint(new Vector3(right, 0f, ahead));
		other.transform.eulerAngles = new Vector3(0f, scene.Car.transform.eulerAngles.y + heading, 0f);
		Collider collider = other.AddComponent<Collider>();
		scene.Car.OnTriggerEnter(collider);
		return collider;
	}

	[Fact]
	public void CarAheadBrakesOnceAllowedSteersRightWhenHeadOnAndIsForgottenWhenItLeaves()
	{
		DrivingTests.Run(1f);
		Collider ahead = NearbyCar("AIVehicle", 0f, 4f, 0f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.True(scene.Car.obstacleInFront);
		// After 1 s a car 4 m ahead is seen but not braked for; about 1.1 s later a crossing car
		// is expected to raise WantedBrake.
		Assert.Equal(0f, scene.Car.WantedBrake);
		Assert.Equal(0f, scene.Car.WantedAngle, 2);

		scene.Car.OnTriggerExit(ahead);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.False(scene.Car.obstacleInFront);
		Assert.Empty(scene.Car.colls);

		DrivingTests.Run(1.1f);
		NearbyCar("AIVehicle", 0f, 4f, 90f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.True(scene.Car.WantedBrake > 0f);
		Assert.Equal(0.44f, scene.Car.WantedAngle);
	}

	[Fact]
	public void HeadOnCarAheadToOneSideIsSteeredAwayFrom()
	{
		Collider left = NearbyCar("AIVehicle", -2f, 1f, 90f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(0.44f, scene.Car.WantedAngle);

		// The left car leaves before the right one arrives, so each side is judged alone and the
		// signs mirror.
		scene.Car.OnTriggerExit(left);
		NearbyCar("AIVehicle", 2f, 1f, 90f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(-0.44f, scene.Car.WantedAngle);
	}

	[Fact]
	public void CarBehindToOneSideNudgesTheSteeringAway()
	{
		Collider behindLeft = NearbyCar("CarTriggers", -2f, -3f, 0f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(0.08f, scene.Car.WantedAngle, 2);

		scene.Car.OnTriggerExit(behindLeft);
		NearbyCar("CarTriggers", 2f, -3f, 0f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(-0.08f, scene.Car.WantedAngle, 2);
	}

	[Fact]
	public void ReverseBacksUpAtReverseAngleThenHoldsTheBrakeOff()
	{
		DrivingTests.Run(2.5f);
		float startZ = scene.Car.transform.position.z;
		// Reverse is forced after 2.5 s: within a second WantedSpeed is expected at -8, the
		// agent's speed negated, with z below its start.
		scene.Car._reverseTime = 0.5f;
		scene.Car.reverseAngle = 0.1f;
		DrivingTests.Run(1f);
		Assert.Equal(-scene.Car.NavAgent.speed, scene.Car.WantedSpeed);
		Assert.Equal(0.1f, scene.Car.WantedAngle);
		Assert.True(scene.Car.transform.position.z < startZ);

		DrivingTests.Run(0.6f);
		NearbyCar("AIVehicle", 0f, 4f, 0f);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(scene.Car.NavAgent.speed, scene.Car.WantedSpeed);
		Assert.Equal(0f, scene.Car.WantedBrake);
	}

	[Fact]
	public void RecoverPutsTheCarBackAndReplans()
	{
		DrivingTests.Run(6f);
		NearbyCar("AIVehicle", 0f, 4f, 0f);
		// Without an argument the car stays where it is, x past 5, and only its rotation resets.
		scene.Car.RecoverVehicle();
		Assert.Equal(Vector3.zero, scene.Car.transform.eulerAngles);
		Assert.True(scene.Car.transform.position.x > 5f);

		scene.Car.RecoverVehicle(true);
		Assert.Equal(Vector3.zero, scene.Car.transform.position);
		Assert.Equal(scene.Car.initialWaypoint, scene.Car.currentWaypoint);
		Assert.Empty(scene.Car.colls);
		Engine.Tick(ExampleScene.FrameTime);
		Assert.Equal(ExampleScene.Waypoints[0], scene.Car.StoredDestination);
	}

	[Fact]
	public void AggressiveDriverReachesFromFarSteersAtTheNextCornerAndMeasuresTheTurn()
	{
		scene.Car.aggressiveDriving = true;
		scene.Car.AfterDestination = new Vector3(40f, 0f, 40f);
		DrivingTests.Frames(2);
		Assert.Equal(2, scene.Car.currentWaypoint);

		// (-30, 0, 30) is 45 degrees left of +z, an eighth of a turn, so the expected range
		// brackets -0.125.
		scene.Car.StoredPath.corners = new Vector3[] { scene.Car.transform.position, new Vector3(-30f, 0f, 30f) };
		Engine.Tick(ExampleScene.FrameTime);
		Assert.InRange(scene.Car.WantedAngle, -0.13f, -0.12f);
		Assert.InRange(scene.Car.angleBetweenWaypoints, 0.95f, 1f);
	}

	[Fact]
	public void DebugLogsThePathAndPlacesTheBeacons()
	{
		GameObject[] beacons = new GameObject[7];
		for(int i = 1; i <= 6; i ++)
			beacons[i] = new GameObject("x_BEACON" + i);
		scene.Car.NavGPS = scene.Car.gameObject.AddComponent<AIGPSHandler>();
		scene.Car.NavAgent.destination = new Vector3(3f, 0f, 4f);
		scene.Car.AfterDestination = new Vector3(1f, 0f, 2f);
		scene.Car.aggressiveDriving = true;
		scene.Car.doDebug();
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		DrivingTests.Frames(2);
		scene.Car.transform.position = new Vector3(0f, 3f, 0f);
		Engine.Tick(ExampleScene.FrameTime);
		// Output is restored before the asserts, so it goes back to the real console whatever they
		// find.
		Console.SetOut(console);

		Assert.Contains("StoredA (0.0, 0.0, 40.0)", log.ToString());
		Assert.Contains("line (0.0, 0.0, 0.0) to (0.0, 0.0, 40.0)", log.ToString());
		// The on-mesh state changes on the first frame and again when the car is lifted.
		Assert.Equal(2, log.ToString().Split("SWITCH").Length - 1);
		Assert.Equal(scene.Car.StoredDestination, beacons[1].transform.position);
		Assert.Equal(new Vector3(3f, 0f, 4f), beacons[2].transform.position);
		Assert.Equal(new Vector3(1f, 0f, 2f), beacons[3].transform.position);
		Assert.Equal(new Vector3(3f, 0f, 4f), beacons[6].transform.position);
	}

	[Fact]
	public void SwitchingTheDriverOffMakesTheCarHop()
	{
		DrivingTests.Run(0.5f);
		// Switching the handler off is expected to throw the car up more than 0.3 m within 0.2 s;
		// Engine.Tick then lands it on y = 0.
		scene.Car.enabled = false;
		DrivingTests.Run(0.2f);
		Assert.True(scene.Car.transform.position.y > 0.3f);
		DrivingTests.Run(1f);
		Assert.Equal(0f, scene.Car.transform.position.y);

		scene.Car.enabled = true;
		// SetActive(false) sends OnDisable to the enabled handler, like enabled = false, and an
		// upward velocity is expected before any tick.
		scene.Car.gameObject.SetActive(false);
		Assert.True(scene.Car.rigidbody.velocity.y > 0f);
	}
}
