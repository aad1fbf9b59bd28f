/*
 * Drives a car through four WheelColliders from input values that UI callbacks set (set_acc,
 * set_h, set_brake, shift_gear), or from device tilt in control mode 3. It also plays engine,
 * brake and impact sounds. Start caches scene objects found by name and reads the control mode and
 * audio setting from PlayerPrefs. Each Update then copies the game-over flag from the manager
 * component, applies steering, torque and braking, and forces a hard stop once level_status is
 * true. Touching an object named base_collider sets the game-over flag on both this script and the
 * manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.Audio;

public class car_movement : MonoBehaviour {
	

//	 car public vars
	public WheelCollider wc_fr;
	public WheelCollider wc_fl;
	public WheelCollider wc_rr;
	public WheelCollider wc_rl;
	public bool level_status;
	public bool game_over;
	private GameObject manager;
	public Texture gear_on;
	public Texture gear_off;
//	 car private vars
	private float motor_speed;
	private float steer_angle;
	private float brake_force;
	private float engine_vol;
	private float brake_vol;
	
	private int brake;
	private int v;
	/// <summary>
	/// Holds 1 or -1 and multiplies motor torque, so -1 drives the wheels in the opposite
	/// direction.
	/// </summary>
	private int gear;
//	controls= 1 > steering, 2 > buttons, 3 > tilt
	private int cont;
	/// <summary>
	/// Steering input scaled by steer_angle, so h = 0.5 gives a 10 degree front wheel angle; in
	/// control mode 3, Update overwrites it every frame from tilt, so set_h has no lasting effect
	/// there.
	/// </summary>
	public float h;

	//	 Audio private vars 
	private AudioSource sound_crate_source;
	private AudioSource sound_wooden_barrel_source;
	private AudioSource sound_metal_barrel_source;
	private AudioSource sound_engine_source;
	private AudioSource sound_brake_source;
	
	private AudioClip sound_crate_clip;
	private AudioClip sound_wooden_barrel_clip;
	private AudioClip sound_metal_barrel_clip;
	private AudioClip sound_engine_clip;
	private AudioClip sound_brake_clip;
		
	private int audio_status;
	
	void Start()
	{
		level_status = false;
		game_over = false;
		manager = GameObject.Find ("manager");

		motor_speed = 350.0f;
		brake_force = 1000.0f;
		steer_angle = 20.0f;
		v = 0;
		brake = 0;
		gear = 1;
		// GetInt returns 0 when no control was ever chosen, which leaves tilt steering off.
		cont = PlayerPrefs.GetInt("control_selected");
		
		h = 0;
		
		//	reference to all the audio sources
		sound_crate_source = GameObject.Find("crate_sound").GetComponent<AudioSource>();
		sound_wooden_barrel_source = GameObject.Find("wooden_barrel_sound").GetComponent<AudioSource>();
		sound_metal_barrel_source = GameObject.Find("metal_barrel_sound").GetComponent<AudioSource>();
		sound_engine_source = GameObject.Find("engine_sound").GetComponent<AudioSource>();
		sound_brake_source = GameObject.Find("brake_sound").GetComponent<AudioSource>();

		// reference to all the audio clips
		sound_crate_clip = sound_crate_source.clip;
		sound_wooden_barrel_clip = sound_wooden_barrel_source.clip;
		sound_metal_barrel_clip = sound_metal_barrel_source.clip;	

		//	 audio status check various var gets and sets
		audio_status = PlayerPrefs.GetInt("audio_status");
		// A stored 0 means sound on; any other value keeps the engine silent and also skips
		// adjust_sound_vol and the impact sounds.
		if(audio_status == 0)
		{
			sound_engine_source.Play();
		}
	}

	public void shift_gear()
	{
		// Negating flips between 1 and -1, and the button texture follows the new sign.
		gear = ( -1 * gear );
		
		if(gear > 0)
		{
			GameObject.Find("gear_button").GetComponent<RawImage>().texture = gear_on;
		}
		else
		{
			GameObject.Find("gear_button").GetComponent<RawImage>().texture = gear_off;
		}
		
	}

	public void set_acc(int acc_val)
	{
		v = acc_val;
	}

	public void set_h(float h_val)
	{
		h = h_val;
	}

	public void set_brake(int brake_val)
	{
		brake = brake_val;
	}
	
	public void level_clear_action()
	{
		if (level_status)
		{
			// Brake 100 gives 100 * 1000 = 100000 torque per wheel; Update calls this after its
			// own brake assignment, so this value wins on every frame while level_status is true.
			set_brake(100);
			wc_fl.brakeTorque = brake * brake_force;
			wc_fr.brakeTorque = brake * brake_force;
			wc_rl.brakeTorque = brake * brake_force;
			wc_rr.brakeTorque = brake * brake_force;
		}
	}

	/// <summary>
	/// Ramps engine volume by 0.01 per frame toward 0.5 while the throttle value v is nonzero, and
	/// back toward 0.1 when v is 0; from 0, ten frames of throttle reach 0.1. Speed here is the
	/// integer throttle input, not body velocity, so any nonzero v passes the 0.09 test.
	/// </summary>
	public void adjust_sound_vol()
	{
		float speed;

		speed = Mathf.Abs(v);
		if (speed > 0.09) 
		{
			engine_vol = engine_vol + 0.01f;
			
			if(engine_vol > 0.5)
			{
				
				engine_vol = 0.5f;
			}
			
		}
		
		if (speed == 0) 
		{
			engine_vol = engine_vol - 0.01f;
			
			if(engine_vol < 0.1)
			{
				
				engine_vol = 0.1f;
			}
		}
		
		
		if(brake == 1)
		{
			if(!sound_brake_source.isPlaying)
			{
				
				sound_brake_source.Play();
			}
			
			// Mutes the brake sound when the world z velocity is under 1, so braking while almost
			// stopped is silent.
			if(Mathf.Abs(gameObject.GetComponent<Rigidbody>().velocity.z) < 1)
			{
				
				brake_vol = 0;
			}
			else
			{
				
				brake_vol = 1;
			}
		}
		
		sound_brake_source.volume = brake_vol;
		sound_engine_source.volume = engine_vol; 
	}

	// Update is called once per frame
	void Update () {

		game_over = manager.GetComponent<manager>().gameover;

		if(cont == 3)
		{
			h = Input.acceleration.x;
		}

		// Only the front wheels steer, while all four get equal motor torque; for example v = 1
		// with gear = -1 gives -350 per wheel.
		wc_fl.steerAngle = h * steer_angle;
		wc_fr.steerAngle = h * steer_angle;
		wc_rl.motorTorque = v * gear * motor_speed;
		wc_fl.motorTorque = v * gear * motor_speed;
		wc_fr.motorTorque = v * gear * motor_speed;
		wc_rr.motorTorque = v * gear * motor_speed;
		wc_fl.brakeTorque = brake * brake_force;
		wc_fr.brakeTorque = brake * brake_force;
		wc_rl.brakeTorque = brake * brake_force;
		wc_rr.brakeTorque = brake * brake_force;

		//	 if the level has been cleared, brake hard
		//	 to stop the car
		level_clear_action();

		if(audio_status == 0 && !game_over && !level_status)
		{
			adjust_sound_vol();
		}

	}
	
	void OnTriggerEnter(Collider col)
	{
		// The name check means only that collider ends the game; the manager flag is set too, so
		// the next Update reads true back.
		if(col.transform.name ==  "base_collider")
		{	
			manager.GetComponent<manager>().gameover = true;
			game_over = true;
		}
	}
	
	
	void OnCollisionEnter(Collision c)
	{
		if(audio_status == 0)
		{
			// Each sound plays only if it is not already playing, so repeated hits in quick
			// succession do not restart the clip.
			if(c.transform.tag == "wood_crate" && !sound_crate_source.isPlaying)
			{
				sound_crate_source.Play();
			}
			
			if(c.transform.tag == "wood_barrel" && !sound_wooden_barrel_source.isPlaying)
			{
				sound_wooden_barrel_source.Play();
			}
			
			if(c.transform.tag == "metalbarrel" && !sound_metal_barrel_source.isPlaying)
			{
				sound_metal_barrel_source.Play();
			}
		}
	}
}
