/*
 * Drives the built scene for whole numbers of frames and checks the AI car's progress round the
 * square route and the route's wrap-around.
 */
using UnityEngine;
using Xunit;

// The stand-in engine holds one scene, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DrivingTests
{
	internal static void Run(float seconds)
	{
		// Rounded, not truncated: 1.1 s over 1/60 s can come out just under 66 in floats, and
		// truncating would lose a frame.
		Frames((int)System.Math.Round(seconds / ExampleScene.FrameTime));
	}

	internal static void Frames(int count)
	{
		for(int frame = 0; frame < count; frame ++)
			Engine.Tick(ExampleScene.FrameTime);
	}

	[Fact]
	public void CarDrivesToItsFirstWaypointAndOnToTheNext()
	{
		ExampleScene scene = ExampleScene.Build();
		Run(3f);
		Assert.Equal(ExampleScene.Waypoints[0], scene.Car.StoredDestination);
		// 24 m, 3 s at the agent's 8 m/s, falls inside this range.
		Assert.InRange(scene.Car.transform.position.z, 20f, 30f);

		Run(3f);
		Assert.Equal(ExampleScene.Waypoints[1], scene.Car.StoredDestination);
		Assert.InRange(scene.Car.transform.position.x, 5f, 20f);
	}

	[Fact]
	public void WaypointsWrapAroundPastTheLast()
	{
		ExampleScene.Build();
		// 4 % 4 = 0 and 5 % 4 = 1 on the four-waypoint route.
		Assert.Equal(ExampleScene.Waypoints[0], SimpleTrafficSpawner.posForWaypoint(0, 4));
		Assert.Equal(ExampleScene.Waypoints[1], SimpleTrafficSpawner.posForWaypoint(0, 5));
	}
}
