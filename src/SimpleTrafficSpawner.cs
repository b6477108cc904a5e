using UnityEngine;
using System.Collections.Generic;

public class SimpleTrafficSpawner : MonoBehaviour
{
  public static SimpleTrafficSpawner Instance;

  // Each route's children are its waypoints, in order.
  public List<Transform> routes = new List<Transform>();

  void Awake ()
  {
    Instance = this;
  }

  /// <summary>
  /// AIHandler counts its waypoint up without end, so past the last one this wraps to the first.
  /// </summary>
  public static Vector3 posForWaypoint (int group, int waypoint)
  {
    Transform route = Instance.routes[group];
    return route.GetChild(waypoint % route.childCount).position;
  }
}
