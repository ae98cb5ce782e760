/*
 * Drives the whole scene through Host, with Run advancing simulated seconds and Frame a single
 * frame, and reads the game's state from which GameLogic components are enabled. Most tests start
 * from Play.ToMenu or Play.InGame, which build a fresh scene and run it for 31 seconds through the
 * intro. The intro and respawn tests call GameScene.Build directly so they can look at earlier
 * moments. Buttons are pressed by their drawn text through Play.Click, and what was shown is read
 * back from Host.Drawn, so label checks hold only for the frame last drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's flow from intro to credits: intro, menu, game run, credits, score, health and
/// death, ambient music, quests.</summary>
public class FlowTests
{
	/// <summary>
	/// Returns the text of the first Label drawn in the last frame, or null when none was drawn, so
	/// a test can tell a blank screen from a shown one.
	/// </summary>
	static string Label()
	{
		GUI.Record label = Host.Drawn.FirstOrDefault(r => r.kind == "Label");
		return label == null ? null : label.text;
	}

	/// <summary>
	/// Zeroing the velocity keeps the next physics step from carrying the body off the target
	/// before the triggers at that spot are checked.
	/// </summary>
	static void Teleport(GameObject go, Vector3 at)
	{
		go.transform.position = at;
		go.rigidbody.velocity = Vector3.zero;
	}

	[Fact]
	public void IntroShowsTitleThenCreditPausesThePlayerAndHandsOnToTheMenu()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		AmbiantManager music = Play.Logic<AmbiantManager>();
		// One second into the intro, the title label is up and the intro track plays at about half
		// volume.
		Host.Run(1);
		string title = Label();
		Assert.Equal(50, scene["GameLogic"].GetComponent<Intro>().skin.label.fontSize);
		Assert.True(music.Intro.isPlaying);
		Assert.InRange(music.Intro.volume, 0.4f, 0.6f);
		// At three seconds a different label is drawn, and both the player object and input stay
		// off while the intro runs.
		Host.Run(2);
		string credit = Label();
		Assert.NotNull(title);
		Assert.NotEqual(title, credit);
		Assert.False(scene["Player"].active);
		Assert.False(Play.Logic<InputManaging>().enabled);
		Host.Run(2);
		// At five seconds no label is drawn at all.
		Assert.Null(Label());
		// At 27 seconds (1+2+2+22) a texture is drawn almost fully opaque, and the intro track has
		// reached full volume while idle is silent.
		Host.Run(22);
		Assert.Contains(Host.Drawn, r => r.text == "[texture]" && r.color.a > 0.9f);
		Assert.Equal(1, music.Intro.volume);
		Assert.Equal(0, music.Idle.volume);
		// Four more seconds reach 31, the same time Play.ToMenu runs for, so by then the intro has
		// handed over to the menu, the player is active again, and the menu's label matches the
		// title.
		Host.Run(4);
		Assert.False(Play.Logic<Intro>().enabled);
		Assert.True(Play.Logic<MenuState>().enabled);
		Assert.True(scene["Player"].active);
		Assert.Equal(title, Label());
	}

	[Fact]
	public void MenuAppliesTheChosenDifficultyOnPlay()
	{
		Dictionary<string, GameObject> scene = Play.ToMenu();
		// In the menu, before Play, input and the player's animation are still off.
		Assert.False(Play.Logic<InputManaging>().enabled);
		Assert.False(scene["Player"].GetComponent<Animation>().enabled);
		// HARD is clicked before Play because the difficulty values are applied when the game
		// starts.
		Play.Click("HARD");
		Play.Click("Play");

		// The HARD values are checked: the player takes 80 per hit and never heals, the shark
		// takes 25, and the carried harpoons, the recharge zone's maximum and its rate are all 5.
		HealthController player = scene["Player"].GetComponent<HealthController>();
		Assert.Equal(80, player.hitDamage);
		Assert.Equal(0, player.healingSpeed);
		Assert.Equal(25, scene["Shark"].GetComponent<HealthController>().hitDamage);
		Assert.Equal(5, scene["Player"].GetComponent<Player>().NbHarpoon);
		Assert.Equal(5, scene["RechargeZone"].GetComponent<RechargingZone>().MaxHarpoon);
		Assert.Equal(5, scene["RechargeZone"].GetComponent<RechargingZone>().HarpoonRate);
		Assert.True(Play.Logic<InputManaging>().enabled);
		Assert.True(scene["Player"].GetComponent<Animation>().enabled);
	}

	[Fact]
	public void MenuRestartsOpensCreditsAndQuits()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		// Disabling the treasure marks it as collected, so the test can see Restart enable it
		// again.
		scene["Treasure1"].GetComponent<TreasureScript>().enabled = false;
		// Menu opens the pause menu, and a frame must pass before its buttons are drawn and can be
		// clicked.
		Host.Press("Menu");
		Host.Frame();
		Play.Click("Restart");
		Host.Frame();
		Assert.True(scene["Treasure1"].GetComponent<TreasureScript>().enabled);
		// Restart also puts the ship back at its spawn point.
		Assert.Equal(scene["BoatSpawn"].transform.position, scene["ExplorerShip"].transform.position);

		Host.Press("Menu");
		Host.Frame();
		// The credits button hands over from the menu state to the credit state; Back returns to
		// the menu, whose Quit sets Host.QuitAsked.
		Play.Click("Hire Us !");
		Assert.True(Play.Logic<CreditState>().enabled);
		Assert.False(Play.Logic<MenuState>().enabled);
		Play.Click("Back");
		Play.Click("Quit");
		Assert.True(Host.QuitAsked);
	}

	[Fact]
	public void GameRunRespawnsThePlayerShowsTheScoreAndTheMenuButtonPausesWithoutNewDifficulty()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		// Runs the intro directly, as Play.ToMenu does, so the frames just after Play can be
		// checked.
		Host.Run(31);
		Play.Click("Play");
		Host.Frame();
		GameObject player = scene["Player"];
		// Right after Play, the player is at its spawn and moving down, and mouse look stays off
		// for a moment.
		Assert.True(player.rigidbody.velocity.y < 0);
		Assert.True(Vector3.Distance(player.transform.position, scene["PlayerSpawn"].transform.position) < 1);
		Assert.Equal(scene["BoatSpawn"].transform.position, scene["ExplorerShip"].transform.position);
		Assert.False(scene["Main Camera"].GetComponent<MouseLook>().enabled);
		// After one more second, mouse look is on and the score reads zero.
		Host.Run(1);
		Assert.True(scene["Main Camera"].GetComponent<MouseLook>().enabled);
		Assert.True(Play.Drew("Score:\n0"));

		// Harpoons and health are set to unusual values to prove that resuming from the pause menu
		// keeps them instead of applying a difficulty again.
		player.GetComponent<Player>().NbHarpoon = 3;
		player.GetComponent<HealthController>().health = 20;
		// The held forward axis would move the player if pausing did not stop it. The position is
		// sampled after a settling second and must move less than half a unit over the next one.
		Host.SetAxis("Vertical", 1);
		Host.Press("Menu");
		Host.Frame();
		Assert.True(Play.Logic<MenuState>().enabled);
		Assert.False(Play.Logic<InGameState>().enabled);
		Host.Run(1);
		Vector3 paused = player.transform.position;
		Host.Run(1);
		Assert.True(Vector3.Distance(paused, player.transform.position) < 0.5f);
		// Play from the pause menu resumes the game, and the values set before pausing survive.
		Play.Click("Play");
		Assert.Equal(3, player.GetComponent<Player>().NbHarpoon);
		Assert.Equal(20, player.GetComponent<HealthController>().health);
	}

	[Fact]
	public void PlayersDeathShowsYouFailThenTheCredits()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		// MEDIUM: 100 health, 50 per hit, so the second hit leaves exactly 0.
		scene["Player"].SendMessage("OnHit");
		scene["Player"].SendMessage("OnHit");
		// One frame after the fatal hit, the failure text is shown while the game state is still
		// enabled.
		Host.Frame();
		Assert.True(Play.Drew("You Fail"));
		Assert.True(Play.Logic<InGameState>().enabled);
		// About two seconds later, the game hands over to the credits.
		Host.Run(2.2f);
		Assert.True(Play.Logic<CreditState>().enabled);
		Assert.False(Play.Logic<InGameState>().enabled);
		// Back, then Play, starts a new game, which restores full health.
		Play.Click("Back");
		Play.Click("Play");
		Assert.Equal(100, scene["Player"].GetComponent<HealthController>().health);
	}

	[Fact]
	public void CreditsOpenTheLeadsPageAndAddressesAndGoBackToTheMenu()
	{
		Play.ToMenu();
		Play.Click("Hire Us !");
		Host.Frame();
		// The credit screen unlocks the cursor so its entries can be clicked.
		Assert.True(Play.Drew("Clic to open Developer Info"));
		Assert.False(Screen.lockCursor);
		// Clicking a name shows a text field with that person's details. Website then opens one
		// link, and the school entry opens another; Host.OpenedUrls records them in that order.
		Play.Click("Alex Martin");
		Host.Frame();
		Assert.Contains(Host.Drawn, r => r.kind == "TextField" && r.text.StartsWith("MARTIN Alex"));
		Play.Click("Website");
		Play.Click("Back");
		Play.Click("GAME SCHOOL 2011");
		Assert.Equal(new[] { "http://www.gameschool.example/v4/amartin/", "http://www.gameschool.example/v4/" }, Host.OpenedUrls);
		Play.Click("Back");
		Assert.True(Play.Logic<MenuState>().enabled);
		Assert.False(Play.Logic<CreditState>().enabled);
	}

	[Fact]
	public void FinishingTheQuestChainSubmitsTheScaledScoreAndTimeAndOpensTheCredits()
	{
		Dictionary<string, GameObject> scene = Play.ToMenu();
		Play.Click("HARD");
		Play.Click("Play");
		// Two seconds into a HARD game, the recorded stats are cleared so that only the submission
		// made by the quest chain is checked.
		Host.Run(2);
		Kongregate.Stats.Clear();
		// The steps are reached in order, half a second apart, so the first step has enabled the
		// second before the player arrives there.
		Teleport(scene["Player"], scene["QuestStep1"].transform.position);
		Host.Run(0.5f);
		Teleport(scene["Player"], scene["QuestStep2"].transform.position);
		Host.Run(0.5f);

		// The submitted Score is 20000 multiplied by 4 on HARD, and Temps is the game time rounded
		// down to whole seconds.
		Assert.Equal(20000 * 4, Kongregate.Stats["Score"]);
		Assert.Equal(Mathf.FloorToInt(Play.Logic<InGameState>().GameTime), Kongregate.Stats["Temps"]);
		Assert.True(Play.Logic<CreditState>().enabled);
	}

	[Fact]
	public void QuestStepCountsOnlyWhenEnabledRewardsHidesItsTreasuresAndEnablesTheNext()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		StatsManager stats = Play.Logic<StatsManager>();
		AudioSource signal = scene["Player"].audio;
		// A step whose player is left unset finds it.
		scene["QuestStep2"].GetComponent<Quest>().ThePlayer = null;
		// Near the spawn, the signal plays at low pitch. Ten units short of the enabled first
		// step, its pitch rises above 1.9.
		Assert.True(signal.isPlaying && signal.pitch < 1.1f);
		Teleport(scene["Player"], scene["QuestStep1"].transform.position - new Vector3(0, 0, 10));
		Host.Frame();
		Assert.True(signal.pitch > 1.9f);
		// The second step is not enabled yet, so reaching it scores nothing.
		Teleport(scene["Player"], scene["QuestStep2"].transform.position);
		Host.Run(0.5f);
		Assert.Equal(0, stats.Score);

		// Reaching the enabled first step scores 10000, hides its gold, disables the step itself,
		// enables the next step and shows its objective text.
		Teleport(scene["Player"], scene["QuestStep1"].transform.position);
		Host.Run(0.5f);
		Assert.Equal(10000, stats.Score);
		Assert.False(scene["QuestStep1Gold"].active);
		Assert.False(scene["QuestStep1"].GetComponent<Quest>().enabled);
		Assert.True(scene["QuestStep2"].GetComponent<Quest>().enabled);
		Assert.True(Play.Drew("Reach the wreck"));
		// Still where the next step was enabled: the signal's pitch is 1.
		Assert.Equal(1, signal.pitch, 2);
	}

	[Fact]
	public void CreatureDeathScoresItsMaxHealthAndTheBodyIsRemovedAfterDeathTime()
	{
		Dictionary<string, GameObject> scene = Play.InGame();
		GameObject fish = scene["OceanFish"];
		HealthController health = fish.GetComponent<HealthController>();
		// The fish is lifted to height 150 so it has room to sink after it dies.
		Teleport(fish, new Vector3(0, 150, -150));
		// One hit kills it: its swim script stops and the score rises by its maxHealth.
		fish.SendMessage("OnHit");
		Host.Frame();
		Assert.True(health.IsDead);
		Assert.False(fish.GetComponent<OceanFishScript>().enabled);
		Assert.Equal((int)health.maxHealth, Play.Logic<StatsManager>().Score);
		float y = fish.transform.position.y;
		// After a second, the body has sunk more than three units. Once DeathTime has passed it is
		// destroyed, which Unity's overloaded == reports as null.
		Host.Run(1);
		Assert.True(fish.transform.position.y < y - 3);
		Host.Run(health.DeathTime + 0.1f);
		Assert.True(fish == null);

		// A body that stays sinks onto the soil and, once slowed there, keeps still.
		GameObject corpse = scene["CoralFish"];
		// With CorpseDisparition off, the body stays. Placed just above the soil, it settles there
		// and loses its rigidbody, and no error is logged.
		corpse.GetComponent<HealthController>().CorpseDisparition = false;
		Teleport(corpse, new Vector3(0, 103, -150));
		corpse.SendMessage("OnHit");
		Host.Run(corpse.GetComponent<HealthController>().DeathTime + 0.5f);
		Assert.True(corpse != null && corpse.rigidbody == null);
		Assert.DoesNotContain(Host.Log, line => line.StartsWith("error"));
	}

	[Fact]
	public void AmbientMusicFadesFromIntroToIdleAndToFear()
	{
		Play.InGame();
		AmbiantManager music = Play.Logic<AmbiantManager>();
		Assert.True(music.Intro.isPlaying);
		// By 2.5 seconds into the game, the intro track has faded out, idle plays at full volume,
		// and the fear track is already playing.
		Host.Run(2.5f);
		Assert.Equal(0, music.Intro.volume);
		Assert.Equal(1, music.Idle.volume);
		Assert.True(music.Idle.isPlaying && music.Fear.isPlaying);
		// bFear is set on each of 50 frames; by then the mix has moved only about halfway, to
		// roughly 0.5 for both fear and idle, so the crossfade is gradual.
		for (int i = 0; i < 50; i++) {
			music.bFear = true;
			Host.Frame();
		}
		Assert.True(music.Fear.volume > 0.45f && music.Fear.volume < 0.55f);
		Assert.True(music.Idle.volume > 0.45f && music.Idle.volume < 0.55f);
	}
}
