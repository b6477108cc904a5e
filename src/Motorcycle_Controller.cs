/*
 * Each Awake stores its instance in playerCar, replacing any earlier one.
 */
using UnityEngine;

public class Motorcycle_Controller : MonoBehaviour
{
  public static Motorcycle_Controller playerCar;

  void Awake ()
  {
    playerCar = this;
  }
}
