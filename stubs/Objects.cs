// Stand-in for the game engine's object model (namespace UnityEngine): objects, game objects,
// components, scripts and transforms. Plain: the frame loop that runs the scripts is in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Object
	{
		public string name { get; set; }

		/// <summary>
		/// Only null is false here, while in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object o) => !(o is null);

		/// <summary>Destroys a game object with its children at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			// Objects other than game objects are ignored in this stub; Unity's Destroy also
			// removes components.
			if (obj is GameObject g)
			{
				Engine.destroying.Add(g);
			}
		}

		/// <summary>Clones a game object with its children and components into the scene.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = ((GameObject)original).Clone(null);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.SetActive(((GameObject)original).activeSelf);
			return clone;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		internal bool destroyed;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Shows or hides the object; its scripts that come alive or leave get OnEnable or OnDisable.</summary>
		public void SetActive(bool value)
		{
			if (value == activeSelf)
			{
				return;
			}
			if (!value)
			{
				Notify("OnDisable");
			}
			activeSelf = value;
			if (value)
			{
				Notify("OnEnable");
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			// Only OnEnable is called; Unity also calls Awake, which nothing in this stub ever
			// calls.
			if (component is MonoBehaviour script && activeInHierarchy)
			{
				script.Call("OnEnable");
			}
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public void SendMessage(string methodName, object value = null)
		{
			if (!Send(methodName, value))
			{
				Console.WriteLine($"{name} has no receiver for {methodName}");
			}
		}

		/// <summary>
		/// Matches the whole name only, while Unity's Find also accepts a path with '/'.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

		/// <summary>Calls the named method on each script of this object; false when none has it.</summary>
		internal bool Send(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
			{
				received |= script.Call(methodName, value);
			}
			return received;
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		void Notify(string methodName)
		{
			foreach (MonoBehaviour script in transform.GetComponentsInChildren<MonoBehaviour>())
			{
				script.Call(methodName);
			}
		}

		/// <summary>A copy of this object under the given parent; a copy without a parent starts hidden.</summary>
		internal GameObject Clone(Transform parent)
		{
			GameObject clone = new GameObject(name) { tag = tag, layer = layer, activeSelf = parent != null && activeSelf };
			clone.transform.parent = parent;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			foreach (Component component in components.Skip(1))
			{
				clone.Attach(component.Copy());
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone(clone.transform);
			}
			return clone;
		}

		/// <summary>Takes the object and its children out of the scene; live scripts get OnDisable.</summary>
		internal void Remove()
		{
			if (destroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				Notify("OnDisable");
			}
			transform.parent?.children.Remove(transform);
			Drop();
		}

		void Drop()
		{
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (Transform child in transform.children)
			{
				child.gameObject.Drop();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		/// <summary>Components of this object and its children, active objects only.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			if (gameObject.activeInHierarchy)
			{
				found.AddRange(gameObject.components.OfType<T>());
				foreach (Transform child in transform.children)
				{
					found.AddRange(child.GetComponentsInChildren<T>());
				}
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

		internal Component Copy() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool started;
		readonly List<(string method, float due, float rate)> invokes = new List<(string, float, float)>();

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			invokes.Add((methodName, Time.time + time, repeatRate));

		public bool IsInvoking(string methodName) => invokes.Any(i => i.method == methodName);

		internal void RunInvokes()
		{
			foreach (var invoke in invokes.Where(i => i.due <= Time.time + 0.001f).ToList())
			{
				invokes.Remove(invoke);
				if (invoke.rate > 0)
				{
					invokes.Add((invoke.method, invoke.due + invoke.rate, invoke.rate));
				}
				Call(invoke.method);
			}
		}

		/// <summary>Calls a message method, private ones too, by name; false when this script has none.</summary>
		internal bool Call(string methodName, object value = null)
		{
			var key = (GetType(), methodName);
			if (!methods.TryGetValue(key, out MethodInfo method))
			{
				method = methods[key] = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			if (method == null)
			{
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			Type wanted = parameters.Length > 0 ? parameters[0].ParameterType : null;
			method.Invoke(this, wanted == null ? null : new[] { wanted.IsInstanceOfType(value) ? value : Convert.ChangeType(value, wanted) });
			return true;
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		public readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root => parent == null ? this : parent.root;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		/// <summary>
		/// Looks at direct children by exact name only; Unity's lookup also follows paths.
		/// </summary>
		public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.World ? translation : rotation * translation;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) =>
			rotation = relativeTo == Space.World ? Quaternion.Euler(eulers) * rotation : rotation * Quaternion.Euler(eulers);

		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
	}
}
