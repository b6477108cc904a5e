/*
 * Exposes its object's Camera through a static field, overwritten by each Awake.
 */
using UnityEngine;

public class CamEffects : MonoBehaviour
{
	public static Camera currentCamera;

	void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}
}
