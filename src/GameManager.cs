using UnityEngine;

public class GameManager : MonoBehaviour
{
	// Set once a level is chosen; the minimap wakes only after that.
	public static bool levelWasSelected = false;
}
