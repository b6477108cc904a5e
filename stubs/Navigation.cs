// Stand-in for Unity's navigation (UnityEngine is the host engine and can't be had here): the nav
// mesh is the flat ground plane y = 0, and every path on it is a straight line.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
			return Mathf.Abs(sourcePosition.y) <= maxDistance;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { new Vector3(sourcePosition.x, 0f, sourcePosition.z), targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public bool autoRepath = true;
		public bool updatePosition = true;
		public Vector3 destination = Vector3.zero;
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		// A straight path has no corner before its end, so the agent steers at the destination.
		public Vector3 steeringTarget { get { return destination; } }

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}
	}
}
