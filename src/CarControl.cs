using UnityEngine;

public class CarControl : MonoBehaviour
{
  // A fraction of a full turn, -0.5..0.5, positive to the right.
  public float WantedAngle = 0f;
  // Negative backs up.
  public float WantedSpeed = 0f;
  public float WantedBrake = 0f;
  public float WantedHandbrake = 0f;
  // The share of the wanted angle turned each second.
  public float steering = 3f;

  void Update ()
  {
    transform.rotation = transform.rotation * Quaternion.Euler(0f, WantedAngle * 360f * steering * Time.deltaTime, 0f);

    Vector3 velocity = transform.forward * (WantedSpeed * (1f - Mathf.Clamp01(WantedBrake + WantedHandbrake)));
    velocity.y = rigidbody.velocity.y;
    rigidbody.velocity = velocity;
  }

  public bool isOnRoad ()
  {
    NavMeshHit hit;
    return NavMesh.SamplePosition(transform.position, out hit, 1f, NavMesh.AllAreas);
  }
}
