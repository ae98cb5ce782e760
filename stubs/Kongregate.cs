// Stand-in for the game portal's statistics service (see README.md), which can't be had here: it
// keeps the latest value submitted under each name and logs one line for each submission.
using System.Collections.Generic;
using UnityEngine;

public static class Kongregate {

	public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

	public static void SubmitStat(string name, int value)
	{
		Stats[name] = value;
		Debug.Log("stat " + name + " = " + value);
	}
}
