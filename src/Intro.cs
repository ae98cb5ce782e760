/*
 * Runs a timed intro cinematic. OnEnable flips the listed behaviours and objects, switches off the
 * other state components, locks the cursor, restarts the intro audio and resets the clock. Update
 * then advances `time` each frame and, in five-second windows, starts and stops the boat, moves
 * CinematicCam past fixed world points, picks title text for OnGUI and raises the overlay alpha.
 * After 30 seconds it disables itself and enables MenuState, and OnDisable flips the same lists
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

public class Intro : MonoBehaviour {
	#region Serialized Variable
	public GUISkin skin;
	/// <summary>
	/// Flipped rather than set, so OnDisable restores the state seen by OnEnable only if nothing
	/// else changed these entries in between.
	/// </summary>
	public List<MonoBehaviour> PausableGamelogic;
	public List<GameObject> PausableGameobject;
	public GameObject CinematicCam;
	public GameObject Shark1;
	public GameObject Shark2;
	public GameObject SharkEater;
	public GameObject EatedFish;
	public GameObject Player;
	public Texture2D Blackscreen;
	#endregion

	#region Private Variable	
	/// <summary>
	/// An empty string means OnGUI draws no title label.
	/// </summary>
	private string Text = string.Empty;
	private Rect Pos = new Rect();
	/// <summary>
	/// Opacity of the Blackscreen overlay; 0 skips drawing it.
	/// </summary>
	private float alpha;
	/// <summary>
	/// Set only in OnEnable; until then Update and OnGUI do nothing.
	/// </summary>
	private bool Started;
	/// <summary>
	/// Seconds since OnEnable, added at the end of Update, so every window below sees the previous
	/// frame's value.
	/// </summary>
	private float time;
	#endregion

	#region Start / Update
	void Start() {
		time = 0f;
	}

	void Update() {
		if (Started) {
			AmbiantManager manager = FindObjectOfType(typeof(AmbiantManager)) as AmbiantManager;
			manager.bMenu = true;
			// Windows use strict bounds, so a frame landing exactly on 0, 5, 10 and so on matches
			// none of them. Here the camera rises from 6 to 46 units above the boat; at time 2.5,
			// y = 6 + 0.5 * 40 = 26.
			if (time > 0 && time < 5) {
				Vector3 offset = new Vector3(53, 6, 95);
				offset.y = 6 + (time / 5) * 40;
				if (time > 0 && time < 2) {
					Text = "WRECK RAIDER";
					Pos.width = 300;
					Pos.height = 50;
					Pos.x = (Screen.width - Pos.width) / 2;
					Pos.y = (Screen.height - Pos.height) * 3 / 4;
					skin.label.fontSize = 50;
				}
				if (time > 2 && time < 4) {
					Text = "by Britetix";
					Pos.width = Screen.width / 4;
					Pos.height = 50;
					Pos.x = (Screen.width - Pos.width) * 3 / 4;
					Pos.y = (Screen.height - Pos.height) * 3 / 4;
					skin.label.fontSize = 25;
				}
				// Only true between 4 and 5 seconds, which clears the title for the rest of this
				// window.
				if (time > 4) {
					Text = string.Empty;
				}
				GameObject Boat = GameObject.Find("ExplorerShip");
				// Guarded so the boat is started with half acceleration once, not every frame.
				if (!Boat.gameObject.GetComponentInChildren<BoatScript>().enabled) {
					Boat.gameObject.GetComponentInChildren<BoatScript>().enabled = true;
					Boat.gameObject.GetComponentInChildren<BoatScript>().AccelerationInput = 0.5f;
				}
				// The offset is taken in the boat's own axes (53 right, 95 forward), so the camera
				// follows the moving boat.
				CinematicCam.transform.position = Boat.transform.position + Boat.transform.right * offset.x + Vector3.up * offset.y + Boat.transform.forward * offset.z;
				CinematicCam.transform.LookAt(Boat.transform.position);
			}
			if (time > 5 && time < 10) {
				// The boat keeps moving until 6 seconds, then is stopped once.
				if (time > 6 && time < 7) {
					GameObject Boat = GameObject.Find("ExplorerShip");
					if (Boat.gameObject.GetComponentInChildren<BoatScript>().enabled) {
						Boat.gameObject.GetComponentInChildren<BoatScript>().enabled = false;
						Boat.gameObject.GetComponentInChildren<BoatScript>().AccelerationInput = 0;
					}
				}
				if (time < 7) {
					CinematicCam.transform.position += Vector3.down * 70 * Time.deltaTime / 2;
					CinematicCam.transform.RotateAround(Vector3.up, Mathf.PI * Time.deltaTime / 2);
				}
				else {
					// Forward speed grows with time: 30 units per second at time 8, 75 at time
					// 9.5.
					CinematicCam.transform.position += CinematicCam.transform.forward * 30 * (time - 7) * Time.deltaTime;
				}
			}
			if (time > 10 && time < 15) {
				Vector3 Focus = new Vector3(350, 75, 950);
				Vector3 t = Focus - CinematicCam.transform.position;
				float distance = t.magnitude;
				// Speed toward Focus is capped at 90 units per second beyond 100 units and falls
				// with the square of distance inside it: at 50 units, 90 * 2500 / 10000 = 22.5.
				float rotationspeed = 90 * (distance * distance / 10000);
				float rotamount = Mathf.Min(rotationspeed, 90);
				Vector3 step = rotamount / distance * t;
				Vector3 Destination = new Vector3(510, 75, 1130);
				t = Destination - CinematicCam.transform.position;
				Vector3 toDestination = t.normalized;
				// Turns only partly toward Destination: the blend reaches (15 - 10) / 15 = 1/3 by
				// the end of the window.
				Vector3 heading = Vector3.Lerp(CinematicCam.transform.forward, toDestination, (time - 10) / 15);
				CinematicCam.transform.LookAt(CinematicCam.transform.position + heading);
				CinematicCam.transform.position += step * Time.deltaTime;
			}
			if (time > 15 && time < 20) {
				if (time < 16) {
					// Repeated every frame of this second; the sharks stay active afterwards.
					Shark1.active = true;
					Shark2.active = true;
				}
				Vector3 Focus = new Vector3(985, 125, 860);
				Vector3 t = Focus - CinematicCam.transform.position;
				float distance = t.magnitude;
				float rotationspeed = 90 * (distance * distance / 10000);
				float rotamount = Mathf.Min(rotationspeed, 90);
				Vector3 step = rotamount / distance * t;
				Vector3 Destination = new Vector3(1100, 125, 707);
				t = Destination - CinematicCam.transform.position;
				Vector3 toDestination = t.normalized;
				Vector3 heading = Vector3.Lerp(CinematicCam.transform.forward, toDestination, (time - 15) / 20);
				CinematicCam.transform.LookAt(CinematicCam.transform.position + heading);
				// Moves along the camera's facing at a speed that covers the gap between the
				// previous and the current Focus in 5 seconds.
				CinematicCam.transform.position += CinematicCam.transform.forward * (Focus - new Vector3(350, 75, 950)).magnitude * (Time.deltaTime / 5);
			}
			if (time > 20 && time < 25) {
				Vector3 Focus = new Vector3(1100, 125, 707);
				Vector3 t = Focus - CinematicCam.transform.position;
				float distance = t.magnitude;
				float rotationspeed = 90 * (distance * distance / 10000);
				float rotamount = Mathf.Min(rotationspeed, 90);
				Vector3 step = rotamount / distance * t;
				Vector3 Destination = new Vector3(1118, 94, 643);
				t = Destination - CinematicCam.transform.position;
				Vector3 toDestination = t.normalized;
				// Uses the same blend as the previous window, so it runs from 0.25 to 0.5 here.
				Vector3 heading = Vector3.Lerp(CinematicCam.transform.forward, toDestination, (time - 15) / 20);
				CinematicCam.transform.LookAt(CinematicCam.transform.position + heading);
				CinematicCam.transform.position += CinematicCam.transform.forward * (new Vector3(1100, 116, 707) - new Vector3(985, 125, 860)).magnitude* (Time.deltaTime / 5);
			}
			if (time > 25 && time < 30) {
				if (time < 27) {
					// Alpha rises from 0 to 1 between 25 and 27 seconds (0.5 at 26) and then keeps
					// its last value.
					alpha = time - 25;
					alpha /= 2;
				}
			}
			if (time > 30) {
				// After the fade to black, the intro hands on to the menu.
				enabled = false;
				gameObject.GetComponentInChildren<MenuState>().enabled = true;
			}
			time += Time.deltaTime;
		}
	}
	#endregion

	#region OnGUI
	void OnGUI() {
		if (Started) {
			if (Text.Length != 0) {
				GUI.skin = skin;
				GUI.Label(Pos, Text);
			}
			if (alpha != 0) {
				// The tint is reset afterwards so later GUI drawing is not faded.
				GUI.color = new Color(1f, 1f, 1f, alpha);
				GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Blackscreen);
				GUI.color = Color.white;
			}
		}
	}
	#endregion

	void OnEnable() {
		AmbiantManager manager = FindObjectOfType(typeof(AmbiantManager)) as AmbiantManager;
		manager.bMenu = true;
		// Stopping before playing restarts the clip from its start.
		manager.Intro.Stop();
		manager.Intro.Play();
		foreach (MonoBehaviour e in PausableGamelogic) {
			if (e != null)
				e.enabled = !e.enabled;
		}
		foreach (GameObject e in PausableGameobject) {
			if (e != null)
				e.active = !e.active;
		}
		// Keeps every other state off, so only the intro drives the camera and GUI.
		gameObject.GetComponentInChildren<MenuState>().enabled = false;
		gameObject.GetComponentInChildren<InGameState>().enabled = false;
		gameObject.GetComponentInChildren<CreditState>().enabled = false;
		gameObject.GetComponentInChildren<TutorialState>().enabled = false;
		Screen.lockCursor = true;
		Started = true;
		alpha = 0;
		time = 0;
	}
	void OnDisable() {
		foreach (GameObject e in PausableGameobject) {
			if (e != null)
				e.active = !e.active;
		}
		foreach (MonoBehaviour e in PausableGamelogic) {
			if (e != null)
				e.enabled = !e.enabled;
		}
		AmbiantManager manager = FindObjectOfType(typeof(AmbiantManager)) as AmbiantManager;
		if (manager != null) {
			manager.bMenu = false;
		}
		// Releases the cursor that OnEnable locked.
		Screen.lockCursor = false;
	}
}
