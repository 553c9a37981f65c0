// A stand-in for the Unity engine: the scene's objects, meshes, materials, cameras and raycasts.
// There is no rotation, and nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;

		// Copies a GameObject with its components; the copies share its mesh and material.
		public static Object Instantiate(Object original) {
			// Only a GameObject can be passed here, anything else fails the cast, and its children
			// are not copied; Unity's Instantiate takes any Object and copies the whole hierarchy.
			var source = (GameObject)original;
			var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
			copy.components.Clear();
			foreach (var c in source.components) {
				var k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				copy.components.Add(k);
			}
			return copy;
		}

		// Takes a GameObject, and its children, out of the scene and its parent.
		public static void Destroy(Object obj) {
			// Removal happens at once and a Component passed alone is left as it is; Unity
			// destroys at the end of the frame and removes a Component given to it.
			if (obj is not GameObject g) return;
			foreach (Transform child in g.transform) Destroy(child.gameObject);
			g.transform.parent = null;
			Engine.Scene.Remove(g);
		}

		public static void DestroyImmediate(Object obj) => Destroy(obj);
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name = "New Game Object") {
			this.name = name;
			AddComponent<Transform>();
			Engine.Scene.Add(this);
		}

		public Transform transform => GetComponent<Transform>();

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public static GameObject Find(string name) => Engine.Scene.Find(g => g.name == name);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => GetComponent<Renderer>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Transform : Component, IEnumerable {
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		public Transform parent;

		/// <summary>
		/// The parent is ignored: position serves as the world position and only this object's
		/// scale applies, unlike Unity, which composes the parents' transforms.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) => position + new Vector3(localScale.x * p.x, localScale.y * p.y, localScale.z * p.z);
		public Vector3 TransformDirection(Vector3 direction) => direction;

		// A list taken now, so that children can be destroyed while it is walked.
		public IEnumerator GetEnumerator() =>
			Engine.Scene.Where(g => g.transform.parent == this).Select(g => g.transform).ToList().GetEnumerator();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
	}

	public class Mesh : Object {
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Color[] c = new Color[0];
		int[] t = new int[0];
		// Each getter returns a fresh copy, as the engine's do.
		public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
		public Color[] colors { get => (Color[])c.Clone(); set => c = (Color[])value.Clone(); }
		public int[] triangles { get => (int[])t.Clone(); set => t = (int[])value.Clone(); }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
		/// <summary>
		/// mesh and sharedMesh give the same object here; Unity's mesh getter makes this filter its
		/// own copy of a shared mesh.
		/// </summary>
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
	}

	public class MeshCollider : Component {
		public Mesh sharedMesh;
	}

	public class Shader : Object {
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object {
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public readonly Dictionary<string, Vector3> vectors = new Dictionary<string, Vector3>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader; mainTexture = source.mainTexture; color = source.color;
			floats = new Dictionary<string, float>(source.floats); vectors = new Dictionary<string, Vector3>(source.vectors);
		}
		public float GetFloat(string property) => floats.TryGetValue(property, out var f) ? f : 0;
		public void SetFloat(string property, float value) => floats[property] = value;
		public void SetVector(string property, Vector3 value) => vectors[property] = value;
		public bool SetPass(int pass) => true;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// Likewise material is sharedMaterial itself, where Unity gives this renderer its own copy
		/// on first read.
		/// </summary>
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	/// <summary>Orthographic, looking straight down -y: screen right is +x, screen up is +z.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public RenderTexture targetTexture;
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);

		public static Camera main =>
			Engine.Scene.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		// Clipped to the screen, as the engine's viewport is.
		public Rect pixelRect {
			get => rect;
			set {
				float x0 = Mathf.Clamp(value.x, 0, Screen.width), y0 = Mathf.Clamp(value.y, 0, Screen.height);
				float x1 = Mathf.Clamp(value.x + value.width, 0, Screen.width), y1 = Mathf.Clamp(value.y + value.height, 0, Screen.height);
				rect = new Rect(x0, y0, x1 - x0, y1 - y0);
			}
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, -1, 0));

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			ViewportToWorldPoint(new Vector3((position.x - rect.x) / rect.width, (position.y - rect.y) / rect.height, position.z));

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector3 c = transform.position;
			float halfWidth = orthographicSize * rect.width / rect.height;
			return new Vector3(c.x + (position.x * 2 - 1) * halfWidth, c.y - position.z, c.z + (position.y * 2 - 1) * orthographicSize);
		}

		public void Render() { }
	}

	public static class Physics {
		/// <summary>The nearest hit on the triangles of the scene's MeshColliders, in world space.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = default;
			float nearest = float.MaxValue;
			foreach (var g in Engine.Scene) {
				var collider = g.GetComponent<MeshCollider>();
				if (collider?.sharedMesh == null) continue;
				Vector3[] v = collider.sharedMesh.vertices.Select(g.transform.TransformPoint).ToArray();
				int[] t = collider.sharedMesh.triangles;
				for (int i = 0; i + 2 < t.Length; i += 3) {
					Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
					Vector3 p = Vector3.Cross(ray.direction, e2);
					float det = Vector3.Dot(e1, p);
					if (det > -1e-8f && det < 1e-8f) continue;
					Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
					float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, d = Vector3.Dot(e2, q) / det;
					if (u < 0 || w < 0 || u + w > 1 || d < 0 || d >= nearest) continue;
					nearest = d;
					Vector3 normal = Vector3.Cross(e1, e2);
					if (Vector3.Dot(normal, ray.direction) > 0) normal = normal * -1;
					hit.point = ray.origin + ray.direction * d;
					hit.normal = normal / Mathf.Sqrt(normal.sqrMagnitude);
				}
			}
			return nearest < float.MaxValue;
		}
	}
}
