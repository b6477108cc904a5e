/*
 * Plans a path from this object's position to a destination on SetDestination and, while DrawLines
 * is set, draws its legs each frame.
 */
using UnityEngine;

public class AIGPSHandler : MonoBehaviour
{
  public bool DrawLines = false;
  NavMeshPath path = new NavMeshPath();

  public void SetDestination (Vector3 destination)
  {
    NavMesh.CalculatePath(transform.position, destination, NavMesh.AllAreas, path);
  }

  void Update ()
  {
    if (!DrawLines) {
      return;
    }

    // Starting at 1 joins each corner to the one before, so a path with fewer than two corners
    // draws nothing.
    for (int i = 1; i < path.corners.Length; i++) {
      Debug.DrawLine(path.corners[i - 1], path.corners[i]);
    }
  }
}
