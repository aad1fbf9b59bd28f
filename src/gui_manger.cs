/*
 * Handles in-level buttons (restart, next level, main menu, pause, resume), playing a click sound
 * and showing interstitial ads unless the ads_removed preference equals 10, the value iap_manager
 * writes on purchase. Pause freezes time with timeScale 0 and asks the manager component on the
 * same object to show canvas 3; resume restores time and shows canvas 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class gui_manger : MonoBehaviour {

	private manager man;
	
	private int remove_ads;
	
	private int audio_status;	
	private AudioSource sound_click_source;

	private GameObject canv_loading_image;
	
	admob.Admob ad;

	// Use this for initialization
	void Start () {
		
		remove_ads = PlayerPrefs.GetInt("ads_removed");
			
		// timeScale is global and outlives scene loads, so a scene entered from the pause menu
		// would otherwise start frozen.
		Time.timeScale = 1;
		man = gameObject.GetComponent<manager>();
		
		sound_click_source = GameObject.Find("click_audio").GetComponent<AudioSource>();
		
		canv_loading_image = GameObject.Find("canvas_loading_image");
		
		canv_loading_image.SetActive(false);
		
		ad = admob.Admob.Instance();
		ad.initAdmob("YOUR_BANNER_AD_UNIT_ID", "YOUR_INTERSTITIAL_AD_UNIT_ID");
	
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.loadInterstitial();
		}

	}




	public void restart_but()
	{
			manage_click_audio();
		  SceneManager.LoadScene(1);
		canv_loading_image.SetActive(true);
	}
	
	public void next_level_but()
	{
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
		
			manage_click_audio();
	
		// The incremented level is stored before scene 1 reloads, because the component's own
		// field does not survive the reload.
		man.current_level++;
		PlayerPrefs.SetInt("current_level", man.current_level);
		SceneManager.LoadScene(1);
	}
	
	public void main_menu_but()
	{
		
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
		
		manage_click_audio();
		SceneManager.LoadScene (0);
	}

	public void pause_but()
	{
		
		if(remove_ads == 10)
		{

		}
		else
		{

			ad.showInterstitial();
		}
		
		manage_click_audio();
		
		Time.timeScale = 0;
		man.select_canvas(3);
	}

	public void resume_but()
	{
		manage_click_audio();
		Time.timeScale = 1;
		man.select_canvas(0);
	}
		
	
	private void manage_click_audio()
	{
		audio_status = PlayerPrefs.GetInt("audio_status");
		
		if(audio_status == 0 && !sound_click_source.isPlaying)
		{	
			sound_click_source.Play();
		}
	}

	void Update () {

		if(remove_ads == 10)
		{
		}
		else
		{
			// Polls every frame and requests a new interstitial whenever none is ready, so one is
			// usually available after each show.
			if(!ad.isInterstitialReady())
			{
				ad.loadInterstitial();
			}
		}
	}
}
