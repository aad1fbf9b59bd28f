// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Audio): a plain stand-in
// that lets the scripts of src/ run outside the engine. It holds the members that the scripts call and the little
// state that example/'s frame loop drives: the loaded scene's objects, the frame time, the keys down, the tilt, a
// scene load asked for. There is no renderer, physics or sound here: a sound only knows whether it plays and how
// loud, a rigidbody only records the forces added to it, a wheel touches the ground where the example says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x + 0f, y + 0f, z + 0f);
		}

		internal N.Vector3 to_numerics() { return new N.Vector3(x, y, z); }

		internal static Vector3 from_numerics(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Time {
		// The frame loop sets deltaTime each frame: its fixed frame time times timeScale.
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static Vector3 acceleration;
		// The keys pressed down in this frame; the frame loop empties it after the frame.
		public static readonly HashSet<KeyCode> keys_down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return keys_down.Contains(key); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application {
		public static bool quit_called;

		public static void Quit() {
			quit_called = true;
			Console.WriteLine("Application.Quit");
		}

		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
	}

	/// <summary>
	/// The saved values, kept in memory for the whole run: a missing key reads 0.
	/// </summary>
	public static class PlayerPrefs {
		static readonly SortedDictionary<string, int> values = new SortedDictionary<string, int>();

		public static IReadOnlyDictionary<string, int> all { get { return values; } }

		public static int GetInt(string key) { return values.TryGetValue(key, out int value) ? value : 0; }

		public static void SetInt(string key, int value) { values[key] = value; }

		public static void DeleteAll() { values.Clear(); }
	}

	public class GameObject {
		// The loaded scene's objects, in the order they were made.
		public static readonly List<GameObject> scene_objects = new List<GameObject>();

		public string name;
		public string tag = "Untagged";
		public readonly Transform transform;
		readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			transform = add(new Transform());
			scene_objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only an object that is active in the hierarchy is found.
		/// </summary>
		public static GameObject Find(string name) {
			return scene_objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public void SetActive(bool value) { active = value; }

		/// <summary>
		/// As in the engine, only a component or an interface can be asked for; any other type throws.
		/// </summary>
		public T GetComponent<T>() {
			if (!typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsInterface)
				throw new ArgumentException("GetComponent: " + typeof(T).Name + " is no component");
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T AddComponent<T>() where T : Component, new() { return add(new T()); }

		T add<T>(T component) where T : Component {
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string name { get { return gameObject.name; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	/// <summary>
	/// Position and rotation relative to the parent; position, eulerAngles and up are in the world. Rotations
	/// turn about z, then x, then y, as the engine's do.
	/// </summary>
	public class Transform : Component {
		Transform parent_transform;
		N.Vector3 local_position;
		N.Quaternion local_rotation = N.Quaternion.Identity;

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return parent_transform; }
			set {
				var world_position = position;
				var world_rotation = rotation;
				parent_transform = value;
				position = world_position;
				rotation = world_rotation;
			}
		}

		N.Quaternion rotation {
			get { return parent == null ? local_rotation : N.Quaternion.Concatenate(local_rotation, parent.rotation); }
			set { local_rotation = parent == null ? value : N.Quaternion.Concatenate(value, N.Quaternion.Inverse(parent.rotation)); }
		}

		public Vector3 position {
			get { return parent == null ? Vector3.from_numerics(local_position) : parent.to_world(local_position); }
			set {
				var world = value.to_numerics();
				local_position = parent == null ? world : parent.InverseTransformPoint(value).to_numerics();
			}
		}

		public Vector3 eulerAngles {
			get {
				var forward = N.Vector3.Transform(N.Vector3.UnitZ, rotation);
				var right = N.Vector3.Transform(N.Vector3.UnitX, rotation);
				var up_now = N.Vector3.Transform(N.Vector3.UnitY, rotation);
				return new Vector3(degrees(Math.Asin(Math.Clamp(-forward.Y, -1f, 1f))),
					degrees(Math.Atan2(forward.X, forward.Z)), degrees(Math.Atan2(right.Y, up_now.Y)));
			}
			set {
				const float to_radians = (float)(Math.PI / 180);
				rotation = N.Quaternion.CreateFromYawPitchRoll(value.y * to_radians, value.x * to_radians, value.z * to_radians);
			}
		}

		public Vector3 up { get { return Vector3.from_numerics(N.Vector3.Transform(N.Vector3.UnitY, rotation)); } }

		public Vector3 InverseTransformPoint(Vector3 point) {
			var offset = point.to_numerics() - position.to_numerics();
			return Vector3.from_numerics(N.Vector3.Transform(offset, N.Quaternion.Inverse(rotation)));
		}

		Vector3 to_world(N.Vector3 point) {
			return Vector3.from_numerics(position.to_numerics() + N.Vector3.Transform(point, rotation));
		}

		static float degrees(double radians) {
			var angle = (float)(radians * 180 / Math.PI);
			return angle < 0 ? angle + 360 : Math.Abs(angle);
		}
	}

	public class MonoBehaviour : Component {
		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>
	/// No sound is made. A looping source plays until it is stopped; the frame loop ends a one-shot after the
	/// frame it was played in.
	/// </summary>
	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}

	public class AudioClip {
	}

	public class Texture {
		public string name;

		public override string ToString() { return name; }
	}

	public class Collider : Component {
	}

	/// <summary>
	/// Records the forces added to it; the frame loop empties the list at the start of each frame's physics step.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public readonly List<(Vector3 force, Vector3 position)> forces = new List<(Vector3 force, Vector3 position)>();

		public void AddForceAtPosition(Vector3 force, Vector3 position) { forces.Add((force, position)); }
	}

	public struct WheelHit {
		public Vector3 point;
	}

	/// <summary>
	/// The wheel touches the ground ground_depth below its centre, along its down axis, or is in the air while that
	/// is null.
	/// </summary>
	public class WheelCollider : Collider {
		public float steerAngle, motorTorque, brakeTorque;
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public float? ground_depth;

		public bool GetGroundHit(out WheelHit hit) {
			hit = new WheelHit();
			if (ground_depth == null)
				return false;
			hit.point = transform.position + transform.up * -ground_depth.Value;
			return true;
		}
	}

	public class Collision {
		public Transform transform { get; }

		public Collision(Transform other) { transform = other; }
	}
}

namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		// The scene asked for; the frame loop loads it after the current frame.
		public static int? pending_scene;

		public static void LoadScene(int sceneBuildIndex) { pending_scene = sceneBuildIndex; }
	}
}

namespace UnityEngine.Audio {

	// Only imported by car_movement; nothing in it is used. A namespace exists only through a type.
	static class namespace_placeholder {
	}
}
