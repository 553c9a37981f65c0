// Each test runs the script on a fresh scene built by the start (example/), through the commands a
// user types. The engine's state is static, so the tests run one after another.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable {
	protected readonly string Dir = Directory.CreateTempSubdirectory().FullName;
	protected string Ini => Path.Combine(Dir, "defaults.ini");

	protected SceneTest() => Program.Load(Dir);

	public void Dispose() => Directory.Delete(Dir, true);

	/// <summary>Runs the action and returns what it printed.</summary>
	protected static string Capture(Action action) {
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	protected static string Do(params string[] commands) => Capture(() => Array.ForEach(commands, c => Program.Run(c)));

	/// <summary>Lets frames pass, a little real time apart, until done holds (5 s at most).</summary>
	protected static string Until(Func<string, bool> done) {
		string output = "";
		for (int i = 0; i < 500 && !done(output); i++) {
			Thread.Sleep(10);
			output += Do("wait 1");
		}
		return output;
	}

	/// <summary>The number of the GUI control whose text holds text.</summary>
	protected static int Control(string text) => GUILayout.last.FindIndex(c => c.Contains(text));

	protected static string Click(string control) => Do("click " + Control(control));

	/// <summary>Sets the text field or slider that follows the label.</summary>
	protected static string Set(string label, object value) =>
		Do(string.Format(CultureInfo.InvariantCulture, "set {0} {1}", Control(label) + 1, value));

	protected static Color[] Colors => Program.Plane.GetComponent<MeshFilter>().sharedMesh.colors;

	/// <summary>The colour of the vertex at world (x, z), both multiples of 5.</summary>
	protected static Color At(int x, int z) => Colors[(z + 50) / 5 * 21 + (x + 50) / 5];

	protected static Transform Find(string name) => GameObject.Find(name).transform;

	/// <summary>Moves the pointer over world (x, z) of the plane, at the start's camera.</summary>
	protected static string Pointer(float x, float z) =>
		string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", 880 + x * 7.2f, 360 + z * 7.2f);

	/// <summary>Drags with the left button held from world (x0, z0) to (x1, z1).</summary>
	protected static string Drag(float x0, float z0, float x1, float z1) {
		var commands = new List<string> { Pointer(x0, z0), "down Mouse0" };
		for (int i = 1; i <= 5; i++) commands.Add(Pointer(x0 + (x1 - x0) * i / 5, z0 + (z1 - z0) * i / 5));
		commands.Add("up Mouse0");
		return Do(commands.ToArray());
	}

	protected static string Ctrl(string key) => Do("down LeftControl", "down " + key, "up " + key, "up LeftControl");
}
