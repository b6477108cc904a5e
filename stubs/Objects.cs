// Stand-in for Unity's scene objects and the engine's frame loop (UnityEngine is the host engine and
// can't be had here): only the members the game calls. The renderer and physics triggers aren't
// rebuilt; whoever plays the engine calls Engine.Tick and OnTriggerEnter/OnTriggerExit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Unlike Unity, which also destroys components, waits until the frame ends and sends
		/// OnDestroy, this stub casts to GameObject, so a component throws, and removes the object
		/// at once with no OnDestroy.
		/// </summary>
		public static void Destroy(Object target)
		{
			GameObject gameObject = (GameObject)target;
			if(gameObject.activeInHierarchy)
				gameObject.SendDisable();
			foreach(Transform child in gameObject.transform.children.ToList())
				Destroy(child.gameObject);
			gameObject.transform.parent = null;
			GameObject.scene.Remove(gameObject);
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public readonly Transform transform;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Attach(new T());
		}

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			// Awake runs here even on an inactive object, and OnEnable is never sent, here or on
			// SetActive(true) or enabled = true; Unity delays Awake until the object is active and
			// follows it with OnEnable.
			if(component is Behaviour)
				((Behaviour)component).Call("Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			if(!value && activeInHierarchy)
				SendDisable();
			activeSelf = value;
		}

		internal void SendDisable()
		{
			foreach(Behaviour behaviour in components.OfType<Behaviour>().Where(b => b.enabled).ToList())
				behaviour.Call("OnDisable");
			foreach(Transform child in transform.children.Where(c => c.gameObject.activeSelf).ToList())
				child.gameObject.SendDisable();
		}

		public static GameObject Find(string name)
		{
			return scene.Find(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public bool CompareTag(string tag)
		{
			return gameObject.tag == tag;
		}

		internal Component Clone()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled && !value && gameObject.activeInHierarchy)
					Call("OnDisable");
				isEnabled = value;
			}
		}

		/// <summary>
		/// Calls a message such as Update by its name, whatever its visibility, as Unity does.
		/// </summary>
		internal void Call(string message)
		{
			for(Type type = GetType(); type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if(method != null)
				{
					method.Invoke(this, null);
					return;
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Keeps the world position and rotation, as Unity's parent does.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			// Unity's parent setter also keeps the world scale by adjusting localScale; this one
			// leaves localScale as it is.
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if(parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null)
					value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			point.Scale(localScale);
			point = localRotation * point + localPosition;
			return parent == null ? point : parent.TransformPoint(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if(parent != null)
				point = parent.InverseTransformPoint(point);
			point = Quaternion.Inverse(localRotation) * (point - localPosition);
			return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			return InverseTransformPoint(position + vector);
		}

		/// <summary>
		/// Turns forward to the point with no roll, y staying up.
		/// </summary>
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			float flat = Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z);
			rotation = Quaternion.Euler(-Mathf.Atan2(direction.y, flat) * Mathf.Rad2Deg, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0f);
		}
	}

	public enum RigidbodyConstraints
	{
		None
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;
	}

	public class Collider : Component
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public class TextMesh : Component
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
			// Unity's DrawLine writes nothing to the console and draws only in the editor's Scene
			// view; this stub prints the two ends.
			Console.WriteLine("line " + start + " to " + end);
		}
	}

	/// <summary>
	/// The engine's part: one scene of every live object, run a frame at a time.
	/// </summary>
	public static class Engine
	{
		public const float Gravity = 9.81f;

		public static void Tick(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			foreach(Behaviour behaviour in Live<Behaviour>().Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach(Behaviour behaviour in Live<Behaviour>())
			{
				if(behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					behaviour.Call("Update");
			}
			// Bodies fall while above the ground plane y = 0, and land on it.
			foreach(Rigidbody body in Live<Rigidbody>())
			{
				if(body.transform.position.y > 0f || body.velocity.y > 0f)
					body.velocity.y -= Gravity * deltaTime;
				Vector3 position = body.transform.position + body.velocity * deltaTime;
				if(position.y < 0f)
				{
					position.y = 0f;
					body.velocity.y = 0f;
				}
				body.transform.position = position;
			}
		}

		public static void Clear()
		{
			GameObject.scene.Clear();
		}

		static List<T> Live<T>() where T : Component
		{
			return GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !(c is Behaviour) || (c as Behaviour).enabled).ToList();
		}
	}
}
