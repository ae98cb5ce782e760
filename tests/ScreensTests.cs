/*
 * Checks that the menu's Instructions button opens the tutorial state, which draws a text field
 * starting with the goal, and that Back returns to the menu.
 */
using UnityEngine;
using Xunit;

public class ScreensTests
{
	[Fact]
	public void InstructionsDrawTheirTextAndBackReopensTheMenu()
	{
		Play.ToMenu();
		Play.Click("Instructions");
		Host.Frame();
		Assert.True(Play.Logic<TutorialState>().enabled);
		Assert.Contains(Host.Drawn, r => r.kind == "TextField" && r.text.StartsWith("GOAL :"));
		Play.Click("Back");
		Assert.True(Play.Logic<MenuState>().enabled);
		Assert.False(Play.Logic<TutorialState>().enabled);
	}
}
