// The start: the player's part around the game's scripts. It builds the first scene, runs frames
// of 1/60 s until the game level has had its first Update, then takes one command a line from
// standard input and shows the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public const float FrameTime = 1 / 60f;

	public static void Main()
	{
		Start();
		Show();
		for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
		{
			Console.WriteLine("> " + line);
			Do(line);
			Show();
		}
	}

	/// <summary>Settings, the first scene, and frames until level 1 has had its first Update.</summary>
	public static void Start()
	{
		Scenes.Settings();
		Engine.Load("First", Scenes.First);
		while (Application.loadedLevelName != "Game")
		{
			Engine.Frame(FrameTime);
		}
		Engine.Frame(FrameTime);
	}

	/// <summary>click NAME, tap and tilt X deliver their input and run a frame; wait SECONDS runs that many seconds of frames.</summary>
	public static void Do(string line)
	{
		string[] words = line.Trim().Split(' ', 2);
		string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "click":
				Click(argument);
				break;
			case "tap":
				Input.Tap();
				break;
			case "tilt":
				Input.acceleration = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), 0, 0);
				break;
			case "wait":
				for (int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime); frames > 1; frames--)
				{
					Engine.Frame(FrameTime);
				}
				break;
			default:
				Console.WriteLine("commands: click NAME, tap, tilt X, wait SECONDS");
				return;
		}
		string level = Application.loadedLevelName;
		Engine.Frame(FrameTime);
		// A level loaded at the end of that frame shows once it has had its first frame.
		if (Application.loadedLevelName != level)
		{
			Engine.Frame(FrameTime);
		}
	}

	/// <summary>What an NGUI button does: calls the public method of that name on every active component that has it.</summary>
	static void Click(string name)
	{
		int called = 0;
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
		{
			MethodInfo method = b.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
			if (method != null)
			{
				method.Invoke(b, null);
				called++;
			}
		}
		if (called == 0)
		{
			Console.WriteLine("nothing active has " + name);
		}
	}

	/// <summary>The loaded level, the active panels, the car's place (and a chase car's), and every active label, sprite, slider and HUD text entry.</summary>
	static void Show()
	{
		Console.WriteLine("level: " + Application.loadedLevelName);
		Console.WriteLine("panels: " + string.Join(", ", Array.ConvertAll(
			Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name.EndsWith("Panel")), t => t.name)));
		if (RoadController.Instance && VehicleController.Instance)
		{
			Transform[] roads = RoadController.Instance._ActiveRoadsParent.transform.Cast<Transform>().ToArray();
			Vector3 car = VehicleController.Instance.transform.position;
			PoliceChaseController chase = Object.FindObjectsOfType<PoliceChaseController>().FirstOrDefault();
			string chaseCar = chase ? FormattableString.Invariant($", chase car at z {chase.transform.position.z:0}") : string.Empty;
			Console.WriteLine(FormattableString.Invariant(
				$"road: car at x {car.x:0.0} z {car.z:0}, pieces from z {roads.Min(t => t.position.z):0} to {roads.Max(t => t.position.z):0}, {Object.FindObjectsOfType<AIController>().Length} cars in traffic{chaseCar}"));
		}
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
		{
			if (label.enabled)
			{
				Console.WriteLine(label.name + ": " + label.text.Replace("\n", "\\n"));
			}
		}
		foreach (UISprite sprite in Object.FindObjectsOfType<UISprite>())
		{
			Console.WriteLine(sprite.name + ": " + sprite.spriteName);
		}
		foreach (UISlider slider in Object.FindObjectsOfType<UISlider>())
		{
			Console.WriteLine(slider.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
		}
		foreach (HUDText hud in Object.FindObjectsOfType<HUDText>())
		{
			hud.entries.ForEach(entry => Console.WriteLine("HUD text: " + entry.text));
		}
	}
}
