// Drives the program as the example does: a fresh start, then its commands; Debug lines are kept.
// Tests may then move an object or set a field to make their case happen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	static StringWriter log;

	public static RoadController Road => RoadController.Instance;
	public static VehicleController Car => VehicleController.Instance;
	public static MenuController Menu => Object.FindObjectsOfType<MenuController>()[0];

	/// <summary>A fresh player up to the game level's first Update; setup runs before it, a tap starts the run.</summary>
	public static void Start(bool tap = true, Action setup = null)
	{
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		Console.SetOut(log = new StringWriter());
		setup?.Invoke();
		Program.Start();
		if (tap)
		{
			Do("tap");
		}
	}

	public static void Do(params string[] lines) { Array.ForEach(lines, Program.Do); }

	public static void Wait(float seconds) { Program.Do("wait " + seconds.ToString(CultureInfo.InvariantCulture)); }

	public static void Frame() { Engine.Frame(Program.FrameTime); }

	/// <summary>The Debug lines since the last call.</summary>
	public static string Log()
	{
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}

	public static int Count(string text, string line) => text.Split('\n').Count(l => l.Trim() == line);

	public static Transform[] Roads => Road._ActiveRoadsParent.transform.Cast<Transform>().OrderBy(t => t.position.z).ToArray();

	public static PickupController Pickup(PickupType type) => Object.FindObjectsOfType<PickupController>().First(p => p._PickupType == type);

	/// <summary>Sends a car of the pool (else one of the traffic) into the lane at z, as the road's spawn does.</summary>
	public static AIController Place(int lane, float z)
	{
		Transform car = Road._InActiveAIsParent.transform.Cast<Transform>().Where(t => !t.gameObject.activeSelf)
			.Concat(Road._ActiveAIsParent.transform.Cast<Transform>()).First();
		car.gameObject.SetActive(false);
		AIController ai = car.GetComponent<AIController>();
		ai._LaneIndex = lane;
		car.position = new Vector3(Road._LanePositions[lane], 0, z);
		car.rotation = Quaternion.Euler(0, lane < 3 ? 180 : 0, 0);
		car.gameObject.SetActive(true);
		return ai;
	}

	/// <summary>An oncoming car head-on into the player.</summary>
	public static AIController Crash()
	{
		AIController ai = Place(2, Car.transform.position.z + 8);
		ai.transform.position = new Vector3(Car.transform.position.x, 0, ai.transform.position.z);
		Wait(0.3f);
		return ai;
	}
}
