/*
 * Runs the playing phase of the game. On the first Update after IsInit is cleared, it resets the
 * quest flag, loss state, play time, stats and treasures, then respawns the player and the boat.
 * On every frame it counts down a short mouselook lock. It hands control to CreditState when the
 * last quest is done, or a few seconds after a loss, and opens the paused menu on the Menu button.
 * MenuState and Quest drive it from outside by toggling the component and setting IsInit and
 * noMoreQuest.
 */
using UnityEngine;

public class InGameState : MonoBehaviour {
	
	public GUISkin skin;

	public bool noMoreQuest;
	public Quest FirstQuest;
	
	public bool IsInit;
	
	public float RestartTime = 2.0f;
	/// <summary>
	/// Counts down only while Lose is set and is refilled from RestartTime by OnRespawn, so with
	/// 2.0 the credits open about two seconds after the loss.
	/// </summary>
	private float CurrentRestartTime = 2.0f;
	public bool Lose;
	
	public Vector3 InitialImpulse = Vector3.down * 300;
	public Vector3 InitialAngularImpulse = Vector3.right;
	
	public StatsManager Stats;
	public float GameTime;
	
	public float MouselookInitialDesactivation = 0.5f;
	/// <summary>
	/// Set by OnRespawn; mouselook comes back only on the frame this crosses from positive to below
	/// zero, so an initial value of 0 leaves it disabled after a respawn.
	/// </summary>
	private float MouselookDesactivationTimer;
	
	void Start () {
	
	}
	
	void Update () {
		
		if(Stats == null)
		{
			Stats = gameObject.GetComponentInChildren<StatsManager>();
		}
		
		if(!IsInit)
		{
			noMoreQuest = false;
			
			FirstQuest.enabled = true;
			Lose = false;
			GameTime = 0;
			
			if(Stats != null)
			{
				// SendMessage calls by name, so it reaches StatsManager's private ReinitStats.
				Stats.SendMessage("ReinitStats");
			}
			TreasureScript[] TreasureArray = FindObjectsOfType(typeof(TreasureScript)) as TreasureScript[];
			if (TreasureArray!=null)
			{
				foreach(TreasureScript t in TreasureArray)
				{
					t.enabled = true;
				}
			}
			
			// Called while IsInit is still false, so the boat is moved back to its spawn too.
			OnRespawn();
			IsInit = true;
		}
		
		if(MouselookDesactivationTimer > 0)
		{
			MouselookDesactivationTimer -= Time.deltaTime;
			if(MouselookDesactivationTimer < 0)
			{
				MouseLook mouselook = FindObjectOfType(typeof(MouseLook)) as MouseLook;
				if(mouselook != null)
				{
					mouselook.enabled = true;
				}
			}
		}
		
		if(noMoreQuest)
		{
			if(Stats != null)
			{
				Stats.SendMessage("SetTime", GameTime);
				Stats.SendMessage("SubmitScore");
			}
			// Because IsInit is cleared, the next Update to run resets noMoreQuest before this
			// check, so the score is submitted once per completion.
			IsInit = false;
			gameObject.GetComponentInChildren<CreditState>().enabled = true;
		}
		
		if(Lose)
		{
		if(CurrentRestartTime < 0)
			{
				gameObject.GetComponentInChildren<CreditState>().enabled = true;
				IsInit = false;
			}
			else
			{
				CurrentRestartTime -= Time.deltaTime;
			}
		}
		
		if(Input.GetButton("Menu"))
		{
			gameObject.GetComponentInChildren<MenuState>().Paused = true;
			gameObject.GetComponentInChildren<MenuState>().enabled = true;
		}
		
		// Update does not run while the component is disabled, so time spent in the menu is not
		// added to GameTime.
		GameTime += Time.deltaTime;
	
	}
	
	void OnGUI()
	{
		if(Lose)
		{
			GUI.color = Color.red;
			
			Rect r = new Rect(0,0, Screen.width, Screen.height);
			GUI.Label(r, "You Fail");
			
			GUI.color = Color.white;
		}
		else
		{
			GUI.skin = skin;
			int score = Stats.Score;
			// Integer maths anchors the score label near the top right; at 1600x900 it is at x
			// 1300, y 56, 200 wide and 56 high.
			Rect r = new Rect(Screen.width*13/16, Screen.height*1/16, Screen.width*2/16, Screen.height/16);
			GUI.Label(r, "Score:\n" + score.ToString());
		
		}
	}
	
	void OnEnable()
	{
		// Entering play always turns the menu off; MenuState.OnDisable then restores the paused
		// scene.
		gameObject.GetComponentInChildren<MenuState>().enabled = false;
	}
	void OnDisable()
	{	
	}
	
	/// <summary>
	/// Resets the restart countdown, locks mouselook for a moment and moves the player to
	/// PlayerSpawn with a starting push; the boat is moved back only while IsInit is false.
	/// </summary>
	void OnRespawn()
	{
		CurrentRestartTime = RestartTime;
		MouselookDesactivationTimer = MouselookInitialDesactivation;
		
		MouseLook mouselook = FindObjectOfType(typeof(MouseLook)) as MouseLook;
		if(mouselook != null)
		{
			mouselook.enabled = false;
		}
		
		GameObject ThePlayer = GameObject.FindGameObjectWithTag("Player");
		
		GameObject SpawnPoint = GameObject.Find("PlayerSpawn");
		
		if(ThePlayer != null && SpawnPoint != null)
		{
			// Unparenting first makes the position and rotation below world values.
			ThePlayer.transform.parent = null;
			ThePlayer.transform.position = SpawnPoint.transform.position;
			ThePlayer.transform.rotation = SpawnPoint.transform.rotation;
			// The force is relative, so InitialImpulse (down * 300 by default) acts in the
			// player's local frame after the new rotation is applied.
			ThePlayer.rigidbody.AddRelativeForce(InitialImpulse, ForceMode.Impulse);
			ThePlayer.rigidbody.AddRelativeTorque(InitialAngularImpulse, ForceMode.Impulse);
			
			Player ThePlayerScript = ThePlayer.GetComponentInChildren<Player>();
			if(ThePlayerScript != null)
			{
				ThePlayerScript.SendMessage("OnUnscope");
			}
		}
		if(!IsInit)
		{
			GameObject TheBoat = GameObject.Find("ExplorerShip");
			SpawnPoint = GameObject.Find("BoatSpawn");
			
			if(TheBoat != null && SpawnPoint != null)
			{
				TheBoat.transform.position = SpawnPoint.transform.position;
				TheBoat.transform.rotation = SpawnPoint.transform.rotation;
			}
		}
	}
}
