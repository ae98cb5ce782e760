/*
 * Tests the diver on a fresh in-game scene built for each test, since xUnit creates a new instance
 * per test and field s is initialized then. Gun and Anim read the player's components from that
 * scene. Input is driven through Host.SetAxis, Hold, Press and Release, and each test checks
 * either the components that receive the input or the motion and animation that follow.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The diver: controls, swimming, the harpoon gun, the scope and the knife.</summary>
public class PlayerTests
{
	/// <summary>
	/// Runs once per test instance; Play.cs disables test parallelization for the assembly, so
	/// scenes never drive Host at the same time.
	/// </summary>
	Dictionary<string, GameObject> s = Play.InGame();

	Player Gun { get { return s["Player"].GetComponent<Player>(); } }
	Animation Anim { get { return s["Player"].GetComponent<Animation>(); } }

	[Fact]
	public void ControlsReachTheMotorThePlayerAndTheBoat()
	{
		PlayerMotor motor = s["Player"].GetComponent<PlayerMotor>();
		BoatScript boat = s["ExplorerShip"].GetComponent<BoatScript>();
		Host.SetAxis("Horizontal", 0.3f);
		Host.SetAxis("Vertical", 0.4f);
		Host.Hold("Sprint");
		Host.Hold("Harpoon");
		Host.Press("Action");
		Host.Frame();
		// Length 0.5 squared: 0.25 along (0.6, 0, 0.8).
		Assert.Equal(new Vector3(0.15f, 0, 0.2f), motor.inputMoveDirection);
		Assert.True(motor.inputSprint && Gun.inputHarpoon && boat.ActionInput);
		Assert.Equal(0.4f, boat.AccelerationInput);
		Assert.Equal(0.3f, boat.DirectionInput);
		Host.SetAxis("Horizontal", 1);
		Host.SetAxis("Vertical", 1);
		Host.Frame();
		// With both axes at 1 the raw length is above 1, yet the direction comes out with length
		// 1.
		Assert.Equal(1, motor.inputMoveDirection.magnitude, 4);
	}

	[Fact]
	public void DiverSwimsAlongItsOwnAxesAtMaxSpeedAndFasterSprinting()
	{
		GameObject player = s["Player"];
		// After a 90-degree turn the diver faces +x, so forward input must move it along x and not
		// along world z. Speed is capped at 20, or 30 when sprinting.
		player.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
		player.rigidbody.velocity = Vector3.zero;
		Vector3 start = player.transform.position;
		Host.SetAxis("Vertical", 1);
		Host.Run(1);
		Vector3 moved = player.transform.position - start;
		Assert.True(moved.x > 2 && Mathf.Abs(moved.z) < 0.01f, moved.ToString());
		Assert.Equal(20, player.rigidbody.velocity.magnitude, 3);
		Host.Hold("Sprint");
		Host.Run(1);
		Assert.Equal(30, player.rigidbody.velocity.magnitude, 3);
	}

	/// <summary>
	/// Sets the speed to 50, above every cap, and returns the speed after one frame, which reveals
	/// the cap currently in force.
	/// </summary>
	float SpeedAfterAFrameAt50()
	{
		s["Player"].rigidbody.velocity = Vector3.forward * 50;
		Host.Frame();
		return s["Player"].rigidbody.velocity.magnitude;
	}

	[Fact]
	public void SprintRaisesTheSpeedCapAndTheScopeCutsItToAQuarter()
	{
		Host.Hold("Sprint");
		Assert.Equal(30, SpeedAfterAFrameAt50(), 3);
		// The scope cuts the cap to a quarter: 30 becomes 7.5 when sprinting, and 20 becomes 5
		// without sprint.
		Host.Press("Scope");
		Assert.Equal(7.5f, SpeedAfterAFrameAt50(), 3);
		Host.Release("Sprint");
		Assert.Equal(5, SpeedAfterAFrameAt50(), 3);
	}

	[Fact]
	public void HarpoonFiresAndCountsTheScopeTogglesAndTheKnifeCuts()
	{
		Host.Press("Harpoon");
		Host.Run(0.1f);
		// One shot leaves 9 harpoons, and the count is drawn; the harpoon is more than 2 units
		// ahead in z.
		Assert.Equal(9, Gun.NbHarpoon);
		Assert.True(Play.Drew("9"));
		Assert.True(GameObject.Find("Harpoon").transform.position.z > s["Player"].transform.position.z + 2);

		// The scope plays scoping, then scope after 0.6 s. Toggling it off plays unscoping at
		// speed -1, clears bScope, and then returns to nage.
		Host.Press("Scope");
		Host.Frame();
		Assert.Equal("scoping", Anim.playing);
		Host.Run(0.6f);
		Assert.Equal("scope", Anim.playing);
		Host.Press("Scope");
		Host.Frame();
		Assert.Equal("unscoping", Anim.playing);
		Assert.Equal(-1, Anim["unscoping"].speed);
		Assert.False(Gun.bScope);
		Host.Run(0.6f);
		Assert.Equal("nage", Anim.playing);

		// The cut makes the knife's collider solid rather than a trigger.
		Host.Press("Cut");
		Host.Frame();
		Assert.Equal("cut", Anim.playing);
		Assert.False(s["Knife"].GetComponent<Collider>().isTrigger);
	}

	[Fact]
	public void GunFiresOnlyWhenLoadedAndRechargedAndShowsItsMeshesByTheCount()
	{
		Renderer loaded = s["LoadedHarpoon"].GetComponent<Renderer>(), reserve = s["ReserveHarpoon"].GetComponent<Renderer>();
		Transform rig = s["HarpoonGun"].transform;
		// With two harpoons, holding Harpoon for 0.5 s fires only one, and the gun rig is turned
		// 40 to 50 degrees from forward.
		Gun.NbHarpoon = 2;
		Host.Hold("Harpoon");
		Host.Run(0.5f);
		Assert.Equal(1, Gun.NbHarpoon);
		Assert.InRange(Vector3.Angle(rig.localRotation * Vector3.forward, Vector3.forward), 40, 50);
		// After release and 0.7 s the gun is reloaded: both spawns are active, the loaded mesh
		// shows, the reserve mesh hides because only one harpoon is left, and the rig is level
		// again.
		Host.Release("Harpoon");
		Host.Run(0.7f);
		Assert.True(s["HarpoonSpawn"].active && s["ReserveHarpoonSpawn"].active);
		Assert.True(loaded.enabled && !reserve.enabled);
		Assert.Equal(Quaternion.identity, rig.localRotation);
		// Holding again fires the last harpoon; with none left, the loaded mesh hides and 0 is
		// drawn.
		Host.Hold("Harpoon");
		Host.Run(1.5f);
		Assert.Equal(0, Gun.NbHarpoon);
		Assert.False(loaded.enabled);
		Assert.True(Play.Drew("0"));
	}

	[Fact]
	public void CutIsRefusedDuringItsDelayUnscopesFastFirstAndARespawnUnscopes()
	{
		Collider blade = s["Knife"].GetComponent<Collider>();
		// A cut while scoped first plays fastunscoping, with cut and then nage queued after it.
		Host.Press("Scope");
		Host.Frame();
		Host.Press("Cut");
		Host.Frame();
		Assert.Equal("fastunscoping", Anim.playing);
		Assert.Equal(new[] { "cut", "nage" }, Anim.queued);
		Host.Run(0.2f);
		// A second cut 0.2 s later is refused while the delay runs. Once it has passed, the blade
		// is a trigger again.
		Host.Press("Cut");
		Host.Frame();
		Assert.Equal("fastunscoping", Anim.playing);
		Host.Run(0.4f);
		Assert.True(blade.isTrigger);

		// Restarting from the pause menu while scoped clears bScope and plays unscoping.
		Host.Press("Scope");
		Host.Frame();
		Host.Press("Menu");
		Host.Frame();
		Play.Click("Restart");
		Host.Frame();
		Assert.False(Gun.bScope);
		Assert.Equal("unscoping", Anim.playing);
	}

	[Fact]
	public void KnifeHitLeavesBloodOnAFishAndHurtsIt()
	{
		GameObject turtle = s["Turtle"];
		// With the turtle 0.6 ahead of the knife, within 0.06 s of the cut its health is 10 and
		// the blood trail is parented to it.
		turtle.transform.position = s["Knife"].transform.position + new Vector3(0, 0, 0.6f);
		Host.Press("Cut");
		Host.Run(0.06f);
		Assert.Equal(10, turtle.GetComponent<HealthController>().health, 1);
		Assert.Equal(turtle.transform, GameObject.Find("BloodTrailPrefab").transform.parent);
	}
}
