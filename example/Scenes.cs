// The project's settings and scenes, as the Unity editor would hold them, built in code from blank
// placeholders: boxes for bodies, named sounds, empty renderers, and no art. Prefabs are kept
// under an inactive holder, so they never wake.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Layer numbers used below: cars go on AI, pickups on Pickup, and 1 &lt;&lt; AI gives the
	/// traffic check mask 256.
	/// </summary>
	public const int AI = 8, DeadAI = 9, Pickup = 10;

	/// <summary>Layer names, pickups ignored by both AI layers, and the levels: 0 "Menu", 1 "Game".</summary>
	public static void Settings()
	{
		Engine.Layers[AI] = "AI";
		Engine.Layers[DeadAI] = "DeadAI";
		Engine.Layers[Pickup] = "Pickup";
		// Pickups on layer 10 then pass through cars on both layer 8 and layer 9.
		Physics.IgnoreLayerCollision(Pickup, AI);
		Physics.IgnoreLayerCollision(Pickup, DeadAI);
		// Level numbers follow the order of these calls: Menu is 0 and Game is 1, and
		// Program.Start waits for the name Game.
		Engine.AddScene("Menu", Menu);
		Engine.AddScene("Game", Game);
	}

	/// <summary>The first scene: PluginManager keeps itself and loads level 1.</summary>
	public static void First()
	{
		// This scene builds nothing else, so Program.Start only gets past its frame loop if this
		// component leads to the level named Game.
		new GameObject("PluginManager").AddComponent<PluginManager>();
	}

	public static void Menu()
	{
		// Held inactive: Load wakes only active root objects, so nothing below this wakes; Clone
		// gives a copy no parent and keeps its activeSelf, so a copy of an active child here does
		// wake.
		GameObject prefabs = Child(null, "Prefabs", false);
		GameObject music = Child(prefabs, "Music");
		music.tag = "Music";
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = new AudioClip("MenuMusic");
		source.loop = true;
		source.volume = 0.1f;

		GameObject ui = Child(null, "UI Root");
		MenuController menu = Child(null, "MenuController").AddComponent<MenuController>();
		menu._MainPanel = Child(ui, "MainPanel");
		// Starts inactive, so neither it nor its children wake when the scene loads.
		menu._LoadingPanel = Child(ui, "LoadingPanel", false);
		menu._HighScoresButton = Child(menu._MainPanel, "HighScoresButton");
		menu._SoundButton = Sprite(menu._MainPanel, "SoundButton", "SoundOnButton");
		menu._MusicButton = Sprite(menu._MainPanel, "MusicButton", "MusicOnButton");
		menu._MusicPrefab = music;
		menu.DestinationURL = "https://example.com/more-games";
		Child(null, "DisplayCar").AddComponent<VehicleRotation>().rotationSpeed = 0.5f;
	}

	public static void Game()
	{
		// Each scene builds its own holder, since Frame destroys every root object that is not
		// kept before it loads the next level.
		GameObject prefabs = Child(null, "Prefabs", false);
		GameObject camera = Child(null, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<CameraController>()._OffSet = new Vector3(0, 6, -10);
		Child(null, "HUDRoot").AddComponent<HUDRoot>();

		RoadController road = Child(null, "RoadController").AddComponent<RoadController>();
		road.gameObject.AddComponent<AudioSource>().playOnAwake = false;
		// One road piece per pickup kind; each pickup's x is one of the inner lane positions, e.g.
		// Money at -1.5 is the second of the four.
		road._RoadPrefabs = new[] { Road(prefabs, PickupType.Money, -1.5f), Road(prefabs, PickupType.Ice, 1.5f), Road(prefabs, PickupType.Landmine, 4.5f) };
		road._ActiveRoadsParent = Child(null, "ActiveRoads");
		road._InActiveRoadsParent = Child(null, "InActiveRoads");
		road._TwoWay = true;
		// Six entries: the inner four are lanes 3 apart from -4.5 to 4.5, inside the props that
		// Road places at x -9 and 9.
		road._LanePositions = new[] { 1000, -4.5f, -1.5f, 1.5f, 4.5f, 1000 };
		road._AIPrefabs = new[] { Car(prefabs, "Car", false), Car(prefabs, "PoliceCar", true) };
		road._ActiveAIsParent = Child(null, "ActiveAIs");
		road._InActiveAIsParent = Child(null, "InActiveAIs");
		// 1 << 8 = 256 picks only the AI layer, so cars on DeadAI are left out.
		road._AICheckLayerMask = 1 << AI;
		road._PlayerVehiclePrefabs = new[] { Player(prefabs) };
		road._PoliceChasePrefab = Chase(prefabs);
		road._MoneyPickUpSound = new AudioClip("MoneyPickUp");
		road._SkiddingSound = new AudioClip("Skidding");

		GameObject fire = Effect(prefabs, "Fire");
		Child(fire, "Light").AddComponent<Light>().gameObject.AddComponent<LightFlicker>();
		road._FirePrefab = fire;
		road._DeerExplosionPrefab = Effect(prefabs, "DeerExplosion");
		road._LandMineExplosionPrefab = Effect(prefabs, "LandmineExplosion");
		// Lives under the inactive holder, so only its clones run Update and drop expired entries.
		road._HudTextPrefab = Child(prefabs, "HudText");
		road._HudTextPrefab.AddComponent<HUDText>();

		GameObject ui = Child(null, "UI Root");
		road._TweenAlpha = Child(ui, "Fade").AddComponent<TweenAlpha>();
		// With the widget's from of 1 and duration 1, value falls from 1 to 0 over one unscaled
		// second, 60 frames of Program.FrameTime, once Play is called.
		road._TweenAlpha.to = 0;
		road._StartPanel = Child(ui, "StartPanel");
		GameObject inGame = road._InGamePanel = Child(ui, "InGamePanel");
		road._SpeedLabel = Label(inGame, "SpeedLabel", "0 KM/H");
		road._ScoreLabel = Label(inGame, "ScoreLabel", "0");
		road._DistanceLabel = Label(inGame, "DistanceLabel", "0 KM");
		road._SlowLabel = Label(inGame, "SlowLabel", "SLOW");
		GameObject bonus = Child(inGame, "BonusPanel");
		road._BonusPanelTween = bonus.AddComponent<TweenPosition>();
		// to stays at zero, so the panel moves from 100 below its place up to it in 0.3 s, 18
		// frames at 1/60 s.
		road._BonusPanelTween.from = new Vector3(0, -100, 0);
		road._BonusPanelTween.duration = 0.3f;
		road._BonusLabel = Label(bonus, "BonusLabel", "0");
		road._CarHealthSlider = Child(inGame, "HealthSlider").AddComponent<UISlider>();
		road._WarningIcon = Child(inGame, "WarningIcon");
		// The field holds a GameObject, so the label's object is stored rather than the label.
		road._PoliceLabel = Label(inGame, "PoliceLabel", "POLICE").gameObject;
		road._TiltControlsPanel = Child(inGame, "TiltControlsPanel");
		road._TouchControlsPanel = Child(inGame, "TouchControlsPanel");
		GameObject pause = road._PausePanel = Child(ui, "PausePanel");
		// Starts empty; Program.Show prints it with nothing after the colon until it is set.
		road._ControlsLabel = Label(pause, "ControlsLabel", string.Empty);
		GameObject gameOver = road._GameOverPanel = Child(ui, "GameOverPanel");
		road._GameOverScoreLabel = Label(gameOver, "GameOverScoreLabel", string.Empty);
		road._SoundButtons = new[] { Sprite(pause, "PauseSoundButton", string.Empty), Sprite(gameOver, "GameOverSoundButton", string.Empty) };
		road._MusicButtons = new[] { Sprite(pause, "PauseMusicButton", string.Empty), Sprite(gameOver, "GameOverMusicButton", string.Empty) };
		road._LoadingPanel = Child(ui, "LoadingPanel", false);
	}

	/// <summary>
	/// Parents before SetActive, so activeInHierarchy counts the parent: under an inactive parent
	/// the new object stays asleep even with active true, and during Load no component wakes until
	/// the build ends.
	/// </summary>
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Sets localPosition, relative to the parent, and returns the object so calls can nest.
	/// </summary>
	static GameObject At(GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static UISprite Sprite(GameObject parent, string name, string spriteName)
	{
		UISprite sprite = Child(parent, name).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	static Rigidbody Body(GameObject go, bool kinematic, bool gravity)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = kinematic;
		body.useGravity = gravity;
		return body;
	}

	static GameObject Effect(GameObject prefabs, string name)
	{
		GameObject effect = Child(prefabs, name);
		effect.tag = "Effect";
		effect.AddComponent<ParticleSystem>();
		return effect;
	}

	/// <summary>A piece of road: two props off the road and one pickup in the lane at x.</summary>
	static GameObject Road(GameObject prefabs, PickupType type, float x)
	{
		// Named after the kind, e.g. RoadMoney; the pickup child below is named Money.
		GameObject road = Child(prefabs, "Road" + type);
		PropController props = road.AddComponent<PropController>();
		props._Props = new List<GameObject> { At(Child(road, "Tree", false), -9, 0, 0), At(Child(road, "Sign", false), 9, 0, 0) };
		props._RandomChance = 0.5f;
		// At y 0.5 the 1×1×1 trigger box spans y 0 to 1.
		GameObject pickup = At(Child(road, type.ToString()), x, 0.5f, 0);
		// Layer 10, which Settings makes ignore both AI layers.
		pickup.layer = Pickup;
		pickup.AddComponent<PickupController>()._PickupType = type;
		pickup.AddComponent<Renderer>();
		Box(pickup, 1, 1, 1, true);
		// Only money pickups spin, about the vertical axis.
		if (type == PickupType.Money)
		{
			Rotate spin = pickup.AddComponent<Rotate>();
			spin.axis = new Vector3(0, 1, 0);
			spin.rate = 90;
		}
		return road;
	}

	static Transform[] Wheels(GameObject car, bool loose)
	{
		Transform[] wheels = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// i % 2 picks the side and i < 2 the front: i = 0 sits at (-0.5, -0.5, 1.3), i = 3 at
			// (0.5, -0.5, -1.3).
			GameObject wheel = At(Child(car, "Wheel"), i % 2 == 0 ? -0.5f : 0.5f, -0.5f, i < 2 ? 1.3f : -1.3f);
			if (loose)
			{
				// Only the player's wheels are loose: each gets a disabled box and a kinematic
				// body with gravity on.
				Box(wheel, 0.4f, 0.4f, 0.4f).enabled = false;
				Body(wheel, true, true);
			}
			wheels[i] = wheel.transform;
		}
		return wheels;
	}

	/// <summary>Traffic: a solid box, a longer trigger box ahead, a body that turns to face its way.</summary>
	static GameObject Car(GameObject prefabs, string name, bool police)
	{
		GameObject car = Child(prefabs, name);
		car.tag = "AI";
		Body(car, true, false);
		Box(car, 1, 1.5f, 4);
		// The sensor, centred at z 6 with length 8, spans z 2 to 10, starting at the front of the
		// 4-long solid box and reaching forward.
		Box(At(Child(car, "Sensor"), 0, 0, 6), 1, 1.5f, 8, true);
		GameObject body = Child(car, "Body");
		body.transform.localRotation = Quaternion.Euler(0, 180, 0);
		body.AddComponent<Renderer>();
		body.AddComponent<OnBecameVisibleHelper>();
		AIController ai = car.AddComponent<AIController>();
		ai._Body = body.transform;
		ai._Wheels = Wheels(car, false);
		ai._Speed = police ? 25 : 20;
		ai._CanOvertake = true;
		ai._ExplodeOnDeath = true;
		ai._RandomColor = !police;
		ai._IsPolice = police;
		if (police)
		{
			ai._LightRed = Child(car, "LightRed");
			// The red light starts on and the blue off; ordinary cars get both blinkers off
			// instead.
			ai._LightBlue = Child(car, "LightBlue", false);
		}
		else
		{
			ai._BlinkerL = Child(car, "BlinkerL", false);
			ai._BlinkerR = Child(car, "BlinkerR", false);
		}
		// Runs after every child is added, so sensor, body, wheels and lights also land on layer
		// 8; a child added later would keep its own layer.
		HelperController.SetLayerRecursively(car, AI);
		return car;
	}

	static GameObject Player(GameObject prefabs)
	{
		GameObject car = Child(prefabs, "PlayerCar");
		// Unlike traffic, a non-kinematic body with no tag and no layer change.
		Body(car, false, false);
		Box(car, 1, 1.5f, 4);
		VehicleController vehicle = car.AddComponent<VehicleController>();
		vehicle._AccelerationMod = 10;
		vehicle._BrakeMod = 10;
		vehicle._SteerMod = 20;
		vehicle._VehicleIndex = 0;
		vehicle._MainBody = Child(car, "MainBody").transform;
		// Body sits under MainBody, so turning MainBody turns the body too.
		vehicle._Body = Child(vehicle._MainBody.gameObject, "Body").transform;
		vehicle._Body.gameObject.AddComponent<Renderer>();
		vehicle._Wheels = Wheels(car, true);
		vehicle._Shadow = Child(car, "Shadow");
		Child(car, "Headlight").AddComponent<Light>();
		SoundController sound = car.AddComponent<SoundController>();
		sound.engineThrottle = new AudioClip("EngineThrottle");
		sound.engineNoThrottle = new AudioClip("EngineNoThrottle");
		sound.crashHiSpeed = new AudioClip("CrashHiSpeed");
		sound.scrapeNoise = new AudioClip("Scrape");
		sound.shiftTrigger = new AudioClip("Shift");
		sound.explosionNoise = new AudioClip("Explosion");
		return car;
	}

	/// <summary>The chase car: faster than the player's top speed, a child bumper, cop and bandit riding along.</summary>
	static GameObject Chase(GameObject prefabs)
	{
		GameObject car = Child(prefabs, "PoliceChase");
		car.tag = "AI";
		// Non-kinematic like the player's car, yet tagged AI like traffic.
		Body(car, false, false);
		Box(car, 1, 1.5f, 4);
		car.AddComponent<AudioSource>().playOnAwake = false;
		// The bumper's 1×1×1 box at z 2.5 spans z 2 to 3, just ahead of the car's box, which ends
		// at z 2.
		Box(At(Child(car, "Bumper"), 0, 0, 2.5f), 1, 1, 1).gameObject.AddComponent<PoliceChaseChildren>();
		GameObject body = Child(car, "Body");
		body.AddComponent<Renderer>();
		PoliceChaseController chase = car.AddComponent<PoliceChaseController>();
		chase._Speed = 50;
		chase._CrashedSound = new AudioClip("PoliceCrash");
		chase._OnBecameVisibleHelper = body.AddComponent<OnBecameVisibleHelper>();
		chase._LightRed = Child(car, "LightRed");
		chase._LightBlue = Child(car, "LightBlue", false);
		chase._Cop = Child(car, "Cop");
		chase._Bandit = Child(car, "Bandit");
		foreach (GameObject rider in new[] { chase._Cop, chase._Bandit })
		{
			Body(rider, true, true);
			Box(rider, 0.5f, 1.5f, 0.5f);
		}
		// As in Car, this runs after all children exist, so bumper, cop and bandit are on layer 8
		// too.
		HelperController.SetLayerRecursively(car, AI);
		return car;
	}
}
