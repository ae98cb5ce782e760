/*
 * Forms one step in a chain of objectives, where only an enabled step reacts to the player. Each
 * step keeps its NextStep switched off every frame. When the player enters its trigger, it enables
 * the next step, or flags noMoreQuest on InGameState if it is the last. It then hides its
 * treasures, adds its reward points and disables itself. While it is enabled, OnGUI draws a bar
 * that widens as the player faces the target, and it raises the player's audio pitch as they close
 * in.
 */
using UnityEngine;
using System.Collections.Generic;



public class Quest : MonoBehaviour {
	
	public GameObject ThePlayer;
	public InGameState InGame;
	public Quest NextStep;
	
	public Texture foregroundTexture;
	public Texture backgroundTexture;
	
	public string QuestObjective = "Objectif";
	
	public List<GameObject> Treasures;
	
	public int RewardPoint = 10000;
	
	void Start () {
		if(NextStep != null)
			NextStep.enabled = false;
		
		if(ThePlayer == null)
		{
			ThePlayer = GameObject.FindGameObjectWithTag("Player");
		}
		
		if(InGame == null)
		{
			InGame = GameObject.Find("GameLogic").GetComponentInChildren<InGameState>();
		}
	}
	
	void Update () {
	
		// Holds the next step off every frame; once this step disables itself in OnTriggerEnter,
		// this stops and the next step stays on.
		if(NextStep != null)
			NextStep.enabled = false;
		
		if(ThePlayer == null)
		{
			ThePlayer = GameObject.FindGameObjectWithTag("Player");
		}
		
		if(InGame == null)
		{
			InGame = GameObject.Find("GameLogic").GetComponentInChildren<InGameState>();
		}
	}
	
	protected void OnTriggerEnter(Collider other) {
		
		// Unity still delivers trigger events to disabled behaviours, so this check keeps finished
		// or future steps from firing.
		if(enabled)
		{
			if(other != null)
			{
				if(other.gameObject == ThePlayer)
				{
					if(NextStep != null)
						NextStep.enabled = true;
					else
						InGame.noMoreQuest = true;
					foreach(GameObject t in Treasures)
					{
						if(t != null)
							t.active = false;
					}
					
					StatsManager s = FindObjectOfType(typeof(StatsManager)) as StatsManager;
					if(s != null)
					{
						s.SendMessage("AddPoint", RewardPoint);
					}
						
					enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// The default of 1 is used until OnEnable measures the real distance.
	/// </summary>
	float ReferenceDist = 1;
	
	void OnEnable()
	{
		// Distance squared at activation serves as the reference for the pitch ratio; a step
		// enabled on top of the player gives 0 and divides by zero later. An unset player is looked
		// up as in Start; while none is found, the last reference stays.
		if(ThePlayer == null)
			ThePlayer = GameObject.FindGameObjectWithTag("Player");
		if(ThePlayer != null)
			ReferenceDist = (ThePlayer.transform.position - transform.position).sqrMagnitude;
	}
	
	void OnGUI()
	{
		
		if(!InGame.Lose && InGame.enabled)
		{
			GUI.skin = InGame.skin;
			Rect r = new Rect(Screen.width/2 - Screen.width/6, Screen.height - 6 - backgroundTexture.height, 
				Screen.width/3, backgroundTexture.height);
			GUI.DrawTexture(r, backgroundTexture);
			
			// The angle ranges from 0 to 180, so Ratio below is 1 when facing the target and 0
			// when facing away; at 90 degrees the bar is 0.5 squared, or a quarter wide.
			float Ratio = Vector3.Angle(ThePlayer.transform.forward, (transform.position - ThePlayer.transform.position).normalized);
			
			Ratio /= 180.0f;
			float DistRatio = (ThePlayer.transform.position - transform.position).sqrMagnitude;
			DistRatio /= ReferenceDist;
			
			// With a reference of 100 and a current squared distance of 25, this gives 0.75 and a
			// pitch of 1.75; moving farther than at the start drops the pitch below 1.
			DistRatio = 1.0f - DistRatio;
			
			Ratio = 1.0f - Ratio;
			
			ThePlayer.audio.pitch = 1 + DistRatio;
			
			r.width *= Ratio*Ratio;
			
			// Multiplying a Color scales alpha too, so the bar dims and fades as the player turns
			// away.
			GUI.color = (Color.yellow + Color.red) * Ratio;
			GUI.DrawTexture(r, foregroundTexture);
			
			r.width = 200;
			r.height = 40;
			
			r.x = (Screen.width - r.width)/2;
			r.y = r.y - 45;
			
			GUI.color = Color.white;
			GUI.Label(r, "Signal of Objective");
			
			// The label width is estimated at 15 pixels per character of the objective text.
			r.width = QuestObjective.Length*15;
			r.height = 40;
			
			r.x = (Screen.width - r.width)/2;
			r.y = 40;
			
			GUI.Label(r, QuestObjective);
		}
	}
}
