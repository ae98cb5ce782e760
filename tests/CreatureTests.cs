/*
 * Drives the example scene, built by GameScene.Build or Play.InGame, through Host frames. Each
 * test moves creatures, zones, waypoints or the player and changes their fields, then checks the
 * brains' states and targets, velocities, clips, health and the spawned fish count. Within, Births
 * and Spawned are the shared helpers: each advances or reads the scene one Host.Frame at a time.
 * The tests only read and write the scene's objects and keep no state of their own between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using STATE = GenericBehaviourScript.STATE;

/// <summary>Creatures of the example scene: behaviour, fish kinds, sharks, behaviour zones, waypoint
/// paths, the fish population and steering.</summary>
public class CreatureTests
{
	/// <summary>
	/// Open water that the tests move creatures and zones to, so that they meet only what the test
	/// places beside them.
	/// </summary>
	static readonly Vector3 EmptyWater = new Vector3(-300, 160, -300);

	static GenericBehaviourScript Brain(GameObject go) { return go.GetComponent<GenericBehaviourScript>(); }

	/// <summary>Runs frames until done holds or the time is up; whether it held.</summary>
	static bool Within(float seconds, Func<bool> done)
	{
		// The loop allows seconds / Host.FixedStep frames, so with a step of 0.02, Within(10, …)
		// allows 500. done is checked only after each frame, so a condition that already holds is
		// seen one frame late. The method returns as soon as done holds.
		for (int i = 0; i < seconds / Host.FixedStep; i++) {
			Host.Frame();
			if (done())
				return true;
		}
		return false;
	}

	static float Distance(GameObject a, Vector3 b) { return (a.transform.position - b).magnitude; }

	static List<GameObject> Spawned()
	{
		// Only fish whose names end in "Prefab" count. This leaves out the fish placed in the
		// scene by name, such as CoralFish or OceanFish.
		return GameObject.FindGameObjectsWithTag("Fish").Where(g => g.name.EndsWith("Prefab")).ToList();
	}

	/// <summary>Runs that long; where each spawned fish was when it first showed.</summary>
	static Dictionary<GameObject, Vector3> Births(float seconds)
	{
		Dictionary<GameObject, Vector3> born = new Dictionary<GameObject, Vector3>();
		for (int i = 0; i < seconds / Host.FixedStep; i++) {
			Host.Frame();
			// Only the first sighting is kept, so each entry is where the fish stood after the
			// frame it appeared in. Fish destroyed later keep their entries.
			foreach (GameObject f in Spawned().Where(f => !born.ContainsKey(f)))
				born[f] = f.transform.position;
		}
		return born;
	}

	[Fact]
	public void CreaturesFleeBiggerOnesChaseSmallerOnesAndWanderOnceAlone()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject shark = scene["Shark"], fish = scene["OceanFish"];
		// Six units in front of the shark, close enough for each to notice the other at once.
		fish.transform.position = shark.transform.position + new Vector3(0, 0, 6);
		Host.Run(0.1f);
		// The child zone scripts must point back to the creature's own brain.
		Assert.Same(Brain(fish), fish.GetComponentInChildren<GenericAwareZoneScript>().ParentBehaviour);
		Assert.Same(Brain(fish), fish.GetComponentInChildren<GenericPhysicTestZoneScript>().ParentBehaviour);
		Assert.Equal(STATE.FLEEFROM, Brain(fish).State);
		Assert.Equal(new[] { shark }, Brain(fish).Target);
		Assert.Equal(STATE.GOTO, Brain(shark).State);
		Assert.Equal(new[] { fish }, Brain(shark).Target);

		// Moved 100 units off, beyond both aware zones, so both creatures should drop back to
		// wandering.
		fish.transform.position += new Vector3(0, 0, 100);
		Host.Run(0.1f);
		Assert.Equal(STATE.WANDER, Brain(fish).State);
		Assert.Equal(STATE.WANDER, Brain(shark).State);
		Assert.Empty(Brain(shark).Target);
	}

	[Fact]
	public void FishKindsWanderFromTheirStartAndTheTurtleSwimsAtItsSpeed()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		string[] kinds = { "CoralFish", "OceanFish", "Turtle" };
		Vector3[] starts = kinds.Select(k => scene[k].transform.position).ToArray();
		Host.Run(1);
		for (int i = 0; i < kinds.Length; i++) {
			Assert.Equal(STATE.WANDER, Brain(scene[kinds[i]]).State);
			Assert.True(Distance(scene[kinds[i]], starts[i]) > 1, kinds[i]);
		}
		GameObject turtle = scene["Turtle"];
		// The idle clip's speed is expected to be twice the turtle's speed over its MainVelocity.
		// Swimming at half its MainVelocity gives a speed of 1.
		float expected = 2 * turtle.rigidbody.velocity.magnitude / Brain(turtle).MainVelocity;
		Assert.True(expected > 0);
		Assert.Equal(expected, turtle.GetComponent<Animation>()["idle"].speed, 4);
		Assert.Equal("idle", turtle.GetComponent<Animation>().playing);
	}

	[Fact]
	public void SharksEatSmallerFishAndWakeToBiteThePlayer()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		GameObject shark = scene["Shark"], sleeper = scene["SleepingShark"], player = scene["Player"];
		Assert.Equal(STATE.STATIC, Brain(sleeper).State);
		Assert.Equal(Vector3.zero, sleeper.rigidbody.velocity);

		GameObject fish = scene["CoralFish"];
		shark.transform.position = EmptyWater - new Vector3(0, 0, 50);
		fish.transform.position = EmptyWater + new Vector3(0, 0, 6);
		// Each leaves what it met where it was; then the shark, at rest, faces the fish.
		Host.Frame();
		// Six units behind the fish, facing +z, which points straight at it.
		shark.transform.position = EmptyWater;
		shark.transform.rotation = Quaternion.identity;
		shark.rigidbody.velocity = Vector3.zero;
		Assert.True(Within(10, () => fish == null));
		// The blood cloud clone must appear within 5 units of the shark where the fish was eaten.
		Assert.True(Distance(GameObject.Find("BloodCloudPrefab"), shark.transform.position) < 5);
		Assert.Equal("bite", shark.GetComponent<Animation>().playing);
		// After the bite, the swim clip "nage" must play again within a second.
		Assert.True(Within(1, () => shark.GetComponent<Animation>().playing == "nage"));

		// Ten units along -z from the sleeping shark, near enough to wake it.
		player.transform.position = sleeper.transform.position + new Vector3(0, 0, -10);
		Assert.True(Within(3, () => player.GetComponent<HealthController>().health < 100));
		Assert.Equal(STATE.GOTO, Brain(sleeper).State);
		Assert.Same(player, Brain(sleeper).Target[0]);
		Assert.True(scene["FearMusic"].GetComponent<AudioSource>().volume > 0.5f);
		Assert.Equal("bite", sleeper.GetComponent<Animation>().playing);

		// A dead shark's mouth bites no more.
		HealthController health = player.GetComponent<HealthController>();
		player.transform.position = EmptyWater;
		// At 1 health, a single OnHit is expected to kill the shark. The frame lets that take
		// effect before the player comes close again.
		sleeper.GetComponent<HealthController>().health = 1;
		sleeper.SendMessage("OnHit");
		Host.Frame();
		float before = health.health;
		player.transform.position = Play.Child(sleeper, "SleepingSharkMouth").position;
		Host.Run(0.1f);
		Assert.True(health.health >= before);
	}

	[Fact]
	public void BehaviourZoneHoldsCreaturesGroupsThemThenFreesThem()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject zone = scene["BehaviourZone"];
		zone.transform.position = EmptyWater;
		// With a 3 s capture time, after 1 s the sharks are still held. They should be idle,
		// physics off, colliders as triggers, and pulled within 5 units of each other.
		zone.GetComponent<BehaviourZoneScript>().CaptureTime = 3;
		GameObject[] sharks = { scene["Shark"], scene["SleepingShark"] };
		sharks[0].transform.position = EmptyWater + new Vector3(3, 0, 0);
		sharks[1].transform.position = EmptyWater - new Vector3(3, 0, 0);
		Host.Run(1);
		foreach (GameObject shark in sharks) {
			Assert.Equal(STATE.IDLE, Brain(shark).State);
			Assert.False(Brain(shark).EnablePhysicInteraction);
			Assert.True(shark.collider.isTrigger);
		}
		Assert.True((sharks[0].transform.position - sharks[1].transform.position).magnitude < 5);

		// Once the capture time runs out, both sharks must end up more than 15 units from the zone
		// within 10 s, wandering again with physics back on.
		Assert.True(Within(10, () => sharks.All(s => Distance(s, EmptyWater) > 15)));
		foreach (GameObject shark in sharks) {
			Assert.Equal(STATE.WANDER, Brain(shark).State);
			Assert.True(Brain(shark).EnablePhysicInteraction);
		}
	}

	[Fact]
	public void AFishOnTheWaypointRingFollowsItInNameOrder()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject[] path = { scene["Waypoint1"], scene["Waypoint2"], scene["Waypoint3"] };
		GameObject fish = scene["PathFish"], stranger = scene["OceanFish"];
		Steering steer = fish.GetComponent<Steering>();
		// Layer 9 shares a bit with the path's layer 8, yet is another layer.
		stranger.layer = 9;
		stranger.transform.position = path[1].transform.position;
		Host.Run(0.1f);
		Assert.Equal(STATE.PATH, Brain(fish).State);
		Assert.NotEqual(STATE.PATH, Brain(stranger).State);
		Assert.Equal(path, steer.m_Path);
		for (int i = 0; i < 3; i++) {
			// Index (i + 1) % 3 wraps the last waypoint to the first: for i = 2, Waypoint3 must
			// face Waypoint1.
			Transform from = path[i].transform, to = path[(i + 1) % 3].transform;
			Assert.True(Vector3.Angle(from.forward, to.position - from.position) < 1);
		}
		// m_PathIndex reaching 1 means the fish has moved from the first waypoint on to the
		// second.
		Assert.True(Within(20, () => steer.m_PathIndex == 1));
		Assert.Equal(STATE.PATH, Brain(fish).State);
	}

	[Fact]
	public void TheNeighbourhoodKeepsItsFishAroundThePlayerOutOfViewAndSwitchesItsSpawner()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		Transform cam = scene["Main Camera"].transform;
		SpawnScript spawner = scene["FishSpawner"].GetComponent<SpawnScript>();
		// 150 units behind the camera, out of view, where the spawner's own fish are born.
		spawner.transform.position = cam.position - cam.forward * 150;
		Dictionary<GameObject, Vector3> born = Births(4);
		// Fish born away from the spawner's spot come from the neighbourhood. Each must be more
		// than 60° off the camera's view and between heights 110 and 205.
		foreach (Vector3 at in born.Values.Where(at => (at - spawner.transform.position).magnitude > 0.01f)) {
			Assert.True(Vector3.Angle(at - cam.position, cam.forward) > 60);
			Assert.InRange(at.y, 110, 205);
		}
		// Fish born at the spawner's spot must still exist after the 4 s.
		Assert.All(born.Keys.Where(f => (born[f] - spawner.transform.position).magnitude <= 0.01f), f => Assert.True(f != null));
		// Six spawned fish in all, with the spawner enabled and its SpawnCount 0 or 1.
		Assert.Equal(6, Spawned().Count);
		Assert.True(spawner.enabled);
		Assert.InRange(spawner.SpawnCount, 0, 1);

		// Moving the player 500 units away must switch the spawner off within one frame.
		scene["Player"].transform.position += new Vector3(0, 0, 500);
		Host.Frame();
		Assert.False(spawner.enabled);
	}

	[Fact]
	public void TheIntroSharkEaterPursuesTheFishFacingWhereItGoes()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject eater = scene["SharkEater"], fish = scene["EatedFish"];
		Vector3 start = fish.transform.position;
		Host.Run(1);
		Vector3 velocity = eater.rigidbody.velocity;
		Assert.True(velocity.magnitude > 1);
		// The eater must move toward the fish within 20° and face its own velocity within 2°,
		// while the fish itself has moved.
		Assert.True(Vector3.Angle(velocity, fish.transform.position - eater.transform.position) < 20);
		Assert.True(Vector3.Angle(velocity, eater.transform.forward) < 2);
		Assert.True(Distance(fish, start) > 1);
	}

	[Fact]
	public void AChildColliderTaggedAwareZoneServesAsTheAwareZone()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject turtle = scene["Turtle"], sense = new GameObject("Sense");
		sense.transform.parent = turtle.transform;
		sense.transform.localPosition = new Vector3(0, 0, 2);
		sense.tag = "AwareZone";
		// A radius-3 sphere collider on a child tagged AwareZone. After one frame, the sphere must
		// be a trigger and moved onto the turtle's position.
		sense.AddComponent<SphereCollider>().radius = 3;
		Host.Frame();
		Assert.True(sense.collider.isTrigger);
		Assert.Equal(turtle.transform.position, sense.transform.position);
		Assert.Same(Brain(turtle), Assert.Single(turtle.GetComponentsInChildren<GenericAwareZoneScript>()).ParentBehaviour);
		Assert.Same(sense, turtle.GetComponentInChildren<GenericAwareZoneScript>().gameObject);
		// The expected aware zone is the radius times √3: 3 × 1.732 ≈ 5.196, to four places.
		Assert.Equal(3 * Mathf.Sqrt(3), Brain(turtle).AwareZone, 4);
	}

	[Fact]
	public void AtTheSameLevelTheSocialBehaviourDecides()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject fish = scene["OceanFish"], turtle = scene["Turtle"], leader = scene["Shark"], sleeper = scene["SleepingShark"];
		// The turtle five units ahead of the fish. The shark is set to LEADING and placed ten
		// units from the sleeping shark.
		turtle.transform.position = fish.transform.position + new Vector3(0, 0, 5);
		Brain(leader).SocialBehaviour = GenericBehaviourScript.SOCIALBEHAVIOUR.LEADING;
		leader.transform.position = sleeper.transform.position + new Vector3(0, 0, 10);
		Host.Run(0.1f);
		// The fish flees the turtle, which keeps wandering. The sleeping shark follows the leader,
		// which keeps wandering.
		Assert.Equal(STATE.FLEEFROM, Brain(fish).State);
		Assert.Equal(new[] { turtle }, Brain(fish).Target);
		Assert.Equal(STATE.WANDER, Brain(turtle).State);
		Assert.Equal(STATE.LFOLLOW, Brain(sleeper).State);
		Assert.Equal(new[] { leader }, Brain(sleeper).Target);
		Assert.Equal(STATE.WANDER, Brain(leader).State);
	}

	[Fact]
	public void WoundedSharksHuntThePlayerFleeWhenWeakGiveUpFarAndFlockWithTheirKind()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		GameObject shark = scene["Shark"], player = scene["Player"], fish = scene["CoralFish"];
		// At 80 health the shark first targets the fish 8 units ahead. Then, with the player 10
		// units behind, it turns on the player.
		shark.GetComponent<HealthController>().health = 80;
		shark.transform.position = player.transform.position + new Vector3(0, 0, 60);
		fish.transform.position = shark.transform.position + new Vector3(0, 0, 8);
		Host.Run(0.1f);
		Assert.Same(fish, Brain(shark).Target[0]);
		player.transform.position = shark.transform.position - new Vector3(0, 0, 10);
		Host.Frame();
		Assert.Equal(STATE.GOTO, Brain(shark).State);
		Assert.Same(player, Brain(shark).Target[0]);

		// At 20 health the same shark must flee instead.
		shark.GetComponent<HealthController>().health = 20;
		Host.Run(0.1f);
		Assert.Equal(STATE.FLEEFROM, Brain(shark).State);

		GameObject sleeper = scene["SleepingShark"];
		// Sent after a player 250 units away, the sleeping shark must give up and wander after one
		// frame.
		sleeper.transform.position = player.transform.position + new Vector3(0, 0, 250);
		Brain(sleeper).GoTo(player);
		Host.Frame();
		Assert.Equal(STATE.WANDER, Brain(sleeper).State);

		GameObject weak = scene["Shark1"], other = scene["Shark2"];
		// At 40 health this shark is expected to flock with another of its kind five units away.
		// The other is first moved 50 units off for one frame, then brought close.
		weak.GetComponent<HealthController>().health = 40;
		other.transform.position = weak.transform.position + new Vector3(0, 0, 50);
		Host.Frame();
		other.transform.position = weak.transform.position + new Vector3(0, 0, 5);
		Host.Run(0.1f);
		Assert.Equal(STATE.FLOCK, Brain(weak).State);
		Assert.Equal(new[] { other }, Brain(weak).Target);
	}

	[Fact]
	public void ZonesPullInOnlyTheirLayerAndMayDestroyWhatTheyRelease()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject zone = scene["BehaviourZone"], fish = scene["OceanFish"], turtle = scene["Turtle"];
		zone.transform.position = EmptyWater;
		zone.GetComponent<BehaviourZoneScript>().CaptureTime = 2;
		zone.GetComponent<BehaviourZoneScript>().DeathIssue = true;
		fish.transform.position = EmptyWater + new Vector3(0, 0, 12);
		turtle.transform.position = EmptyWater - new Vector3(0, 0, 12);
		// On layer 0 the turtle is outside the zone's layer, so only the fish is captured.
		turtle.layer = 0;
		Host.Run(1);
		Assert.Equal(STATE.IDLE, Brain(fish).State);
		// Pulled in from 12 units to under 11 after 1 s. With DeathIssue set, the fish must be
		// destroyed when the 2 s capture ends.
		Assert.True(Distance(fish, EmptyWater) < 11);
		Assert.Equal(STATE.WANDER, Brain(turtle).State);
		Assert.True(Within(10, () => fish == null));
		Assert.True(turtle != null);
	}

	[Fact]
	public void AReversedWaypointLeadsBackwardsAndAnUnringedPathsEndLetsGo()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		scene["Waypoint1"].GetComponent<WaypointScript>().PathReverse = true;
		// Waypoint3 is not ringed, so the path ends there. Waypoint1 is reversed, so a fish
		// starting from it goes backwards.
		scene["Waypoint3"].GetComponent<WaypointScript>().IsRinged = false;
		GameObject reversed = scene["PathFish"], ender = scene["OceanFish"];
		Vector3 last = scene["Waypoint3"].transform.position;
		ender.transform.position = last;
		Host.Run(0.1f);
		Assert.Equal(STATE.PATH, Brain(ender).State);
		// A fish placed on the last waypoint takes index 2, the third waypoint. It must switch to
		// wandering within 5 s, as the path ends there.
		Assert.Equal(2, ender.GetComponent<Steering>().m_PathIndex);
		Assert.Equal(STATE.PATH, Brain(reversed).State);
		float before = Distance(reversed, last);
		Assert.True(Within(5, () => Brain(ender).State == STATE.WANDER));
		Host.Run(2);
		// Going backwards from Waypoint1 leads to Waypoint3, so within 2 s the reversed fish must
		// be more than 5 units nearer to it.
		Assert.True(Distance(reversed, last) < before - 5);
		Assert.Equal(STATE.PATH, Brain(reversed).State);
	}

	[Fact]
	public void TheNeighbourhoodSpawnsByWeightWithinTheMapRemovesFarUnseenFishAndThinsOutWhenSlow()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		Transform cam = scene["Main Camera"].transform;
		// A weight of 0 for the first kind and 1 for the second, so every spawned fish must be
		// OceanFishPrefab.
		cam.GetComponent<PlayerNeighboorhood>().SpawnStrengthList = new float[] { 0, 1 };
		// Near the map's corner, where births must stay at or below 990 on x and z, and at least
		// one must sit on that edge.
		scene["Player"].transform.position = new Vector3(985, 195, 985);
		Dictionary<GameObject, Vector3> born = Births(4);
		Assert.All(born.Keys, f => Assert.Equal("OceanFishPrefab", f.name));
		Assert.All(born.Values, at => Assert.True(at.x <= 990 && at.z <= 990));
		Assert.Contains(born.Values, at => at.x == 990 || at.z == 990);
		List<GameObject> fish = Spawned();
		Assert.Equal(6, fish.Count);

		// Two fish 250 units out: behind the camera is unseen and far, so it must be removed
		// within one frame; ahead of it stays.
		fish[0].transform.position = cam.position - cam.forward * 250;
		fish[1].transform.position = cam.position + cam.forward * 250;
		Host.Frame();
		Assert.True(fish[0] == null);
		Assert.True(fish[1] != null);

		// Five frames of 0.05 s each count as slow, which must thin the spawned fish to at most
		// three. Normal frames then refill them to six within 5 s.
		for (int i = 0; i < 5; i++)
			Host.Frame(0.05f);
		Assert.InRange(Spawned().Count, 0, 3);
		Assert.True(Within(5, () => Spawned().Count == 6));
	}

	[Fact]
	public void SpawnerFishRemovedFarOrWhenSlowLeaveTheirPlaceUnderTheCap()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		Transform cam = scene["Main Camera"].transform;
		PlayerNeighboorhood neighbourhood = cam.GetComponent<PlayerNeighboorhood>();
		// Zero weights for every kind and a cap of two, with the spawner moved off into open
		// water. Only the two scene fish registered below are counted.
		neighbourhood.SpawnStrengthList = new float[] { 0, 0 };
		neighbourhood.ConstantFishCount = 2;
		scene["FishSpawner"].transform.position = EmptyWater;
		Host.Frame();
		GameObject far = scene["CoralFish"], near = scene["OceanFish"];
		far.transform.position = cam.position - cam.forward * 250;
		near.transform.position = cam.position - cam.forward * 50;
		cam.SendMessage("RegisterFish", far);
		cam.SendMessage("RegisterFish", near);

		// Two of a cap of two; the far unseen one goes, and the next frame counts one.
		Host.Frame();
		Assert.False(neighbourhood.SpawningSwitch);
		Host.Frame();
		Assert.True(far == null && neighbourhood.SpawningSwitch);
		// A slow frame lowers the cap to one and removes the unseen one left; the next counts none.
		Host.Frame(0.2f);
		Host.Frame();
		Assert.True(near == null && neighbourhood.SpawningSwitch);
	}

	[Fact]
	public void SteeringReadsPositionsInTheBodysOwnFrameAndPushesTheRightBody()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		GameObject leader = scene["SharkEater"], follower = scene["EatedFish"];
		Steering lead = leader.GetComponent<Steering>(), follow = follower.GetComponent<Steering>();
		// NONE stops each body's own steering, so only the calls below push them.
		lead.m_State = follow.m_State = Steering.STATE.NONE;
		// Away from the origin, the leader facing +z with the follower just ahead on its right.
		Action place = () => {
			foreach (GameObject go in new[] { leader, follower }) {
				go.transform.rotation = Quaternion.identity;
				go.rigidbody.velocity = Vector3.zero;
			}
			leader.transform.position = new Vector3(50, 170, 50);
			follower.transform.position = new Vector3(50.5f, 170, 51);
		};

		place();
		List<GameObject> followers = new List<GameObject> { follower };
		lead.LeadingOfGroup(followers);
		Host.Frame();
		// The follower list must come back unchanged after the frame.
		Assert.Single(followers);
		// The follower in the leader's path is pushed aside; the leader only moves off its neighbour.
		Assert.True(follower.rigidbody.velocity.x > 0 && leader.rigidbody.velocity.x < 0);

		place();
		// Following a leader from just ahead on its right must push the follower further right,
		// toward +x.
		follow.LeaderFollowing(leader);
		Host.Frame();
		Assert.True(follower.rigidbody.velocity.x > 0);

		// An obstacle three ahead and half a unit to the right pushes left.
		place();
		// An obstacle of size Vector3.one.
		lead.ObstacleAvoid(new Vector3(50.5f, 170, 53), Vector3.one);
		Host.Frame();
		Assert.True(leader.rigidbody.velocity.x < 0);
	}
}
