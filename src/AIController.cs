/*
 * Drives one traffic vehicle along the road's z axis. OnEnable resets speed, lane, direction and
 * lights each time the object is activated, and Update then moves it every frame. Trigger enter
 * and exit keep _AIsInRange, the list of nearby vehicles; Update scans it to slow down behind
 * vehicles ahead and then calls CheckOverTake, which may switch to a free adjacent lane and flash
 * a blinker. SetCollided freezes this logic. RoadController.DisableThisAi retires the vehicle once
 * it has been seen, is out of view and is far from the player. Static vehicles skip all of this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIController : MonoBehaviour {

	public float _Speed;
	public float _RandomSpeed;
	public float _CurrentSpeed;
	public int _LaneIndex;

	float _LanePosition;
	Rigidbody _Rigidbody;
	public OnBecameVisibleHelper _OnBecameVisibleHelper;
	Transform _Transform;
	public bool _CanOvertake;
	//To Determine the Direction of Movement, Positive is North and Negative is South
	public bool _Direction;

	float _ChangingLanesTimer;
	public Transform[] _Wheels;
	public Vector3 _WheelUp = new Vector3(1,0,0);
	//Acceleration
	float _VelocityChange;
	float _OffSet;
	float _BodyOffset;
	float _CheckCollisionsTimer = 3;

	public bool _IsCollided;
	//To Determine Explode or Not on Collision
	public bool _ExplodeOnDeath;
	public bool _RandomColor;
	public List<AIController> _AIsInRange;
	public GameObject _BlinkerL, _BlinkerR, _LightRed, _LightBlue;
	public bool _IsStatic, _IsPolice;
	float _PoliceLightTimer;
	public Transform _Body;

	void Awake()
	{
		_Rigidbody = GetComponent<Rigidbody>();
		_Transform = transform;
		_OnBecameVisibleHelper = GetComponentInChildren<OnBecameVisibleHelper>();
		_AIsInRange = new List<AIController>();
	}

	void OnEnable()
	{
		if(_IsStatic)
			return;
		_AIsInRange.Clear();
		// Target speed is within ±10% of _Speed; for example, _Speed 20 gives 18 to 22.
		_RandomSpeed = Random.Range(_Speed - _Speed/10, _Speed + _Speed/10);
		if(_LaneIndex == 2|| _LaneIndex == 3)
		{
			_RandomSpeed = Random.Range(_Speed + _Speed/10, _Speed + _Speed/15);
		}

		// On a two-way road, lanes 0 to 2 get _Direction true, which Update turns into movement
		// toward negative z.
		if(RoadController.Instance._TwoWay && _LaneIndex < 3)
			_Direction = true;
		else
			_Direction = false;

		_CurrentSpeed = _RandomSpeed;
		// A small lerp factor makes the vehicle ease toward its target speed after spawning.
		_VelocityChange = 0.005f;
		_CheckCollisionsTimer = 0.1f;
		_LanePosition = RoadController.Instance._LanePositions[_LaneIndex];
		// Integer Random.Range excludes the maximum, so the first overtake becomes possible after
		// 2 to 9 seconds.
		_ChangingLanesTimer = Random.Range(2,10);
		_OffSet = Random.Range(-0.5f, 0.5f);
		_IsCollided = false;
		if(_RandomColor)
		{
			_OnBecameVisibleHelper.GetComponent<Renderer>().material.color = 
				new Color(Random.Range(0f,1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
		}
		if(_BlinkerL)
			_BlinkerL.SetActive(false);
		if(_BlinkerR)
			_BlinkerR.SetActive(false);
		_PoliceLightTimer = 0;
		if(_IsPolice)
		{
			_LightRed.SetActive(true);
			_LightBlue.SetActive(false);
		}
		_BodyOffset = 0;
		// Removes the first ParticleSystem found on this object or its children, if any, when it
		// is enabled again.
		ParticleSystem _ExplosionWave = gameObject.GetComponentInChildren<ParticleSystem>();
		if(_ExplosionWave)
			Destroy(_ExplosionWave.gameObject);
	}

	void Update () {
		//Don't Update if Static
		if(_IsStatic)
			return;
		// Nothing moves while the game is paused.
		if(Time.timeScale == 0)
			return;
		if(_IsCollided)
			return;
		//Deactivate the AI if it's Behind(No need to use it further),if it's Out of View and has travelled
		//X length where X is the total length of the road combined
		if(_OnBecameVisibleHelper._WasVisible 
			&& !_OnBecameVisibleHelper.IsVisible() 
			&& Vector3.Distance(VehicleController.Instance.transform.position,_Transform.position) > RoadController.Instance._RoadSegmentLengthDouble)
		{
			// Return straight away, because the vehicle has just been handed back to
			// RoadController.
			RoadController.Instance.DisableThisAi(this);
			return;
		}
		if(_OnBecameVisibleHelper.IsVisible())
			foreach (Transform wheel in _Wheels) {
				// Wheels spin only while visible, at 50 times the target speed in degrees per
				// second.
				wheel.Rotate(_WheelUp * Mathf.Abs(_RandomSpeed) * Time.deltaTime * 50, Space.Self);
			}
		Vector3 _Position = _Transform.position;
		if(_CheckCollisionsTimer > 0)
			_CheckCollisionsTimer -= Time.deltaTime;
		if(_ChangingLanesTimer > 0)
			_ChangingLanesTimer -= Time.deltaTime;

		// OnEnable sets this timer to 0.1 and it is reset to 0 below, so after the first 0.1
		// seconds this scan runs every frame.
		if (_CheckCollisionsTimer <= 0) {
			_VelocityChange = 0.5f;
			_RandomSpeed = Random.Range(_Speed - _Speed/10, _Speed + _Speed/10);
			foreach (AIController _Ai in _AIsInRange) {

				if (_Ai == null)
					continue;
				// The gap is measured between the nearest bounds points of the two colliders, not
				// between their centres.
				float _Distance = Vector3.Distance(GetComponent<Collider>().ClosestPointOnBounds(_Ai.transform.position),
				                                   _Ai.GetComponent<Collider>().ClosestPointOnBounds(_Transform.position));
				if (_Ai._IsStatic) {
					//Only React to AIs Ahead
					if (_Direction) {
						// "Ahead" means a smaller z for _Direction true and a larger z otherwise.
						if (_Ai._Transform.position.z < _Transform.position.z) {
							if (_Distance > 0.1f) {
								_VelocityChange = 0.5f;
								// The speed is scaled by the gap; for example, a leader at 10 with
								// a 0.5 gap gives 5, and the clamp below never lets it fall under
								// 1.
								_RandomSpeed = _Ai._CurrentSpeed * _Distance;
							} else {
								_VelocityChange = 0.5f;
								_RandomSpeed = 0.0f;
							}
						}
					} else {
						if (_Ai._Transform.position.z > _Transform.position.z) {
							if (_Distance > 0.01f) {
								_VelocityChange = 0.1f;
								_RandomSpeed = _Ai._CurrentSpeed * _Distance;
							} else {
								_VelocityChange = 0.5f;
								_RandomSpeed = 0.0f;
							}
						}
					}
				} else {
					if(_Ai._Direction == _Direction)
					{
						// A crashed vehicle ahead in the same direction sets a target of zero,
						// which the clamp turns into a crawl at speed 1.
						if(_Ai._IsCollided && (_Direction ? _Ai._Transform.position.z < _Transform.position.z : _Ai._Transform.position.z > _Transform.position.z))
						{
							_VelocityChange = 0.5f;
							_RandomSpeed = 0.0f;
						}else if (_Direction) {
							if(_Ai._Transform.position.z < _Transform.position.z)
							{
								_VelocityChange = 0.5f;
								_RandomSpeed = _Ai._CurrentSpeed * _Distance;
							}
						} else {
							if(_Ai._Transform.position.z > _Transform.position.z)
							{
								_VelocityChange = 0.5f;
								_RandomSpeed = _Ai._CurrentSpeed * _Distance;
							}
						}
					}
				}
			}
			CheckOverTake();
			// Keeps the timer at zero so the scan repeats next frame.
			_CheckCollisionsTimer = 0;
		}

		// Caps the target between 1 and _Speed + 10%; for example, _Speed 20 gives a range of 1 to
		// 22.
		_RandomSpeed = Mathf.Clamp(_RandomSpeed, 1, _Speed  + _Speed/10);
		// The current speed moves a fraction of the way toward the target each frame; for example,
		// 20 toward 10 with factor 0.5 gives 15.
		_CurrentSpeed = Mathf.Lerp(_CurrentSpeed, _RandomSpeed, _VelocityChange);
		if (_Direction)
			_Position -= Vector3.forward * _CurrentSpeed * Time.deltaTime;
		else
			_Position += Vector3.forward * _CurrentSpeed * Time.deltaTime;

		// Steers sideways toward lane position plus offset; at speed 20, 2% of the remaining gap
		// is closed per frame.
		float _MoveX = Mathf.Lerp(_Position.x, _LanePosition + _OffSet, _CurrentSpeed * 0.001f);
		_Position = Vector3.Lerp(_Position, new Vector3(_Position.x,_Position.y,_Position.z), 0.01f);
		_Position.x = _MoveX;
		_Transform.position = _Position;
		if(_Body)
		{
			float _BodyRotation = _Body.localRotation.eulerAngles.y;
			_BodyOffset = (_MoveX - _LanePosition - _OffSet);
			// Yaw is added only while more than 2 units from the target x and is scaled by 10, so
			// a 3-unit gap gives 30 degrees; smaller gaps straighten the body.
			if(_BodyOffset > 2 || _BodyOffset < -2)
				_BodyOffset *= 10;
			else
				_BodyOffset = 0;

			if(_Direction)
				_BodyRotation  = Mathf.Lerp(_BodyRotation,180 + _BodyOffset,_CurrentSpeed* 0.001f);
			else
				_BodyRotation  = Mathf.Lerp(_BodyRotation,180 - _BodyOffset,_CurrentSpeed* 0.001f);

			_Body.localRotation = Quaternion.Euler(0,_BodyRotation,0);
		}
		if(_IsPolice)
		{
			// The timer starts at 0, so the first Update swaps the lights at once, then every 0.5
			// seconds.
			_PoliceLightTimer -= Time.deltaTime;
			if(_PoliceLightTimer <= 0)
			{
				if(_LightRed.activeSelf)
				{
					_LightRed.SetActive(false);
					_LightBlue.SetActive(true);
				}else
				{
					_LightRed.SetActive(true);
					_LightBlue.SetActive(false);
				}
				_PoliceLightTimer = 0.5f;
			}
		}
	}

	void OnDrawGizmos()
	{
	}

	/// <summary>
	/// Returns false if any vehicle found in the same direction has a larger x than this one,
	/// whatever its z; with no such vehicle, or an empty array, it returns true.
	/// </summary>
	bool CheckRight(AIController[] otherAIs)
	{
		foreach (AIController _AI in otherAIs) {
			if(_AI == null || _AI==this)
				continue;
			if(_AI._Direction == _Direction)
			{
				if(_AI._Transform.position.x > _Transform.position.x)
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Mirror of CheckRight: blocked by any vehicle in the same direction with a smaller x.
	/// </summary>
	bool CheckLeft(AIController[] otherAIs)
	{
		foreach (AIController _AI in otherAIs) {

			if(_AI == null || _AI==this)
				continue;
			if(_AI._Direction == _Direction)
			{
				if(_AI._Transform.position.x < _Transform.position.x)
					return false;
			}
		}
		return true;
	}

	void OnCollisionEnter(Collision collision)
	{
	}

	/// <summary>
	/// The list grows without duplicates and is read by the collision scan in Update.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if(_IsStatic)
			return;
		AIController _AI = other.GetComponent<AIController>();
		if(!_AIsInRange.Contains(_AI))
			_AIsInRange.Add(_AI);
	}

	void OnTriggerExit(Collider other)
	{
		if(_IsStatic)
			return;
		_AIsInRange.Remove(other.GetComponent<AIController>());
	}

	/// <summary>
	/// Picks an adjacent lane index whose side is clear. Lane 0 is tried only when its position is
	/// not 1000, and the same holds for lane 5. On two-way roads, lanes 2 and 3 never swap. On
	/// one-way roads, they swap only when _CanCrossOver is set. The left blinker flashes when the
	/// new index is lower.
	/// </summary>
	void CheckOverTake()
	{
		if (_CanOvertake && _ChangingLanesTimer <= 0) {
			bool _ShouldChange = false;
			int _OtherLaneIndex = _LaneIndex;
			// Clearance is judged only among colliders within 10 units on the AI check layer mask.
			Collider[] _AIs = Physics.OverlapSphere(_Transform.position,10,RoadController.Instance._AICheckLayerMask);
			AIController[] _otherAIs = new AIController[_AIs.Length];
			for (int i = 0; i < _AIs.Length; i++) {
				_otherAIs[i] = _AIs[i].GetComponent<AIController>();
			}
			if (RoadController.Instance._TwoWay) {
				if (_LaneIndex == 0) {
					_OtherLaneIndex = 1;
					_ShouldChange = CheckRight(_otherAIs);
				} else if (_LaneIndex == 1) {
					if(RoadController.Instance._LanePositions[0] != 1000)
					{
						_OtherLaneIndex = 0;
						_ShouldChange = CheckLeft(_otherAIs);
					}
					if (!_ShouldChange) {
						_ShouldChange = CheckRight(_otherAIs);
						_OtherLaneIndex = 2;
					}
				} else if (_LaneIndex == 2) {
					_OtherLaneIndex = 1;
					_ShouldChange = CheckLeft(_otherAIs);
				} else if (_LaneIndex == 3) {
					_ShouldChange = CheckRight(_otherAIs);
					_OtherLaneIndex = 4;
				} else if (_LaneIndex == 4) {
					_OtherLaneIndex = 3;
					_ShouldChange = CheckLeft(_otherAIs);
					if (!_ShouldChange)
						if (RoadController.Instance._LanePositions[5] != 1000) {
							_ShouldChange = CheckRight(_otherAIs);
							_OtherLaneIndex = 5;
						}
				} else if (_LaneIndex == 5) {
					_OtherLaneIndex = 4;
					_ShouldChange = CheckLeft(_otherAIs);
				}
				if(_ShouldChange)
				{
					if(_OtherLaneIndex < _LaneIndex)
					{
						if(_BlinkerL)
							StartCoroutine(Blinkers(_BlinkerL));
					} else {
						if(_BlinkerR)
							StartCoroutine(Blinkers(_BlinkerR));
					}
				}
			} else {
				if (_LaneIndex == 0) {
					_OtherLaneIndex = 1;
					_ShouldChange = CheckRight(_otherAIs);
				} else if (_LaneIndex == 1) {
					if(RoadController.Instance._LanePositions[0] != 1000)
					{
						_OtherLaneIndex = 0;
						_ShouldChange = CheckLeft(_otherAIs);
					}
					if (!_ShouldChange) {
						_ShouldChange = CheckRight(_otherAIs);
						_OtherLaneIndex = 2;
					}
				} else if (_LaneIndex == 2) {
					_OtherLaneIndex = 1;
					_ShouldChange = CheckLeft(_otherAIs);
					if (!_ShouldChange && RoadController.Instance._CanCrossOver) {
						_ShouldChange = CheckRight(_otherAIs);
						_OtherLaneIndex = 3;
					}
				} else if (_LaneIndex == 3) {
					_ShouldChange = CheckRight(_otherAIs);
					_OtherLaneIndex = 4;
					if (!_ShouldChange && RoadController.Instance._CanCrossOver) {
						_OtherLaneIndex = 2;
						_ShouldChange = CheckLeft(_otherAIs);
					}
				} else if (_LaneIndex == 4) {
					_OtherLaneIndex = 3;
					_ShouldChange = CheckLeft(_otherAIs);
					if (!_ShouldChange)
						if (RoadController.Instance._LanePositions[5] != 1000) {
							_ShouldChange = CheckRight(_otherAIs);
							_OtherLaneIndex = 5;
						}
				} else if (_LaneIndex == 5) {
					_OtherLaneIndex = 4;
					_ShouldChange = CheckLeft(_otherAIs);
				}
				if(_ShouldChange)
				{
					if(_OtherLaneIndex < _LaneIndex)
					{
						if(_BlinkerL)
							StartCoroutine(Blinkers(_BlinkerL));
					}
					else
					{
						if(_BlinkerR)
							StartCoroutine(Blinkers(_BlinkerR));
					}
				}
			}

			// After a switch, the next overtake waits 10 to 19 seconds, the target speed rises by
			// 10%, and the gentle lerp factor smooths the move.
			if (_ShouldChange) {
				_LaneIndex = _OtherLaneIndex;
				_LanePosition = RoadController.Instance._LanePositions[_LaneIndex];
				_ChangingLanesTimer = Random.Range(10,20);
				_RandomSpeed *= 1.1f;
				_VelocityChange = 0.005f;
				_OffSet =Random.Range(-0.5f, 0.5f);
			}
		}
	}
	/// <summary>
	/// Flashes the blinker on and off three times over about three seconds.
	/// </summary>
	IEnumerator Blinkers(GameObject blinker)
	{
		blinker.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		blinker.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		blinker.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		blinker.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		blinker.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		blinker.SetActive(false);
		yield return null;
	}

	public void SetCollided()
	{
		// Guards against repeated hits so fire is spawned only once.
		if(_IsCollided)
			return;
		_IsCollided = true;
		RoadController.Instance.SpawnFirePrefab(_Transform, new Vector3(0,1,0));
		if(_ExplodeOnDeath)
		{
			// Moved to the DeadAI layer and given full physics, so the body can tumble freely.
			HelperController.SetLayerRecursively(gameObject, LayerMask.NameToLayer("DeadAI"));
			_Rigidbody.isKinematic = false;
			_Rigidbody.useGravity = true;
			_Rigidbody.constraints = RigidbodyConstraints.None;
			_Rigidbody.AddExplosionForce(2,_Transform.position, 1);
		}
		// A vehicle that was never on screen is retired at once.
		if(!_OnBecameVisibleHelper._WasVisible)
			RoadController.Instance.DisableThisAi(this);
	}
}
