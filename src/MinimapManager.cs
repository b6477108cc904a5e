/*
 * Places NGUI icons on the minimap for world positions grouped by MarkerType. Awake creates one
 * MarkerStorage per type; CreateMarker clones IconTemplate under MinimapContainer and returns the
 * marker's index in its type's list, which the setters take as ID. Each Update measures every
 * non-disabled marker against the current camera, hides those beyond MinimapSize times ZoomLevel,
 * and places, colours, scales and rotates the rest, clamping AlwaysVisible ones to the edge.
 * Rotation comes from MinimapCamera.Instance, which must exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Markers of one MarkerType; a position in Data is the ID the setters use.
/// </summary>
public class MarkerStorage
{
	public List<MarkerData> Data = new List<MarkerData>();
}

public class MarkerData
{
	public MarkerData(GameObject InObj, Vector3 InLocation, Vector3 InScale, Color InColor, bool InAlwaysVisible, bool InRotateAway, bool InRotateAwayOffScreen, MinimapManager.MarkerStates InState, MinimapManager.MarkerSprites InSprite, MinimapManager.MarkerSprites InOffScreenSprite)
	{
		Obj = InObj;
		Location = InLocation;
		Scale = InScale;
		Color = InColor;
		AlwaysVisible = InAlwaysVisible;
		RotateAway = InRotateAway;
		RotateAwayOffScreen = InRotateAwayOffScreen;
		State = InState;
		Sprite = InSprite;
		OffScreenSprite = InOffScreenSprite;
	}

	public GameObject Obj;
	public Vector3 Location;
	public Vector3 Scale;
	public Color Color;
	public bool RotateAway;
	public bool RotateAwayOffScreen;
	public bool AlwaysVisible;
	public MinimapManager.MarkerStates State;
	public MinimapManager.MarkerSprites OffScreenSprite;
	public MinimapManager.MarkerSprites Sprite;
	UISprite _cachedSprite;
	/// <summary>
	/// Looks up the UISprite on Obj on every read.
	/// </summary>
	public UISprite uiSprite
	{
		get
		{
			return _cachedSprite = Obj.GetComponent<UISprite>();
		}
	}
}

public class MinimapManager : MonoBehaviour
{
	public static MinimapManager Instance;
	
	public bool UpdatingEnabled { get; private set; }
	public Transform PlayerTransform { get; private set; }
	public GameObject IconTemplate;
	public GameObject MinimapContainer;
	private List<MarkerStorage> Markers = new List<MarkerStorage>();

	/// <summary>
	/// Indexed by MarkerSprites values, so it needs one name per sprite in use, in enum order.
	/// </summary>
	public List<string> MarkerSpriteNames = new List<string>();


	/// <summary>
	/// The visible radius is MinimapSize * ZoomLevel, 120 * 0.24 = 28.8 world units by default.
	/// </summary>
	public float MinimapSize = 120.0f;
	public float ZoomLevel = 0.24f;
	public float offScreenMarkerScale = 0.74f;

	/// <summary>
	/// Awake creates one storage list per value of this enum.
	/// </summary>
	public enum MarkerType		
	{
		Waypoint,
		Collectable,
		LandingZone,
        ng_tex_4star_fourstar
    }
	
	public enum MarkerSprites
	{
		Default,
		DefaultOffScreen,
		Waypoint,
		Collectable,
		LandingZone,
		ng_tex_4star_fourstar,
		ng_tex_4star_nostar,
		ng_tex_4star_onestar,
		ng_tex_4star_threestar,
		ng_tex_4star_twostar,
		ng_tex_4star_twostar_other,
		ng_tex_onestar_getstar,
		ng_tex_onestar_gotstar,
		ng_tex_star_reserved,
		ng_tex_icon_garage,
		ng_tex_icon_home,
		icon_garage_flag_PSD
	}
	
	public enum MarkerStates
	{
		Hidden,
		Visible,
		Disabled
	}

	void Awake()
	{
		// Instance and the storage lists exist only once a level was selected.
		if (!GameManager.levelWasSelected)
			return;

		Instance = this;
		for(int i = 0; i < Enum.GetValues(typeof(MarkerType)).Length; i ++)
			Markers.Add(new MarkerStorage());
	}	

	public void ToggleScriptActive(bool IsActive)
	{
		UpdatingEnabled = IsActive;
		// Disabling the component also stops Update.
		enabled = IsActive;
	}

	public void SetPlayerTransform(Transform InTransform)
	{
		PlayerTransform = InTransform;
	}

	public void ClearAllMarkers()
	{
		// Relies on Markers holding one entry per MarkerType, as Awake builds it.
		for(int i = 0; i < Markers.Count; i ++)
			ClearMarkers((MarkerType)i);
	}

	public void ClearMarkers(MarkerType Type)
	{
		// The icon objects are destroyed and the list emptied, so IDs returned earlier for this
		// type no longer apply.
		foreach(var marker in Markers[(int)Type].Data)
			Destroy(marker.Obj);

		Markers[(int)Type].Data.Clear();
	}

	/// <summary>
	/// Replaces the type's markers with Amount hidden defaults with IDs 0 to Amount-1; markers past
	/// LocationData's length, or all when it is null, start at the origin.
	/// </summary>
	public void CreateMarkerPool(MarkerType Type, int Amount, List<Vector3> LocationData = null)
	{
		ClearMarkers(Type);

		for(int i = 0; i < Amount; i ++)
		{
			Vector3 NewPosition = LocationData != null && LocationData.Count > i ? LocationData[i] : Vector3.zero;
			CreateMarker(Type, NewPosition, Vector3.one, Color.white, false, false, false, MarkerStates.Hidden, MarkerSprites.Default, MarkerSprites.DefaultOffScreen);
		}
	}

	public int CreateMarker(MarkerType Type, Vector3 LocationData)
	{
		return CreateMarker(Type, LocationData, Vector3.one, Color.white, false, false, false, MarkerStates.Hidden, MarkerSprites.Default, MarkerSprites.DefaultOffScreen);
	}

	public int CreateMarker(MarkerType Type, Vector3 LocationData, Vector3 Scale, Color Color, bool AlwaysVisible, bool RotateAway)
	{
		return CreateMarker(Type, LocationData, Scale, Color, AlwaysVisible, RotateAway, false, MarkerStates.Hidden, MarkerSprites.Default, MarkerSprites.DefaultOffScreen);
	}

	public int CreateMarker(MarkerType Type, Vector3 LocationData, Vector3 Scale, Color Color, bool AlwaysVisible, bool RotateAway, bool RotateAwayOffScreen, MarkerStates State, MarkerSprites Sprite, MarkerSprites OffScreenSprite)
	{
		var newObj = NGUITools.AddChild(MinimapContainer, IconTemplate);
		Markers[(int)Type].Data.Add(new MarkerData(newObj, LocationData, Scale, Color, AlwaysVisible, RotateAway, RotateAwayOffScreen, State, Sprite, OffScreenSprite));
		// The ID is the list position and stays valid until ClearMarkers for this type.
		return Markers[(int)Type].Data.Count - 1;
	}

	public void SetMarkerSprite(MarkerType Type, int ID, MarkerSprites Sprite)
	{
		Markers[(int)Type].Data[ID].Sprite = Sprite;
	}

	public void SetMarkerOffScreenSprite(MarkerType Type, int ID, MarkerSprites OffScreenSprite)
	{
		Markers[(int)Type].Data[ID].OffScreenSprite = OffScreenSprite;
	}

	public void SetMarkerLocation(MarkerType Type, int ID, Vector3 Location)
	{
		Markers[(int)Type].Data[ID].Location = Location;
	}

	public void SetMarkerScale(MarkerType Type, int ID, Vector3 Scale)
	{
		Markers[(int)Type].Data[ID].Scale = Scale;
	}

	public void SetMarkerColor(MarkerType Type, int ID, Color Color)
	{
		Markers[(int)Type].Data[ID].Color = Color;
	}

	public void SetMarkerRotateAway(MarkerType Type, int ID, bool RotateAway)
	{
		Markers[(int)Type].Data[ID].RotateAway = RotateAway;
	}

	public void SetMarkerRotateAwayOffScreen(MarkerType Type, int ID, bool RotateAwayOffScreen)
	{
		Markers[(int)Type].Data[ID].RotateAwayOffScreen = RotateAwayOffScreen;
	}

	public void SetMarkerAlwaysVisible(MarkerType Type, int ID, bool AlwaysVisible)
	{
		Markers[(int)Type].Data[ID].AlwaysVisible = AlwaysVisible;
	}

	/// <summary>
	/// Hidden and Disabled both deactivate the icon, but Update skips Disabled markers while it may
	/// show Hidden ones again.
	/// </summary>
	public void SetMarkerState(MarkerType Type, MarkerStates State, int ID)
	{
		Markers[(int)Type].Data[ID].State = State;
		switch(State)
		{
			case MarkerStates.Disabled:
			case MarkerStates.Hidden:
				Markers[(int)Type].Data[ID].Obj.SetActive(false);
				break;
			case MarkerStates.Visible:
				Markers[(int)Type].Data[ID].Obj.SetActive(true);
				break;
		}
	}

	void Update ()
	{
		if(!StateManager.shouldThingsTick)
		{
			return;
		}

		Vector3 playerPos = CamEffects.currentCamera.transform.position;

		float xOffset = 0.0f;
		float zOffset = 0.0f;
		// Sine and cosine of the minimap camera's yaw, used to rotate each offset; left at 0 when
		// rotation is off.
		if(MinimapCamera.Instance.DoRotate)
		{
			float angle = MinimapCamera.Instance.SelfCamera.transform.rotation.eulerAngles.y;
			xOffset = Mathf.Sin(angle * Mathf.Deg2Rad);
			zOffset = Mathf.Cos(angle * Mathf.Deg2Rad);
		}

		for(int i = 0; i < Markers.Count; i ++)
		{
			List<MarkerData> markerList = Markers [i].Data;
			for(int j = 0; j < markerList.Count; j ++)
			{
				MarkerData curMarker = markerList[j];
				if(curMarker.State == MarkerStates.Disabled)
					continue;
					
				// Compared squared: with defaults the limit is 28.8 squared, about 829.
				float distance = Vector3.SqrMagnitude(playerPos - curMarker.Location);			
				float mapSize = Mathf.Pow(MinimapSize * ZoomLevel, 2.0f);
				bool isOutOfRange = distance >= mapSize;

				// Markers inside range are shown; AlwaysVisible ones out of range are clamped to the
				// edge and drawn with their off-screen sprite, and the rest out of range are hidden.
				if(!isOutOfRange || curMarker.AlwaysVisible)
				{
					bool didSetOffScreen = curMarker.AlwaysVisible && isOutOfRange;
					// Clamping the squared distance places an out-of-range AlwaysVisible marker
					// exactly at the map edge.
					if(curMarker.AlwaysVisible)
						distance = Mathf.Clamp(distance, 0.0f, mapSize);

					float roundDistance = Mathf.Sqrt(distance);

					SetMarkerState((MarkerType)i, MarkerStates.Visible, j);
					Vector3 newPos = (curMarker.Location - playerPos).normalized;
					// Unit direction times distance over ZoomLevel: 14.4 units away at zoom 0.24
					// lands 60 units out, and the 28.8 edge lands at 120, the MinimapSize.
					newPos.Scale(Vector3.one * roundDistance / ZoomLevel);

					// Rotating
					if(MinimapCamera.Instance.DoRotate)
					{
						Vector3 positionValues = newPos;
						// Rotates the x/z offset by the camera's yaw so markers line up with the
						// turning minimap.
						newPos.x = zOffset * positionValues.x - xOffset * positionValues.z;
						newPos.z = xOffset * positionValues.x + zOffset * positionValues.z;
					}

					// Set Y position to be equal to Z 
					newPos.y = newPos.z;

					// Apply to object
					curMarker.Obj.transform.localPosition = newPos;

					UISprite uiSprite = curMarker.uiSprite;
					// Out-of-range AlwaysVisible markers use OffScreenSprite, all others Sprite.
					string newSpriteName = MarkerSpriteNames[(int)(didSetOffScreen ? curMarker.OffScreenSprite : curMarker.Sprite)];
					if(uiSprite.spriteName != newSpriteName)
						uiSprite.spriteName = newSpriteName;

					// Each channel is compared so the colour is assigned only when it differs.
					if(curMarker.Color.r != uiSprite.color.r || curMarker.Color.g != uiSprite.color.g || curMarker.Color.b != uiSprite.color.b || curMarker.Color.a != uiSprite.color.a)
						uiSprite.color = curMarker.Color;

					Vector3 markerScale = curMarker.Scale;
					if(didSetOffScreen)
						markerScale *= offScreenMarkerScale;
					
					// Change scale
					curMarker.Obj.transform.localScale = markerScale;

					// Rotate
					if((curMarker.RotateAway && !didSetOffScreen) ||
						(curMarker.RotateAwayOffScreen && didSetOffScreen))
					{
						// Points the icon at the container centre, then keeps only a z rotation
						// built from the resulting x angle so it turns within the flat UI.
						curMarker.Obj.transform.LookAt(MinimapContainer.transform.position);
						Vector3 inEuler = curMarker.Obj.transform.localEulerAngles;
						// Brings x below 180 before subtracting 90.
						while(inEuler.x >= 180.0f)
						{
							inEuler.x -= 360.0f;
						}
						
						curMarker.Obj.transform.localEulerAngles = new Vector3(0f, 0f, inEuler.y <= 180.0f ? Mathf.Abs(inEuler.x - 90.0f) : inEuler.x - 90.0f);
					}
				}
				else
				{
					SetMarkerState((MarkerType)i, MarkerStates.Hidden, j);
				}
			}
		}
	}

	public void ZoomOut()
	{
		float zoomFactor = 0.5f;
		// Steps of 0.5 from 0.24 stop at 3.24, the first value not below 3.
		if(ZoomLevel < 3.0f)
			ZoomLevel += zoomFactor;
	}

	public void ZoomIn()
	{
		float zoomFactor = 0.5f;
		// Zoom moves in steps of 0.5 and never goes below its starting 0.24.
		if(ZoomLevel > 0.24f)
			ZoomLevel = Mathf.Max(ZoomLevel - zoomFactor, 0.24f);
	}

}
