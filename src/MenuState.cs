/*
 * Serves as the main menu and the pause screen. Enabling it freezes the scene: it switches off
 * running Animation components and remembers them, toggles each pausable script and object,
 * disables the other states and frees the cursor. Disabling it undoes those steps. Unless it was
 * opened as a pause, disabling it also pushes the chosen difficulty into health controllers, the
 * player's harpoon count, the recharging zones and the stats. OnGUI lays out the title, the
 * difficulty grid and buttons that enable the other states or quit.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuState : MonoBehaviour {
	
	public GUISkin skin;
	public bool Paused;
	
	/// <summary>
	/// Holds only the animations this menu switched off, so ones that were already off stay off on
	/// resume.
	/// </summary>
	private List<Animation> animationComponents;
		
	void Start () {
	
	}
	
	void Update () {
	
		AmbiantManager ambiantMng = FindObjectOfType(typeof(AmbiantManager)) as AmbiantManager;
		ambiantMng.bMenu = true;
	}
	
	public List<MonoBehaviour> PausableGamelogic;
	public List<GameObject> PausableGameobject;
	
	
	void OnGUI()
	{
		GUI.skin = skin;
		
		Rect r = new Rect(0,0, 200, Screen.height/8);
		r.x = (Screen.width-r.width)/2;
		r.y = (Screen.height-r.height)*1/16;
		GUI.Label(r, "WRECK RAIDER");
		
		// Integer division rounds the width down to a multiple of 6, so 1603 becomes 1602 and x is
		// 1/16 of the leftover pixel.
		r.width = (Screen.width/6) * 6;
		r.height = Screen.height/16;
		r.x = (Screen.width-r.width)/16;
		r.y = (Screen.height-r.height)*7/8;
		
		string[] msg = new string[5];
		msg[0] = "TOO EASY";
		msg[1] = "EASY";
		msg[2] = "MEDIUM";
		msg[3] = "HARD";
		msg[4] = "INSANE";
		// xCount equal to the option count puts all five choices on one row; the returned index
		// keeps the 0 to 4 range of the tables below.
		int selected = GUI.SelectionGrid (r, difficulty, msg, msg.Length);
		if(selected != difficulty)
		{
			difficulty = selected;
		}
		r = new Rect(0,0, 150, Screen.height/16);
		r.x = (Screen.width-r.width)*7/8;
		r.y = (Screen.height-r.height)*2/8;
		
		// InGameState.OnEnable disables this menu, so OnDisable runs next and uses Paused to
		// decide whether difficulty is reapplied.
		if(GUI.Button(r, "Play"))
		{
			// Pause off and resume
			gameObject.GetComponentInChildren<InGameState>().enabled = true;
		}
		
		r = new Rect(0,0, 150, Screen.height/16);
		r.x = (Screen.width-r.width)*7/8;
		r.y = (Screen.height-r.height)*3/8;
		
		if(GUI.Button(r, "Restart"))
		{
			// Pause off and resume
			gameObject.GetComponentInChildren<InGameState>().IsInit = false;
			
			Paused = false;
			gameObject.GetComponentInChildren<InGameState>().enabled = true;
		}
		
		r = new Rect(0,0, 150, Screen.height/16);
		r.x = (Screen.width-r.width)*7/8;
		r.y = (Screen.height-r.height)*4/8;
		if(GUI.Button(r, "Hire Us !"))
		{
			gameObject.GetComponentInChildren<CreditState>().enabled = true;
		}
		
		r = new Rect(0,0, 150, Screen.height/16);
		r.x = (Screen.width-r.width)*7/8;
		r.y = (Screen.height-r.height)*5/8;
		
		if(GUI.Button(r, "Instructions"))
		{
			gameObject.GetComponentInChildren<TutorialState>().enabled = true;
		}
		
		r = new Rect(0,0, 150, Screen.height/16);
		r.x = (Screen.width-r.width)*7/8;
		r.y = (Screen.height-r.height)*6/8;
		
		if(GUI.Button(r, "Quit"))
		{
			Application.Quit();
		}
	
	}
	
	void OnEnable()
	{
		Object[] animationList = FindObjectsOfType(typeof(Animation));
		if (animationList.Length != 0)
		{
			animationComponents = new List<Animation>();
			foreach(Animation anim in animationList)
			{
				if (anim!=null)
				{
					if (anim.enabled)
					{
						animationComponents.Add(anim);
						anim.enabled = false;
					}
				}
			}
		}
		
		// Toggling instead of setting pairs with OnDisable, so each entry returns to its prior
		// state; an entry that was off stays on during the menu.
		foreach(MonoBehaviour c in PausableGamelogic)
		{
			if(c != null)
				c.enabled = !c.enabled;
		}
		
		foreach(GameObject g in PausableGameobject)
		{
			if(g != null)
				g.active = !g.active;
		}
		
		gameObject.GetComponentInChildren<InGameState>().enabled = false;
		gameObject.GetComponentInChildren<CreditState>().enabled = false;
		gameObject.GetComponentInChildren<TutorialState>().enabled = false;
		
		Screen.lockCursor = false;
	}
	void OnDisable()
	{
		if (animationComponents != null)
		{
			foreach(Animation c in animationComponents)
			{
				if(c != null)
					c.enabled = true;
			}
		}
		
		// Undoes OnEnable in reverse order: objects, then scripts.
		foreach(GameObject g in PausableGameobject)
		{
			if(g != null)
				g.active = !g.active;
		}
		
		foreach(MonoBehaviour c in PausableGamelogic)
		{
			if(c != null)
				c.enabled = !c.enabled;
		}
		
		animationComponents = null;
		// A pause from the Menu button keeps the current difficulty and only clears the flag; any
		// other close applies the tables.
		if(! Paused)
			UpdateDifficulty();
		else 
			Paused = false;
		
		Screen.lockCursor = true;
	}
	
	
	/// <summary>
	/// Index into every table below; 2 is MEDIUM in the selection grid.
	/// </summary>
	private int difficulty = 2;
	/// <summary>
	/// As difficulty rises, player hits grow and enemy hits shrink; HARD (3) gives player 80, enemy
	/// 25, 5 harpoons and one refill every 5 s.
	/// </summary>
	private int[] playerHitDamage = {25, 40, 50, 80, 100};
	private int[] playerHeal = {1, 0, 0, 0, 0};
	
	private int[] enemyHitDamage = {100, 80, 50, 25, 5};
	private int[] enemyHeal = {0, 0, 0, 0, 0};
	
	private int[] PlayerHarpoon = {100, 20, 10, 5 , 2};
	private float[] HarpoonRate = {0, 0.5f, 2.5f, 5 , 20};
	
	void UpdateDifficulty()
	{
		// The Player tag selects the player tables; every other health controller gets the enemy
		// ones.
		Object[] HealthList = FindObjectsOfType(typeof(HealthController));
		foreach(HealthController c in HealthList)
		{
			if(c.gameObject.tag == "Player")
			{
				c.healingSpeed = playerHeal[difficulty];
				c.hitDamage = playerHitDamage[difficulty];
			}
			else
			{
				c.healingSpeed = enemyHeal[difficulty];
				c.hitDamage = enemyHitDamage[difficulty];
			}
		}
		
		GameObject ThePlayer = GameObject.FindGameObjectWithTag("Player");
		if(ThePlayer != null)
		{
			Player ThePlayerScript = ThePlayer.GetComponentInChildren<Player>();
			if(ThePlayerScript != null)
			{
				ThePlayerScript.NbHarpoon = PlayerHarpoon[difficulty];
			}
		}
		
		Object[] RechargingZoneList = FindObjectsOfType(typeof(RechargingZone));
		foreach(RechargingZone c in RechargingZoneList)
		{
			c.MaxHarpoon = PlayerHarpoon[difficulty];
			c.HarpoonRate = HarpoonRate[difficulty];
		}
		
		StatsManager s = gameObject.GetComponentInChildren<StatsManager>();
		if(s != null)
		{
			s.SendMessage("SetDifficulty", difficulty);
		}
	}
}
