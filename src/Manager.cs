/*
 * Runs one driving level. At start it reads saved progress, shows the level objects for the
 * current level, places the car at a spawn point, and sets up the control UI and interstitial ads.
 * Each frame it checks whether the car has reached the finish, counts the timer down once
 * game_started has been called, and on timeout or clear switches to the matching canvas, awards
 * stars and unlocks the next level in PlayerPrefs. The canvas, car and UI objects are looked up by
 * name in Start, so those scene objects must exist and be active at that point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EasyRoads3Dv3;

public class manager : MonoBehaviour {

	/// <summary>
	/// Stays false until game_started is called; until then the timer does not count down.
	/// </summary>
	public bool gamestarted;
	public bool gameover,level_unlocked_check, level_cleared;
	public float difx,difz;

	public Vector3 position;
	public float rotate;
	public int levels_unlocked,audio_status;
	public int current_level,current_car_position,current_garage;
	GameObject gameover_canvas, level_clear_canvas,finish;
	GameObject player_car,carposition;
	GameObject pause_canvas,lev_star;
	GameObject control_canvas,timer_text,steering_obj,cont_button;
	public Texture star1,star2,star3;

	public float time;
	int time_int,stars,current_stars;

	public int control;
	AudioSource sound_engine_source;
	private admob.Admob ad;
	int remove_ads;
	bool gameover_ad_shown;



	public void game_started(){
		gamestarted = true;
	}

	void get_levels_status(){
		levels_unlocked = PlayerPrefs.GetInt ("levels_unlocked");
		current_level = PlayerPrefs.GetInt ("current_level");
	}

	/// <summary>
	/// Holds the objects named level1 to level24. It is allocated in Start before initialize_levels
	/// fills it.
	/// </summary>
	GameObject[] levels;


	/// <summary>
	/// Hides all 24 level objects, then turns on the set chosen by current_level, often including
	/// earlier levels on the same track. For example, level 16 shows levels 1, 4, 7 and 13 and
	/// hides garage1. A current_level outside 1 to 24 leaves every level hidden.
	/// </summary>
	void initialize_levels(int cur_lev){
		for(int i=0;i<24;i++) {
			levels[i] = GameObject.Find("level" + (i + 1));
			levels[i].SetActive(false);
		}
		switch(current_level){
		case 1:
			levels [0].SetActive (true);
			break;
		case 2:
			levels [1].SetActive (true);
			break;
		case 3:
			levels [2].SetActive (true);
			break;
		case 4:
			levels [0].SetActive (true);
			levels [3].SetActive (true);
			GameObject.Find ("garage1").SetActive (false);
			break;

		case 5:
			levels [1].SetActive (true);
			levels [4].SetActive (true);
			GameObject.Find ("garage2").SetActive (false);
			break;

		case 6:
			levels [2].SetActive (true);
			levels [5].SetActive (true);
			GameObject.Find ("garage3").SetActive (false);
			break;
		case 7:
			levels [0].SetActive (true);
			levels [6].SetActive (true);
			break;

		case 8:
			levels [1].SetActive (true);
			levels [7].SetActive (true);
			break;

		case 9:
			levels [2].SetActive (true);
			levels [8].SetActive (true);
			break;

		case 10:
			levels [0].SetActive (true);
			levels [3].SetActive (true);
			levels [6].SetActive (true);
			GameObject.Find ("garage1").SetActive (false);
			break;

		case 11:
			levels [1].SetActive (true);
			levels [4].SetActive (true);
			levels [7].SetActive (true);
			GameObject.Find ("garage2").SetActive (false);
			break;

		case 12:
			levels [2].SetActive (true);
			levels [5].SetActive (true);
			levels [8].SetActive (true);
			GameObject.Find ("garage3").SetActive (false);
			break;
		case 13:
			levels [0].SetActive (true);
			levels [6].SetActive (true);
			levels [12].SetActive (true);
			break;

		case 14:
			levels [1].SetActive (true);
			levels [7].SetActive (true);
			levels [13].SetActive (true);
			break;

		case 15:
			levels [2].SetActive (true);
			levels [8].SetActive (true);
			levels [14].SetActive (true);
			break;

		case 16:
			levels [0].SetActive (true);
			levels [3].SetActive (true);
			levels [6].SetActive (true);
			levels [12].SetActive (true);
		GameObject.Find ("garage1").SetActive (false);
		break;

		case 17:
			levels [1].SetActive (true);
			levels [4].SetActive (true);
			levels [7].SetActive (true);
			levels [13].SetActive (true);
		GameObject.Find ("garage2").SetActive (false);
		break;

		case 18:
			levels [2].SetActive (true);
			levels [5].SetActive (true);
			levels [8].SetActive (true);
			levels [14].SetActive (true);
			GameObject.Find ("garage3").SetActive (false);
			break;

		case 19:
			levels [0].SetActive (true);
			levels [6].SetActive (true);
			levels [12].SetActive (true);
			levels [18].SetActive (true);
			break;

		case 20:
			levels [1].SetActive (true);
			levels [7].SetActive (true);
			levels [13].SetActive (true);
			levels [19].SetActive (true);
			break;

		case 21:
			levels [2].SetActive (true);
			levels [8].SetActive (true);
			levels [14].SetActive (true);
			levels [20].SetActive (true);
			break;

		case 22:
			levels [0].SetActive (true);
			levels [3].SetActive (true);
			levels [6].SetActive (true);
			levels [12].SetActive (true);
			levels [18].SetActive (true);
			GameObject.Find ("garage1").SetActive (false);
			break;

		case 23:
			levels [1].SetActive (true);
			levels [4].SetActive (true);
			levels [7].SetActive (true);
			levels [13].SetActive (true);
			levels [19].SetActive (true);
			GameObject.Find ("garage2").SetActive (false);
			break;

		case 24:
			levels [2].SetActive (true);
			levels [5].SetActive (true);
			levels [8].SetActive (true);
			levels [14].SetActive (true);
			levels [20].SetActive (true);
			GameObject.Find ("garage3").SetActive (false);
			break;
		}
	}



	/// <summary>
	/// Maps the level to one of six spawn points by subtracting 6 until the value is at most 6. For
	/// example, level 13 becomes 7 and then 1, so the car uses carposition1, while level 6 stays 6.
	/// The car copies the spawn point's position and only its yaw, so it starts upright.
	/// </summary>
	void initialize_car_position(){

		current_car_position = current_level;
	
		if (current_car_position > 6) {
			while (current_car_position > 6)
				current_car_position -= 6;
		}


		finish = GameObject.Find ("finish");
		Debug.Log ("car position"+ current_car_position);
		carposition = GameObject.Find ("carposition"+current_car_position);


		position = carposition.transform.position;
		rotate = carposition.transform.eulerAngles.y;

		player_car.transform.position = position;
		player_car.transform.eulerAngles = new Vector3(0, rotate, 0);



	}



	/// <summary>
	/// Runs every frame. It counts time down once the game has started, marks game over when less
	/// than one second remains, and handles the game-over and level-clear outcomes. If gameover and
	/// level_cleared are both true, neither outcome branch runs.
	/// </summary>
	void manage_game_calculations(){

		if (gamestarted) {
		
			time -= Time.deltaTime;
		}

		if (time < 1)
			gameover = true;
		
		if (gameover == true &&  level_cleared == false) {

			// A stored value of 10 marks that ads were removed. The interstitial is shown once.
			if (remove_ads == 10 || gameover_ad_shown) {

			} else {	
				ad.showInterstitial (); 
				gameover_ad_shown = true;
			}
			// An audio_status of 0 means sound is on, and the engine is muted here. This branch
			// runs again on every frame after game over, so the mute and the canvas switch repeat
			// each frame.
			if (audio_status == 0) {
				sound_engine_source.volume = 0f;
			}
			select_canvas (1);
		}

		if (level_cleared == true && gameover != true) {
			// level_unlocked_check is set further down on the first clear frame, so the
			// interstitial is requested only on that frame.
			if (remove_ads == 10 || level_unlocked_check) {

			} else {
	
				ad.showInterstitial (); 

			}
			select_canvas (2);


			stars = PlayerPrefs.GetInt ("stars" + current_level);
			// This branch sets the flag below, so the interstitial, stars and unlocking are handled
			// once even though this method runs every frame.
			if (level_unlocked_check == false) {
			
				if (audio_status == 0) {
					sound_engine_source.volume = 0f;
				}
				// Stars come from the time left: more than 14 seconds gives 3, more than 9 gives
				// 2, otherwise 1. For example, 12.5 seconds left gives 2. The saved count is only
				// ever raised, so a worse replay keeps the best result.
				if (time > 14) {

					lev_star.GetComponent<RawImage> ().texture = star3;
					current_stars = 3;
				} else if (time > 9) {
					lev_star.GetComponent<RawImage> ().texture = star2;
					current_stars = 2;
				} else {
					lev_star.GetComponent<RawImage> ().texture = star1;
					current_stars = 1;
				}
				if (current_stars > stars) {
					PlayerPrefs.SetInt ("stars" + current_level, current_stars);
				}
			
				// Unlocks the next level only when the cleared level is the highest one unlocked.
				// For example, clearing level 5 with 5 unlocked stores 6, while replaying level 3
				// unlocks nothing. Clearing level 24 instead hides the next-level button.
				if (levels_unlocked < 24 && current_level == levels_unlocked) {
					levels_unlocked += 1;
					PlayerPrefs.SetInt ("levels_unlocked", levels_unlocked);
				}
				else if(current_level ==24 ) {
					GameObject.Find("next_level").SetActive(false);
				}
				level_unlocked_check = true;
			}
		}
			
		// Truncated to whole seconds for the timer text drawn in show_game_calculations.
		time_int = (int)time;
	
	}

	/// <summary>
	/// Treats the level as cleared when the car is within 1 unit of the finish on both x and z;
	/// height is ignored. The car_movement component is told through level_status.
	/// </summary>
	void check_level_clear(){ 
	
		difx = Mathf.Abs (player_car.transform.position.x - finish.transform.position.x);
		difz = Mathf.Abs (player_car.transform.position.z - finish.transform.position.z);


		if (difx < 1f && difz < 1f) {
			level_cleared = true;
			player_car.GetComponent<car_movement> ().level_status = true;
		}
	}

	void show_game_calculations(){
		timer_text.GetComponent<Text> ().text= "" + time_int;

	}

	/// <summary>
	/// Hides every canvas plus the on-screen control for the current control mode, so select_canvas
	/// can show exactly one.
	/// </summary>
	void disable_all_canvas(){
		if (control == 1) {
			steering_obj.SetActive (false);
		} else if (control == 2) {
			cont_button.SetActive (false);
		}

		gameover_canvas.SetActive (false);
		control_canvas.SetActive (false);
		level_clear_canvas.SetActive (false);
		pause_canvas.SetActive (false);


	}
	/// <summary>
	/// 0 shows the driving controls, with the steering wheel for mode 1 or the buttons for mode 2.
	/// 1 shows game over, 2 shows level cleared and 3 shows pause. Any other value leaves
	/// everything hidden.
	/// </summary>
	public void select_canvas(int can_no){
		disable_all_canvas ();

		switch (can_no) {

		case 0:
			control_canvas.SetActive (true);
			if (control == 1) {
				steering_obj.SetActive (true);
			} else if (control == 2) {
				cont_button.SetActive (true);
			}
			break;

		case 1:
			gameover_canvas.SetActive (true);

			break;

		case 2:
			level_clear_canvas.SetActive (true);

			break;

		case 3:
			pause_canvas.SetActive (true);

			break;

		}
	}

	/// <summary>
	/// Removes the inputs the saved mode does not use. Modes 1 and 2 hide the second brake button
	/// and the other steering input. Mode 3 hides the first brake button and both steering inputs.
	/// </summary>
	public void set_controls(){
		control = PlayerPrefs.GetInt ("control_selected");
		switch (control) {

		case 1:
			GameObject.Find ("brake_button2").SetActive (false);
			cont_button.SetActive (false);
			break;

		case 2:
			GameObject.Find ("brake_button2").SetActive (false);
			steering_obj.SetActive (false);
			break;

		case 3:
			GameObject.Find ("brake_button").SetActive (false);
			steering_obj.SetActive (false);
			cont_button.SetActive (false);
			break;

		}
	}

	// Use this for initialization
	void Start () {

		// A stored value of 10 means ads are off. It is checked before any interstitial is loaded
		// or shown.
		remove_ads = PlayerPrefs.GetInt ("ads_removed"); 

		levels = new GameObject[24];
		sound_engine_source = GameObject.Find ("engine_sound").GetComponent<AudioSource> ();
		gamestarted =false;
		level_unlocked_check = false;
		// Time budget for the level in seconds; the star thresholds compare against what is left
		// of it.
		time = 65;

		player_car = GameObject.Find ("car_container");
		pause_canvas = GameObject.Find ("canvas_pause_menu");
		gameover_canvas = GameObject.Find ("canvas_gameover");
		control_canvas = GameObject.Find ("canvas_controls");
		level_clear_canvas = GameObject.Find ("canvas_level_cleared");
		lev_star = GameObject.Find ("lev_stars");
		timer_text = GameObject.Find ("timer");
		steering_obj = GameObject.Find ("ster_wheel");
		cont_button = GameObject.Find ("buttons_cont");
		// Must run before initialize_levels and initialize_car_position, which both depend on
		// current_level. player_car has to be found above for the car to be placed.
		get_levels_status ();
		initialize_levels (current_level);
		initialize_car_position ();
		select_canvas(0);
		gameover = false;
		set_controls ();
		audio_status = PlayerPrefs.GetInt ("audio_status");


		ad = admob.Admob.Instance ();
		ad.initAdmob ("YOUR_BANNER_AD_UNIT_ID", "YOUR_INTERSTITIAL_AD_UNIT_ID");

		if (remove_ads == 10) {
		} else {
			ad.loadInterstitial ();
		}
	}

	// Update is called once per frame
	void Update () {

		// Keeps an interstitial loaded by re-requesting one on any frame where it is not ready,
		// unless ads are removed.
		if (remove_ads == 10) {
		} else {
			if (!ad.isInterstitialReady ()) {
				ad.loadInterstitial ();
			}
		}
		
		// Runs before manage_game_calculations so a clear detected this frame is handled in the
		// same frame. The timer text then shows the value computed just before it.
		check_level_clear ();
		manage_game_calculations ();
		show_game_calculations ();
	}
}
