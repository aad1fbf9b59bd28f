// One test a job of shared/JOBS.md, through the scripts as the example's scenes and frames join them, then the
// rules those jobs rest on. Each test starts a new run: nothing saved, scene 0 loaded.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class jobs_tests {

	/// <summary>
	/// The constructor points Console output here, so tests can search everything the engine and
	/// the scripts print.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// The ad singleton is never reset by engine.start and is shared by every test. Tests therefore
	/// read its counts before an action and compare the counts that follow.
	/// </summary>
	static readonly admob.Admob ad = admob.Admob.Instance();

	/// <summary>
	/// xUnit makes a new instance for each test, so every test begins with cleared prefs and scene
	/// 0 after its first frame.
	/// </summary>
	public jobs_tests() {
		Console.SetOut(log);
		engine.start();
	}

	/// <summary>
	/// These look the component up on each use, because a scene load replaces every object and an
	/// earlier reference would point into the old scene.
	/// </summary>
	static main_gui menu { get { return engine.the<main_gui>(); } }
	static manager level { get { return engine.the<manager>(); } }
	static gui_manger level_menu { get { return engine.the<gui_manger>(); } }
	static car_movement car { get { return engine.the<car_movement>(); } }

	/// <summary>
	/// engine.find throws when no object has that name, whether or not it is active.
	/// </summary>
	static bool active(string name) { return engine.find(name).activeInHierarchy; }

	static string texture(string name) { return engine.find(name).GetComponent<RawImage>().texture.name; }

	static AudioSource sound(string name) { return engine.find(name).GetComponent<AudioSource>(); }

	static WheelCollider wheel(string name) { return engine.find(name).GetComponent<WheelCollider>(); }

	static WheelCollider[] wheels { get { return engine.all<WheelCollider>().ToArray(); } }

	/// <summary>
	/// Keeps the given names whose objects are active, in the order given. The asserts therefore
	/// list the expected names in the same order as the arguments.
	/// </summary>
	static string[] shown(params string[] names) { return names.Where(active).ToArray(); }

	// Opens a level from the menu: its scene is made after the frame and its scripts start on the next.
	static void play(int level_no) {
		menu.lev_but(level_no);
		engine.frame();
		engine.frame();
	}

	// Starts the countdown and drives onto the finish with about that much time left.
	static void clear_with_left(float seconds) {
		// The countdown starts at 65 (see the countdown test). Waiting 65 - seconds leaves about
		// that many seconds on it: for 30, the wait is 35 s, or 1750 frames. drive(0) rounds to
		// one frame that jumps the car onto the finish, and the extra frame lets the level react.
		level.game_started();
		engine.wait(65 - seconds);
		engine.drive(0);
		engine.frame();
	}

	static void replay() {
		level_menu.restart_but();
		engine.frame();
		engine.frame();
	}

	static void back_to_menu() {
		level_menu.main_menu_but();
		engine.frame();
		engine.frame();
	}

	// A completed purchase: only a test's own call makes one.
	static PurchaseProcessingResult buy(string product_id) {
		return engine.the<iap_manager>().ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(product_id))));
	}

	/// <summary>
	/// play_but opens the level page, and the purchase writes its marker. The frame then lets the
	/// menu copy that marker into levels_unlocked, as the purchase test shows.
	/// </summary>
	static void unlock_all_levels() {
		menu.play_but();
		buy(iap_manager.product_unlev_id);
		engine.frame();
	}

	[Fact]
	public void first_start_saves_defaults_and_keeps_saved_values() {
		// PlayerPrefs is kept sorted, so the keys come in alphabetical order. These three keys are
		// the only ones a first start writes.
		Assert.Equal(new[] { "audio_status", "control_selected", "levels_unlocked" }, PlayerPrefs.all.Keys);
		// Values in key order: sound on (0), control scheme 1, one level unlocked.
		Assert.Equal(new[] { 0, 1, 1 }, PlayerPrefs.all.Values);
		menu.audio_but();
		menu.control_selected_but(3);
		play(1);
		back_to_menu();
		// Leaving the level needs its frame and a load, and both are done by back_to_menu. The
		// settings saved before the level survive it.
		Assert.Equal(0, engine.scene);
		Assert.Equal(1, PlayerPrefs.GetInt("audio_status"));
		Assert.Equal(3, PlayerPrefs.GetInt("control_selected"));
	}

	[Fact]
	public void menu_music_follows_the_sound_setting_every_frame() {
		Assert.True(sound("game_music").isPlaying);
		menu.audio_but();
		engine.frame();
		// The music stops only on the next frame, which shows that the menu checks the setting
		// each frame.
		Assert.False(sound("game_music").isPlaying);
		menu.audio_but();
		engine.frame();
		Assert.True(sound("game_music").isPlaying);
	}

	[Fact]
	public void sound_switch_flips_the_setting_and_its_icon() {
		Assert.Equal("audio_on", texture("audio"));
		menu.audio_but();
		Assert.Equal(1, PlayerPrefs.GetInt("audio_status"));
		Assert.Equal("audio_off", texture("audio"));
		menu.audio_but();
		Assert.Equal(0, PlayerPrefs.GetInt("audio_status"));
		Assert.Equal("audio_on", texture("audio"));
	}

	[Fact]
	public void level_select_shows_locks_stars_and_pages() {
		menu.play_but();
		// level_prev stays hidden on the first page, and level_next stays hidden on the last.
		Assert.Equal(new[] { "level_canvas", "level_pair1", "level_next" }, shown("menu_canvas", "level_canvas", "level_pair1", "level_prev", "level_next"));
		Assert.Equal("level_lock", texture("level2"));
		Assert.False(active("lev_stars1"));
		menu.level_next_but();
		Assert.Equal(new[] { "level_pair2", "level_prev", "level_next" }, shown("level_pair1", "level_pair2", "level_prev", "level_next"));
		menu.level_next_but();
		Assert.Equal(new[] { "level_pair3", "level_prev" }, shown("level_pair2", "level_pair3", "level_prev", "level_next"));
		menu.level_prev_but();
		Assert.True(active("level_pair2"));
		menu.level_back_but();
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "level_canvas"));

		// Clearing level 1 with 30 s left unlocks level 2 and saves three stars. Stars are shown
		// only for a level that has some.
		play(1);
		clear_with_left(30);
		back_to_menu();
		Assert.Equal("level2", texture("level2"));
		Assert.Equal("level_lock", texture("level3"));
		Assert.Equal("stars3", texture("lev_stars1"));
		menu.play_but();
		Assert.Equal(new[] { "lev_stars1" }, shown("lev_stars1", "lev_stars2"));
	}

	[Fact]
	public void an_unlocked_level_starts_and_a_locked_one_does_nothing() {
		// Only one level is unlocked, so level 2 neither loads nor saves current_level.
		menu.lev_but(2);
		engine.frame();
		Assert.Equal(0, engine.scene);
		Assert.Equal(0, PlayerPrefs.GetInt("current_level"));
		Assert.False(active("loading"));
		// The choice is saved and loading is shown at once, but the scene changes only after the
		// next frame.
		menu.lev_but(1);
		Assert.Equal(1, PlayerPrefs.GetInt("current_level"));
		Assert.True(active("loading"));
		engine.frame();
		Assert.Equal(1, engine.scene);
	}

	[Fact]
	public void control_scheme_is_shown_selected_and_saved() {
		menu.control_but();
		Assert.True(active("control_canvas"));
		// With the default scheme 1, the steering icon is shown selected.
		Assert.Equal(new[] { "ster_selected", "but", "tilt" }, new[] { texture("steer_but"), texture("but"), texture("tilt_but") });
		menu.control_selected_but(2);
		Assert.Equal(2, PlayerPrefs.GetInt("control_selected"));
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "control_canvas"));
		menu.control_but();
		Assert.Equal(new[] { "ster", "but_selected", "tilt" }, new[] { texture("steer_but"), texture("but"), texture("tilt_but") });
	}

	[Fact]
	public void exit_asks_first_and_escape_goes_back() {
		menu.exit_but();
		Assert.Equal(new[] { "exit_canvas" }, shown("menu_canvas", "exit_canvas"));
		menu.exit_no_but();
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "exit_canvas"));
		// The "key" command presses the key for one frame, so each Escape toggles the exit
		// question once. On the level page, Escape goes back to the menu instead.
		engine.run("key Escape");
		Assert.Equal(new[] { "exit_canvas" }, shown("menu_canvas", "exit_canvas"));
		engine.run("key Escape");
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "exit_canvas"));
		menu.play_but();
		engine.run("key Escape");
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "level_canvas", "exit_canvas"));
		Assert.False(Application.quit_called);
		menu.exit_yes_but();
		Assert.True(Application.quit_called);
	}

	[Fact]
	public void more_games_opens_the_store_page_and_share_only_clicks() {
		menu.more_games_but();
		Assert.Contains("Application.OpenURL https://play.google.com/store/apps/developer?id=Sample%20Studio&hl=en", log.ToString());
		// A click sound is non-looping and the frame loop stops it, so the frame between the two
		// taps shows that share_but plays it again.
		Assert.True(sound("click_audio").isPlaying);
		engine.frame();
		menu.share_but();
		Assert.True(sound("click_audio").isPlaying);
		Assert.Equal(new[] { "menu_canvas" }, shown("menu_canvas", "level_canvas", "control_canvas", "exit_canvas"));
	}

	[Fact]
	public void purchases_are_declined_and_only_a_processed_one_counts() {
		menu.play_but();
		engine.the<iap_manager>().buy_remove_ads();
		engine.the<iap_manager>().buy_lev_unlock();
		// The stub store declines both purchases, and neither one writes a pref.
		Assert.Contains("OnPurchaseFailed: FAIL. Product: 'removeads_offroad', PurchaseFailureReason: PaymentDeclined", log.ToString());
		Assert.Contains("OnPurchaseFailed: FAIL. Product: 'unlocklevels_offroad'", log.ToString());
		// An unknown product is still reported Complete, but only its log line follows.
		Assert.Equal(PurchaseProcessingResult.Complete, buy("unknown"));
		Assert.Contains("ProcessPurchase: FAIL. Unrecognized product: 'unknown'", log.ToString());
		// The key names are the scripts' own, spelling included.
		Assert.Equal(new[] { 0, 0, 1 }, new[] { PlayerPrefs.GetInt("ads_removed"), PlayerPrefs.GetInt("all_levels_unlocled"), PlayerPrefs.GetInt("levels_unlocked") });

		buy(iap_manager.product_unlev_id);
		// Buying the unlock writes 24 at once, but levels_unlocked follows only on the next frame.
		Assert.Equal(24, PlayerPrefs.GetInt("all_levels_unlocled"));
		engine.frame();
		Assert.Equal(24, PlayerPrefs.GetInt("levels_unlocked"));
		Assert.Equal(new[] { "level2", "level24" }, new[] { texture("level2"), texture("level24") });
		buy(iap_manager.product_remads_id);
		Assert.Equal(10, PlayerPrefs.GetInt("ads_removed"));
	}

	[Fact]
	public void ads_show_until_they_are_removed() {
		int banners = ad.banners_shown;
		engine.start();
		// Each start shows one banner, and an interstitial is already loaded by then.
		Assert.Equal(banners + 1, ad.banners_shown);
		Assert.True(ad.isInterstitialReady());
		int interstitials = ad.interstitials_shown;
		menu.play_but();
		// Opening the level page uses up the loaded interstitial.
		Assert.Equal(interstitials + 1, ad.interstitials_shown);

		// After ads are removed, none of the screens that follow shows a banner or an
		// interstitial, or loads a new one.
		buy(iap_manager.product_remads_id);
		int loaded = ad.interstitials_loaded;
		engine.frame();
		menu.level_back_but();
		play(1);
		level_menu.pause_but();
		back_to_menu();
		menu.control_but();
		Assert.Equal(new[] { banners + 1, interstitials + 1, loaded }, new[] { ad.banners_shown, ad.interstitials_shown, ad.interstitials_loaded });
	}

	[Fact]
	public void a_level_shows_its_pieces_its_car_start_and_the_saved_controls() {
		var pieces = Enumerable.Range(1, 24).Select(n => "level" + n).ToArray();
		unlock_all_levels();
		play(4);
		// Level 4 shows its own piece and level1, but hides garage1 inside level1.
		Assert.Equal(new[] { "level1", "level4" }, shown(pieces));
		Assert.False(active("garage1"));
		// Positions are compared through ToString, which rounds to two decimals. Level 4 puts the
		// car at carposition4, (40, 0, 0), turned 120 degrees.
		Assert.Equal(engine.find("carposition4").transform.position.ToString(), engine.find("car_container").transform.position.ToString());
		Assert.Equal(120, engine.find("car_container").transform.eulerAngles.y, 2);
		// Scheme 1 shows the steering wheel and brake_button, scheme 3 only brake_button2, and
		// scheme 2 the buttons and brake_button.
		Assert.Equal(new[] { "ster_wheel", "brake_button" }, shown("ster_wheel", "buttons_cont", "brake_button", "brake_button2"));

		back_to_menu();
		menu.control_selected_but(3);
		play(13);
		// Level 13 shows level1, level7 and level13 with garage1 visible, and starts the car at
		// carposition1.
		Assert.Equal(new[] { "level1", "level7", "level13" }, shown(pieces));
		Assert.True(active("garage1"));
		Assert.Equal(engine.find("carposition1").transform.position.ToString(), engine.find("car_container").transform.position.ToString());
		Assert.Equal(new[] { "brake_button2" }, shown("ster_wheel", "buttons_cont", "brake_button", "brake_button2"));

		back_to_menu();
		menu.control_selected_but(2);
		play(2);
		Assert.Equal(new[] { "buttons_cont", "brake_button" }, shown("ster_wheel", "buttons_cont", "brake_button", "brake_button2"));
	}

	[Fact]
	public void countdown_runs_after_the_start_and_ends_the_game_below_one() {
		play(1);
		engine.wait(2);
		// Before game_started, the timer stays at 65.
		Assert.Equal("65", engine.find("timer").GetComponent<Text>().text);
		level.game_started();
		engine.wait(10.5f);
		// After 10.5 s, 54.5 s are left and the timer reads "54". After 63.7 s in all, 1.3 s are
		// left and it reads "1".
		Assert.Equal("54", engine.find("timer").GetComponent<Text>().text);
		engine.wait(53.2f);
		Assert.Equal("1", engine.find("timer").GetComponent<Text>().text);
		Assert.False(active("canvas_gameover"));
		int interstitials = ad.interstitials_shown;
		// Another 0.5 s leaves about 0.8 s. That is below one, so the game ends, the engine sound
		// is muted and an interstitial is shown.
		engine.wait(0.5f);
		Assert.True(active("canvas_gameover"));
		Assert.Equal(0, sound("engine_sound").volume);
		Assert.Equal(interstitials + 1, ad.interstitials_shown);
	}

	[Fact]
	public void the_car_within_one_unit_of_the_finish_clears_the_level() {
		play(1);
		level.game_started();
		var car_place = engine.find("car_container").transform;
		var finish = engine.find("finish").transform.position;
		// An offset of 1.1 on x alone does not clear the level.
		car_place.position = finish + new Vector3(1.1f, 0, 0);
		engine.frame();
		Assert.False(level.level_cleared);
		int interstitials = ad.interstitials_shown;
		// Offsets of 0.9 on x and z with 5 on y still clear it. The cleared screen is checked
		// after a second frame.
		car_place.position = finish + new Vector3(0.9f, 5, -0.9f);
		engine.frame();
		engine.frame();
		Assert.True(active("canvas_level_cleared"));
		Assert.Equal(interstitials + 1, ad.interstitials_shown);
		Assert.Equal("star3", texture("lev_stars"));
		Assert.Equal(3, PlayerPrefs.GetInt("stars1"));
		Assert.Equal(2, PlayerPrefs.GetInt("levels_unlocked"));
		Assert.True(active("next_level"));
		Assert.All(wheels, w => Assert.Equal(100000, w.brakeTorque));
	}

	[Fact]
	public void stars_follow_the_time_left_and_a_replay_keeps_the_best() {
		play(1);
		// Leaving 8.5 s gives one star, 9.5 s gives two and 14.5 s gives three. A later clear with
		// 13.5 s shows two stars but keeps the saved three, and levels_unlocked stays at 2.
		clear_with_left(8.5f);
		Assert.Equal("star1", texture("lev_stars"));
		Assert.Equal(new[] { 1, 2 }, new[] { PlayerPrefs.GetInt("stars1"), PlayerPrefs.GetInt("levels_unlocked") });
		replay();
		clear_with_left(9.5f);
		Assert.Equal("star2", texture("lev_stars"));
		Assert.Equal(new[] { 2, 2 }, new[] { PlayerPrefs.GetInt("stars1"), PlayerPrefs.GetInt("levels_unlocked") });
		replay();
		clear_with_left(14.5f);
		Assert.Equal("star3", texture("lev_stars"));
		Assert.Equal(3, PlayerPrefs.GetInt("stars1"));
		replay();
		clear_with_left(13.5f);
		Assert.Equal("star2", texture("lev_stars"));
		Assert.Equal(3, PlayerPrefs.GetInt("stars1"));
	}

	[Fact]
	public void the_last_level_unlocks_nothing_more_and_hides_next_level() {
		unlock_all_levels();
		play(24);
		clear_with_left(30);
		Assert.True(active("canvas_level_cleared"));
		Assert.False(active("next_level"));
		Assert.Equal(24, PlayerPrefs.GetInt("levels_unlocked"));
	}

	[Fact]
	public void driving_controls_set_the_wheels_and_the_engine_and_brake_sounds() {
		play(1);
		Assert.True(sound("engine_sound").isPlaying);
		car.set_acc(1);
		car.set_h(-1);
		car.set_brake(1);
		float volume = sound("engine_sound").volume;
		engine.frame();
		// Full throttle gives 350 torque on every wheel and full brake gives 1000. Steering -1
		// turns only the front wheels, to -20 degrees.
		Assert.All(wheels, w => Assert.Equal(new[] { 350f, 1000f }, new[] { w.motorTorque, w.brakeTorque }));
		Assert.Equal(new[] { -20f, -20f, 0f, 0f }, new[] { wheel("wheel_fl").steerAngle, wheel("wheel_fr").steerAngle, wheel("wheel_rl").steerAngle, wheel("wheel_rr").steerAngle });
		// The engine sound rises by 0.01 each frame while accelerating.
		Assert.Equal(volume + 0.01f, sound("engine_sound").volume, 4);
		Assert.True(sound("brake_sound").isPlaying);
		// The brake sound plays muted while the car is still, and at full volume once it has
		// velocity.
		Assert.Equal(0, sound("brake_sound").volume);
		engine.the<Rigidbody>().velocity = new Vector3(0, 0, -1);
		engine.frame();
		Assert.Equal(1, sound("brake_sound").volume);

		car.shift_gear();
		engine.frame();
		Assert.Equal("gear_off", texture("gear_button"));
		// In reverse gear, the same throttle gives -350.
		Assert.All(wheels, w => Assert.Equal(-350, w.motorTorque));
		car.shift_gear();
		Assert.Equal("gear_on", texture("gear_button"));

		engine.wait(1);
		// At 0.01 a frame, one second (50 frames) would raise the volume past 0.5, so 0.5 is its
		// top. Without throttle it falls by 0.01 a frame and rests at 0.1.
		Assert.Equal(0.5f, sound("engine_sound").volume);
		car.set_acc(0);
		engine.frame();
		Assert.Equal(0.49f, sound("engine_sound").volume, 4);
		engine.wait(1);
		Assert.Equal(0.1f, sound("engine_sound").volume);
	}

	[Fact]
	public void tilt_steers_with_scheme_three() {
		menu.control_selected_but(3);
		play(1);
		car.set_h(-1);
		engine.run("tilt 0.5");
		engine.frame();
		// With scheme 3, a tilt of 0.5 sets the front wheels to 10 degrees and the set_h(-1) is
		// overridden.
		Assert.Equal(10, wheel("wheel_fl").steerAngle, 4);
	}

	[Fact]
	public void falling_ends_the_game_and_hits_make_their_sounds() {
		play(1);
		// Touching a crate's trigger does not end the game, but touching base_collider does.
		engine.run("hit wood_crate");
		engine.frame();
		Assert.False(level.gameover);
		engine.run("hit base_collider");
		engine.frame();
		Assert.True(level.gameover);
		Assert.True(active("canvas_gameover"));
		engine.run("bump wood_crate");
		engine.run("bump wood_barrel");
		engine.run("bump metalbarrel");
		// Each tag plays its own sound, and the brake sound stays off.
		Assert.Equal(new[] { true, true, true, false }, new[] { "crate_sound", "wooden_barrel_sound", "metal_barrel_sound", "brake_sound" }.Select(s => sound(s).isPlaying));
	}

	[Fact]
	public void anti_roll_adds_the_offset_once_and_pushes_the_compressed_side_up() {
		// The level is loaded but its scripts have not started yet, so the offsets are set before
		// Start runs.
		menu.lev_but(1);
		engine.frame();
		var stabilizers = engine.all<wheel_stabilizer>().ToArray();
		stabilizers[0].center_mass_y = -0.5f;
		stabilizers[1].center_mass_z = 0.25f;
		engine.frame();
		engine.frame();
		var body = engine.the<Rigidbody>();
		// Both stabilizers' offsets are added to the centre of mass once, and the second frame
		// does not add them again.
		Assert.Equal("(0, -0.5, 0.25)", body.centerOfMass.ToString());
		engine.run("ground wheel_fl 0.56");
		engine.run("ground wheel_fr 0.68");
		engine.frame();
		Assert.Equal(2, body.forces.Count);
		// With the left wheel 0.56 and the right 0.68 below its centre, the forces are +6400 and
		// -6400 on y, each applied at its wheel.
		Assert.Equal(6400, body.forces[0].force.y, 0);
		Assert.Equal(engine.find("wheel_fl").transform.position.ToString(), body.forces[0].position.ToString());
		Assert.Equal(-6400, body.forces[1].force.y, 0);
		Assert.Equal(engine.find("wheel_fr").transform.position.ToString(), body.forces[1].position.ToString());
		level_menu.pause_but();
		engine.frame();
		// While paused, no physics step runs, so the list the frame emptied stays empty.
		Assert.Empty(body.forces);
	}

	[Fact]
	public void in_level_menu_pauses_resumes_restarts_goes_on_and_leaves() {
		play(1);
		level.game_started();
		int interstitials = ad.interstitials_shown;
		level_menu.pause_but();
		Assert.True(sound("click_audio").isPlaying);
		Assert.Equal(interstitials + 1, ad.interstitials_shown);
		Assert.Equal(new[] { "canvas_pause_menu" }, shown("canvas_pause_menu", "canvas_controls"));
		// While paused the time left does not change, and after resuming it goes down.
		float time = level.time;
		engine.wait(1);
		Assert.Equal(time, level.time);
		level_menu.resume_but();
		Assert.True(sound("click_audio").isPlaying);
		Assert.Equal(new[] { "canvas_controls" }, shown("canvas_pause_menu", "canvas_controls"));
		engine.wait(1);
		Assert.True(level.time < time);

		var before = level;
		level_menu.restart_but();
		Assert.True(sound("click_audio").isPlaying);
		engine.frame();
		engine.frame();
		// A restart loads a new scene, with new script objects, for the same level.
		Assert.NotSame(before, level);
		Assert.Equal(1, level.current_level);

		clear_with_left(30);
		engine.frame();
		level_menu.next_level_but();
		Assert.True(sound("click_audio").isPlaying);
		engine.frame();
		engine.frame();
		// next_level_but saves level 2 as current and loads it.
		Assert.Equal(2, PlayerPrefs.GetInt("current_level"));
		Assert.True(active("level2"));

		interstitials = ad.interstitials_shown;
		level_menu.main_menu_but();
		Assert.True(sound("click_audio").isPlaying);
		Assert.Equal(interstitials + 1, ad.interstitials_shown);
		engine.frame();
		// Leaving shows an interstitial, and the menu loads after one frame.
		Assert.Equal(0, engine.scene);
	}
}
