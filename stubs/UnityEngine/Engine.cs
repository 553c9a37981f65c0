// A stand-in for the Unity engine's player loop: the host's side, which the example drives. It
// sends the messages (Awake, Update, LateUpdate, OnGUI, OnDisable), runs coroutines and turns the
// host's key presses into Input and Event state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly List<GameObject> Scene = new List<GameObject>();
		static readonly List<(IEnumerator routine, int frame)> routines = new List<(IEnumerator, int)>();
		static readonly List<Event> events = new List<Event>();

		/// <summary>Empties the scene and the engine's state, for a fresh scene.</summary>
		public static void Reset() {
			Scene.Clear();
			routines.Clear();
			events.Clear();
			Input.held.Clear();
			Input.mousePosition = Vector3.zero;
			Time.time = 0;
			Time.frameCount = 0;
			GUILayout.BeginPass();
			GUILayout.EndPass();
		}

		/// <summary>Awake, once the scene's fields are set, as a scene load does.</summary>
		public static void LoadScene() => Send("Awake");

		public static void Quit() => Send("OnDisable");

		/// <summary>Presses and holds a key or mouse button (Mouse0..Mouse2), or releases it.</summary>
		public static void Key(KeyCode key, bool down) {
			if (down) Input.held.Add(key); else Input.held.Remove(key);
			(down ? Input.down : Input.up).Add(key);
			bool mouse = key >= KeyCode.Mouse0;
			events.Add(new Event {
				type = mouse ? (down ? EventType.MouseDown : EventType.MouseUp) : (down ? EventType.KeyDown : EventType.KeyUp),
				button = mouse ? key - KeyCode.Mouse0 : 0,
				keyCode = key
			});
		}

		/// <summary>Turns the wheel; positive notches are away from the user.</summary>
		public static void Scroll(int notches) {
			Input.scrollWheel += notches * .1f;
			events.Add(new Event { type = EventType.ScrollWheel, delta = new Vector2(0, -3 * notches) });
		}

		public static void Frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Send("Update");
			Resume(r => r.frame < Time.frameCount && !(r.routine.Current is WaitForEndOfFrame) && !(r.routine.Current is WWW w && !w.isDone));
			Send("LateUpdate");
			events.Add(new Event { type = EventType.Layout });
			events.Add(new Event { type = EventType.Repaint });
			foreach (var e in events) {
				Event.current = e;
				GUILayout.BeginPass();
				Send("OnGUI");
				GUILayout.EndPass();
			}
			Resume(r => r.routine.Current is WaitForEndOfFrame);
			events.Clear();
			Input.down.Clear();
			Input.up.Clear();
			Input.scrollWheel = 0;
		}

		internal static void StartCoroutine(IEnumerator routine) => Step(routine);

		// Runs a coroutine to its next yield; an exception is printed and the loop goes on.
		static void Step(IEnumerator routine) {
			try {
				if (routine.MoveNext()) routines.Add((routine, Time.frameCount));
			} catch (Exception e) {
				Print(e);
			}
		}

		static void Resume(Func<(IEnumerator routine, int frame), bool> due) {
			foreach (var r in routines.Where(due).ToList()) {
				routines.Remove(r);
				Step(r.routine);
			}
		}

		static void Send(string message) {
			var behaviours = Scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (var b in behaviours) {
				try {
					b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
				} catch (TargetInvocationException e) {
					Print(e.InnerException);
				}
			}
		}

		static void Print(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
	}
}
