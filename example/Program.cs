// The start: does the engine's part of loading VertexPaintRealTime and no more. It builds the objects
// of the script's scene, assigns the script's public fields as the inspector would, sets Awake going
// and runs frames from commands typed on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
	/// <summary>
	/// Set by Load to the painted plane; Show and the tests read its mesh colours through it.
	/// </summary>
	public static GameObject Plane;

	public static void Main(string[] args) {
		// With no argument the data folder is the program's own folder, its trailing slash
		// trimmed.
		Load(args.Length > 0 ? args[0] : AppContext.BaseDirectory.TrimEnd('/'));
		string line;
		// Reading stops at the end of input or when Run returns false for "quit"; either way Quit
		// then sends OnDisable.
		while ((line = Console.ReadLine()) != null && Run(line)) { }
		Engine.Quit();
	}

	/// <summary>Builds a fresh scene with its data folder at dataPath lets Awake run, and runs the first frame.</summary>
	public static void Load(string dataPath) {
		// Reset comes first because each GameObject constructor below adds itself to Engine.Scene;
		// a second Load would otherwise keep the old scene's objects beside the new ones.
		Engine.Reset();
		Application.dataPath = dataPath;
		var flowShader = new Shader("flowShader");
		var vertexColorShader = new Shader("vertexColorShader");

		Camera mainCamera = NewCamera("Main Camera");
		mainCamera.gameObject.tag = "MainCamera";
		Camera rtCam = NewCamera("rtCam");
		rtCam.enabled = false;

		// The target plane: 10x10 units, 21x21 vertices, scaled by 10 to span -50..50.
		var vertices = new Vector3[21 * 21];
		var normals = new Vector3[vertices.Length];
		var triangles = new List<int>();
		for (int z = 0; z < 21; z++)
			for (int x = 0; x < 21; x++) {
				// Column x and row z map to local -5..5 in steps of .5: x = 0 gives -5 and x = 20
				// gives 5, so with the scale of 10 below, vertex (10, 10), index 220, sits at
				// world (0, 0, 0).
				vertices[z * 21 + x] = new Vector3(x * .5f - 5, 0, z * .5f - 5);
				normals[z * 21 + x] = new Vector3(0, 1, 0);
				int i = z * 21 + x;
				// Each of the 20x20 cells adds two triangles from its four corners, 800 triangles
				// in all; the last row and column start no cell of their own.
				if (x < 20 && z < 20) triangles.AddRange(new[] { i, i + 21, i + 1, i + 1, i + 21, i + 22 });
			}
		var mesh = new Mesh { vertices = vertices, normals = normals, triangles = triangles.ToArray() };
		Plane = Shown("Plane", flowShader).gameObject;
		Plane.AddComponent<MeshFilter>().mesh = mesh;
		Plane.AddComponent<MeshCollider>().sharedMesh = mesh;
		Plane.transform.localScale = Vector3.one * 10;

		Transform pinchArrows = new GameObject("ArrowsPinchInflate").transform;
		for (int i = 0; i < 4; i++) new GameObject("Arrow").transform.parent = pinchArrows;

		var script = new GameObject("VertexPaint").AddComponent<VertexPaintRealTime>();
		script.flowShader = flowShader;
		script.vertexColorShader = vertexColorShader;
		script.targetObject = Plane.transform;
		// A null shader makes Show print "-" as the shader name of these objects.
		script.cursor = Shown("Cursor", null);
		script.cursorStrength = Shown("CursorStrength", null);
		script.rtCam = rtCam;
		script.vertexColorMat = new Material(vertexColorShader);
		script.mat = new Material(new Shader("flowLineShader"));
		script.overlayObject = Shown("Overlay", null);
		script.arrowsPinchInflate = pinchArrows;
		script.arrowsVortexCW = new GameObject("ArrowsVortexCW").transform;
		script.arrowsVortexCCW = new GameObject("ArrowsVortexCCW").transform;
		// Awake runs only after every field above is assigned, so it sees them all; the frame
		// after it gives the GUI a first pass for the "gui" command.
		Engine.LoadScene();
		Engine.Frame();
	}

	static Camera NewCamera(string name) {
		var camera = new GameObject(name).AddComponent<Camera>();
		// As ViewportToWorldPoint maps it, a camera at height 100 looking down with size 50 spans
		// z from -50 to 50, the plane's full depth.
		camera.orthographicSize = 50;
		camera.transform.position = new Vector3(0, 100, 0);
		return camera;
	}

	static Transform Shown(string name, Shader shader) {
		var g = new GameObject(name);
		g.AddComponent<Renderer>().sharedMaterial = new Material(shader);
		return g.transform;
	}

	/// <summary>Carries out one command; false when the program is to end.</summary>
	public static bool Run(string line) {
		// At most three words, so the value of "set" keeps its spaces: "set 4 a b" gives "set",
		// "4" and "a b".
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		int frames = 1;
		switch (words[0]) {
			case "quit": return false;
			case "gui":
				// The printed index is the one that "click" and "set" take.
				for (int i = 0; i < GUILayout.last.Count; i++)
					Console.WriteLine(i + " " + GUILayout.last[i].Replace("\n", "\\n").Replace("\t", " "));
				return true;
			case "show": Show(); return true;
			// Screen pixels, parsed with the invariant culture so "1.5" reads the same under any
			// locale.
			case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
			case "down":
			// The word after "down" or "up" is a KeyCode name such as LeftShift or Mouse0.
			case "up": Engine.Key(Enum.Parse<KeyCode>(words[1]), words[0] == "down"); break;
			case "scroll": Engine.Scroll(int.Parse(words[1])); break;
			case "click": GUILayout.Click(int.Parse(words[1])); break;
			case "set": GUILayout.Set(int.Parse(words[1]), words.Length > 2 ? words[2] : ""); break;
			// Input commands fall through to one frame and "wait n" to n frames; "gui", "show" and
			// unknown commands run none.
			case "wait": frames = int.Parse(words[1]); break;
			default: Console.WriteLine("unknown command: " + line); return true;
		}
		for (int i = 0; i < frames; i++) Engine.Frame();
		return true;
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>Prints the scene as the screen would show it.</summary>
	static void Show() {
		Camera cam = Camera.main;
		Console.WriteLine(FormattableString.Invariant($"camera {cam.transform.position} size {cam.orthographicSize:F1}"));
		foreach (var g in Engine.Scene) {
			string s = g.name + " " + g.transform.position + " scale " + g.transform.localScale;
			var r = g.GetComponent<Renderer>();
			if (r != null) {
				Material m = r.sharedMaterial;
				s += " renderer " + (r.enabled ? "on " : "off ") + (m.shader?.name ?? "-")
					+ (m.mainTexture != null ? " texture " + m.mainTexture.width + "x" + m.mainTexture.height : "")
					+ " color " + m.color + string.Concat(m.floats.Select(p => FormattableString.Invariant($" {p.Key}={p.Value:0.##}")));
			}
			Console.WriteLine(s);
		}
		// Rows go from z = 20 down to 0 so that +z is up, as on screen; a channel value of .5
		// prints as 50, right-aligned in four characters.
		Color[] colors = Plane.GetComponent<MeshFilter>().sharedMesh.colors;
		foreach (char channel in "RG") {
			Console.WriteLine(channel);
			for (int z = 20; z >= 0; z--)
				Console.WriteLine(string.Concat(Enumerable.Range(0, 21).Select(x =>
					((int)Math.Round((channel == 'R' ? colors[z * 21 + x].r : colors[z * 21 + x].g) * 100)).ToString().PadLeft(4))));
		}
	}
}
