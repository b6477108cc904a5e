/*
 * Checks the minimap built by ExampleScene: marker IDs per type, where each icon lands around the
 * gameplay camera's view every frame, zoom steps, switching the minimap off and how the map camera
 * follows the view. Icons are the container's children in creation order, read after
 * DrivingTests.Frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MinimapTests
{
	ExampleScene scene = ExampleScene.Build();
	MinimapManager minimap;
	Transform icons;

	// The view stands still at the origin facing north, with no markers on the map.
	public MinimapTests()
	{
		minimap = scene.Minimap;
		icons = minimap.MinimapContainer.transform;
		// Detached first so the car's driving no longer carries the view; the world pose kept by
		// the parent setter is then overwritten.
		scene.GameplayCamera.transform.parent = null;
		scene.GameplayCamera.transform.position = Vector3.zero;
		scene.GameplayCamera.transform.eulerAngles = Vector3.zero;
		minimap.ClearAllMarkers();
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
	}

	[Fact]
	public void MarkersAddIconsWithIDsShowHideAndClear()
	{
		Assert.Equal(0, minimap.CreateMarker(MinimapManager.MarkerType.Collectable, Vector3.zero));
		Assert.Equal(1, minimap.CreateMarker(MinimapManager.MarkerType.Collectable, Vector3.zero, Vector3.one, Color.white, false, false));
		// IDs count per type: the first Waypoint gets 0 although two Collectables exist.
		Assert.Equal(0, minimap.CreateMarker(MinimapManager.MarkerType.Waypoint, Vector3.zero));
		minimap.CreateMarkerPool(MinimapManager.MarkerType.LandingZone, 2, new List<Vector3> { Vector3.one });
		// A pool of 2 with only one location still adds two icons: 2 + 1 + 2 = 5.
		Assert.Equal(5, icons.childCount);
		Assert.NotNull(icons.GetChild(4).GetComponent<UISprite>());

		minimap.SetMarkerState(MinimapManager.MarkerType.Collectable, MinimapManager.MarkerStates.Hidden, 1);
		Assert.False(icons.GetChild(1).gameObject.activeSelf);
		minimap.SetMarkerState(MinimapManager.MarkerType.Collectable, MinimapManager.MarkerStates.Visible, 1);
		Assert.True(icons.GetChild(1).gameObject.activeSelf);

		minimap.ClearMarkers(MinimapManager.MarkerType.Collectable);
		Assert.Equal(3, icons.childCount);
		// Clearing a type restarts its IDs at 0.
		Assert.Equal(0, minimap.CreateMarker(MinimapManager.MarkerType.Collectable, Vector3.zero));
		minimap.ClearAllMarkers();
		Assert.Equal(0, icons.childCount);
	}

	[Fact]
	public void MarkersArePlacedAroundTheViewEachFrame()
	{
		int near = minimap.CreateMarker(MinimapManager.MarkerType.Waypoint, new Vector3(6f, 0f, 12f));
		minimap.CreateMarker(MinimapManager.MarkerType.Collectable, new Vector3(0f, 0f, 100f), Vector3.one * 2f, new Color(1f, 0f, 0f, 1f), true, false);
		minimap.CreateMarker(MinimapManager.MarkerType.LandingZone, new Vector3(100f, 0f, 0f));
		int disabled = minimap.CreateMarker(MinimapManager.MarkerType.Waypoint, new Vector3(1f, 0f, 1f));
		minimap.SetMarkerState(MinimapManager.MarkerType.Waypoint, MinimapManager.MarkerStates.Disabled, disabled);
		minimap.SetMarkerSprite(MinimapManager.MarkerType.Waypoint, near, MinimapManager.MarkerSprites.Waypoint);
		DrivingTests.Frames(1);

		Transform nearIcon = icons.GetChild(0);
		Assert.True(nearIcon.gameObject.activeSelf);
		// Both offsets of (6, 12) scale by the same 25/6: 6 gives 25 and 12 gives 50.
		AssertNear(new Vector3(25f, 50f, 50f), nearIcon.localPosition);
		Assert.Equal("Waypoint", nearIcon.GetComponent<UISprite>().spriteName);
		Transform edgeIcon = icons.GetChild(1);
		Assert.True(edgeIcon.gameObject.activeSelf);
		// The far collectable was made with its edge flag on, so it sits on the map's edge with
		// the off-screen sprite, its red color and doubled scale.
		AssertNear(new Vector3(0f, 120f, 120f), edgeIcon.localPosition);
		Assert.Equal("DefaultOffScreen", edgeIcon.GetComponent<UISprite>().spriteName);
		Assert.Equal(0f, edgeIcon.GetComponent<UISprite>().color.g);
		Assert.Equal(2f * minimap.offScreenMarkerScale, edgeIcon.localScale.x);
		// The landing zone 100 m east, made without that flag, and the disabled waypoint are
		// hidden.
		Assert.False(icons.GetChild(2).gameObject.activeSelf);
		Assert.False(icons.GetChild(3).gameObject.activeSelf);

		// Facing east, the marker north-east of the view lies ahead and to the left.
		scene.GameplayCamera.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		minimap.SetMarkerRotateAway(MinimapManager.MarkerType.Waypoint, near, true);
		DrivingTests.Frames(2);
		// Facing +x the view's right is -z, so (6, 12) is right -12 and ahead 6, and times 25/6
		// that gives -50 and 25.
		AssertNear(new Vector3(-50f, 25f, 25f), nearIcon.localPosition);
		Assert.Equal(0f, nearIcon.localEulerAngles.x);
		Assert.NotEqual(0f, nearIcon.localEulerAngles.z);

		StateManager.shouldThingsTick = false;
		minimap.SetMarkerLocation(MinimapManager.MarkerType.Waypoint, near, new Vector3(100f, 0f, 0f));
		DrivingTests.Frames(1);
		// While paused the moved marker is not placed again, so it stays shown though (100, 0, 0)
		// is out of range.
		Assert.True(nearIcon.gameObject.activeSelf);
	}

	[Fact]
	public void ZoomStepsByHalvesBetweenItsStartAndThree()
	{
		minimap.ZoomOut();
		minimap.ZoomIn();
		minimap.ZoomIn();
		// Out then two Ins land back on 0.24, so the start is 0.24 and no In goes below it.
		Assert.Equal(0.24f, minimap.ZoomLevel);

		for(int i = 0; i < 7; i ++)
			minimap.ZoomOut();
		// 0.24 + 6 × 0.5 = 3.24, the first level past 3, so the seventh Out changes nothing; one
		// In then gives 2.74.
		Assert.Equal(3.24f, minimap.ZoomLevel, 3);
		minimap.ZoomIn();
		Assert.Equal(2.74f, minimap.ZoomLevel, 3);
	}

	[Fact]
	public void SwitchingTheMinimapOffStopsPlacement()
	{
		minimap.CreateMarker(MinimapManager.MarkerType.Waypoint, new Vector3(6f, 0f, 12f));
		minimap.ToggleScriptActive(false);
		DrivingTests.Frames(1);
		// Switched off, the icon keeps the origin NGUITools.AddChild gave it.
		Assert.Equal(Vector3.zero, icons.GetChild(0).localPosition);

		minimap.ToggleScriptActive(true);
		DrivingTests.Frames(1);
		AssertNear(new Vector3(25f, 50f, 50f), icons.GetChild(0).localPosition);
	}

	[Fact]
	public void MapCameraFollowsTheViewFromAboveUnlessPausedOrNoLevel()
	{
		Transform mapCamera = scene.MapCamera.transform;
		scene.GameplayCamera.transform.position = new Vector3(10f, 5f, 20f);
		scene.GameplayCamera.transform.eulerAngles = new Vector3(0f, 30f, 0f);
		minimap.ZoomOut();
		bool wasEnabled = scene.MapCamera.SelfCamera.enabled;
		DrivingTests.Frames(1);
		// The map camera takes the view's x, z and yaw but its own height of 200, not the view's
		// 5.
		AssertNear(new Vector3(10f, 200f, 20f), mapCamera.position);
		Assert.Equal(30f, mapCamera.eulerAngles.y, 3);
		Assert.Equal(74f, scene.MapCamera.SelfCamera.orthographicSize, 3);
		Assert.NotEqual(wasEnabled, scene.MapCamera.SelfCamera.enabled);

		StateManager.shouldThingsTick = false;
		scene.GameplayCamera.transform.position = Vector3.zero;
		DrivingTests.Frames(1);
		AssertNear(new Vector3(10f, 200f, 20f), mapCamera.position);

		StateManager.shouldThingsTick = true;
		GameManager.levelWasSelected = false;
		// Instance is emptied so only the new manager could fill it; with no level selected it is
		// expected to stay null and the map camera to stay put.
		MinimapManager.Instance = null;
		new GameObject("UnselectedMinimap").AddComponent<MinimapManager>();
		DrivingTests.Frames(1);
		Assert.Null(MinimapManager.Instance);
		AssertNear(new Vector3(10f, 200f, 20f), mapCamera.position);
	}
}
