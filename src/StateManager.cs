using UnityEngine;

public class StateManager : MonoBehaviour
{
	// False while the game is paused.
	public static bool shouldThingsTick = true;
}
