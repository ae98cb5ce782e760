/*
 * Keeps the score and the play time in whole seconds. It receives its values by message name from
 * the menu, quests and InGameState. On submit, it sends the score multiplied by difficulty + 1 and
 * the time to Kongregate, so 20000 points on HARD (3) becomes 80000.
 */
using UnityEngine;

public class StatsManager : MonoBehaviour {
	
	public int Score;
	private int time;
	
	private int difficulty = 2;
	
	void Start () {
	
	}
	
	void Update () {
		
	}
	
	void SetDifficulty(int _dif) // From menu
	{
		difficulty = _dif;
	}
	
	void AddPoint(int _Val) // From Quest
	{
		Score += _Val;
	}
	
	void SetTime(float _time) // From InGame
	{
		time = Mathf.FloorToInt(_time);
	}
	
	void ReinitStats()
	{
		Score = 0;
		time = 0;
	}
	
	void SubmitScore()
	{
		// The time is floored, so a run shorter than one second submits nothing.
		if(time != 0)
		{
			Kongregate.SubmitStat("Score", Score*(difficulty+1));
			Kongregate.SubmitStat("Temps", time);
		}
	}
}
