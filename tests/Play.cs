using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example scene as a player would: from the intro, through the menu.</summary>
static class Play
{
	/// <summary>The scene, loaded and run through its intro to the menu.</summary>
	public static Dictionary<string, GameObject> ToMenu()
	{
		Dictionary<string, GameObject> scene = GameScene.Build();
		Host.Run(31);
		return scene;
	}

	/// <summary>The scene with a game started from the menu.</summary>
	public static Dictionary<string, GameObject> InGame()
	{
		Dictionary<string, GameObject> scene = ToMenu();
		Click("Play");
		Host.Run(0.5f);
		return scene;
	}

	public static void Click(string text)
	{
		Host.Click(text);
		Host.Frame();
	}

	public static bool Drew(string text)
	{
		return Host.Drawn.Any(r => r.text == text);
	}

	public static Transform Child(GameObject parent, string name)
	{
		return parent.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name && t.gameObject != parent);
	}

	public static T Logic<T>() where T : Component
	{
		return GameObject.Find("GameLogic").GetComponent<T>();
	}
}
