/*
 * Keeps the minimap camera 200 units above the current gameplay camera, optionally matching its
 * yaw, and sizes its orthographic view at 100 times MinimapManager's zoom level.
 */
using UnityEngine;

public class MinimapCamera : MonoBehaviour
{
	public static MinimapCamera Instance;

	public Camera SelfCamera;

	bool _DoRotate = true;
	public bool DoRotate
	{
		set
		{
			_DoRotate = value;
		}
		get
		{
			return _DoRotate;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if(MinimapManager.Instance == null)
		{
			return;
		}

		if(!StateManager.shouldThingsTick)
		{
			return;
		}

		//Anti Popping
		SelfCamera.enabled = !SelfCamera.enabled;

		//Update position
		Vector3 camPos = CamEffects.currentCamera.transform.position;
		// Only x and z follow the camera; the height stays fixed at 200.
		transform.position = new Vector3(camPos.x, 200.0f, camPos.z);

		//Update rotation
		if(DoRotate)
			transform.rotation = Quaternion.Euler(new Vector3( transform.rotation.eulerAngles.x, CamEffects.currentCamera.transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z ));

		//Update orthographic size
		SelfCamera.orthographicSize = 100.0f * MinimapManager.Instance.ZoomLevel;
	}
}
