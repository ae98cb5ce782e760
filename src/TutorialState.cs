/*
 * Shows the tutorial screen and pauses the game while this component is enabled. OnEnable flips
 * every listed script and object, disables the menu and in-game states, and frees the cursor.
 * OnDisable flips the listed entries back in reverse order and locks the cursor again. The Back
 * button re-enables the menu state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialState : MonoBehaviour {

    public GUISkin skin;
    /// <summary>
    /// These entries are toggled, not set. Enabling this component inverts each entry's current
    /// flag and disabling it inverts the flag again, so an entry returns to its starting value only
    /// when the two calls pair up.
    /// </summary>
    public List<MonoBehaviour> PausableGamelogic;
    public List<GameObject> PausableGameobject;
    void Update()
    {
    }
    void OnGUI()
    {
        GUI.skin = skin;
        // The Back button is 20 pixels wide per character, which gives 80 for Back. On a 1600x900
        // screen, the height is 56 after integer division, x is 760, and y is (900 − 56) × 15/16 =
        // 791.25.
        Rect rect = new Rect(0, 0, 300, Screen.height / 16);
        string txt = "Back";
        rect.width = txt.Length * 20;
        rect.x = (Screen.width - rect.width) / 2;
        rect.y = (Screen.height - rect.height) * 15 / 16;
        if (GUI.Button(rect, txt))
        {
            this.gameObject.GetComponentInChildren<MenuState>().enabled = true;
        }
        txt = "GOAL :\n\n"
             + "Earn a maximum of point in a minimum of time\n\n"
			 + "CONTROLS\n\n"
             + "Move : Arrows\n\n"
			 + "Sprint : Right Ctrl\n\n"
             + "Action : F or Return\n\n"
             + "Fire Harpoon : Mouse left\n\n"
             + "Toggle Scope : Mouse Right\n\n"
             + "Knife Hit : Mouse Middle button\n\n"
             + "TIPS\n"
             + "The harder is th game, the more you earn point\n"
             + "Bip rithm indicate the distance to the objective.\n"
             + "Bottom bar indicate if you are in the good direction.\n"
             + "You grab new harpoon by staying behind the boat.\n"
             + "Music change when sharks want to eat you !\n"
             + "Sharks will leave you alone if you flee enough time\n"
             + "You can also pilot the boat to avoid them\n"
             + "You earn points by completing objectives\n"
             + "You will earn points by fishing too";
        // These are integer calculations: on a 1600x900 screen the text field is 1500 wide and 731
        // high, placed at x 50 and y 28.
        rect.width = Screen.width * 15 / 16;
        rect.height = Screen.height * 13 / 16;
        rect.x = (Screen.width - rect.width) / 2;
        rect.y = Screen.height * 1 / 32;
        GUI.TextField(rect, txt);
    }
    void OnEnable()
    {
        foreach (var mono in PausableGamelogic)
        {
            if (mono != null)
                mono.enabled = !mono.enabled;
        }
        foreach (var go in PausableGameobject)
        {
            if (go != null)
                go.active = !go.active;
        }
        this.gameObject.GetComponentInChildren<MenuState>().enabled = false;
        this.gameObject.GetComponentInChildren<InGameState>().enabled = false;
        Screen.lockCursor = false;
    }
    void OnDisable()
    {
        foreach (var go in PausableGameobject)
        {
            if (go != null)
                go.active = !go.active;
        }
        foreach (var mono in PausableGamelogic)
        {
            if (mono != null)
                mono.enabled = !mono.enabled;
        }
        Screen.lockCursor = true;
    }

}
