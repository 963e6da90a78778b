// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): what the game's scripts call, with Unity's rules for destroyed objects, active
// hierarchies and component lookup. The engine's side of it is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's object model kept as lists in Engine: each GameObject adds itself to Engine.objects
	/// when built, its components sit in a list searched by type in the order they were added, and
	/// cloning, waking, refreshing and destroying are handed to Engine.
	/// </summary>
	public class Object
	{
		static int count;
		internal int id = ++count;
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static implicit operator bool(Object o) => Alive(o);
		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => id;

		internal Object Copy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++count;
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Engine.Clone(original, position, rotation);

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o) { Engine.destroying.Add(o); }

		public static void DontDestroyOnLoad(Object o) { Engine.Root(o).keep = true; }

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.activeInHierarchy)
				{
					found.AddRange(go.Components<T>());
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool active = true;
		internal bool keep;
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = Attach(new Transform());
			Engine.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			Engine.Refresh(this, was);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		internal T Attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component component = Attach((Component)Activator.CreateInstance(type));
			if (activeInHierarchy)
			{
				Engine.Wake(component);
			}
			return component;
		}

		internal IEnumerable<T> Components<T>()
		{
			foreach (Component c in components.ToArray())
			{
				if (c is T t)
				{
					yield return t;
				}
			}
		}

		public T GetComponent<T>()
		{
			foreach (T t in Components<T>())
			{
				return t;
			}
			return default;
		}

		/// <summary>Self first, then active descendants depth first.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>(Components<T>());
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeInHierarchy)
				{
					found.AddRange(child.gameObject.GetComponentsInChildren<T>());
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindGameObjectWithTag
		/// below, unlike Unity, which throws a UnityException for such a tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();

		public static GameObject FindGameObjectWithTag(string tag) =>
			Engine.objects.Find(go => go.tag == tag && go.activeInHierarchy);
	}

	public class Component : Object
	{
		internal bool awake;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		/// <summary>Self first, then the ancestors.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine, null); }

		/// <summary>Starts the method of that name; StopCoroutine stops it by the same name.</summary>
		public void StartCoroutine(string methodName)
		{
			Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) { Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName); }
	}

	public enum Space { World, Self }

	/// <summary>Position and rotation, local to the parent; there is no scale.</summary>
	public sealed class Transform : Component, IEnumerable
	{
		Vector3 local;
		Quaternion localTurn = Quaternion.identity;
		Transform up;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>True when new and whenever it or an ancestor moves, turns or is re-parented.</summary>
		public bool hasChanged = true;

		public Vector3 localPosition { get => local; set { local = value; Changed(); } }
		public Quaternion localRotation { get => localTurn; set { localTurn = value; Changed(); } }

		public Vector3 position
		{
			get => up == null ? local : up.position + up.rotation * local;
			set => localPosition = up == null ? value : up.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => up == null ? localTurn : up.rotation * localTurn;
			set => localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value;
		}

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get => up;
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParent(value);
				position = worldPosition;
				rotation = worldRotation;
				Engine.Refresh(gameObject, was);
			}
		}

		internal void SetParent(Transform value)
		{
			up?.children.Remove(this);
			up = value;
			up?.children.Add(this);
			Changed();
		}

		void Changed()
		{
			hasChanged = true;
			children.ForEach(child => child.Changed());
		}

		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * Quaternion.Euler(eulers);
			}
			else
			{
				rotation = Quaternion.Euler(eulers) * rotation;
			}
		}

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
