// Drives the program as the example does: a fresh start, then its commands; Debug lines are kept.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	static StringWriter log;

	public static RoadController Road => RoadController.Instance;
	public static VehicleController Car => VehicleController.Instance;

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

	/// <summary>The Debug lines since the last call.</summary>
	public static string Log()
	{
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}
}
