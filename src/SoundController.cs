/*
 * Drives a vehicle's audio from the VehicleController singleton. Start creates one child
 * AudioSource per clip: two looping engine sources that begin playing silently, and sources for
 * crash, scrape and shift that play only on request. Each frame Update crossfades the two engine
 * loops from throttle input and speed percentage. A gear shift opens a short window in which the
 * throttle loop is muted. The crash and explosion calls stop both engine loops and disable the
 * component, so Update no longer runs after them.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	bool debug;
	public AudioClip engineThrottle;
	public AudioClip engineNoThrottle;
	public AudioClip crashHiSpeed;
	public AudioClip scrapeNoise;
	public AudioClip shiftTrigger;
    public AudioClip explosionNoise;
	
	public float engineThrottleVolume = 0.35f;
	public float engineThrottlePitchFactor = 1.0f;
	public float engineNoThrottleVolume = 0.35f;
	public float engineNoThrottlePitchFactor = 1.0f;
	public float crashHighVolume = 0.75f;
	public float scrapeNoiseVolume = 1.0f;
	public float shiftTriggerVolume = 1.0f;
	
	AudioSource engineThrottleSource;
	AudioSource engineNoThrottleSource;
	AudioSource crashHiSpeedSource;
	AudioSource scrapeNoiseSource;
	AudioSource shiftTriggerSource;
	
	VehicleController _VehicleController;

	float volumeFactor;
	int i;
	int k;
	
	float _ChangeGearsTimer;
	
	public void SetDebug(bool db){
		debug = db;
	}
	
	/// <summary>
	/// Builds a child object named audio at the given local position with an AudioSource holding
	/// the clip. Looping sources start at zero volume so Update can fade them in, and playOnAwake
	/// is off so only an explicit Play starts a sound.
	/// </summary>
	AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, Vector3 position){
		GameObject soundObject = new GameObject("audio");
		soundObject.transform.parent = transform;
		soundObject.transform.localPosition = position;
		soundObject.transform.localRotation = Quaternion.identity;
		soundObject.AddComponent(typeof(AudioSource));
		soundObject.GetComponent<AudioSource>().clip = clip;
		soundObject.GetComponent<AudioSource>().playOnAwake = false;
		
		if(loop){
			soundObject.GetComponent<AudioSource>().volume = 0;
			soundObject.GetComponent<AudioSource>().loop = true;
		} else {
			soundObject.GetComponent<AudioSource>().loop = false;
		}
		
		if(playImmediately){
			soundObject.GetComponent<AudioSource>().Play();
		}
		
		return soundObject.GetComponent<AudioSource>();
	}
	
	void Start () {
        // Relies on VehicleController.Awake having set Instance; Awake runs before any Start.
        _VehicleController = VehicleController.Instance;
		engineThrottleSource = CreateAudioSource(engineThrottle, true, true, Vector3.zero);
		engineThrottleSource.volume = 0.0f;
		engineThrottleSource.pitch = 0.0f;
		engineNoThrottleSource = CreateAudioSource(engineNoThrottle, true, true, Vector3.zero);
		engineNoThrottleSource.volume = 0.0f;
		engineNoThrottleSource.pitch = 0.0f;
		crashHiSpeedSource = CreateAudioSource(crashHiSpeed, false, false, Vector3.zero);
		scrapeNoiseSource = CreateAudioSource(scrapeNoise, false, false, Vector3.zero);
		shiftTriggerSource = CreateAudioSource(shiftTrigger, false, false, Vector3.zero);
		shiftTriggerSource.volume = shiftTriggerVolume;
	}

	
	void Update () {
        // After the vehicle is wrecked, the volumes are left as they are.
        if (_VehicleController._IsCollided)
            return;

        // For 0.3 s after PlayShiftSound only the no-throttle loop sounds, scaled by speed: at 30
        // of 40 max speed the volume is 0.35 × 0.75 = 0.2625.
        if (_ChangeGearsTimer > 0)
        {
            _ChangeGearsTimer -= Time.deltaTime;

            engineNoThrottleSource.volume = engineNoThrottleVolume * _VehicleController._SpeedPercentage;
            engineNoThrottleSource.pitch = engineNoThrottlePitchFactor * _VehicleController._SpeedPercentage;
            engineThrottleSource.volume = 0.0f;
            engineThrottleSource.pitch = 0.0f;
        }
        else if (_VehicleController._AccelerationInput > 0)
        {
            engineNoThrottleSource.volume = 0.0f;
            engineThrottleSource.volume = engineThrottleVolume * _VehicleController._SpeedPercentage;
            engineThrottleSource.pitch = engineThrottlePitchFactor * _VehicleController._SpeedPercentage;
        }
        else
        {
            engineNoThrottleSource.volume = engineNoThrottleVolume * _VehicleController._SpeedPercentage;
            engineNoThrottleSource.pitch = engineNoThrottlePitchFactor * _VehicleController._SpeedPercentage;
            // Coasting keeps a quiet throttle layer at a fixed 0.1 × speed percentage under the
            // no-throttle loop.
            engineThrottleSource.volume = 0.1f * _VehicleController._SpeedPercentage;
            engineThrottleSource.pitch = engineThrottlePitchFactor * _VehicleController._SpeedPercentage;
        }
	}
	

	/// <summary>
	/// Crash volume equals the speed percentage at impact, for example 0.5 at 20 of 40. Disabling
	/// the component stops Update from restarting the engine loops.
	/// </summary>
	public void PlayCrashSound(){
		crashHiSpeedSource.volume = _VehicleController._SpeedPercentage;
        crashHiSpeedSource.Play();
        engineThrottleSource.Stop();
        engineNoThrottleSource.Stop();
        enabled = false;
	}
	
	public void PlayScrapeSound(){
		scrapeNoiseSource.Play();
	}
	
	/// <summary>
	/// Starts the 0.3 s window in which Update mutes the throttle loop. PlayOneShot lets shifts
	/// that overlap sound together.
	/// </summary>
	public void PlayShiftSound(){
		shiftTriggerSource.PlayOneShot(shiftTrigger);
		_ChangeGearsTimer = 0.3f;
	}

    /// <summary>
    /// Plays explosionNoise through the crash source by swapping its clip, which stays swapped
    /// afterwards. Full volume, engine loops stopped.
    /// </summary>
    public void PlayExplosionSound()
    {
        crashHiSpeedSource.clip = explosionNoise;
        crashHiSpeedSource.volume = 1f;
        crashHiSpeedSource.Play();
        engineThrottleSource.Stop();
        engineNoThrottleSource.Stop();
        enabled = false;
    }
}
