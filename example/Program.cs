// The start: plays the engine's part for one level. It builds the scene from the game's classes,
// runs frames of 1/60 s and prints what they compute, about once a second.
using UnityEngine;
using System;

public class ExampleScene
{
	public const float FrameTime = 1f / 60f;

	public Camera GameplayCamera;
	public AIHandler Car;
	public MinimapManager Minimap;
	public MinimapCamera MapCamera;

	public static readonly Vector3[] Waypoints =
	{
		new Vector3(0f, 0f, 40f),
		new Vector3(40f, 0f, 40f),
		new Vector3(40f, 0f, 0f),
		new Vector3(0f, 0f, 0f)
	};

	/// <summary>
	/// Selects the level and builds it: an AI car at the origin facing its first waypoint, the
	/// gameplay camera riding behind it, the player's bike, one route and the minimap with a
	/// marker on each waypoint.
	/// </summary>
	public static ExampleScene Build()
	{
		Engine.Clear();
		GameManager.levelWasSelected = true;
		StateManager.shouldThingsTick = true;
		ExampleScene scene = new ExampleScene();

		new GameObject("PlayerBike").AddComponent<Motorcycle_Controller>();

		GameObject route = new GameObject("Route");
		for(int i = 0; i < Waypoints.Length; i ++)
		{
			Transform waypoint = new GameObject("Waypoint" + i).transform;
			waypoint.parent = route.transform;
			waypoint.position = Waypoints[i];
		}
		new GameObject("TrafficSpawner").AddComponent<SimpleTrafficSpawner>().routes.Add(route.transform);

		GameObject car = new GameObject("AICar");
		car.tag = "AIVehicle";
		car.AddComponent<Rigidbody>();
		car.AddComponent<Collider>();
		NavMeshAgent agent = car.AddComponent<NavMeshAgent>();
		agent.speed = 8f;
		scene.Car = car.AddComponent<AIHandler>();
		scene.Car.NavAgent = agent;
		scene.Car.CarControlScript = car.AddComponent<CarControl>();
		scene.Car.CarDamageScript = car.AddComponent<CarDamage>();

		GameObject gameplayCamera = new GameObject("GameplayCamera");
		scene.GameplayCamera = gameplayCamera.AddComponent<Camera>();
		gameplayCamera.AddComponent<CamEffects>();
		gameplayCamera.transform.parent = car.transform;
		gameplayCamera.transform.localPosition = new Vector3(0f, 0f, -6f);

		GameObject icon = new GameObject("MarkerIcon");
		icon.AddComponent<UISprite>();
		GameObject minimap = new GameObject("Minimap");
		scene.Minimap = minimap.AddComponent<MinimapManager>();
		scene.Minimap.IconTemplate = icon;
		scene.Minimap.MinimapContainer = new GameObject("MinimapContainer");
		scene.Minimap.MarkerSpriteNames.AddRange(Enum.GetNames(typeof(MinimapManager.MarkerSprites)));
		GameObject mapCamera = new GameObject("MinimapCamera");
		scene.MapCamera = mapCamera.AddComponent<MinimapCamera>();
		scene.MapCamera.SelfCamera = mapCamera.AddComponent<Camera>();

		// The first waypoint's marker stays on the map's edge when out of range.
		for(int i = 0; i < Waypoints.Length; i ++)
			scene.Minimap.CreateMarker(MinimapManager.MarkerType.Waypoint, Waypoints[i], Vector3.one, Color.white, i == 0, false);
		return scene;
	}

	public static void Main()
	{
		ExampleScene scene = Build();
		Transform icons = scene.Minimap.MinimapContainer.transform;
		for(int frame = 1; frame <= 60 * 30; frame ++)
		{
			Engine.Tick(FrameTime);
			if(frame % 60 != 0)
				continue;
			Console.WriteLine("{0,2} s  car {1}  waypoint {2}  angle {3:F3}  speed {4:F1}", frame / 60, scene.Car.transform.position, scene.Car.currentWaypoint, scene.Car.WantedAngle, scene.Car.WantedSpeed);
			for(int i = 0; i < icons.childCount; i ++)
			{
				GameObject marker = icons.GetChild(i).gameObject;
				Console.WriteLine("      marker {0}: {1,-7} at {2} as {3}", i, marker.activeSelf ? "shown" : "hidden", marker.transform.localPosition, marker.GetComponent<UISprite>().spriteName);
			}
		}
	}
}
