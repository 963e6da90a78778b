// Stand-in for the rest of UnityEngine that the scripts call: sound and rendering kept as plain
// state (nothing is played or drawn; a Play writes a log line), time, input, screen, saved
// preferences, levels, logging, coroutine yields and the editor's menu attribute.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A named blank placeholder for a sound.</summary>
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake = true;

		public bool isPlaying { get; private set; }

		void OnEnable()
		{
			if (playOnAwake && clip != null)
			{
				Play();
			}
		}

		public void Play()
		{
			isPlaying = true;
			Debug.Log("Play " + (clip != null ? clip.name : "nothing"));
		}

		public void PlayOneShot(AudioClip clip) { Debug.Log("PlayOneShot " + clip.name); }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	/// <summary>A marker: no particles are made.</summary>
	public class ParticleSystem : Component
	{
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Behaviour
	{
		Material own;
		bool wasVisible;

		public Material material => own ?? (own = new Material());

		/// <summary>While enabled and active, and neither behind the main camera nor more than 200 units ahead of it.</summary>
		public bool isVisible
		{
			get
			{
				GameObject view = GameObject.FindGameObjectWithTag("MainCamera");
				float ahead = view == null ? -1 : transform.position.z - view.transform.position.z;
				return enabled && gameObject.activeInHierarchy && ahead >= 0 && ahead <= 200;
			}
		}

		internal void CheckVisible()
		{
			bool visible = isVisible;
			if (visible && !wasVisible)
			{
				Engine.SendToObject(gameObject, "OnBecameVisible");
			}
			wasVisible = visible;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime => 0.02f;
		public static float timeScale = 1;
	}

	public static class Input
	{
		internal static bool tapped, down;

		/// <summary>Set by the host: the device's tilt.</summary>
		public static Vector3 acceleration { get; set; }

		/// <summary>Host: mouse button 0 goes down in the next frame, for that frame.</summary>
		public static void Tap() { tapped = true; }

		public static bool GetMouseButtonDown(int button) => button == 0 && down;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int sleepTimeout;
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static float GetFloat(string key) => values.TryGetValue(key, out object v) && v is float f ? f : 0;
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void Save() { }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;

		/// <summary>At the end of the frame, every object not kept by DontDestroyOnLoad goes and the level is built.</summary>
		public static void LoadLevel(int index) { Engine.levelToLoad = index; }

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Waits in scaled time.</summary>
	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
}
