// The start: loads the example scene and runs it frame by frame from typed commands, one a line, read
// from standard input (a terminal or a file):
//   wait SECONDS      runs frames of 0.02 s
//   frame SECONDS     runs one frame that long (a slow frame)
//   press BUTTON      holds the button for one frame (and runs it)
//   hold BUTTON       holds the button until released
//   release BUTTON
//   axis NAME VALUE   sets an axis (Horizontal, Vertical)
//   click TEXT        clicks the GUI button or grid cell with that text in the next frame
//   look              prints what the GUI drew last frame, then each active object
// Buttons: Action, Sprint, Harpoon, Scope, Cut, Menu. Addresses opened, statistics submitted, a
// request to quit and errors logged print as they happen. It ends with its input or when the game quits.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.Output = line => Console.WriteLine("  > " + line);
		GameScene.Build();
		string line;
		while (!Host.QuitAsked && (line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			string arg = words.Length > 1 ? words[1].Trim() : "";
			Console.WriteLine(line.Trim());
			switch (words[0]) {
				case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "frame": Host.Frame(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "press": Host.Press(arg); Host.Frame(); break;
				case "hold": Host.Hold(arg); break;
				case "release": Host.Release(arg); break;
				case "axis":
					string[] parts = arg.Split(' ');
					Host.SetAxis(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
					break;
				case "click": Host.Click(arg); Host.Frame(); break;
				case "look": Look(); break;
				default: Console.WriteLine("  unknown command: " + words[0]); break;
			}
		}
	}

	static void Look()
	{
		Console.WriteLine("  GUI:");
		foreach (GUI.Record r in Host.Drawn)
			Console.WriteLine("    " + r.ToString().Replace("\n", "\\n"));
		Console.WriteLine("  Objects:");
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Select(t => ((Transform)t).gameObject)) {
			string scripts = string.Join(", ", go.GetComponents<MonoBehaviour>().Where(b => b.enabled).Select(b => b.GetType().Name));
			Console.WriteLine("    " + go.name + " " + go.transform.position + (scripts.Length > 0 ? " [" + scripts + "]" : ""));
		}
	}
}
