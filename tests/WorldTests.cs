/*
 * Tests the boat, ladder, door, water surface and impact effects on a fresh in-game scene for each
 * test, with field s set when xUnit creates the instance. PutPlayer moves the player with zero
 * velocity and runs one frame, so triggers and hints reflect the new spot before anything is
 * asserted. Board builds on it to stand at the ladder and press Action. CameraAt uses the camera's
 * half-unit offset above the player to set the camera's height.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The world around the diver: the boat and its ladder, the door, the water surface, impacts.</summary>
public class WorldTests
{
	Dictionary<string, GameObject> s = Play.InGame();

	BoatScript Boat { get { return s["ExplorerShip"].GetComponent<BoatScript>(); } }
	GameObject Player { get { return s["Player"]; } }

	void PutPlayer(Vector3 at)
	{
		Player.transform.position = at;
		Player.rigidbody.velocity = Vector3.zero;
		Host.Frame();
	}

	void Board()
	{
		// Boarding needs the player inside the ladder trigger when Action is pressed; the 0.1 s
		// lets the boat take over.
		PutPlayer(s["BoatLadder"].transform.position);
		Host.Press("Action");
		Host.Run(0.1f);
	}

	[Fact]
	public void BoatIsBoardedFromTheLadderDrivenAndDivenFrom()
	{
		// One second of swimming forward from the spawn reaches the ladder. Action then boards:
		// the boat is enabled, the player becomes its kinematic child, and the hint is drawn.
		Host.SetAxis("Vertical", 1);
		Host.Run(1);
		Host.SetAxis("Vertical", 0);
		Host.Press("Action");
		Host.Run(0.1f);
		Assert.True(Boat.enabled && Player.rigidbody.isKinematic);
		Assert.Equal(s["ExplorerShip"].transform, Player.transform.parent);
		Assert.True(Play.Drew(Boat.Hint));

		Host.SetAxis("Vertical", 1);
		Host.SetAxis("Horizontal", 0.5f);
		Host.Run(1);
		// Half rudder: 0.01 radians a step.
		Assert.InRange(s["ExplorerShip"].transform.forward.x, 0.45f, 0.5f);
		// Capped at MaxSpeed before each step's thrust (Power / mass) is added.
		Assert.InRange(s["ExplorerShip"].rigidbody.velocity.magnitude, 20, 25 + 100 * Host.FixedStep + 0.01f);

		// Action again dives off. The boat is disabled and made kinematic, and the player is freed
		// near its spawn.
		Host.Press("Action");
		Host.Run(0.1f);
		Assert.False(Boat.enabled || Player.rigidbody.isKinematic);
		Assert.True(Player.transform.parent == null && s["ExplorerShip"].rigidbody.isKinematic);
		Assert.True((Player.transform.position - s["PlayerSpawn"].transform.position).magnitude < 3);
	}

	[Fact]
	public void BoatBobsSmoothlyBetweenItsHeightsIsBoardedAgainAfterADiveAndTurnsBackOutsideItsLimitsWithoutHintOrDive()
	{
		Board();
		// Over 550 frames the test tracks the lowest and highest boat height and the largest
		// change in one frame; 300 and 0 are starting values every real height replaces. The boat
		// must bob between 205 and 215 in steps under 0.1.
		float low = 300, high = 0, step = 0, y = s["ExplorerShip"].transform.position.y;
		for (int i = 0; i < 550; i++) {
			Host.Frame();
			step = Mathf.Max(step, Mathf.Abs(s["ExplorerShip"].transform.position.y - y));
			y = s["ExplorerShip"].transform.position.y;
			low = Mathf.Min(low, y);
			high = Mathf.Max(high, y);
		}
		Assert.InRange(low, 204.9f, 205.1f);
		Assert.InRange(high, 214.9f, 215.1f);
		Assert.True(step < 0.1f, step.ToString());

		// The test waits for the top of the bob, dives, then stands under the ladder at the
		// player's current height after 2 s; Action still boards.
		while (s["ExplorerShip"].transform.position.y < 214.5f)
			Host.Frame();
		Host.Press("Action");
		Host.Run(2);
		Vector3 ladder = s["BoatLadder"].transform.position;
		PutPlayer(new Vector3(ladder.x, Player.transform.position.y, ladder.z));
		Host.Press("Action");
		Host.Frame();
		Assert.True(Boat.enabled);

		// At x 600 the boat is outside its limits. No hint is drawn, Action does not dive, and the
		// boat turns by more than 10 degrees.
		s["ExplorerShip"].transform.position = new Vector3(600, 210, 0);
		Vector3 heading = s["ExplorerShip"].transform.forward;
		Host.Frame();
		Assert.False(Play.Drew(Boat.Hint));
		Host.Press("Action");
		Host.Run(0.5f);
		Assert.True(Boat.enabled);
		Assert.True(Vector3.Angle(heading, s["ExplorerShip"].transform.forward) > 10);
	}

	[Fact]
	public void BoatEmittersAndMotorPitchFollowItsSpeed()
	{
		Board();
		BoatScript boat = Boat;
		s["ExplorerShip"].rigidbody.velocity = Vector3.zero;
		// After two frames at rest, neither exhaust nor foam is emitting and the motor pitch is 0.
		Host.Frame();
		Host.Frame();
		Assert.False(boat.MotorEmitter[0].emit || boat.EcumeEmitter[0].emit);
		Assert.Equal(0, boat.MotorSound.pitch, 3);
		bool foamed = false, sprayed = false;
		// Held at 12.5 forward, foam emits only below 210 and rebound spray only below 205,
		// checked on every frame of the bob.
		for (int i = 0; i < 300; i++) {
			s["ExplorerShip"].rigidbody.velocity = s["ExplorerShip"].transform.forward * 12.5f;
			Host.Frame();
			float y = s["ExplorerShip"].transform.position.y;
			Assert.Equal(y < 210, boat.EcumeEmitter[0].emit);
			Assert.Equal(y < 205, boat.RebondEmitters[0].emit);
			foamed |= y < 210;
			sprayed |= y < 205;
		}
		Assert.True(foamed && sprayed && boat.MotorEmitter[0].emit);
		// Half of MaxSpeed: half the exhaust's own speed, half the pitch.
		Assert.Equal(2.5f, boat.MotorEmitter[0].localVelocity.y, 2);
		Assert.Equal(0.5f, boat.MotorSound.pitch, 2);
	}

	[Fact]
	public void LadderHintShowsWhileThePlayerIsInsideAndOnlyThenActionTogglesTheBoat()
	{
		const string hint = "Press F or Enter";
		// Action away from the ladder does nothing, and the hint is drawn only while the player is
		// inside the ladder's trigger.
		Host.Press("Action");
		Host.Frame();
		Assert.False(Boat.enabled);
		PutPlayer(s["BoatLadder"].transform.position);
		Assert.True(Play.Drew(hint));
		PutPlayer(s["PlayerSpawn"].transform.position);
		Assert.False(Play.Drew(hint));
		Host.Press("Action");
		Host.Frame();
		Assert.False(Boat.enabled);
		// Once the player is aboard, the hint is hidden.
		Board();
		Assert.True(Boat.enabled);
		Assert.False(Play.Drew(hint));
	}

	[Fact]
	public void DoorTriggerSwitchesItsTargetsOnAndTheDoorSlidesOnce()
	{
		DoorScript door = s["Door"].GetComponent<DoorScript>();
		Assert.False(door.enabled || s["DoorLight"].active);
		Vector3 closed = s["Door"].transform.position;
		// Entering the trigger enables the door script and the light, and within 3 s the door
		// slides 4 units along x.
		PutPlayer(s["DoorTrigger"].transform.position);
		Host.Run(3);
		Assert.True(door.enabled && s["DoorLight"].active);
		Assert.InRange((s["Door"].transform.position - closed).x, 3.95f, 4.05f);
		// Leaving keeps both on, and entering again does not slide the door any further.
		PutPlayer(s["PlayerSpawn"].transform.position);
		Assert.True(door.enabled && s["DoorLight"].active);
		PutPlayer(s["DoorTrigger"].transform.position);
		Host.Run(1);
		Assert.InRange((s["Door"].transform.position - closed).x, 3.95f, 4.05f);
	}

	[Fact]
	public void DoorTriggerWithDesactivationTooSwitchesItsTargetsOffOnLeaving()
	{
		// With DesactivationToo set, leaving the trigger turns the door script and the light off
		// again.
		s["DoorTrigger"].GetComponent<TriggerActivator>().DesactivationToo = true;
		PutPlayer(s["DoorTrigger"].transform.position);
		Assert.True(s["DoorLight"].active);
		PutPlayer(s["PlayerSpawn"].transform.position);
		Assert.False(s["Door"].GetComponent<DoorScript>().enabled || s["DoorLight"].active);
	}

	WaterSurfaceScript Surface { get { return s["Main Camera"].GetComponent<WaterSurfaceScript>(); } }

	/// <summary>Puts the camera (half a unit above the player) at that height.</summary>
	void CameraAt(float y)
	{
		// Subtracting 0.5 puts the camera, which sits half a unit above the player, exactly at y.
		PutPlayer(new Vector3(0, y - 0.5f, 0));
	}

	[Fact]
	public void DiveSplashesThenTheUnderwaterSoundPlaysAndFogAndVolumeFollowTheDepth()
	{
		// The dive at game start has already played the splash once. After a second, the
		// underwater loop and the camera's particles run, and the fog density is 0.01.
		Assert.Equal(1, Surface.Dive.playCount);
		Assert.False(Surface.Underwater.isPlaying);
		Host.Run(1);
		Assert.True(Surface.Underwater.isPlaying && s["Main Camera"].particleEmitter.enabled);
		Assert.Equal(0.01f, RenderSettings.fogDensity, 5);

		// Raising the camera near the surface thins the fog and scales the camera's audio volume
		// by the same factor, and it stops the underwater loop and the particles.
		CameraAt(203.1f);
		Assert.Equal(0.01f / 4.1f, RenderSettings.fogDensity, 5);
		Assert.Equal(1 / 4.1f, s["Main Camera"].audio.volume, 3);
		Assert.True(s["Main Camera"].audio.isPlaying);
		Assert.False(Surface.Underwater.isPlaying || s["Main Camera"].particleEmitter.enabled);

		// The ripple appears at the surface point above the camera and is destroyed within 0.6 s.
		WaterSurfaceEffectScript ripple = Object.FindObjectOfType(typeof(WaterSurfaceEffectScript)) as WaterSurfaceEffectScript;
		Assert.Equal(new Vector3(0, 210.1f, 20), ripple.transform.position);
		Host.Run(0.6f);
		Assert.True(ripple == null);
	}

	[Fact]
	public void SplashPlaysOncePerDescentAndTheVolumeStaysAtMostAHalf()
	{
		// Moving from 203 to 202.5 after 1.1 s plays the splash a second time. The later move from
		// 203.5 to 201 adds no play, and the volume stays at 0.5.
		Host.Run(1.1f);
		CameraAt(203);
		CameraAt(202.5f);
		Assert.Equal(2, Surface.Dive.playCount);
		Host.Run(1.1f);
		CameraAt(203.5f);
		CameraAt(201);
		Assert.Equal(2, Surface.Dive.playCount);
		Assert.Equal(0.5f, s["Main Camera"].audio.volume, 3);
	}

	[Fact]
	public void ImpactsLeaveSmokeAndBloodGoneAfterTheirLifetimes()
	{
		// The coral fish is placed just above height 101, where smoke is looked for. The cut at
		// the turtle leaves blood.
		s["CoralFish"].transform.position = new Vector3(0, 101.3f, 0);
		s["Turtle"].transform.position = s["Knife"].transform.position + new Vector3(0, 0, 0.6f);
		Host.Press("Cut");
		Host.Run(0.06f);
		SoilSmokeScript smoke = Object.FindObjectsOfType(typeof(SoilSmokeScript)).Cast<SoilSmokeScript>()
			.First(o => (o.transform.position - new Vector3(0, 101, 0)).magnitude < 0.5f);
		GameObject blood = GameObject.Find("BloodTrailPrefab");
		// The smoke is gone within 2.1 s while the blood remains; the blood is gone 2 s after
		// that.
		Host.Run(2.1f);
		Assert.True(smoke == null && blood != null);
		Host.Run(2);
		Assert.True(blood == null);
	}
}
