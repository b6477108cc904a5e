using UnityEngine;

public class CarDamage : MonoBehaviour
{
  public float bounceSpeed = 4f;

  // A wrecked car hops up and falls back.
  public void DoBounce ()
  {
    rigidbody.velocity = rigidbody.velocity + Vector3.up * bounceSpeed;
  }
}
