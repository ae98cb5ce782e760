using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a hint while Activator is inside the trigger. On a switch, toggles every listed script and
/// object.
/// </summary>
public class ButtonActivator : MonoBehaviour {

	public GUISkin skin;

	public string Hint = "Press F or Enter";

	public GameObject Activator;

	public bool DrawHint = false;

	public bool Action = false;

	public List<MonoBehaviour> ActivatedScripts;

	public List<GameObject> ActivatedObjects;

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
		// switch when an action is requested while the hint is shown
		if(Action && DrawHint) {
			// Action counts only while the hint is shown. It is cleared each frame, so a press
			// outside the trigger is dropped.
			OnSwitch();
		}
		
		// set the action state
		Action = false;
	}

	private void OnTriggerEnter(Collider other) {
		if(other!=null) {
			if(other.gameObject == Activator) {
				// Only the exact Activator object counts, not its children.
				DrawHint = true;
			}
		}
	}

	private void OnTriggerExit(Collider other) {
		if(other!=null) {
			if(other.gameObject == Activator) {
				DrawHint = false;
			}
		}
	}

	private void OnGUI() {
		// get InGameState
		InGameState game = FindObjectOfType(typeof(InGameState)) as InGameState;

		if(game!=null) {
			// test if we are in game state to draw infos
			if( game.enabled && DrawHint) {
				// set skin
				GUI.skin = skin;

				// center it onto game hud
				Rect rect = new Rect(0,0,Hint.Length*15,Screen.height/16);

				// center it width wise
				rect.x = (Screen.width-rect.width)/2;

				// lower part of the screen
				rect.y = (Screen.height-rect.height)*5/8;
				GUI.Label(rect,Hint);
			}
		}
	}

	/// <summary>
	/// Toggles rather than sets, so a second switch restores the first state. Null entries are
	/// skipped.
	/// </summary>
	private void OnSwitch() {
		// toggle each script
		foreach(MonoBehaviour current in ActivatedScripts) {
			if(current!=null)
				current.enabled = !current.enabled;
		}

		// toggle each game object
		foreach(GameObject current in ActivatedObjects) {
			if(current!=null)
				current.active = !current.active;
		}

		// reset hint state
		DrawHint = false;

		// reset the action
		Action = false;
	}
}
