/*
 * Shows a credits screen through immediate-mode GUI in two views chosen by bCV: a column of labels
 * and link buttons, or a detail view with a large text block. Enabling it flips every listed
 * pausable script and game object, disables the MenuState and InGameState components, and unlocks
 * the cursor. Disabling flips the same lists back and locks the cursor again. Because entries are
 * flipped rather than set, OnEnable and OnDisable must run in pairs, or the listed items end up
 * inverted.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditState : MonoBehaviour {

	public GUISkin skin;

	/// <summary>
	/// Each entry's enabled flag is inverted on enable and inverted again on disable, so it returns
	/// to its earlier state only if nothing else changes it in between.
	/// </summary>
	public List<MonoBehaviour> PausableGamelogic;

	public List<GameObject> PausableGameobject;

	/// <summary>
	/// False shows the credits list and true shows the detail view. OnEnable resets it to false.
	/// </summary>
	private bool bCV = false;

	// Use this for initialization
	private void Start () {

	}
	
	// Update is called once per frame
	private void Update () {
	}

	/// <summary>
	/// The layout is recomputed from Screen size on every OnGUI call, so it follows resolution
	/// changes.
	/// </summary>
	private void OnGUI() {
		GUI.skin = skin;

		if(!bCV) {
			string str;
			// The row height is fixed at 1.5/36 of the screen. Each entry then sets rect.y to an
			// odd multiple of 1/36 of the free height (Screen.height - rect.height), from 1/36 to
			// 35/36, so the last row stays on screen. For a 720-pixel screen: height 30, free
			// height 690, so the 3/36 row sits at y = 57.5.
			Rect rect = new Rect(0,0,300,Screen.height*1.5f/36);
			
			// button to open dev menu
			str = "Clic to open Developer Info";
			// The width is estimated at 15 pixels per character and then centred. For example, 27
			// characters give 405 wide, so x = (1024-405)/2 = 309.5 on a 1024-wide screen.
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*1/36;
			GUI.Label(rect,str);
			
			// Programmer / Photoshop 
			str = "Programmer / Lead :";
			// Section headings use 80% of the screen width instead of the per-character estimate.
			rect.width = Screen.width*0.8f;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*3/36;
			GUI.Label(rect,str);
			
			// developer info
			str = "Alex Martin";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*5/36;
			// GUI.Button returns true on the call in which it is clicked, so the view switches
			// from the next OnGUI call on.
			if(GUI.Button(rect,str)) {
				bCV = true;
			}
			
			// 3D Artist
			str = "2D/3D Artist :";
			rect.width = Screen.width*0.8f;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*7/36;
			GUI.Label(rect,str);
			
			// 3D Artist
			str = "Julie Bernard";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*9/36;
			if(GUI.Button(rect,str)) {
				// Link buttons open an external page through Application.OpenURL.
				Application.OpenURL("http://www.gameschool.example/v4/jbernard/");
			}
			
			// Web site
			str = "Thomas Petit";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*11/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/tpetit/");
			}
			
			// Web site
			str = "Claire Durand";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*13/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/cdurand/");
			}
			
			// Web site
			str = "Hugo Lambert";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*15/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/hlambert/");
			}
			
			// Web site
			str = "Lucas Martin";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*17/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://lmartin.example");
			}
			
			// Web site
			str = "Emma Girard";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*19/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/egirard/");
			}
			
			// 3D Anim
			str = "3D/Animation Artist :";
			rect.width = Screen.width*0.8f;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*21/36;
			GUI.Label(rect,str);
			
			// Web site
			str = "Paul Moreau";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*23/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/pmoreau/");
			}
			
			// Web site
			str = "Marc Fontaine";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*25/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/mfontaine/");
			}
			
			// Sound Designer
			str = "Sound Designer :";
			rect.width = Screen.width*0.8f;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*27/36;
			GUI.Label(rect,str);
			
			// Web site
			str = "Leo Garnier";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*29/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://soundcloud.com/example-artist");
			}

			// Formation
			str = "Our Formation Website";
			rect.width = Screen.width*0.8f;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*31/36;
			GUI.Label(rect,str);
			
			// school web site
			str = "GAME SCHOOL 2011";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*33/36;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/");
			}
			
			// button to close the credits
			str = "Back";
			// Back buttons use 20 pixels per character, wider than the 15 used for names.
			rect.width = str.Length*20;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = (Screen.height-rect.height)*35/36;
			// This block only enables MenuState; nothing in this method disables this component.
			if(GUI.Button(rect,str)) {
				// reactivate the menu
				gameObject.GetComponentInChildren<MenuState>().enabled = true;
			}
		} else {
			string str;
			// Both detail-view buttons share the row at 15/16 of the free height: Back is placed
			// at 3/4 of the free width and Website at 1/4.
			Rect rect = new Rect(0,0,300,Screen.height/16);
			
			// back to default
			str = "Back";
			rect.width = str.Length*20;
			rect.x = (Screen.width-rect.width)*3/4;
			rect.y = (Screen.height-rect.height)*15/16;
			if(GUI.Button(rect,str)) {
				bCV = false;
			}
			
			// developer website
			str = "Website";
			rect.width = str.Length*15;
			rect.x = (Screen.width-rect.width)/4;
			rect.y = (Screen.height-rect.height)*15/16;
			if(GUI.Button(rect,str)) {
				Application.OpenURL("http://www.gameschool.example/v4/amartin/");
			}
			
			// developer flyer
			str = "MARTIN Alex\n" +
				"1 Example Street\n" +
					"Tel: ( 00 00 ) 00-00-00-00-00\n" +
					"00000 Sampleville\n" +
					"E-mail: alex.martin@mail.example\n" +
					"\n" +
					"Software Engineer / Game Programmer\n" +
					"2+ years experience\n" +
					"Citizen of France\n" +
					"\n" +
					"-----------------SKILLS-----------------\n" +
					"trilingual ( French, English,German )\n" +
					"Object-oriented design and programming (game engine, game code and tools)\n" +
					"AGILE Project Managing\n" +
					"Strong mathematics background\n"+
					"Excellent communication, management and leadership abilities\n" +
					"Flexibility and self-learning abilities\n" +
					"C, C++, C#,  Lua, javascript, html languages\n" +
					"PC, XBOX 360, Web platforms\n" +
					"--------------SOFTWARES---------------\n" +
					"Visual PRO, MonoDevelop, SVN, Mantis, 3D Max 9, Photoshop\n" +
					"---------------LIBRAIRIES---------------\n" +
					"STL, Boost, DX9, SFML, FMOD, XNA\n" +
					"-------GAME ENGINES & EDITORS-------\n" +
					"Shiva, Unity3D, Homemade Engine, Hammer Source, C&C Worldbuilder";
			// The text area covers 15/16 of the width and 13/16 of the height, starting 1/32 down.
			// Its return value is not stored, so each call shows the same text again.
			rect.width = Screen.width*15/16;
			rect.height = Screen.height*13/16;
			rect.x = (Screen.width-rect.width)/2;
			rect.y = Screen.height*1/32;
			GUI.TextField(rect,str);
		}
	}

	private void OnEnable() {
		// toggle each pausable script
		foreach(MonoBehaviour current in PausableGamelogic) {
			// Null entries are skipped in both loops, here and in OnDisable.
			if(current!=null)
				current.enabled = !current.enabled;
		}

		// toggle each pausable game object
		foreach(GameObject current in PausableGameobject) {
			if(current!=null)
				current.active = !current.active;
		}

		// deactivate the other states
		gameObject.GetComponentInChildren<MenuState>().enabled = false;
		// Both MenuState and InGameState must exist on this object or a child, because the result
		// is used without a null check.
		gameObject.GetComponentInChildren<InGameState>().enabled = false;

		// start on the credits list
		bCV = false;

		// free the cursor
		Screen.lockCursor = false;
	}

	/// <summary>
	/// Reverses OnEnable in the opposite order: objects first, then scripts.
	/// </summary>
	private void OnDisable() {
		// toggle each pausable game object back
		foreach(GameObject current in PausableGameobject) {
			if(current!=null)
				current.active = !current.active;
		}

		// toggle each pausable script back
		foreach(MonoBehaviour current in PausableGamelogic) {
			if(current!=null)
				current.enabled = !current.enabled;
		}

		// lock the cursor again
		Screen.lockCursor = true;
	}
}
