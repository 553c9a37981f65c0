// A stand-in for the Unity engine: input, the immediate-mode GUI (which draws nothing but keeps the
// list of its controls), GL (which draws nothing), and the application, screen, time and web services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public enum KeyCode {
		None, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
	}

	/// <summary>Fed by the engine loop, which holds the keys that the host presses.</summary>
	public static class Input {
		public static Vector3 mousePosition;
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static float scrollWheel;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>
		/// Any axis name other than the scroll wheel gives 0 in this stub, unlike Unity, which
		/// throws an ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0;
	}

	public enum EventType { MouseDown, MouseUp, KeyDown, KeyUp, ScrollWheel, Layout, Repaint }

	public class Event {
		public static Event current;
		public EventType type;
		public int button;
		public KeyCode keyCode;
		public Vector2 delta;
		public float pressure;
		/// <summary>
		/// These modifier flags read the keys held at the moment of the call in this stub, while
		/// Unity stores the modifiers on each event when it is made.
		/// </summary>
		public bool shift => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		public bool control => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		public bool alt => Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
		public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp;
	}

	public class GUILayoutOption { }

	/// <summary>
	/// Numbers the controls of each OnGUI pass in call order and keeps the last pass's list. A control
	/// that the host clicks or sets answers so in the next pass; otherwise each returns what it was handed.
	/// </summary>
	public static class GUILayout {
		public static List<string> last = new List<string>();
		static List<string> controls = new List<string>();
		static readonly Dictionary<int, string> given = new Dictionary<int, string>();

		public static void Click(int control) => given[control] = null;
		public static void Set(int control, string value) => given[control] = value;

		internal static void BeginPass() => controls = new List<string>();
		internal static void EndPass() {
			last = controls;
			given.Clear();
		}

		static bool Take(out string value) => given.TryGetValue(controls.Count, out value);

		public static void Label(string text, params GUILayoutOption[] options) => controls.Add("Label " + text);
		public static void Box(string text, params GUILayoutOption[] options) => controls.Add("Box " + text);

		public static bool Button(string text, params GUILayoutOption[] options) {
			bool clicked = Take(out _);
			controls.Add("Button " + text);
			return clicked;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) {
			if (Take(out _)) value = !value;
			controls.Add("Toggle " + (value ? "[x] " : "[ ] ") + text);
			return value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
			if (Take(out var s) && s != null) value = Mathf.Clamp(float.Parse(s, CultureInfo.InvariantCulture), leftValue, rightValue);
			controls.Add("Slider " + value.ToString(CultureInfo.InvariantCulture));
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options) {
			if (Take(out var s) && s != null) text = s;
			controls.Add("TextField " + text);
			return text;
		}

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
	}

	public static class GL {
		public const int LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}

	public static class Application {
		public static string dataPath;
		// Stands for the browser and the file manager.
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Screen {
		/// <summary>
		/// These sizes are fixed and writable in this stub, while Unity reports the real window
		/// size through read-only properties.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// The frame time is a fixed 1/60 s here, while Unity measures the real time each frame
		/// took.
		/// </summary>
		public static float deltaTime => 1f / 60;
		public static float fixedDeltaTime => .02f;
		public static int frameCount { get; internal set; }
	}

	/// <summary>A real HTTP GET; the standard proxy setting applies. text is empty when it failed.</summary>
	public class WWW {
		readonly Task<string> request;
		public WWW(string url) { request = new HttpClient().GetStringAsync(url); }
		public bool isDone => request.IsCompleted;
		public string text => request.IsCompletedSuccessfully ? request.Result : "";
	}

	public sealed class WaitForEndOfFrame { }
}
