/*
 * Checks behaviour that only happens through the physics step: a harpoon striking a fish, entering
 * the treasure trigger, and staying in and leaving the recharge zone. Each test starts from an
 * in-game scene. Still places a body at a spot with zero velocity so that triggers fire there.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The jobs that reach their result through the stand-in's physics: collision, trigger
/// enter, trigger stay and exit.</summary>
public class PhysicsTests
{
	/// <summary>
	/// Returns the object it was given, so a call can be used inline.
	/// </summary>
	static GameObject Still(GameObject go, Vector3 at)
	{
		go.transform.position = at;
		go.rigidbody.velocity = Vector3.zero;
		return go;
	}

	[Fact]
	public void HarpoonShotSticksIntoAFishWithBloodAndHitsIt()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		GameObject player = Still(scene["Player"], scene["Player"].transform.position);
		GameObject fish = scene["OceanFish"];
		// With its script disabled, the fish cannot swim out of the harpoon's path.
		fish.GetComponent<OceanFishScript>().enabled = false;
		// A frame in place first, so no avoidance force the fish met where it was still moves it.
		Still(fish, scene["HarpoonSpawn"].transform.position + player.transform.forward * 4);
		Host.Frame();
		Still(fish, scene["HarpoonSpawn"].transform.position + player.transform.forward * 4);
		float health = fish.GetComponent<HealthController>().health;

		// Within 0.6 seconds the harpoon reaches the fish 4 units ahead of the spawn. It becomes
		// the fish's child without its own rigidbody, leaves a blood trail and lowers the fish's
		// health.
		Host.Press("Harpoon");
		Host.Run(0.6f);

		Transform harpoon = Play.Child(fish, "Harpoon");
		Assert.NotNull(harpoon);
		Assert.Null(harpoon.GetComponent<Rigidbody>());
		Assert.NotNull(Play.Child(fish, "BloodTrailPrefab"));
		Assert.True(fish.GetComponent<HealthController>().health < health);
	}

	[Fact]
	public void TreasureAwardsItsPointsOnceWhenThePlayerEnters()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		StatsManager stats = Play.Logic<StatsManager>();
		Still(scene["Player"], scene["Treasure1"].transform.position);

		// Standing in the treasure awards 100 points, disables its script and hides the chest.
		Host.Run(1);
		Assert.Equal(100, stats.Score);
		Assert.False(scene["Treasure1"].GetComponent<TreasureScript>().enabled);
		Assert.False(scene["Chest1"].GetComponent<MeshRenderer>().enabled);

		// Leaving and entering again does not score a second time.
		Still(scene["Player"], scene["PlayerSpawn"].transform.position);
		Host.Run(0.2f);
		Still(scene["Player"], scene["Treasure1"].transform.position);
		Host.Run(0.2f);
		Assert.Equal(100, stats.Score);
	}

	[Fact]
	public void RechargeZoneAddsHarpoonsWhileThePlayerStaysAndNoneAfterLeaving()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		Player gun = scene["Player"].GetComponent<Player>();
		RechargingZone zone = scene["RechargeZone"].GetComponent<RechargingZone>();
		// Starting three short of the maximum, the gun gains two harpoons within one HarpoonRate
		// plus 0.2 seconds, ending one short of full.
		gun.NbHarpoon = zone.MaxHarpoon - 3;
		Still(scene["Player"], scene["RechargeZone"].transform.position);

		Host.Run(zone.HarpoonRate + 0.2f);
		Assert.Equal(zone.MaxHarpoon - 1, gun.NbHarpoon);

		// After leaving the zone, two full periods pass and no harpoon is added.
		Still(scene["Player"], scene["PlayerSpawn"].transform.position);
		Host.Run(zone.HarpoonRate * 2);
		Assert.Equal(zone.MaxHarpoon - 1, gun.NbHarpoon);
	}
}
