// Test helpers: each test runs a new game in a folder of its own, driven as the example drives it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string Folder = Directory.CreateTempSubdirectory("race").FullName;

	protected GameTest() => Program.Start(Folder);

	/// <summary>Ends the game; the scripts must have logged no error or exception.</summary>
	public void Dispose()
	{
		var errors = string.Join("\n", Engine.Errors);
		Engine.Reset();
		Directory.Delete(Folder, true);
		Assert.Equal("", errors);
	}

	protected static void Run(params string[] commands) { foreach (var c in commands) Program.Run(c); }
	protected static void Frames(int count) => Engine.Frames(count);
	protected static GameObject Obj(string name) => Engine.FindAny(name);
	protected static T Get<T>(string name) where T : Component => Obj(name).GetComponent<T>();
	protected static bool Active(string name) => Obj(name).activeInHierarchy;
	protected static string Label(string name) => Get<UILabel>(name).text;
	protected static UICore Core => UICore.UICoreScript;
	protected static PatchPoint Track => PatchPoint.StartPoint;
	protected static Transform Player => CarManager.PlayerCar;
	protected string Progress => File.ReadAllText(Path.Combine(Folder, "progress.xml"));

	/// <summary>Skips the intro with a key; the UI starts two frames later.</summary>
	protected static void ToMenu() => Run("key Space", "frames 2");

	/// <summary>From the menu through a race button to the end of the countdown.</summary>
	protected static void ToRace(string button = "Championship1")
	{
		ToMenu();
		Run(button.StartsWith("Single") ? "send OpenSingleRace" : "send OpenChampionship", "frames 2", "click " + button, "frames 205");
	}

	/// <summary>Puts a car at rest where physics would take it, facing along the track, for some frames.</summary>
	protected static void Place(Transform car, float x, float z, float yaw = 90, int frames = 1)
	{
		car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		car.position = new Vector3(x, 0.5f, z);
		car.rotation = Quaternion.Euler(0, yaw, 0);
		Frames(frames);
	}

	/// <summary>Puts a car just before waypoint i, facing along the track.</summary>
	protected static void At(Transform car, int i, int frames = 1)
	{
		float yaw = 90 - 36 * i;
		var p = Obj(i == 0 ? "Start" : "Point" + i).transform.position - Quaternion.Euler(0, yaw, 0) * Vector3.forward;
		Place(car, p.x, p.z, yaw, frames);
	}
}
