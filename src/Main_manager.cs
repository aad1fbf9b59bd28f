using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class main_manager : MonoBehaviour {

	
	AudioSource sound_game_music_source;
	int control;
	int audio_status;

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so a first run stores scheme 1 as the
	/// default control.
	/// </summary>
	void set_controls_for_firsttime(){
		control = PlayerPrefs.GetInt ("control_selected");
		if (control > 0) {
		
		} else {
			PlayerPrefs.SetInt ("control_selected", 1);
		}
	}

	/// <summary>
	/// Here 0 means music on, so a missing key leaves music on by default.
	/// </summary>
	void set_audio_for_firsttime(){
		audio_status = PlayerPrefs.GetInt ("audio_status");
		if (audio_status>0) {

		} else {
			PlayerPrefs.SetInt ("audio_status", 0);
		}
	}

	/// <summary>
	/// This runs every frame, so a settings change starts or stops the music without reloading the
	/// scene.
	/// </summary>
	void manage_audio(){
		audio_status = PlayerPrefs.GetInt ("audio_status");

		if (audio_status==0) {

			//if the audio is on, and it is not playing, then play it.
			if (!sound_game_music_source.isPlaying) {
				
				sound_game_music_source.Play ();
			}

		} else {

			sound_game_music_source.Stop ();
		}
	}


	// Use this for initialization
	void Start () {
		sound_game_music_source = GameObject.Find ("game_music").GetComponent<AudioSource> ();
		set_controls_for_firsttime ();
		set_audio_for_firsttime ();
	
	}

	// Update is called once per frame
	void Update () {

		manage_audio ();
	
	}

}
