/*
 * Keeps a vehicle moving forward along z between a minimum and a maximum speed. Each physics step
 * reads steering and throttle/brake from the RoadController singleton and turns them into forces
 * on the Rigidbody and yaw and pitch tilts of two visual body transforms. Update spins the wheels
 * from z velocity and picks a gear from the speed percentage, asking SoundController for a shift
 * sound on each change. Hits with AI-tagged objects reduce lives or end the run, and ice and
 * landmines arrive through public methods. A wreck turns on gravity, calls RoadController.GameOver
 * and plays the crash or explosion sound.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour {

    /// <summary>
    /// Set in Awake so other components' Start can read it; a later instance overwrites it.
    /// </summary>
    public static VehicleController Instance;
    private Rigidbody _Rigidbody;

    public Transform _Transform;

    /// <summary>
    /// Rebuilt every physics step: acceleration is 1 with the pedal and 0.05 while steering or
    /// skidding; steering is ±0.01 or 0.
    /// </summary>
    public float _AccelerationInput;
    public float _BrakeInput;
    public float _SteerInput;
    public float _SteerInputOld;

    /// <summary>
    /// Force scales for acceleration, braking and steering; OnEnable raises each one by a stored
    /// upgrade fraction.
    /// </summary>
    public float _AccelerationMod;
    public float _BrakeMod;
    public float _SteerMod;

    public float _CurrentSpeed;
    public float _MinSpeed = 15F;
    public float _MaxSpeed = 40F;

    /// <summary>
    /// z speed divided by _MaxSpeed, set at the end of FixedUpdate; it drives the gears, engine
    /// sound and score.
    /// </summary>
    public float _SpeedPercentage;
    public float _ScorePercentage;

    public Transform _MainBody;
    public Transform _Body;

    public Transform[] _Wheels;
    public Vector3 _WheelForward = Vector3.forward;
    public Vector3 _PropForward = Vector3.zero;

    /// <summary>
    /// Starting local yaw of each body transform, the rest angle that tilts return to.
    /// </summary>
    private float _OriginalYMainBody;
    private float _OriginalYBody;

    public int _Gear = 1;
    public bool _HasGears = true;

    /// <summary>
    /// Suffix for the PlayerPrefs keys speed, brake and handling.
    /// </summary>
    public int _VehicleIndex = -1;

    public GameObject _Shadow;
    public GameObject _SparksL;
    public GameObject _SparksR;

    private SoundController _SoundController;

    /// <summary>
    /// Set once the vehicle is wrecked. It makes the wreck sequence run once and freezes engine
    /// sound updates.
    /// </summary>
    public bool _IsCollided;
    private Rigidbody[] _Rigidbodies;

    /// <summary>
    /// Shown on the car health slider. Side hits lower it, and head-on AI hits set it to 0.
    /// </summary>
    public float _Lives = 1f;

    /// <summary>
    /// Ice skid state: time left in the skid, time until the skid direction flips, and the current
    /// skid yaw offset.
    /// </summary>
    private float _LoseControlTimer;
    private float _LoseControlChangeSteeringTimer;

    private float _LoseControlAngle;

    void Awake()
    {
        Instance = this;
    }

	void Start () {
        _Rigidbody = GetComponent<Rigidbody>();
		_Transform = transform;
        _Rigidbody.velocity = new Vector3(0F, 0F, _MinSpeed);

        _OriginalYMainBody = _MainBody.localRotation.eulerAngles.y;
        _OriginalYBody = _Body.localRotation.eulerAngles.y;
        _Gear = 1;

        _SoundController = GetComponent<SoundController>();
        _IsCollided = false;

        // Includes this object's own Rigidbody. All the others are made kinematic so the vehicle
        // moves as one body until a crash frees them.
        _Rigidbodies = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rgbd in _Rigidbodies )
        {
            if (rgbd != _Rigidbody)
                rgbd.isKinematic = true;
        }


        // Score threshold of 1.2 × min speed as a fraction of max: with defaults 15 × 1.2 / 40 =
        // 0.45, so GetScore returns 0 below 45% speed.
        _ScorePercentage = _MinSpeed * 1.2f / _MaxSpeed;

        _LoseControlTimer = 0F;
        _LoseControlChangeSteeringTimer = 0F;

        //Set the light for vehicle
        if ( !RoadController.Instance._IsNight )
        {
            // In daytime the first child Light found is switched off.
            Light VehicleLight = GetComponentInChildren<Light>();
            if (VehicleLight)
                VehicleLight.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Each stored value is a fraction added on top, so a mod of 100 with a saved 0.2 becomes
        // 120. This runs on every enable, and each run multiplies again.
        if (PlayerPrefs.HasKey("speed" + _VehicleIndex))
            _AccelerationMod += _AccelerationMod * PlayerPrefs.GetFloat("speed" + _VehicleIndex);

        if (PlayerPrefs.HasKey("brake" + _VehicleIndex))
            _BrakeMod += _BrakeMod * PlayerPrefs.GetFloat("brake" + _VehicleIndex);

        if (PlayerPrefs.HasKey("handling" + _VehicleIndex))
            _SteerMod += _SteerMod * PlayerPrefs.GetFloat("handling" + _VehicleIndex);
    }
	
	void Update () {
        // While the time scale is zero, wheels don't spin and gears don't change.
        if (Time.timeScale == 0)
            return;

        int i = 0;
		foreach (Transform wheel in _Wheels) {
            // With _PropForward set, every wheel after the first spins about that axis instead.
            // The rate is |z velocity| × 100 degrees per second, times the axis length.
            if (i > 0 && _PropForward != Vector3.zero)
			    wheel.Rotate(_PropForward * Mathf.Abs(_Rigidbody.velocity.z) * Time.deltaTime * 100F);
            else
                wheel.Rotate(_WheelForward * Mathf.Abs(_Rigidbody.velocity.z) * Time.deltaTime * 100F);
            i++;
		}

        // Speed bands map to gears: below 0.3 is gear 1, then a step every 0.15 up to gear 6 at
        // 0.9 and above. For example, 0.5 falls in [0.45, 0.6) and gives gear 3. A shift sound
        // plays only when the band changes.
        if ( _HasGears )
        { 
            if (_SpeedPercentage < 0.3f)
            {
                if (_Gear != 1 )
                {
                    _Gear = 1;
                    _SoundController.PlayShiftSound();
                }
            }
            else if (_SpeedPercentage < 0.45f)
            {
                if (_Gear != 2)
                {
                    _Gear = 2;
                    _SoundController.PlayShiftSound();
                }
            }
            else if (_SpeedPercentage < 0.6f)
            {
                if (_Gear != 3)
                {
                    _Gear = 3;
                    _SoundController.PlayShiftSound();
                }
            }
            else if (_SpeedPercentage < 0.75f)
            {
                if (_Gear != 4)
                {
                    _Gear = 4;
                    _SoundController.PlayShiftSound();
                }
            }
            else if (_SpeedPercentage < 0.9f)
            {
                if (_Gear != 5)
                {
                    _Gear = 5;
                    _SoundController.PlayShiftSound();
                }
            }
            else
            {
                if (_Gear != 6)
                {
                    _Gear = 6;
                    _SoundController.PlayShiftSound();
                }
            }
        }
    }

	void FixedUpdate () {
        // Once the game is over, all driving stops, including the minimum-speed floor.
        if (RoadController.Instance._IsGameOver)
            return;

        _AccelerationInput = 0;
        _BrakeInput = 0;
        _SteerInput = 0;

        // During an ice skid, player input is ignored.
        if (_LoseControlTimer <= 0)
        {
            // Controlls
            if (RoadController.Instance._TiltControls)
            {
                float OffSet = Input.acceleration.x - RoadController.Instance._AccelerationOffsetX;
                // Dead zone of ±0.1 around the calibrated offset. Outside it, the tilt from that
                // offset is used and clamped to ±0.01.
                if (OffSet < -0.1F || OffSet > 0.1F)
                {
                    _SteerInput = OffSet;
                    // Any offset past the dead zone already exceeds 0.01, so tilt steering ends up
                    // exactly ±0.01, the same as the buttons.
                    _SteerInput = Mathf.Clamp(_SteerInput, -0.01f, 0.01f);

                    // A small forward push while steering, which also keeps SoundController on the
                    // throttle loop.
                    _AccelerationInput = 0.05F;

                    // Rotate Main Body / Car
                    Vector3 currAngle = _MainBody.localRotation.eulerAngles;

                    float yaw = currAngle.y;
                    // Target yaw is 3000 × ±0.01 = ±30 degrees from rest. It is approached by a
                    // fraction of 0.001 × speed per step, for example 1.5% at speed 15.
                    yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody + (3000F * _SteerInput), 0.001F * _CurrentSpeed);
                    currAngle.y = yaw;

                    _MainBody.localRotation = Quaternion.Euler(currAngle);
                }
                else
                {
                    Vector3 currAngle = _MainBody.localRotation.eulerAngles;
                    float yaw = currAngle.y;

                    // With no steering, the body eases back to rest yaw three times faster than it
                    // turns away.
                    yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody, 0.003F * _CurrentSpeed);
                    currAngle.y = yaw;

                    _MainBody.localRotation = Quaternion.Euler(currAngle);
                }
            }
            else
            {

                if (RoadController.Instance._LeftRight < 0F)
                {
                    _SteerInput = -0.01f;
                    _AccelerationInput = 0.05F;

                    Vector3 currAngle = _MainBody.localRotation.eulerAngles;

                    float yaw = currAngle.y;
                    yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody + (3000F * _SteerInput), 0.001F * _CurrentSpeed);
                    currAngle.y = yaw;

                    _MainBody.localRotation = Quaternion.Euler(currAngle);
                }
                else if (RoadController.Instance._LeftRight > 0F)
                {
                    _SteerInput = 0.01f;
                    _AccelerationInput = 0.05F;

                    Vector3 currAngle = _MainBody.localRotation.eulerAngles;

                    float yaw = currAngle.y;
                    yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody + (3000F * _SteerInput), 0.001F * _CurrentSpeed);
                    currAngle.y = yaw;

                    _MainBody.localRotation = Quaternion.Euler(currAngle);
                }
                else
                {
                    Vector3 currAngle = _MainBody.localRotation.eulerAngles;

                    float yaw = currAngle.y;
                    yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody, 0.003F * _CurrentSpeed);
                    currAngle.y = yaw;

                    _MainBody.localRotation = Quaternion.Euler(currAngle);
                }
            }

            if (RoadController.Instance._AcceBrake > 0F)
            {
                _AccelerationInput = 1F;

                Vector3 currAngle = _Body.localRotation.eulerAngles;

                float pitch = currAngle.x;
                // A body with rest yaw 0 pitches to -2 degrees when accelerating; any other rest
                // yaw flips the sign. Braking below mirrors this.
                if (_OriginalYBody == 0)
                {
                    pitch = Mathf.LerpAngle(pitch, -2F, 0.05F);
                }
                else
                {
                    pitch = Mathf.LerpAngle(pitch, 2F, 0.05F);
                }
                currAngle.x = pitch;

                _Body.localRotation = Quaternion.Euler(currAngle);
            }
            else if (RoadController.Instance._AcceBrake < 0F)
            {
                _BrakeInput = 1F;

                Vector3 currAngle = _Body.localRotation.eulerAngles;

                float pitch = currAngle.x;
                if (_OriginalYBody == 0)
                {
                    pitch = Mathf.LerpAngle(pitch, 2F, 0.05F);
                }
                else
                {
                    pitch = Mathf.LerpAngle(pitch, -2F, 0.05F);
                }
                currAngle.x = pitch;

                _Body.localRotation = Quaternion.Euler(currAngle);
            }
            else
            {
                Vector3 currAngle = _Body.localRotation.eulerAngles;

                float pitch = currAngle.x;
                // With neither pedal pressed, the pitch relaxes toward 0 by 10% per step.
                pitch = Mathf.LerpAngle(pitch, 0F, 0.1F);
                currAngle.x = pitch;

                _Body.localRotation = Quaternion.Euler(currAngle);
            }
        }
        else
        {
            // Rotate Main Body / Vehicle
            _LoseControlTimer -= Time.fixedDeltaTime;
            _LoseControlChangeSteeringTimer -= Time.fixedDeltaTime;

            // Every 0.2 s the skid angle flips sign (+40, -40, +40…), swinging the body until the
            // skid timer runs out.
            if ( _LoseControlChangeSteeringTimer <= 0)
            {
                _LoseControlChangeSteeringTimer = 0.2F;
                _LoseControlAngle *= -1;

            }

            Vector3 currAngle = _MainBody.localRotation.eulerAngles;

            float yaw = currAngle.y;
            yaw = Mathf.LerpAngle(yaw, _OriginalYMainBody + _LoseControlAngle, 0.01F);
            currAngle.y = yaw;

            _MainBody.localRotation = Quaternion.Euler(currAngle);

            _AccelerationInput = 0.05F;
        }

        // Apply acceleration
        _CurrentSpeed = _Rigidbody.velocity.z;
        // Below max speed, acceleration adds a world z force. Otherwise z velocity drifts 0.1% per
        // step toward _MinSpeed, with y drifting toward 0 and x kept.
        if (_AccelerationInput > 0 && _CurrentSpeed < _MaxSpeed)
            _Rigidbody.AddForce(0F, 0F, _AccelerationInput * _AccelerationMod);
        else
        {
            Vector3 currVelocity = _Rigidbody.velocity;
            currVelocity = Vector3.Lerp(currVelocity, new Vector3(currVelocity.x, 0F, _MinSpeed), 0.001F);
            _Rigidbody.velocity = currVelocity;
        }

        // Apply brakes
        if (_BrakeInput > 0 && _CurrentSpeed > _MinSpeed)
		    _Rigidbody.AddForce(0F, 0F, -_BrakeInput * _BrakeMod);

        // Apply steering
        if (_SteerInput != 0)
        {
            // When steering starts or changes direction, x and y velocity are dropped at once
            // (Lerp with t = 1), so the new direction doesn't fight the leftover drift.
            if (_SteerInputOld != _SteerInput)
            {
                Vector3 currVelocity = _Rigidbody.velocity;
                currVelocity = Vector3.Lerp(currVelocity, new Vector3(0F, 0F, _Rigidbody.velocity.z), 1F);
                _Rigidbody.velocity = currVelocity;

            }

            // Lateral acceleration grows with forward speed: ±0.01 × _SteerMod × z velocity.
            float steering = _SteerInput * _SteerMod * _Rigidbody.velocity.z;
            _Rigidbody.AddForce(steering, 0, 0, ForceMode.Acceleration);
        }
        else
        {
            // Without steering, sideways and vertical velocity decay by 10% per step.
            Vector3 currVelocity = _Rigidbody.velocity;
            currVelocity = Vector3.Lerp(currVelocity, new Vector3(0F, 0F, _Rigidbody.velocity.z), 0.1F);
            _Rigidbody.velocity = currVelocity;
        }

        // Check Speed
        _CurrentSpeed = _Rigidbody.velocity.z;

        // Floor applied on each step that runs: z speed is raised back to _MinSpeed.
        if (_CurrentSpeed < _MinSpeed)
            _Rigidbody.velocity = new Vector3(_Rigidbody.velocity.x, 0F, _MinSpeed);

        _CurrentSpeed = _Rigidbody.velocity.z;

        // Kept so the next step can detect a change of steering direction.
        _SteerInputOld = _SteerInput;

        _SpeedPercentage = _CurrentSpeed / _MaxSpeed;
	}

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored while RoadController's distance value is below 0.1.
        if (RoadController.Instance._DistanceValue < 0.1F)
            return;

        if (collision.gameObject.CompareTag("AI")) 
        {
            // The other object's position in this vehicle's local space; |x| over 5 counts as a
            // side hit.
            Vector3 RelativePoint = _Transform.InverseTransformPoint(collision.collider.transform.position);
            Debug.Log("Player Collided with " + collision.gameObject.name + " Inverse: " + RelativePoint.x);

            if ( RelativePoint.x < -5F || RelativePoint.x > 5 )
            {
                // A side hit costs relative speed / 100, so an impact speed of 20 removes 0.2 of
                // the starting 1. Hits within ±5 are fatal.
                _Lives -= collision.relativeVelocity.magnitude / 100F;
            }
            else
            {
                _Lives = 0;
            }

            RoadController.Instance._CarHealthSlider.value = _Lives;

            if (_Lives <= 0)
            {
                // Turns on any box collider found on the wheels.
                foreach (Transform Item in _Wheels)
                {
                    BoxCollider BC = Item.GetComponent<BoxCollider>();
                    if (BC)
                        BC.enabled = true;
                }

                AIController AI = collision.gameObject.GetComponent<AIController>();
                if (AI)
                    AI.SetCollided();

                // The wreck sequence runs once; later fatal hits only update lives and the AI.
                if (!_IsCollided)
                {
                    if (_Shadow)
                        _Shadow.SetActive(false);

                    // Frees every child rigidbody with the vehicle's current velocity, so the
                    // parts carry on forward.
                    foreach (Rigidbody rgbd in _Rigidbodies)
                    {
                        if (rgbd != _Rigidbody)
                        {
                            rgbd.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                            rgbd.interpolation = RigidbodyInterpolation.Interpolate;
                            rgbd.isKinematic = false;
                            rgbd.velocity = _Rigidbody.velocity;
                        }
                    }

                    // Releases the main body's constraints and adds two small explosion impulses,
                    // one at the first contact point and one at the vehicle's position.
                    _Rigidbody.useGravity = true;
                    _Rigidbody.constraints = RigidbodyConstraints.None;
                    _Rigidbody.AddExplosionForce(2F, collision.contacts[0].point, 1F);
                    _Rigidbody.AddExplosionForce(4F, _Transform.position, 1F);

                    RoadController.Instance.GameOver();
                    _SoundController.PlayCrashSound();
                    _IsCollided = true;
                }
            }
            else
            {
                // Non-fatal hits only play a scrape.
                _SoundController.PlayScrapeSound();
            }
        }
    }

    /// <summary>
    /// Starts a 1 s skid that swings the body ±40 degrees around its rest yaw, flipping every 0.2
    /// s. FixedUpdate ignores input until it ends.
    /// </summary>
    public void CollidedWithIce()
    {
        _LoseControlTimer = 1F;
        _LoseControlChangeSteeringTimer = 0.2F;
        _LoseControlAngle = 40F;
    }

    /// <summary>
    /// Each mine costs one whole life while more than one remains; otherwise it wrecks the vehicle.
    /// Unlike an AI crash, the child rigidbodies stay kinematic.
    /// </summary>
    public void CollidedWithLandmine()
    {
        if (!_IsCollided)
        {
            if (_Lives > 1)
            {
                _Lives--;
                _SoundController.PlayExplosionSound();
            }
            else
            {
                if (_Shadow)
                    _Shadow.SetActive(false);

                foreach (Transform Item in _Wheels)
                {
                    BoxCollider BC = Item.GetComponent<BoxCollider>();
                    if (BC)
                        BC.enabled = true;
                }

                _Rigidbody.useGravity = true;
                _Rigidbody.constraints = RigidbodyConstraints.None;
                _Rigidbody.AddExplosionForce(10F, _Transform.position, 1F);

                RoadController.Instance.GameOver();
                _SoundController.PlayExplosionSound();
                _IsCollided = true;
            }
        }
    }

    /// <summary>
    /// Returns the speed percentage as score only at or above _ScorePercentage: with defaults, 0.5
    /// scores 0.5 while 0.4 scores 0.
    /// </summary>
    public float GetScore()
    {
        if (_SpeedPercentage >= _ScorePercentage)
            return _SpeedPercentage;
        else
            return 0F;
    }
}
