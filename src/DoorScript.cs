using UnityEngine;

/// <summary>
/// Slides by Move per second while bStarted, for about `time` seconds.
/// </summary>
public class DoorScript : MonoBehaviour {

	public bool bStarted = false;

	public float time = 1;

	public Vector3 Move = Vector3.forward;

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		// `time` is never reset, so the door moves once only.
		if(bStarted && time>0) {
			time -= Time.deltaTime;
			transform.position = transform.position + Move*Time.deltaTime;
		}
	}
}
