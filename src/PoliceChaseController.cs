/*
 * Drives a police chase car carrying a cop and a bandit child. OnEnable resets the car, both
 * children, the lights and a 10 second life, so a disabled car can be enabled again from a clean
 * state. Update counts down the life, flashes red and blue lights, moves the car along world z and
 * enables its collider once it is on screen. A collision on the car or on a child goes to
 * Collided. Collided runs once per enable: it freezes the car, plays a crash sound if the car is
 * visible, launches both children as physics bodies and asks RoadController to spawn fire on the
 * bandit. After a crash the car stops moving and ends once the player's z passes 1.2 times its
 * own.
 */
using UnityEngine;

public class PoliceChaseController : MonoBehaviour {

	private Transform _Transform;
    
    public float _Speed;
    /// <summary>
    /// OnEnable overwrites this with 10, so the inspector value is not kept.
    /// </summary>
    public float _LifeTimer;
    
    public GameObject _LightRed;
    public GameObject _LightBlue;
    /// <summary>
    /// OnEnable never resets this, so after the countdown below goes past zero, the first Update
    /// flips the lights at once.
    /// </summary>
    private float _PoliceLightTimer;
    
    private bool _IsCollided = false;
    
    public AudioClip _CrashedSound;
    
    public OnBecameVisibleHelper _OnBecameVisibleHelper;
    
    public GameObject _Cop;
    public GameObject _Bandit;
    
    private void OnEnable () {
        _Transform = transform;
        _Transform.localRotation = Quaternion.identity;
        
        _LightRed.SetActive (true);
        _LightBlue.SetActive (false);
        
        _IsCollided = false;
        GetComponent<Rigidbody> ().isKinematic = false;
        // The collider stays off until Update sees the car on screen, so an off-screen car cannot
        // be hit.
        GetComponent<Collider> ().enabled = false;
        
        // The cop and bandit ride along as kinematic bodies with their colliders off until the
        // crash.
        _Cop.GetComponent<Rigidbody> ().isKinematic = true;
        _Cop.GetComponent<Rigidbody> ().GetComponent<Collider>().enabled = false;
        _Cop.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.Discrete;
        _Cop.GetComponent<Rigidbody> ().transform.localRotation = Quaternion.identity;
        // The cop sits 5 units back on local z and the bandit 3.5 units forward; Collided moves
        // them freely, so both are put back here.
        _Cop.transform.localPosition = new Vector3 (0f, 0f, -5f);
        
        _Bandit.GetComponent<Rigidbody> ().isKinematic = true;
        _Bandit.GetComponent<Rigidbody> ().GetComponent<Collider>().enabled = false;
        _Bandit.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.Discrete;
        _Bandit.GetComponent<Rigidbody> ().transform.localRotation = Quaternion.identity;
        _Bandit.transform.localPosition = new Vector3 (0f, 0f, 3.5f);
        
        _LifeTimer = 10f;
        
        // there might be fire still on the kart, so remove it
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        // Removes every active child ParticleSystem, not only fire.
        foreach (ParticleSystem particle in particles) {
            Destroy (particle.gameObject);
        }
    }

	private void Update () {
        // Deactivating the object does not stop this frame's Update, so the rest of the method
        // still runs once.
        _LifeTimer -= Time.deltaTime;
        if (_LifeTimer <= 0f) {
            
            gameObject.SetActive (false);
        }
        
        
        _PoliceLightTimer -= Time.deltaTime;
        if (_PoliceLightTimer <= 0f) {
            if (_LightRed.activeSelf) {
                _LightRed.SetActive (false);
                _LightBlue.SetActive (true);
            }
            else {
                _LightRed.SetActive (true);
                _LightBlue.SetActive (false);
            }
            // A 0.5 second interval gives two colour swaps per second.
            _PoliceLightTimer = 0.5f;
        }
        
        
        if (_IsCollided) {
            // Ratio of the player's z to this car's; e.g. player at z=130 and car at z=100 gives
            // 1.3, which ends the car's life on the next frame.
            float distanceFactor = VehicleController.Instance._Transform.position.z / _Transform.position.z;
            
            if (distanceFactor > 1.2f) {
                _LifeTimer = 0f;
            }
            
            // After a crash the car neither moves nor re-enables its collider.
            return;
        }

        if (_OnBecameVisibleHelper.IsVisible ()) {
            // The collider is never disabled here, so it stays on after the car leaves the screen.
            GetComponent<Collider> ().enabled = true;
        }
        
        Vector3 pos = _Transform.position;
        // For example, a _Speed of 20 at 60 frames per second moves the car about 0.33 units per
        // frame.
        pos.z += _Speed * Time.deltaTime;
        _Transform.position = pos;
	}
    
    private void OnCollisionEnter(Collision collision) {
        AIController aiController = collision.gameObject.GetComponent<AIController>();
        // If the car hits an AI car, that car is marked as collided too.
        if (aiController) {
            aiController.SetCollided ();
        }
        Collided ();
	}
    
    public void Collided () {
        if (_IsCollided) {
            return;
        }
        
        // Freezing the car and disabling its collider stops any further hits on the car itself.
        GetComponent<Rigidbody> ().isKinematic = true;
        GetComponent<Collider> ().enabled = false;
        
        if (_OnBecameVisibleHelper.IsVisible ()) {
            GetComponent<AudioSource>().PlayOneShot (_CrashedSound);
        }
        
        // Set after the sound so that any later call returns at the guard above.
        _IsCollided = true;
        
        _Cop.GetComponent<Rigidbody> ().isKinematic = false;
        // Velocity is 5 up and 50 along world z. Continuous detection keeps the fast bodies from
        // passing through other colliders.
        _Cop.GetComponent<Rigidbody> ().velocity = new Vector3 (0f, 5f, 50f);
        _Cop.GetComponent<Rigidbody> ().GetComponent<Collider>().enabled = true;
        _Cop.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.Continuous;
        
        _Bandit.GetComponent<Rigidbody> ().isKinematic = false;
        _Bandit.GetComponent<Rigidbody> ().velocity = new Vector3 (0f, 5f, 50f);
        _Bandit.GetComponent<Rigidbody> ().GetComponent<Collider>().enabled = true;
        _Bandit.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.Continuous;
        
        // Needs RoadController.Instance to be set; the fire is placed 1 unit above the bandit.
        RoadController.Instance.SpawnFirePrefab (_Bandit.transform, new Vector3(0f, 1f, 0f));
    }
}
