/*
 * Runs one endless-driving session: it keeps pools of road pieces and AI cars, moves the rearmost
 * road piece to the front as the player drives on, and drops AI cars into the newly opened
 * stretch. Each frame it also works out speed, distance, score and a two-way bonus for the HUD,
 * and from time to time flashes a warning before placing a police chaser behind the player.
 * GameOver slows time to a stop, saves the best score and earned money to PlayerPrefs, and
 * StartGame tears everything down and rebuilds it, leaving time frozen until the player taps. UI
 * buttons call the public methods, and other objects reach the controller through the static
 * Instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class RoadController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it is already set when any Start in the scene runs.
	/// </summary>
	public static RoadController Instance;

	private Transform _PlayerVehicle;
	private Rigidbody _PlayerRigidbody;

	public GameObject[] _RoadPrefabs;
	public int _RoadPoolCount = 3;
	public int _RoadCount = 6;
	/// <summary>
	/// The front of the queue is the piece farthest behind the player; Update peeks at it to decide
	/// when to recycle, and new pieces join at the back.
	/// </summary>
	private Queue<GameObject> _ActiveRoads;
	/// <summary>
	/// Recycling puts the old piece into this list before drawing a new one, so the draw in Update
	/// never sees an empty pool.
	/// </summary>
	private List<GameObject> _InActiveRoads;
	public GameObject _ActiveRoadsParent;
	public GameObject _InActiveRoadsParent;

	/// <summary>
	/// Index of the newest road segment; the piece at index n sits at z = n × _RoadSegmentLength.
	/// </summary>
	public int _RoadIndex;
	/// <summary>
	/// In two-way mode, cars in lanes 0 to 2 are turned 180 degrees, and the player earns a bonus
	/// while left of x = -1.
	/// </summary>
	public bool _TwoWay;

	/// <summary>
	/// Lanes whose position is 1000 are skipped by both AI spawning and police-chase lane picking.
	/// </summary>
	public float[] _LanePositions;
	public int _LaneCount;
	public bool _CanCrossOver = true;

	public int _GameType;

	private List<AIController> _ActiveAIs;
	private List<AIController> _InActiveAIs;
	public GameObject[] _AIPrefabs;
	public int _AIPoolCount = 3;
	public GameObject _ActiveAIsParent;
	public GameObject _InActiveAIsParent;

	public LayerMask _AICheckLayerMask;
	public float _RoadSegmentLength = 30;
	public float _RoadSegmentLengthDouble = 30;
	private float _RoadSegmentLengthHalf;

	public UILabel _SpeedLabel;
	public UILabel _ScoreLabel;
	public UILabel _DistanceLabel;
	public UILabel _BonusLabel;
	public UILabel _GameOverScoreLabel;
	public UILabel _SlowLabel;
	public UILabel _ControlsLabel;

	/// <summary>
	/// AI is added only when the new road index divides evenly by this value, so it must be
	/// nonzero; with 2, every other segment gets cars.
	/// </summary>
	public int _AddAiFrequency = 1;
	/// <summary>
	/// A value above 1 lets each lane try for a second car in the same segment.
	/// </summary>
	public int _AddAiAmount = 1;
	public float _AddAiRandom = 0.5f;

	public float _SpeedValue;
	public float _DistanceValue;
	public float _ScoreValue;
	public float _BonusValue;
	public float _MoneyCollectedValue;
	public float _BestScoreValue;
	private Vector3 _PlayerPreviousPosition;

	public TweenPosition _BonusPanelTween;
	private bool _IsTweening;

	public GameObject _InGamePanel;
	public GameObject _GameOverPanel;
	public GameObject _StartPanel;
	public GameObject _PausePanel;
	public GameObject _LoadingPanel;

	public GameObject _TiltControlsPanel;
	public GameObject _TouchControlsPanel;
	public bool _IsGameOver;

	public GameObject _FirePrefab;
	public GameObject _DeerExplosionPrefab;
	public int _PlayerVehicleIndex;
	public GameObject[] _PlayerVehiclePrefabs;

	public TweenAlpha _TweenAlpha;

	public GameObject _HudTextPrefab;
	/// <summary>
	/// Starts at -1 so the first GetHudText call returns slot 0.
	/// </summary>
	private int _HudTextCount = -1;
	private HUDText[] _HudTexts;

	public bool _CanFlipRoadPieces;
	public GameObject _LandMineExplosionPrefab;
	private List<AudioSource> _AudioSources;

	public bool _IsKMPH = true;

	public float _LeftRight;
	public float _AcceBrake;
	public bool _TiltControls = true;
	public UISprite[] _SoundButtons;
	public UISprite[] _MusicButtons;

	public float _AccelerationOffsetX = 0f;

	public AudioClip _MoneyPickUpSound;
	public AudioClip _SkiddingSound;

	private float _IncreaseDifficultyTimer;

	private float _SpawnPoliceChaseTimer;
	public GameObject _PoliceChasePrefab;
	public GameObject _WarningIcon;
	public GameObject _PoliceLabel;
	public UISlider _CarHealthSlider;
	private GameObject _PoliceChaseInstance;

	public bool _IsNight;

	/// <summary>
	/// Counts game overs; on the third one an interstitial ad is shown and the count resets.
	/// </summary>
	private int _DeathCount;

	void Awake()
	{
		Instance = this;
		// -1 is Unity's never-sleep setting, which keeps the screen on during play.
		Screen.sleepTimeout = -1;
		_AudioSources = new List<AudioSource>();
	}

	void Start()
	{
		_AccelerationOffsetX = 0f;
		_LaneCount = _LanePositions.Length;
		_RoadSegmentLengthDouble = _RoadSegmentLength * 2f;
		// The clamp raises the value to at least 100: a length of 30 gives 60, clamped to 100,
		// while 80 gives 160, which is kept.
		_RoadSegmentLengthDouble = Mathf.Clamp(_RoadSegmentLengthDouble, 100, _RoadSegmentLengthDouble);
		_RoadSegmentLengthHalf = _RoadSegmentLength / 2f;

		_ActiveRoads = new Queue<GameObject>();
		_InActiveRoads = new List<GameObject>();

		_ActiveAIs = new List<AIController>();
		_InActiveAIs = new List<AIController>();

		// Touch controls (0) are the default the first time the game runs.
		if(!PlayerPrefs.HasKey("tilt"))
		{
			PlayerPrefs.SetInt("tilt", 0);
			PlayerPrefs.Save();
		}

		if(PlayerPrefs.GetInt("tilt") == 0)
		{
			_TiltControls = false;
			_TiltControlsPanel.SetActive(false);
			_TouchControlsPanel.SetActive(true);
			_ControlsLabel.text = "CONTROLS\n\nTOUCH";
		}
		else
		{
			_TiltControls = true;
			_TiltControlsPanel.SetActive(true);
			_TouchControlsPanel.SetActive(false);
			_ControlsLabel.text = "CONTROLS\n\nTILT";
		}

		_PlayerVehicleIndex = PlayerPrefs.GetInt("car");

		_GameType = PlayerPrefs.GetInt("gametype");

		// Five HUD text objects are made once and handed out in turn by GetHudText.
		_HudTexts = new HUDText[5];
		for(int i = 0; i < 5; i++)
		{
			GameObject go = NGUITools.AddChild(HUDRoot.go, _HudTextPrefab);
			go.transform.localRotation = Quaternion.Euler(30, 0, 0);
			_HudTexts[i] = go.GetComponentInChildren<HUDText>();
		}

		if(AudioListener.volume == 1)
		{
			foreach(UISprite sprite in _SoundButtons)
			{
				sprite.spriteName = "SoundOnButton";
			}
		}
		else
		{
			foreach(UISprite sprite in _SoundButtons)
			{
				sprite.spriteName = "SoundOffButton";
			}
		}

		GameObject music = GameObject.FindGameObjectWithTag("Music");
		if(music)
		{
			if(music.GetComponent<AudioSource>().volume > 0)
			{
				foreach(UISprite sprite in _MusicButtons)
				{
					sprite.spriteName = "MusicOnButton";
				}
			}
			else
			{
				foreach(UISprite sprite in _MusicButtons)
				{
					sprite.spriteName = "MusicOffButton";
				}
			}
		}

		// A single police chaser is made once and reused; StartGame only hides it, so it survives
		// restarts.
		if(_PoliceChasePrefab)
		{
			_PoliceChaseInstance = Instantiate(_PoliceChasePrefab) as GameObject;
			_PoliceChaseInstance.SetActive(false);
		}

		// StartGame relies on the collections created above and clears them before refilling.
		StartGame();
	}

	void Update()
	{
		// StartGame destroys and re-creates the player, so the reference reads as null; this frame
		// fetches the new one, seeds the previous position so the jump is not counted as distance,
		// and skips the rest.
		if(_PlayerVehicle == null)
		{
			_PlayerVehicle = VehicleController.Instance.transform;
			_PlayerRigidbody = _PlayerVehicle.GetComponent<Rigidbody>();
			_PlayerPreviousPosition = _PlayerVehicle.position;
			return;
		}

		// StartGame leaves timeScale at 0 with this panel shown; the first click or tap hides it
		// and starts time.
		if(_StartPanel.activeSelf)
		{
			if(Input.GetMouseButtonDown(0))
			{
				_InGamePanel.SetActive(true);
				_StartPanel.SetActive(false);

				// START GAME
				Time.timeScale = 1;
			}
			return;
		}

		if(_IsGameOver) { return; }

		bool addAI = false;
		// Example with length 30: if the oldest piece sits at z = 0, the reference point is z =
		// -15, and the piece is recycled once the player is more than 60 away, around z = 45.
		if(Vector3.Distance(_PlayerVehicle.position, _ActiveRoads.Peek().transform.position - new Vector3(0, 0, _RoadSegmentLengthHalf)) > _RoadSegmentLength * 2f)
		{
			// SPAWN NEW ROAD
			GameObject _oldRoad = _ActiveRoads.Dequeue();
			_oldRoad.transform.parent = _InActiveRoadsParent.transform;
			_InActiveRoads.Add(_oldRoad);
			_RoadIndex++;

			// After StartGame, _RoadIndex is _RoadCount - 1, so with 6 roads the first recycled
			// piece lands at index 6, z = 180.
			GameObject _newRoad = _InActiveRoads[Random.Range(0, _InActiveRoads.Count - 1)];
			_InActiveRoads.Remove(_newRoad);
			_ActiveRoads.Enqueue(_newRoad);
			_newRoad.transform.parent = _ActiveRoadsParent.transform;
			_newRoad.transform.position = new Vector3(0, 0, _RoadIndex * _RoadSegmentLength);
			// Turning pieces half the time gives variety from the same prefabs.
			if(_CanFlipRoadPieces && Random.value > 0.5f)
			{
				_newRoad.transform.localRotation = Quaternion.Euler(0, 180, 0);
			}
			else
			{
				_newRoad.transform.localRotation = Quaternion.identity;
			}

			if(_RoadIndex % _AddAiFrequency == 0)
			{
				addAI = true;
			}
		}

		_IncreaseDifficultyTimer -= Time.deltaTime;
		if(_IncreaseDifficultyTimer <= 0)
		{
			// Difficulty rises every 30 seconds by 0.1 up to about 1; a higher _AddAiRandom means
			// more lanes get a car, since a lane gets one when the roll is at or below it.
			if(_AddAiRandom < 1f)
			{
				_AddAiRandom += 0.1f;
			}
			_IncreaseDifficultyTimer = 30;
		}

		if(addAI)
		{
			// Cars go into the segment just behind the newest one; with length 30 and index 6,
			// check is 5 and the first car's z falls in 150 to 180 before GetOpenSpot adds up to
			// ±10.
			int check = _RoadIndex - 1;

			for(int i = 0; i < _LaneCount; i++)
			{
				if(_InActiveAIs.Count == 0)
				{
					break;
				}

				// Each lane gets a car with probability _AddAiRandom; the loop stops early when
				// the pool runs dry.
				if(_LanePositions[i] == 1000f || Random.value > _AddAiRandom)
				{
					continue;
				}

				// SPAWN AI 1
				Vector3 spawnPoint = GetOpenSpot(new Vector3(_LanePositions[i], 0, check * _RoadSegmentLength + _RoadSegmentLengthHalf + Random.Range(-_RoadSegmentLengthHalf, _RoadSegmentLengthHalf)));
				
				// GetOpenSpot returns Vector3.zero when all five tries hit something, and then no
				// car is placed.
				if(spawnPoint != Vector3.zero)
				{
					// The integer Random.Range excludes its upper bound, so any pooled car can be
					// picked.
					AIController ai = _InActiveAIs[Random.Range(0, _InActiveAIs.Count)];
					_InActiveAIs.Remove(ai);

					ai.transform.position = spawnPoint;
					ai._LaneIndex = i;
					// In two-way mode, cars in lanes 0 to 2 face the player.
					if(_TwoWay && i < 3)
					{
						ai.transform.rotation = Quaternion.Euler(0, 180f, 0);
					}
					else
					{
						ai.transform.rotation = Quaternion.identity;
					}
					ai.gameObject.SetActive(true);
					ai.transform.parent = _ActiveAIsParent.transform;
					_ActiveAIs.Add(ai);
				
				}

				// MAYBE SPAWN AI 2
				if(_AddAiAmount > 1 && _InActiveAIs.Count > 0)
				{
					// The second car is centred on the segment's start instead of its middle, so
					// in the example its z is 135 to 165; the sphere check keeps it apart from the
					// first car.
					spawnPoint = GetOpenSpot(new Vector3(_LanePositions[i], 0, check * _RoadSegmentLength + Random.Range(-_RoadSegmentLengthHalf, _RoadSegmentLengthHalf)));
					if(spawnPoint != Vector3.zero)
					{
						AIController ai = _InActiveAIs[Random.Range(0, _InActiveAIs.Count)];
						_InActiveAIs.Remove(ai);

						ai.transform.position = spawnPoint;
						ai._LaneIndex = i;
						if(_TwoWay && i < 3)
						{
							ai.transform.rotation = Quaternion.Euler(0, 180f, 0);
						}
						else
						{
							ai.transform.rotation = Quaternion.identity;
						}
						ai.gameObject.SetActive(true);
						ai.transform.parent = _ActiveAIsParent.transform;
						_ActiveAIs.Add(ai);

					}
				}
			}
		}

		// CALCULATE UI STUFF
		if(_IsKMPH)
		{
			// Rigidbody velocity is in metres per second; 3.6 converts it to km/h, and 2.237 to mph
			// (30 m/s gives 108 KM/H or 67 M/H).
			_SpeedValue = _PlayerRigidbody.velocity.z * 3.6f;
			_SpeedLabel.text = Mathf.RoundToInt(_SpeedValue) + " KM/H";
		}
		else
		{
			_SpeedValue = _PlayerRigidbody.velocity.z * 2.237f;
			_SpeedLabel.text = Mathf.RoundToInt(_SpeedValue) + " M/H";
		}

		// DISTANCE
		_DistanceValue += Vector3.Distance(_PlayerPreviousPosition, _PlayerVehicle.position) / 1000;
		_DistanceLabel.text = _DistanceValue.ToString("F2") + " KM";
		_PlayerPreviousPosition = _PlayerVehicle.position;

		// SCORE
		float addScore = VehicleController.Instance.GetScore();
		// The bonus builds only while the vehicle scores this frame; any frame that misses the
		// condition resets it to 0 and hides the panel.
		if(_TwoWay && addScore > 0)
		{
			if(_PlayerVehicle.position.x < -1f)
			{
				_BonusPanelTween.PlayForward();
				// 5 points per second, added to both the bonus and the score; 4 seconds on the
				// left side adds 20.
				float s = 5f * Time.deltaTime;
				_BonusValue += s;
				_ScoreValue += s;
				_BonusLabel.text = Mathf.Round(_BonusValue) + string.Empty;
			}
			else
			{
				_BonusValue = 0;
				_BonusPanelTween.PlayReverse();
			}
		}
		else
		{
			_BonusValue = 0;
			_BonusPanelTween.PlayReverse();
		}

		// The slow warning shows on any frame where the vehicle reports no score.
		if(addScore > 0)
		{
			_SlowLabel.enabled = false;
		}
		else
		{
			_SlowLabel.enabled = true;
		}
		_ScoreValue += addScore;
		_ScoreLabel.text = string.Empty + Mathf.Round(_ScoreValue);

		// SPAWN POLICE CHASE
		_SpawnPoliceChaseTimer -= Time.deltaTime;
		// The integer range gives 30 to 59 seconds until the next chase; the coroutine is started
		// by name so StartGame can stop it by name.
		if(_SpawnPoliceChaseTimer <= 0 && _PoliceChaseInstance)
		{
			_SpawnPoliceChaseTimer = Random.Range(30, 60);
			StartCoroutine("PoliceChaseCoroutine");
		}
	}

	/// <summary>
	/// Makes five tries at points within ±10 along z of the given position and keeps the last one
	/// whose 10-unit sphere overlaps nothing on _AICheckLayerMask. It returns Vector3.zero if none
	/// is free.
	/// </summary>
	private Vector3 GetOpenSpot(Vector3 position)
	{
		Vector3 output = Vector3.zero;
		
		for(int i = 5; i > 0; i--)
		{
			float random = Random.Range(-10f, 10f);
			Vector3 spot = position + new Vector3(0, 0, random);
			bool occupied = Physics.CheckSphere(spot, 10f, Instance._AICheckLayerMask);
			if(!occupied)
			{
				output = spot;
			}
		}
		
		return output;
	}

	private IEnumerator PoliceChaseCoroutine()
	{
		int lane = 0;
		List<int> lanes = new List<int>();
		for(int i = 0; i < _LaneCount; i++)
		{
			if(_LanePositions[i] == 1000f)
			{
				continue;
			}
			
			lanes.Add(i);
		}
		// Picks a random lane among those not marked 1000.
		lane = lanes[Random.Range(0, lanes.Count)];

		Debug.Log("Police chase lane: " + lane);
		_WarningIcon.transform.localPosition = new Vector3(_LanePositions[lane], -5, 17.14f);
		_WarningIcon.SetActive(true);
		_PoliceLabel.SetActive(true);
		// WaitForSeconds uses scaled time, so the warning flashes twice over 2 seconds of game
		// time and freezes while the game is paused.
		yield return new WaitForSeconds(0.5f);

		_WarningIcon.SetActive(false);
		_PoliceLabel.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		_WarningIcon.SetActive(true);
		_PoliceLabel.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		_WarningIcon.SetActive(false);
		_PoliceLabel.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		// The chaser appears in the warned lane, 50 units behind the player.
		_PoliceChaseInstance.transform.position = new Vector3(_LanePositions[lane], 0, _PlayerVehicle.position.z - 50f);
		_PoliceChaseInstance.SetActive(true);
		yield return null;
	}

	/// <summary>
	/// Returns a car to the pool, hidden and parented under the inactive holder, where the spawn
	/// code can draw it again.
	/// </summary>
	public void DisableThisAi(AIController ai)
	{
		_ActiveAIs.Remove(ai);
		ai.gameObject.SetActive(false);
		ai.transform.parent = _InActiveAIsParent.transform;
		_InActiveAIs.Add(ai);
	}

	public void SpawnFirePrefab(Transform car, Vector3 offset)
	{
		GameObject fire = Instantiate(_FirePrefab, car.position + offset, Quaternion.identity) as GameObject;
		// Parenting makes the fire follow the car.
		fire.transform.parent = car;
	}

	public void SpawnDeerExplosionPrefab(Vector3 pos)
	{
		Instantiate(_DeerExplosionPrefab, pos + new Vector3(0, 1f, 0), Quaternion.identity);
	}

	public void GameOver()
	{
		// The coroutine sets _IsGameOver before its first yield, so a second call in the same
		// frame already returns here.
		if(_IsGameOver) { return; }
		StartCoroutine(GameOverCoroutine());
	}

	private IEnumerator GameOverCoroutine()
	{
		SpawnFirePrefab(_PlayerVehicle, new Vector3(0, 1, 1));
		_IsGameOver = true;
		_InGamePanel.SetActive(false);

		float slowDown = 1f;
		// Time.deltaTime is scaled, so the drop slows down as timeScale falls; going from 1 to 0.1
		// takes about 2.3 seconds of real time.
		while(slowDown > 0.1f)
		{
			slowDown -= Time.deltaTime;
			Time.timeScale = slowDown;
			yield return new WaitForEndOfFrame();
		}

		// Time stays at 0 until StartGame and a tap, or leaving the scene.
		Time.timeScale = 0;

		_GameOverPanel.SetActive(true);
		_InGamePanel.SetActive(false);

		// The key combines game type, car index and scene name, so each pairing keeps its own best
		// score, matching the read in StartGame.
		if(_ScoreValue > _BestScoreValue)
		{
			_BestScoreValue = _ScoreValue;
			PlayerPrefs.SetFloat("best" + _GameType + _PlayerVehicleIndex + Application.loadedLevelName, _BestScoreValue);
			PlayerPrefs.Save();
		}

		// Each kilometre pays $10: 2.5 km gives $25, plus three pickups at $25 each, so 100 is
		// added to the saved money.
		float extraMoney = _DistanceValue * 10;
		_GameOverScoreLabel.text = string.Empty + Mathf.RoundToInt(_ScoreValue);
		_GameOverScoreLabel.text += "\n\n" + _DistanceValue.ToString("F2") + " KM = $" + Mathf.RoundToInt(extraMoney);
		_GameOverScoreLabel.text += "\n\n$" + Mathf.RoundToInt(_MoneyCollectedValue);

		int cash = PlayerPrefs.GetInt("money");
		cash += Mathf.RoundToInt(_MoneyCollectedValue + extraMoney);
		PlayerPrefs.SetInt("money", cash);
		PlayerPrefs.Save();

		_TweenAlpha.ResetToBeginning();

		_DeathCount++;
		if(_DeathCount >= 3)
		{
			AdmobAd.Instance().ShowInterstitialAd();
			_DeathCount = 0;
		}
		yield return null;
	}

	public void StartGame()
	{
		_TweenAlpha.ResetToBeginning();
		_TweenAlpha.Play();

		// Everything from the last run is destroyed before the lists are cleared and refilled.
		foreach(GameObject road in _ActiveRoads)
		{
			Destroy(road);
		}

		foreach(GameObject road in _InActiveRoads)
		{
			Destroy(road);
		}

		foreach(AIController ai in _ActiveAIs)
		{
			Destroy(ai.gameObject);
		}

		foreach(AIController ai in _InActiveAIs)
		{
			Destroy(ai.gameObject);
		}

		_ActiveRoads.Clear();
		_InActiveRoads.Clear();
		_ActiveAIs.Clear();
		_InActiveAIs.Clear();

		if(_PlayerVehicle)
		{
			Destroy(_PlayerVehicle.gameObject);
		}

		GameObject[] effects = GameObject.FindGameObjectsWithTag("Effect");
		foreach(GameObject effect in effects)
		{
			Destroy(effect);
		}

		GC.Collect();

		_RoadIndex = 0;
		// SPAWN ROADS
		foreach(GameObject prefab in _RoadPrefabs)
		{
			for(int i = 0; i < _RoadPoolCount; i++)
			{
				// The pool holds _RoadPoolCount copies of each prefab, parked at z = -1000.
				GameObject road = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				road.transform.position = new Vector3(0, 0, -1000);
				road.transform.parent = _InActiveRoadsParent.transform;
				_InActiveRoads.Add(road);
			}
		}

		// The first pieces are laid at z = 0, L, 2L and so on; with 6 pieces _RoadIndex ends at 5.
		for(int i = 0; i < _RoadCount; i++)
		{
			GameObject road = _InActiveRoads[Random.Range(0, _InActiveRoads.Count - 1)];
			_InActiveRoads.Remove(road);
			_ActiveRoads.Enqueue(road);
			road.transform.parent = _ActiveRoadsParent.transform;
			road.transform.position = new Vector3(0, 0, _RoadSegmentLength * i);
			_RoadIndex = i;
		}

		// SPAWN AI
		foreach(GameObject ai in _AIPrefabs)
		{
			// The AI pool holds _AIPoolCount hidden copies of each prefab; the player car below
			// comes from the saved "car" index and is picked up by Update.
			for(int i = 0; i < _AIPoolCount; i++)
			{
				GameObject obj = Instantiate(ai, Vector3.zero, Quaternion.identity) as GameObject;
				obj.SetActive(false);
				obj.transform.parent = _InActiveAIsParent.transform;
				_InActiveAIs.Add(obj.GetComponent<AIController>());
			}
		}

		// SPAWN VEHICLE
		Instantiate(_PlayerVehiclePrefabs[_PlayerVehicleIndex], Vector3.zero, Quaternion.identity);
		// Run totals restart here; _BestScoreValue changes only if a saved value exists for the
		// current key.
		_SpeedValue = 0;
		_DistanceValue = 0;
		_ScoreValue = 0;
		_BonusValue = 0;
		_MoneyCollectedValue = 0;
		_IsTweening = false;

		Time.timeScale = 0;
		_StartPanel.SetActive(true);
		_GameOverPanel.SetActive(false);
		_InGamePanel.SetActive(false);
		_PausePanel.SetActive(false);
		_IsGameOver = false;
		_LeftRight = 0;
		_AcceBrake = 0;

		if(PlayerPrefs.HasKey("best" + _GameType + _PlayerVehicleIndex + Application.loadedLevelName))
		{
			_BestScoreValue = PlayerPrefs.GetFloat("best" + _GameType + _PlayerVehicleIndex + Application.loadedLevelName);
		}

		_ScoreLabel.text = "0";
		_DistanceLabel.text = "0 KM";

		// Difficulty first rises 30 seconds after the tap.
		_IncreaseDifficultyTimer = 30;

		// The first chase comes 10 to 19 seconds in, sooner than the later 30 to 59.
		_SpawnPoliceChaseTimer = Random.Range(10, 20);
		_WarningIcon.SetActive(false);
		_PoliceLabel.SetActive(false);

		// Stops a warning that may still be running and hides the chaser from the last run.
		StopCoroutine("PoliceChaseCoroutine");
		if(_PoliceChaseInstance)
		{
			_PoliceChaseInstance.SetActive(false);
		}

		_CarHealthSlider.value = 1;
	}

	public void PauseButton()
	{
		// Pause and unpause are chosen by whether timeScale is exactly 1. Only playing sources not
		// tagged Music are paused and remembered, so unpausing brings back just those and music
		// keeps going.
		if(Time.timeScale == 1)
		{
			// PAUSE GAME
			_InGamePanel.SetActive(false);
			_PausePanel.SetActive(true);
			Time.timeScale = 0;

			AudioSource[] audios = GameObject.FindObjectsOfType<AudioSource>();
			_AudioSources.Clear();
			foreach(AudioSource audio in audios)
			{
				if(!audio.CompareTag("Music") && audio.isPlaying)
				{
					audio.Pause();
					_AudioSources.Add(audio);
				}
			}
		}
		else
		{
			// UNPAUSE GAME
			_InGamePanel.SetActive(true);
			_PausePanel.SetActive(false);
			Time.timeScale = 1;
			foreach(AudioSource source in _AudioSources)
			{
				source.Play();
			}
		}
	}

	public void ToggleSound()
	{
		// Sound counts as on only when volume is exactly 1, matching the check in Start.
		if(AudioListener.volume == 1.0f)
		{
			AudioListener.volume = 0.0f;

			foreach(UISprite sprite in _SoundButtons)
			{
				sprite.spriteName = "SoundOffButton";
			}
		}
		else
		{
			AudioListener.volume = 1.0f;

			foreach(UISprite sprite in _SoundButtons)
			{
				sprite.spriteName = "SoundOnButton";
			}
		}
	}

	public void ToggleMusic()
	{
		GameObject music = GameObject.FindGameObjectWithTag("Music");
		if(music)
		{
			if(music.GetComponent<AudioSource>().volume > 0)
			{
				music.GetComponent<AudioSource>().volume = 0.0f;

				foreach(UISprite sprite in _MusicButtons)
				{
					sprite.spriteName = "MusicOffButton";
				}
			}
			else
			{
				// Music is turned back on at volume 0.1, not 1.
				music.GetComponent<AudioSource>().volume = 0.1f;

				foreach(UISprite sprite in _MusicButtons)
				{
					sprite.spriteName = "MusicOnButton";
				}
			}
		}
	}

	public void MenuButton()
	{
		// LOAD MAINMENU
		_InGamePanel.SetActive(false);
		_PausePanel.SetActive(false);
		_GameOverPanel.SetActive(false);
		_StartPanel.SetActive(false);
		_LoadingPanel.SetActive(true);
		// Scene 0 in the build list is loaded.
		Application.LoadLevel(0);
	}

	public void AddPickUpMoney()
	{
		// Each pickup adds $25, paid into saved money at game over.
		_MoneyCollectedValue += 25;
		// Pickup and skid sounds share one AudioSource, so its volume is set before each one-shot.
		GetComponent<AudioSource>().volume = 1;
		GetComponent<AudioSource>().PlayOneShot(_MoneyPickUpSound);
	}

	public void PlaySkidSound()
	{
		GetComponent<AudioSource>().volume = 0.05f;
		GetComponent<AudioSource>().PlayOneShot(_SkiddingSound);
	}

	public HUDText GetHudText()
	{
		// The five HUD texts are handed out in rotation 0, 1, 2, 3, 4, 0, so the sixth request
		// reuses the first.
		_HudTextCount++;
		if(_HudTextCount >= 5)
		{
			_HudTextCount = 0;
		}

		return _HudTexts[_HudTextCount];
	}

	public void PlayLandmineEffect(Vector3 pos)
	{
		Instantiate(_LandMineExplosionPrefab, pos, Quaternion.identity);
	}

	public void ToggleControlsButton()
	{
		// The choice is saved to "tilt", which Start reads on the next launch.
		if(_TiltControlsPanel.activeSelf)
		{
			// USE TOUCH CONTROLS
			_TiltControlsPanel.SetActive(false);
			_TouchControlsPanel.SetActive(true);
			_ControlsLabel.text = "CONTROLS\n\nTOUCH";
			_TiltControls = false;
			PlayerPrefs.SetInt("tilt", 0);
			PlayerPrefs.Save();
		}
		else
		{
			// USE TILT CONTROLS
			_TiltControlsPanel.SetActive(true);
			_TouchControlsPanel.SetActive(false);
			_ControlsLabel.text = "CONTROLS\n\nTILT";
			_TiltControls = true;
			PlayerPrefs.SetInt("tilt", 1);
			PlayerPrefs.Save();
		}
	}

	public void CallibrateButton()
	{
		// The current sideways tilt becomes the neutral offset.
		_AccelerationOffsetX = Input.acceleration.x;
	}

	public void StartAccelerate()
	{
		// The touch buttons set _AcceBrake and _LeftRight to -1, 0 or 1; StartGame resets both to
		// 0.
		_AcceBrake = 1;
	}

	public void StopAccelerate()
	{
		_AcceBrake = 0;
	}

	public void StartBrake()
	{
		_AcceBrake = -1f;
	}

	public void StopBrake()
	{
		_AcceBrake = 0;
	}

	public void StartLeft()
	{
		_LeftRight = -1;
	}

	public void StopLeft()
	{
		_LeftRight = 0;
	}

	public void StartRight()
	{
		_LeftRight = 1;
	}

	public void StopRight()
	{
		_LeftRight = 0;
	}

	public void HighScoresButton()
	{
	}

	public void FacebookButton()
	{
	}
}
