using UnityEngine;

// An AI bike is driven the same way as a car.
public class BikeControl : CarControl
{
}
