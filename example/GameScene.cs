// The example scene: the host's part of loading the game's one scene, laid out in code with the real
// scripts of src/ (the engine's scene files are not written; art is blank placeholders). The program
// (Program.cs) and the tests both start the game through Build.
using System.Collections.Generic;
using UnityEngine;

public static class GameScene
{
	public const int EnnemyLayer = 8;

	/// <summary>Clears the stand-in engine and loads the scene. Returns every object it laid out, by
	/// name (prefabs and inactive objects included).</summary>
	public static Dictionary<string, GameObject> Build()
	{
		Dictionary<string, GameObject> all = new Dictionary<string, GameObject>();
		Host.Load(() => Lay(all));
		return all;
	}

	static Dictionary<string, GameObject> named;

	static GameObject Make(string name, Vector3 position, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent.transform;
			go.transform.localPosition = position;
		} else {
			go.transform.position = position;
		}
		named[name] = go;
		return go;
	}

	static SphereCollider Sphere(GameObject go, float radius, bool trigger)
	{
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	static Rigidbody Body(GameObject go, float drag, float mass = 1)
	{
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.drag = drag;
		body.mass = mass;
		body.freezeRotation = true;
		return body;
	}

	static GameObject Prefab(string name, GameObject go)
	{
		return Host.RegisterPrefab(name, go);
	}

	static GameObject Effect<T>(string name) where T : MonoBehaviour, new()
	{
		GameObject go = Make(name, Vector3.zero);
		go.AddComponent<ParticleEmitter>();
		go.AddComponent<T>();
		return Prefab(name, go);
	}

	/// <summary>Blank clips; the first is the default one, a swim loop that plays from the start.</summary>
	static Animation Clips(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips)
			anim[clip].length = 0.5f;
		anim.clip = clips[0];
		anim[clips[0]].wrapMode = WrapMode.Loop;
		return anim;
	}

	static GameObject Creature<T>(string name, Vector3 position, int level, GenericBehaviourScript.SOCIALBEHAVIOUR social, float speed, float maxHealth) where T : GenericBehaviourScript, new()
	{
		GameObject go = Make(name, position);
		go.layer = EnnemyLayer;
		go.tag = "Fish";
		Body(go, 0.5f);
		Sphere(go, 0.5f, false);
		go.AddComponent<Steering>();
		T script = go.AddComponent<T>();
		script.FoodChainLevel = level;
		script.SocialBehaviour = social;
		script.MainVelocity = speed;
		script.AwareZone = 8;
		HealthController health = go.AddComponent<HealthController>();
		health.maxHealth = maxHealth;
		health.DeathTime = 3;
		return go;
	}

	static SharkScript Shark(string name, Vector3 position)
	{
		GameObject go = Creature<SharkScript>(name, position, 3, GenericBehaviourScript.SOCIALBEHAVIOUR.IGNORE, 5, 100);
		go.tag = "Shark";
		go.transform.localScale = new Vector3(2, 2, 2);
		go.rigidbody.mass = 20;
		Clips(go, "nage", "bite");
		GameObject mouth = Make(name + "Mouth", new Vector3(0, 0, 1.2f), go);
		Sphere(mouth, 0.5f, true);
		mouth.AddComponent<SharkMoothScript>();
		return go.GetComponent<SharkScript>();
	}

	static void Lay(Dictionary<string, GameObject> all)
	{
		named = all;
		Host.DefineLayer("EnnemyTag", EnnemyLayer);
		GUISkin skin = new GUISkin();
		Texture2D blank = new Texture2D();

		// The world: soil, water surface, spawn points.
		GameObject soil = Make("Soil", new Vector3(0, 100, 0));
		soil.AddComponent<Terrain>();
		soil.AddComponent<BoxCollider>().size = new Vector3(2000, 2, 2000);
		soil.AddComponent<SoilScript>();
		GameObject water = Make("Watersurface", new Vector3(0, 210, 0));
		water.AddComponent<BoxCollider>().size = new Vector3(2000, 1, 2000);
		water.AddComponent<WaterSurfaceEffect>();
		Make("PlayerSpawn", new Vector3(0, 203, 0));
		Make("BoatSpawn", new Vector3(0, 210, 20));

		// Effects and the harpoon, kept aside for Resources.Load.
		Effect<BloodCloud>("BloodTrailPrefab");
		Effect<BloodCloud>("BloodCloudPrefab");
		Effect<SoilSmokeScript>("SoilSmokePrefab");
		Effect<WaterSurfaceEffectScript>("WaterSurfacePrefab");
		GameObject harpoon = Make("Harpoon", Vector3.zero);
		Body(harpoon, 0);
		Sphere(harpoon, 0.1f, false);
		harpoon.AddComponent<MeshRenderer>();
		harpoon.AddComponent<Harpoon>();
		Prefab("HarpoonPrefab", harpoon);

		// The player: body, motor, gun, knife, health, animations, signal sound, camera.
		GameObject player = Make("Player", new Vector3(0, 195, 0));
		player.tag = "Player";
		Body(player, 4);
		Sphere(player, 1, false);
		PlayerMotor motor = player.AddComponent<PlayerMotor>();
		Player gun = player.AddComponent<Player>();
		HealthController playerHealth = player.AddComponent<HealthController>();
		player.AddComponent<AudioSource>().loop = true;
		Clips(player, "nage", "scoping", "scope", "unscoping", "fastunscoping", "cut");
		motor.Theplayer = gun;
		// Forces that pass MaxSpeed, and Sprint's SprintSpeed, against the body's drag.
		motor.MaxWalkForce = 200;
		motor.MaxStrafeForce = motor.MaxFlyForce = 100;
		GameObject rig = Make("HarpoonGun", new Vector3(0.4f, -0.3f, 0.5f), player);
		GameObject spawn = Make("HarpoonSpawn", new Vector3(0, 0, 1.5f), rig);
		Make("LoadedHarpoon", Vector3.zero, spawn).AddComponent<SkinnedMeshRenderer>();
		GameObject reserve = Make("ReserveHarpoonSpawn", new Vector3(0.2f, 0, 0.5f), rig);
		Make("ReserveHarpoon", Vector3.zero, reserve).AddComponent<SkinnedMeshRenderer>();
		gun.HarpoonPrefab = harpoon;
		gun.HarpoonSpawn = spawn;
		gun.ReserveHarpoonSpawn = reserve;
		gun.RechargingRotate = rig.transform;
		gun.RechargingRotation = 0.8f; // radians, as the 3.x RotateAroundLocal takes: a swing of about 45°
		GameObject knife = Make("Knife", new Vector3(-0.4f, 0, 1.3f), player);
		gun.CutCollider = Sphere(knife, 0.4f, true);
		knife.AddComponent<Cut>();

		GameObject cam = Make("Main Camera", new Vector3(0, 0.5f, 0), player);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<MouseLook>();
		cam.AddComponent<AudioSource>().loop = true;
		cam.AddComponent<ParticleEmitter>();
		WaterSurfaceScript surface = cam.AddComponent<WaterSurfaceScript>();
		surface.Dive = Make("DiveSound", Vector3.zero, cam).AddComponent<AudioSource>();
		surface.Underwater = Make("UnderwaterSound", Vector3.zero, cam).AddComponent<AudioSource>();
		surface.Underwater.clipLength = 5;
		surface.Dive.playOnAwake = surface.Underwater.playOnAwake = false;
		PlayerNeighboorhood neighbourhood = cam.AddComponent<PlayerNeighboorhood>();

		// The game's logic.
		GameObject logic = Make("GameLogic", Vector3.zero);
		AmbiantManager ambiant = logic.AddComponent<AmbiantManager>();
		ambiant.Intro = Make("IntroMusic", Vector3.zero, logic).AddComponent<AudioSource>();
		ambiant.Idle = Make("IdleMusic", Vector3.zero, logic).AddComponent<AudioSource>();
		ambiant.Fear = Make("FearMusic", Vector3.zero, logic).AddComponent<AudioSource>();
		foreach (AudioSource track in new[] { ambiant.Intro, ambiant.Idle, ambiant.Fear }) {
			track.loop = true;
			track.volume = 0;
		}
		ambiant.Intro.playOnAwake = false;
		StatsManager stats = logic.AddComponent<StatsManager>();
		InputManaging input = logic.AddComponent<InputManaging>();
		MenuState menu = logic.AddComponent<MenuState>();
		InGameState game = logic.AddComponent<InGameState>();
		CreditState credits = logic.AddComponent<CreditState>();
		TutorialState tutorial = logic.AddComponent<TutorialState>();
		menu.enabled = game.enabled = credits.enabled = tutorial.enabled = false;
		menu.skin = game.skin = credits.skin = tutorial.skin = skin;
		game.Stats = stats;
		gun.InGame = game;
		foreach (List<MonoBehaviour> paused in new[] { menu.PausableGamelogic, credits.PausableGamelogic, tutorial.PausableGamelogic }) {
			paused.Add(input);
			paused.Add(motor);
			paused.Add(gun);
		}
		// Every game ends in the credits: closing them switches the diver's health back on, which refills it.
		credits.PausableGamelogic.Add(playerHealth);

		// The intro: its camera, the ship's approach, the sharks it shows, a shark eating a fish.
		GameObject cinematic = Make("CinematicCamera", new Vector3(53, 216, 115));
		cinematic.AddComponent<Camera>();
		GameObject eater = Make("SharkEater", new Vector3(1000, 120, 850));
		GameObject eaten = Make("EatedFish", new Vector3(1010, 120, 855));
		foreach (GameObject go in new[] { eater, eaten }) {
			Body(go, 0.5f);
			Sphere(go, 0.5f, false);
		}
		Steering eaterSteer = eater.AddComponent<Steering>();
		eaterSteer.m_State = Steering.STATE.PURSUIT;
		eaterSteer.m_MovingTarget = eaten;
		eaten.AddComponent<Steering>().m_State = Steering.STATE.WANDER;
		SharkScript shark1 = Shark("Shark1", new Vector3(1100, 120, 700));
		SharkScript shark2 = Shark("Shark2", new Vector3(1110, 118, 690));
		shark1.gameObject.active = shark2.gameObject.active = false;
		Intro intro = logic.AddComponent<Intro>();
		intro.skin = skin;
		intro.CinematicCam = cinematic;
		intro.Shark1 = shark1.gameObject;
		intro.Shark2 = shark2.gameObject;
		intro.SharkEater = eater;
		intro.EatedFish = eaten;
		intro.Player = player;
		intro.Blackscreen = blank;
		intro.PausableGamelogic.Add(input);
		intro.PausableGamelogic.Add(motor);
		intro.PausableGamelogic.Add(gun);
		intro.PausableGameobject.Add(player);

		// The boat, its boarding and diving button, and the recharge zone behind it.
		GameObject boat = Make("ExplorerShip", new Vector3(0, 210, 20));
		Body(boat, 0.5f, 10).isKinematic = true;
		// The hull rides on a kinematic body of its own: it touches the water, for the ripples, without
		// the water pushing the boat off the heights its bob sets.
		GameObject hull = Make("Hull", Vector3.zero, boat);
		Sphere(hull, 3, false);
		hull.AddComponent<Rigidbody>().isKinematic = true;
		boat.AddComponent<MeshRenderer>();
		AudioSource motorSound = boat.AddComponent<AudioSource>();
		motorSound.loop = true;
		motorSound.playOnAwake = false;
		BoatScript boatScript = boat.AddComponent<BoatScript>();
		boatScript.enabled = false;
		boatScript.skin = skin;
		boatScript.MotorSound = motorSound;
		boatScript.DirectionSensibility = 0.02f; // radians per physics step at full rudder, about 57°/s
		boatScript.Xlimits = new Vector2(-500, 500);
		boatScript.Zlimits = new Vector2(-500, 500);
		boatScript.PlayerLocalKeepPosition = new Vector3(0, 4.5f, 0);
		boatScript.RebondEmitters = new[] { Make("Spray", new Vector3(0, -1, 3), boat).AddComponent<ParticleEmitter>() };
		boatScript.EcumeEmitter = new[] { Make("Foam", new Vector3(0, -1, -3), boat).AddComponent<ParticleEmitter>() };
		ParticleEmitter exhaust = Make("MotorExhaust", new Vector3(0, -1, -4), boat).AddComponent<ParticleEmitter>();
		exhaust.localVelocity = new Vector3(0, 5, 0);
		boatScript.MotorEmitter = new[] { exhaust };
		// Low enough that a diver at about y 198 reaches it at any height the boat's bob stops at.
		GameObject button = Make("BoatLadder", new Vector3(0, -12, 0), boat);
		Sphere(button, 7, true);
		ButtonActivator ladder = button.AddComponent<ButtonActivator>();
		ladder.skin = skin;
		ladder.Activator = player;
		ladder.ActivatedScripts.Add(boatScript);
		GameObject refill = Make("RechargeZone", new Vector3(0, -8, -10), boat);
		Sphere(refill, 5, true);
		refill.AddComponent<RechargingZone>().ThePlayerScript = gun;

		// A quest chain of two steps, each with a treasure to hide, and two treasures to pick up.
		// The player swims at the depth where a respawn leaves it (about 198): the scripts give it no
		// way up or down, so what it must reach lies there.
		Quest first = QuestStep("QuestStep1", new Vector3(0, 198, 40), "Find the anchor", player, game, blank);
		Quest second = QuestStep("QuestStep2", new Vector3(40, 198, 40), "Reach the wreck", player, game, blank);
		first.NextStep = second;
		second.enabled = false;
		game.FirstQuest = first;
		Vector3[] chests = { new Vector3(0, 198, 20), new Vector3(-20, 198, 10) };
		for (int i = 1; i <= chests.Length; i++) {
			GameObject treasure = Make("Treasure" + i, chests[i - 1]);
			Sphere(treasure, 2, true);
			treasure.AddComponent<TreasureScript>().RewardPoint = 100;
			Make("Chest" + i, Vector3.zero, treasure).AddComponent<MeshRenderer>();
		}

		// A door that slides open once the player reaches the trigger in front of it.
		GameObject door = Make("Door", new Vector3(10, 198, -40));
		door.AddComponent<MeshRenderer>();
		door.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
		DoorScript slide = door.AddComponent<DoorScript>();
		slide.bStarted = true;
		slide.time = 2;
		slide.Move = new Vector3(2, 0, 0);
		GameObject doorTrigger = Make("DoorTrigger", new Vector3(10, 198, -34));
		Sphere(doorTrigger, 3, true);
		TriggerActivator opener = doorTrigger.AddComponent<TriggerActivator>();
		opener.Activator = player;
		opener.ActivatedScripts.Add(slide);
		opener.ActivatedObjects.Add(Make("DoorLight", new Vector3(0, 4, 0), door));

		// Creatures: sharks (a sleeping one ahead on the diver's left, at the diver's depth), fish of each
		// kind, a turtle.
		Shark("Shark", new Vector3(-60, 170, 20)).State = GenericBehaviourScript.STATE.WANDER;
		Shark("SleepingShark", new Vector3(-30, 198, 50)).State = GenericBehaviourScript.STATE.STATIC;
		Creature<CoralFishScript>("CoralFish", new Vector3(-20, 175, -20), 1, GenericBehaviourScript.SOCIALBEHAVIOUR.FLOCKING, 3, 20);
		Creature<OceanFishScript>("OceanFish", new Vector3(20, 165, 60), 2, GenericBehaviourScript.SOCIALBEHAVIOUR.FEAR, 4, 40);
		Clips(Creature<TurtleScript>("Turtle", new Vector3(-10, 140, 40), 2, GenericBehaviourScript.SOCIALBEHAVIOUR.IGNORE, 2, 60), "idle");

		// A ringed waypoint path for creatures of the EnnemyTag layer, and a fish that starts on it. A
		// follower counts a waypoint reached within its x scale and steers clear of colliders, so each
		// trigger stays inside that reach.
		for (int i = 1; i <= 3; i++) {
			GameObject waypoint = Make("Waypoint" + i, new Vector3(i == 1 ? 80 : 110, 170, i == 3 ? -30 : -70));
			waypoint.tag = "Path";
			waypoint.transform.localScale = new Vector3(2, 2, 2);
			Sphere(waypoint, 0.5f, true);
			waypoint.AddComponent<WaypointScript>();
		}
		Creature<OceanFishScript>("PathFish", new Vector3(80, 170, -70), 2, GenericBehaviourScript.SOCIALBEHAVIOUR.FEAR, 4, 40);

		// A behaviour zone that gathers the creatures of the EnnemyTag layer passing by, such as the fish
		// of the spawner laid out below, inside its capture sphere.
		GameObject zone = Make("BehaviourZone", new Vector3(-30, 165, -47));
		BehaviourZoneScript zoneScript = zone.AddComponent<BehaviourZoneScript>();
		zoneScript.ZoneRadius = 6;
		zoneScript.ZoneCaptureRadius = 14;
		zoneScript.CaptureTime = 10;

		// The fish the neighbourhood keeps around the player, and a spawner it switches on.
		GameObject coral = Prefab("CoralFishPrefab", Creature<CoralFishScript>("CoralFishPrefab", Vector3.zero, 1, GenericBehaviourScript.SOCIALBEHAVIOUR.FLOCKING, 3, 20));
		GameObject ocean = Prefab("OceanFishPrefab", Creature<OceanFishScript>("OceanFishPrefab", Vector3.zero, 2, GenericBehaviourScript.SOCIALBEHAVIOUR.FEAR, 4, 40));
		neighbourhood.PrefabList = new Object[] { coral, ocean };
		neighbourhood.SpawnStrengthList = new float[] { 3, 1 };
		neighbourhood.ConstantFishCount = 6;
		neighbourhood.SqrDisparitionDist = neighbourhood.SpawnActivationDist * neighbourhood.SpawnActivationDist;
		neighbourhood.ThePlayer = player;
		GameObject spawner = Make("FishSpawner", new Vector3(-30, 165, -40));
		Sphere(spawner, 1, true);
		SpawnScript spawnScript = spawner.AddComponent<SpawnScript>();
		spawnScript.Prefabs.Add(coral);
		spawnScript.MaxCountToSpawn = 3;
		// Compared with the squared distance: the next fish comes once the last is 2 units off, so a
		// second one joins the first that the zone holds about 3 units away.
		spawnScript.SpawnMinDist = 4;
		spawnScript.enabled = false;
	}

	static Quest QuestStep(string name, Vector3 position, string objective, GameObject player, InGameState game, Texture2D blank)
	{
		GameObject go = Make(name, position);
		Sphere(go, 4, true);
		Quest quest = go.AddComponent<Quest>();
		quest.ThePlayer = player;
		quest.InGame = game;
		quest.QuestObjective = objective;
		quest.foregroundTexture = quest.backgroundTexture = blank;
		quest.Treasures.Add(Make(name + "Gold", new Vector3(0, -2, 0), go));
		quest.Treasures[0].AddComponent<MeshRenderer>();
		return quest;
	}
}
