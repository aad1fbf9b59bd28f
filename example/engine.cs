// The engine's part, in one short console program: it opens scene 0, runs the frames (each behaviour's Start once,
// then FixedUpdate at each physics step and Update every frame), passes on the player's taps and the physics'
// contacts, and loads the scene that SceneManager.LoadScene asks for after the frame. It reads one command a line
// from standard input; the README lists them. The tests drive the same scenes and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class engine {

	public const float frame_time = 0.02f;
	public static int scene;
	// The scaled time that no physics step has taken yet: a step takes frame_time of it, so none runs while paused.
	static float physics_time;
	static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
	const BindingFlags any_method = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	static void Main() {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		start();
		string line;
		while (!Application.quit_called && (line = Console.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			try {
				run(line);
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	/// <summary>
	/// A new run: nothing saved yet, scene 0 loaded and its first frame run.
	/// </summary>
	public static void start() {
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Input.acceleration = new Vector3();
		Input.keys_down.Clear();
		Application.quit_called = false;
		SceneManager.pending_scene = null;
		physics_time = 0;
		load(0);
		frame();
	}

	static void load(int index) {
		GameObject.scene_objects.Clear();
		started.Clear();
		scene = index;
		scenes.build(index);
		Console.WriteLine("scene " + index + " loaded");
	}

	public static IEnumerable<T> all<T>() {
		return GameObject.scene_objects.ToList().SelectMany(o => o.GetComponents<T>());
	}

	public static T the<T>() {
		return all<T>().First();
	}

	public static GameObject find(string name) {
		return GameObject.scene_objects.First(o => o.name == name);
	}

	public static void frame() {
		Time.deltaTime = frame_time * Time.timeScale;
		foreach (var sound in all<AudioSource>().Where(s => !s.loop))
			sound.Stop();
		foreach (var body in all<Rigidbody>())
			body.forces.Clear();
		var behaviours = all<MonoBehaviour>().ToList();
		foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy && started.Add(b)))
			send(behaviour, "Start");
		var running = behaviours.Where(b => b.gameObject.activeInHierarchy && started.Contains(b));
		for (physics_time += Time.deltaTime; physics_time >= frame_time; physics_time -= frame_time)
			foreach (var behaviour in running)
				send(behaviour, "FixedUpdate");
		foreach (var behaviour in running)
			send(behaviour, "Update");
		Input.keys_down.Clear();
		if (SceneManager.pending_scene is int index) {
			SceneManager.pending_scene = null;
			load(index);
		}
	}

	public static void wait(float seconds) {
		for (int n = (int)Math.Round(seconds / frame_time); n > 0; n--)
			frame();
	}

	/// <summary>
	/// The physics' part of driving: the car goes on a straight line to the finish's x and z in that many
	/// seconds, at the velocity that takes, and stops there.
	/// </summary>
	public static void drive(float seconds) {
		var car = GameObject.Find("car_container");
		var finish = GameObject.Find("finish").transform.position;
		int frames = Math.Max(1, (int)Math.Round(seconds / frame_time));
		var from = car.transform.position;
		var step = new Vector3((finish.x - from.x) / frames, 0, (finish.z - from.z) / frames);
		car.GetComponent<Rigidbody>().velocity = step * (1 / frame_time);
		for (int n = 0; n < frames; n++) {
			car.transform.position = car.transform.position + step;
			frame();
		}
		car.GetComponent<Rigidbody>().velocity = new Vector3();
	}

	/// <summary>
	/// Calls a message of a behaviour, as the engine does, whatever its access; an exception is printed and the
	/// run goes on.
	/// </summary>
	static void send(MonoBehaviour behaviour, string message, params object[] args) {
		var method = behaviour.GetType().GetMethod(message, any_method);
		try {
			method?.Invoke(behaviour, args);
		} catch (TargetInvocationException e) {
			Console.WriteLine(e.InnerException.GetType().Name + " in " + behaviour.GetType().Name + "." + message + ": " + e.InnerException.Message);
		}
	}

	static void send_to_car(string message, object arg) {
		foreach (var behaviour in GameObject.Find("car_container").GetComponents<MonoBehaviour>())
			send(behaviour, message, arg);
	}

	/// <summary>
	/// A tap on a button: TYPE.METHOD with an int or float argument where the method takes one.
	/// </summary>
	static void tap(string command, string argument) {
		var names = command.Split('.');
		var behaviour = all<MonoBehaviour>().First(b => b.GetType().Name == names[0]);
		var method = behaviour.GetType().GetMethod(names[1], BindingFlags.Public | BindingFlags.Instance);
		var parameters = method.GetParameters();
		if (parameters.Length > 1 || parameters.Any(p => p.ParameterType != typeof(int) && p.ParameterType != typeof(float)))
			throw new ArgumentException(command + " is no button");
		var args = parameters.Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		send(behaviour, names[1], args);
	}

	public static void run(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
		switch (words[0]) {
		case "wait":
			wait(number);
			break;
		case "key":
			Input.keys_down.Add(Enum.Parse<KeyCode>(words[1]));
			frame();
			break;
		case "tilt":
			Input.acceleration = new Vector3(number, 0, 0);
			break;
		case "drive":
			drive(number);
			break;
		case "hit":
			send_to_car("OnTriggerEnter", find(words[1]).GetComponent<Collider>());
			break;
		case "bump":
			send_to_car("OnCollisionEnter", new Collision(GameObject.scene_objects.First(o => o.tag == words[1]).transform));
			break;
		case "ground":
			find(words[1]).GetComponent<WheelCollider>().ground_depth = number;
			break;
		case "show":
			show(find(words[1]));
			break;
		case "prefs":
			Console.WriteLine("prefs: " + string.Join(", ", PlayerPrefs.all.Select(p => p.Key + " " + p.Value)));
			break;
		case "ads":
			var ad = admob.Admob.Instance();
			Console.WriteLine("ads: banners shown " + ad.banners_shown + ", interstitials loaded " + ad.interstitials_loaded + ", shown " + ad.interstitials_shown);
			break;
		default:
			tap(words[0], words.Length > 1 ? words[1] : null);
			break;
		}
	}

	static void show(GameObject o) {
		Console.WriteLine(o.name + (o.activeInHierarchy ? " (active)" : " (inactive)"));
		foreach (var component in o.GetComponents<Component>()) {
			var type = component.GetType();
			var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + " " + text(f.GetValue(component)))
				.Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(p => p.Name + " " + text(p.GetValue(component))));
			Console.WriteLine("  " + type.Name + ": " + string.Join(", ", fields));
		}
	}

	static string text(object value) {
		switch (value) {
		case null:
			return "none";
		case Component component:
			return component.name;
		case float number:
			return number.ToString("0.###", CultureInfo.InvariantCulture);
		case string words:
			return "\"" + words + "\"";
		case IEnumerable items:
			return "[" + string.Join(", ", items.Cast<object>().Select(text)) + "]";
		default:
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
