// The two scenes, made in code as the engine would load them: the objects that the scripts look up by name, with the
// components they ask of them, and the fields that a scene assigns (the wheels, and a blank placeholder texture
// named after each Texture field).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects of scene 0 (the menu) or, for any other index, of the level scene, and then
/// gives each script's Texture fields their placeholders. The engine's load calls it after emptying
/// scene_objects.
/// </summary>
public static class scenes {

	public static void build(int index) {
		if (index == 0)
			build_menu();
		else
			build_level();
		// This runs after the objects are made, so it reaches every script of the new scene. Only
		// a field declared exactly as Texture is matched, and each one gets a new Texture named
		// after the field: a field named x holds a texture named "x". The tests read these names
		// to tell which icon is shown.
		foreach (var script in engine.all<MonoBehaviour>())
			foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (field.FieldType == typeof(Texture))
					field.SetValue(script, new Texture { name = field.Name });
	}

	/// <summary>
	/// The GameObject constructor adds the object to the scene. Parenting goes through
	/// Transform.parent, which keeps the world position, so a child placed afterwards is placed in
	/// world space.
	/// </summary>
	static GameObject make(string name, GameObject parent = null) {
		var o = new GameObject(name);
		if (parent != null)
			o.transform.parent = parent.transform;
		return o;
	}

	static T make<T>(string name, GameObject parent = null) where T : Component, new() {
		return make(name, parent).AddComponent<T>();
	}

	static void build_menu() {
		var scripts = make("menu_scripts");
		scripts.AddComponent<main_manager>();
		scripts.AddComponent<main_gui>();
		scripts.AddComponent<iap_manager>();
		// Looping, so the music goes on across frames. The engine stops every non-looping source
		// at the start of each frame.
		make<AudioSource>("game_music").loop = true;
		make<AudioSource>("click_audio");
		make("loading");

		make<RawImage>("audio", make("menu_canvas"));
		var levels = make("level_canvas");
		make("level_prev", levels);
		make("level_next", levels);
		// There are three pages of eight: pair 1 holds levels 1 to 8, pair 2 holds 9 to 16 and
		// pair 3 holds 17 to 24.
		for (int pair = 1; pair <= 3; pair++) {
			var page = make("level_pair" + pair, levels);
			for (int n = pair * 8 - 7; n <= pair * 8; n++) {
				// Level 1 gets only its stars image and no button image, so its lock texture can
				// never be read.
				if (n > 1)
					make<RawImage>("level" + n, page);
				make<RawImage>("lev_stars" + n, page);
			}
		}
		var controls = make("control_canvas");
		foreach (var button in new[] { "steer_but", "but", "tilt_but" })
			make<RawImage>(button, controls);
		make("exit_canvas");
	}

	static void build_level() {
		var scripts = make("manager");
		scripts.AddComponent<manager>();
		scripts.AddComponent<gui_manger>();
		foreach (var sound in new[] { "click_audio", "crate_sound", "wooden_barrel_sound", "metal_barrel_sound", "brake_sound" })
			make<AudioSource>(sound);
		make<AudioSource>("engine_sound").loop = true;
		make("canvas_loading_image");

		var controls = make("canvas_controls");
		make<Text>("timer", controls);
		foreach (var control in new[] { "ster_wheel", "buttons_cont", "brake_button", "brake_button2" })
			make(control, controls);
		make<RawImage>("gear_button", controls);
		make("canvas_pause_menu");
		make("canvas_gameover");
		var cleared = make("canvas_level_cleared");
		make<RawImage>("lev_stars", cleared);
		make("next_level", cleared);

		// garage1..3 stand in level1..3, so that a layout that hides one hides a part of a shown level.
		for (int n = 1; n <= 24; n++) {
			var piece = make("level" + n);
			if (n <= 3)
				make("garage" + n, piece);
		}
		// Six start points. Point n sits at x = 10n and is turned 30n degrees about y, so
		// carposition4 is at (40, 0, 0) facing 120 degrees.
		for (int n = 1; n <= 6; n++) {
			var start = make("carposition" + n).transform;
			start.position = new Vector3(10 * n, 0, 0);
			start.eulerAngles = new Vector3(0, 30 * n, 0);
		}
		make("finish").transform.position = new Vector3(0, 0, 200);
		make<Collider>("base_collider");
		// Each of these objects is named after its own tag, so "hit" finds it by name and "bump"
		// finds it by tag.
		foreach (var tag in new[] { "wood_crate", "wood_barrel", "metalbarrel" })
			make<Collider>(tag).gameObject.tag = tag;

		var car = make("car_container");
		car.AddComponent<Rigidbody>();
		var movement = car.AddComponent<car_movement>();
		// The car is still at the origin here, so these wheel positions are both local and world
		// positions.
		movement.wc_fl = wheel("wheel_fl", car, -0.8f, 1.3f);
		movement.wc_fr = wheel("wheel_fr", car, 0.8f, 1.3f);
		movement.wc_rl = wheel("wheel_rl", car, -0.8f, -1.3f);
		movement.wc_rr = wheel("wheel_rr", car, 0.8f, -1.3f);
		// The front pair's stabilizer is added first, so engine.all lists it before the rear one.
		var front = car.AddComponent<wheel_stabilizer>();
		front.wheell = movement.wc_fl;
		front.wheelr = movement.wc_fr;
		var rear = car.AddComponent<wheel_stabilizer>();
		rear.wheell = movement.wc_rl;
		rear.wheelr = movement.wc_rr;
	}

	static WheelCollider wheel(string name, GameObject car, float x, float z) {
		var wheel = make<WheelCollider>(name, car);
		wheel.transform.position = new Vector3(x, 0, z);
		return wheel;
	}
}
