/*
 * Runs the main menu: four canvases (menu, levels, controls, exit), three pages of level buttons,
 * control-mode and audio toggles saved in PlayerPrefs, and interstitial or banner ads unless
 * ads_removed equals 10. Start caches every object with GameObject.Find before hiding any of them,
 * because Find only returns active objects. Level buttons show a lock or a level texture according
 * to the levels_unlocked preference, and star icons show the per-level stars preference. Update
 * polls preferences written by iap_manager, so an ad-removal or level-unlock purchase takes effect
 * without reloading the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 
using UnityEngine.UI;


public class main_gui : MonoBehaviour {

	admob.Admob ad;
	
	private int remove_ads;
	private int levels_unlocked;
	private int stars;
	
	private bool main_menu_open;
	private bool levels_unlocked_all_count;
	
	public int level_pair_counter;
	
	public int audio_status;
	public int levels_unlocked_all;

	private GameObject canvas_menu;
	private GameObject canvas_levels;
	private GameObject canvas_controls;
	private GameObject canvas_exit;
	private GameObject level_pair1, level_pair2, level_pair3;
	private GameObject prev_but, next_but;
	private GameObject loading_image;
	private GameObject tilt_but, but_but, ster_but;
	
	public Texture audio_on;
	public Texture audio_off;
	public Texture tilt, but, ster, tilt_selected, but_selected, ster_selected;
	
	public Texture stars1, stars2, stars3;
	private AudioSource sound_click_source;


	// textures for level buttons
	public Texture level2, level3, level4, level5, level6, level7, level8, level9, level10, level11, level12, level13, level14, level15, level16, level17, level18;
	public Texture level19, level20, level21, level22, level23, level24;
	
	// texture 2 array
	public Texture[] levels;
	public Texture level_lock;

	public void set_texture_array()
	{
		
		// 23 slots cover levels 2 through 24.
		levels = new Texture[23];
		levels[0] = level2;
		levels[1] = level3;
		levels[2] = level4;
		levels[3] = level5;
		levels[4] = level6;
		levels[5] = level7;
		levels[6] = level8;
		levels[7] = level9;
		levels[8] = level10;
		levels[9] = level11;
		levels[10] = level12;
		levels[11] = level13;
		levels[12] = level14;
		levels[13] = level15;
		levels[14] = level16;
		levels[15] = level17;
		levels[16] = level18;
		levels[17] = level19;
		levels[18] = level20;
		levels[19] = level21;
		levels[20] = level22;
		levels[21] = level23;
		levels[22] = level24;
	}

	private void set_level_but_tex(int unlocked)
	{	
		// For unlocked = 5, buttons level2 to level5 get their own textures and level6 to level24
		// get level_lock.
		for(int i = 2; i < 25; i++)
		{
			if(i > unlocked)
			{	
				GameObject.Find("level" + i).GetComponent<RawImage>().texture = level_lock;
				
			}
			else
			{
				
				GameObject.Find("level" + i).GetComponent<RawImage>().texture = levels[i - 2];
			}
		}
		
		
	}

	/// <summary>
	/// Raises a stored 0 (never set) to 1 so level 1 is always playable; values above 1 are kept,
	/// and the stored value is returned.
	/// </summary>
	private int get_levels_unlock_for_firsttime()
	{
		levels_unlocked = PlayerPrefs.GetInt("levels_unlocked");
		if(levels_unlocked > 1)
		{
			
		}
		else
		{
			PlayerPrefs.SetInt("levels_unlocked", 1);
		}

		levels_unlocked = PlayerPrefs.GetInt("levels_unlocked");

		return levels_unlocked;
	}

	// Use this for initialization
	void Start () {
		
		levels_unlocked_all_count = false;

		levels_unlocked_all = PlayerPrefs.GetInt("all_levels_unlocled");

		remove_ads = PlayerPrefs.GetInt("ads_removed");
				
		manage_audio();
		
		level_pair_counter = 1;
		
		level_pair1 = GameObject.Find("level_pair1");
		level_pair2 = GameObject.Find("level_pair2");
		level_pair3 = GameObject.Find("level_pair3");
		
		prev_but = GameObject.Find("level_prev");
		next_but = GameObject.Find("level_next");
		
		tilt_but = GameObject.Find("tilt_but");
		ster_but = GameObject.Find("steer_but");
		but_but = GameObject.Find("but");
		
		loading_image = GameObject.Find("loading");
		
		// Hidden only after Find has cached it, since an inactive object could not be found.
		loading_image.SetActive(false);
		
		canvas_menu = GameObject.Find("menu_canvas");
		canvas_levels = GameObject.Find("level_canvas");
		canvas_controls = GameObject.Find("control_canvas");
		canvas_exit = GameObject.Find("exit_canvas");
		
		set_texture_array();

		// These texture passes call Find on level and star buttons, so they must run before
		// select_specific_level_pair and select_specific_canvas hide them.
		levels_unlocked = get_levels_unlock_for_firsttime();
		set_level_but_tex(levels_unlocked);
		set_level_stars_tex();
	
		select_specific_level_pair(1);
		
		select_specific_canvas(1);
		main_menu_open = true;
		
		sound_click_source = GameObject.Find("click_audio").GetComponent<AudioSource>();
		
		ad = admob.Admob.Instance();

		ad.initAdmob("YOUR_BANNER_AD_UNIT_ID", "YOUR_INTERSTITIAL_AD_UNIT_ID");

		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.loadInterstitial();
			ad.showBannerRelative(admob.AdSize.Banner, admob.AdPosition.TOP_CENTER, 5);
		}
	}

	
	private void set_level_stars_tex()
	{
		for(int i = 1; i < 25 ; i++)
		{
			
			stars = PlayerPrefs.GetInt("stars" + i);

			// Zero stars hides the star object; values above 3 leave whatever texture it already
			// had.
			if(stars > 0)
			{
				
				if(stars == 1)
				{
					GameObject.Find("lev_stars" + i).GetComponent<RawImage>().texture = stars1;
				}
				else if(stars == 2)
				{
					GameObject.Find("lev_stars" + i).GetComponent<RawImage>().texture = stars2;
				}
				else if(stars == 3)
				{
					GameObject.Find("lev_stars" + i).GetComponent<RawImage>().texture = stars3;
				}
			}
			else
			{
				GameObject.Find("lev_stars" + i).SetActive(false);
			}
		}
		
	}


	
	private void manage_click_audio()
	{
		audio_status = PlayerPrefs.GetInt("audio_status");
		
		if(audio_status == 0 && !sound_click_source.isPlaying)
		{	
			sound_click_source.Play();
		}
	}
	
	private void manage_audio()
	{		
		audio_status = PlayerPrefs.GetInt("audio_status");	
		
		if(audio_status == 0)
		{
			GameObject.Find("audio").GetComponent<RawImage>().texture = audio_on;
		}
		else
		{
			GameObject.Find("audio").GetComponent<RawImage>().texture = audio_off;
		}
	}
	
	public void disable_all_canvas()
	{
		canvas_menu.SetActive(false);
		canvas_levels.SetActive(false);
		canvas_controls.SetActive(false);
		canvas_exit.SetActive(false);
	}
	
	/// <summary>
	/// Accepts 1 to 4; any other value leaves every canvas hidden and main_menu_open unchanged.
	/// </summary>
	public void select_specific_canvas(int can)
	{
		disable_all_canvas();
		switch(can)
		{
			case 1:
				canvas_menu.SetActive(true);
				main_menu_open = true;
			break;
			
			case 2:
				canvas_levels.SetActive(true);
				main_menu_open = false;
			break;
			
			case 3:
				canvas_controls.SetActive(true);
				main_menu_open = false;
			break;
			
			case 4:
				canvas_exit.SetActive(true);
				main_menu_open = false;
			break;
		}
	}
	
	public void play_but()
	{
		
		manage_click_audio();
		select_specific_canvas(2);
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
	}
	
	public void select_specific_level_pair(int pair)
	{
		prev_but.SetActive(false);
		next_but.SetActive(false);
		level_pair1.SetActive(false);
		level_pair2.SetActive(false);
		level_pair3.SetActive(false);
		
		
		
		// Prev appears only on pairs 2 and 3 and next only on pairs 1 and 2, which keeps
		// level_pair_counter within 1 to 3.
		switch(pair)
		{
		case 1:
			level_pair1.SetActive(true);
			next_but.SetActive(true);
			break;
			
		case 2:
			level_pair2.SetActive(true);
			prev_but.SetActive(true);
			next_but.SetActive(true);
			break;
			
		case 3:
			level_pair3.SetActive(true);
			prev_but.SetActive(true);
			break;
		}
	}
	
	public void level_prev_but()
	{
		manage_click_audio();
		
		level_pair_counter--;
		select_specific_level_pair(level_pair_counter);
	}
	
	public void level_next_but()
	{
		
		manage_click_audio();
		
		level_pair_counter++;
		select_specific_level_pair(level_pair_counter);
	}
	
	public void level_back_but()
	{
		manage_click_audio();
		
		select_specific_canvas(1);
		
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
		
		
	}


	public void control_but()
	{
		manage_click_audio();
		
		ster_but.GetComponent<RawImage>().texture = ster;
		but_but.GetComponent<RawImage>().texture = but;
		tilt_but.GetComponent<RawImage>().texture = tilt;
		
		
		switch(PlayerPrefs.GetInt("control_selected"))
		{
		case 1:
			ster_but.GetComponent<RawImage>().texture = ster_selected;
			break;
			
		case 2:
			but_but.GetComponent<RawImage>().texture = but_selected;
			break;
			
		case 3:
			tilt_but.GetComponent<RawImage>().texture = tilt_selected;
			break;
		
		}
		
		select_specific_canvas(3);
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
	}
	
	public void exit_but()
	{
		manage_click_audio();
		
		select_specific_canvas(4);
	}

	public void exit_yes_but()
	{
			manage_click_audio();
			
		Application.Quit();
	}

	public void exit_no_but()
	{
		manage_click_audio();
		
		select_specific_canvas(1);
		
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}
	}

	
	public void control_selected_but(int selection)
	{
		
		manage_click_audio();
		
		PlayerPrefs.SetInt("control_selected", selection);
		
		select_specific_canvas(1);
		if(remove_ads == 10)
		{
			
		}
		else
		{
			ad.showInterstitial();
		}

	}
	
	public void audio_but()
	{
		
		audio_status = PlayerPrefs.GetInt("audio_status");
		
		// Toggles between 0 (on) and 1 (off); manage_audio then updates the icon.
		if(audio_status == 0)
		{
			PlayerPrefs.SetInt("audio_status", 1);
		}
		else
		{
			PlayerPrefs.SetInt("audio_status", 0);
		}
		manage_audio();
	}
	
	
	public void share_but()
	{
		manage_click_audio();
	}
	
	public void more_games_but()
	{
		manage_click_audio();
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample%20Studio&hl=en");
	}
	
	public void lev_but(int level_no)
	{
			manage_click_audio();
		
		levels_unlocked = PlayerPrefs.GetInt("levels_unlocked");
		
		// A locked level does nothing here apart from the click sound.
		if(levels_unlocked >= level_no)
		{
			PlayerPrefs.SetInt("current_level", level_no);
			
			loading_image.SetActive(true);
			
			if(remove_ads == 10)
			{
				
			}
			else
			{
				ad.showInterstitial();
			}
			SceneManager.LoadScene(1);
			
		}
	}
	
	
	public void refresh_levels_after_unlock_purchase()
	{
		PlayerPrefs.SetInt("levels_unlocked", 24);
		
		// All pages are activated first so set_level_but_tex can find every button;
		// select_specific_level_pair then hides all but the current page.
		level_pair1.SetActive(true);
		level_pair2.SetActive(true);
		level_pair3.SetActive(true);
		
		levels_unlocked = get_levels_unlock_for_firsttime();
		set_level_but_tex(levels_unlocked);
		
		select_specific_level_pair(level_pair_counter);
	}
	
	// Update is called once per frame
	void Update () {
		
		// Re-read every frame so an ad-removal purchase stops ad loading immediately.
		remove_ads = PlayerPrefs.GetInt("ads_removed");

		if(remove_ads == 10)
		{
		}
		else
		{
			if(!ad.isInterstitialReady())
			{
				ad.loadInterstitial();
			}
		}

		
		// Escape on the main menu opens the exit canvas, and on any other canvas returns to the
		// menu.
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			manage_click_audio();
			if(main_menu_open)
			{
				select_specific_canvas(4);
			}
			else
			{
				select_specific_canvas(1);
			}
		}
		
		levels_unlocked_all = PlayerPrefs.GetInt("all_levels_unlocled");
		
		if(levels_unlocked == 24)
		{
			
		}
		else
		{
			
			// levels_unlocked_all_count makes the refresh run once, even though the preference
			// stays 24 on later frames.
			if(levels_unlocked_all == 24 && !levels_unlocked_all_count)
			{
				levels_unlocked_all_count = true;
				refresh_levels_after_unlock_purchase();
			}
		}
		
	}
}
