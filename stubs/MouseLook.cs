// Stand-in for the engine's standard mouse-look script (outside code, see README.md). The game only
// switches it off after a respawn and on again; there is no mouse here, so it does nothing else.
using UnityEngine;

public class MouseLook : MonoBehaviour {
}
