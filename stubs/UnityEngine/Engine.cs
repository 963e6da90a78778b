// Stand-in for the Unity player that hosts the game's scripts: it builds scenes, wakes and
// starts components, runs frames (Start, FixedUpdate and physics, Update, coroutines,
// LateUpdate, visibility, end-of-frame coroutines, destruction, level loading) and clones
// objects. Nothing is rendered. The host (the example program or a test) calls Reset, AddScene,
// Load and Frame, and sets Layers; the scripts never call Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Layer names by number, as the project's settings give them.</summary>
		public static readonly string[] Layers = new string[32];

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroying = new List<Object>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int levelToLoad = -1;
		static int building;
		static int frame;
		static float fixedTime;

		internal class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public IEnumerator body;
			public int frame;
			public float until;
		}

		/// <summary>Forgets every object, scene, setting and timer, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			destroying.Clear();
			routines.Clear();
			scenes.Clear();
			Array.Clear(Layers);
			Physics.Reset();
			levelToLoad = -1;
			frame = 0;
			fixedTime = 0;
			Time.time = 0;
			Time.timeScale = 1;
			Input.acceleration = Vector3.zero;
			Input.tapped = Input.down = false;
			PlayerPrefs.DeleteAll();
			AudioListener.volume = 1;
			Screen.width = 1280;
			Application.loadedLevelName = string.Empty;
		}

		/// <summary>Registers the next level: Application.LoadLevel(i) builds the i-th one added.</summary>
		public static void AddScene(string name, Action build) { scenes.Add((name, build)); }

		/// <summary>Builds a scene; its objects wake once the builder has set their fields.</summary>
		public static void Load(string name, Action build)
		{
			Application.loadedLevelName = name;
			building++;
			build();
			building--;
			objects.FindAll(go => go.transform.parent == null && !go.keep && go.activeInHierarchy).ForEach(Activate);
		}

		/// <summary>Runs one frame of dt unscaled seconds.</summary>
		public static void Frame(float dt)
		{
			frame++;
			Input.down = Input.tapped;
			Input.tapped = false;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Running(false))
			{
				b.started = true;
				Send(b, "Start");
			}

			float deltaTime = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			for (fixedTime += deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-6f; fixedTime -= Time.fixedDeltaTime)
			{
				Call("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = deltaTime;

			Call("Update");
			Resume(false);
			Call("LateUpdate");
			foreach (GameObject go in objects.ToArray())
			{
				go.Components<Renderer>().ForEach(r => r.CheckVisible());
			}
			Resume(true);

			destroying.ToArray().ForEach(DestroyNow);
			destroying.Clear();
			if (levelToLoad >= 0)
			{
				int level = levelToLoad;
				levelToLoad = -1;
				objects.FindAll(go => go.transform.parent == null && !go.keep).ForEach(DestroyNow);
				Load(scenes[level].name, scenes[level].build);
			}
		}

		static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
			{
				action(item);
			}
		}

		/// <summary>Enabled behaviours on active objects, started or not yet, checked again as each is reached.</summary>
		static IEnumerable<MonoBehaviour> Running(bool started)
		{
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (!b.destroyed && b.enabled && b.started == started && b.gameObject.activeInHierarchy)
				{
					yield return b;
				}
			}
		}

		static void Call(string message) { Running(true).ForEach(b => Send(b, message)); }

		internal static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo method))
			{
				method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[(type, name)] = method;
			}
			return method;
		}

		/// <summary>Calls the message on the component if its type has it; a script's exception is not caught.</summary>
		internal static void Send(Component c, string message, object argument = null)
		{
			MethodInfo method = Method(c.GetType(), message);
			if (method != null)
			{
				object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
				method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arguments, null);
			}
		}

		internal static void SendToObject(GameObject go, string message, object argument = null)
		{
			go.Components<Component>().ForEach(c => Send(c, message, argument));
		}

		internal static GameObject Root(Object o)
		{
			Transform t = o is GameObject go ? go.transform : ((Component)o).transform;
			while (t.parent != null)
			{
				t = t.parent;
			}
			return t.gameObject;
		}

		/// <summary>Awake on first activation, then OnEnable; both wait while a scene is built.</summary>
		internal static void Wake(Component c)
		{
			if (building > 0 || c.destroyed)
			{
				return;
			}
			if (!c.awake)
			{
				c.awake = true;
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
			{
				Send(c, "OnEnable");
			}
		}

		/// <summary>Sends OnEnable or OnDisable through the part of the hierarchy whose activity changed.</summary>
		internal static void Refresh(GameObject go, bool wasActive)
		{
			if (go.activeInHierarchy != wasActive)
			{
				if (wasActive)
				{
					Deactivate(go);
				}
				else
				{
					Activate(go);
				}
			}
		}

		static void Activate(GameObject go)
		{
			go.Components<Component>().ForEach(Wake);
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeSelf)
				{
					Activate(child.gameObject);
				}
			}
		}

		/// <summary>OnDisable for what was enabled, and the object's coroutines stop.</summary>
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awake && c is Behaviour b && b.enabled)
				{
					Send(c, "OnDisable");
				}
				routines.RemoveAll(r => r.owner == c);
			}
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed)
			{
				return;
			}
			if (o is GameObject go)
			{
				if (go.activeInHierarchy)
				{
					Deactivate(go);
				}
				go.transform.SetParent(null);
				Forget(go);
			}
			else
			{
				Component c = (Component)o;
				if (c.awake && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
				{
					Send(c, "OnDisable");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				routines.RemoveAll(r => r.owner == c);
			}
		}

		static void Forget(GameObject go)
		{
			foreach (Transform child in go.transform)
			{
				Forget(child.gameObject);
			}
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
			objects.Remove(go);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
		{
			Routine routine = new Routine { owner = owner, name = name, body = body };
			routines.Add(routine);
			Step(routine);
		}

		/// <summary>Runs the routine to its next yield, and notes when that yield lets it go on.</summary>
		static void Step(Routine routine)
		{
			if (!routine.body.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			routine.frame = frame;
			routine.until = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
		}

		/// <summary>
		/// Resumes the routines whose wait is over: in the frame's coroutine phase those that yielded
		/// null or WaitForSeconds in an earlier frame, at the end of the frame those waiting for it.
		/// </summary>
		static void Resume(bool endOfFrame)
		{
			foreach (Routine routine in routines.ToArray())
			{
				bool waitsForEnd = routine.body.Current is WaitForEndOfFrame;
				if (routines.Contains(routine) && waitsForEnd == endOfFrame && (endOfFrame || routine.frame < frame) && Time.time >= routine.until)
				{
					Step(routine);
				}
			}
		}

		/// <summary>
		/// Copies the hierarchy of a GameObject (or of a component's object, returning the matching
		/// component). Fields of the copies that point into the original point at the matching
		/// copies; arrays and lists are copied. The copy keeps activeSelf, has no parent, and wakes
		/// once every field is set.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (Object o in map.Values)
			{
				if (o is Component c && !(c is Transform))
				{
					Remap(c, map);
				}
			}
			building--;
			if (copy.activeInHierarchy)
			{
				Activate(copy);
			}
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component k = (Component)c.Copy();
					k.awake = false;
					if (k is MonoBehaviour m)
					{
						m.started = false;
					}
					map[c] = copy.Attach(k);
				}
			}
			foreach (Transform child in source.transform)
			{
				Transform t = Copy(child.gameObject, map).transform;
				t.SetParent(copy.transform);
				t.localPosition = child.localPosition;
				t.localRotation = child.localRotation;
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(c);
					if (value is Array array)
					{
						Array items = (Array)array.Clone();
						for (int i = 0; i < items.Length; i++)
						{
							items.SetValue(Mapped(items.GetValue(i), map), i);
						}
						field.SetValue(c, items);
					}
					else if (value is IList list && field.FieldType.IsGenericType)
					{
						IList items = (IList)Activator.CreateInstance(field.FieldType);
						foreach (object item in list)
						{
							items.Add(Mapped(item, map));
						}
						field.SetValue(c, items);
					}
					else if (value is Material material)
					{
						field.SetValue(c, new Material { color = material.color });
					}
					else
					{
						field.SetValue(c, Mapped(value, map));
					}
				}
			}
		}

		static object Mapped(object value, Dictionary<Object, Object> map) =>
			value is Object o && map.TryGetValue(o, out Object copy) ? copy : value;
	}
}
