using UnityEngine;

/// <summary>
/// Awards RewardPoint once, when the player tag object enters the trigger, then hides its meshes.
/// </summary>
public class TreasureScript : MonoBehaviour {

	public GameObject ThePlayer;

	public int RewardPoint = 100;

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		// Looked up lazily each frame until a Player-tagged object exists.
		if(ThePlayer==null) {
			ThePlayer = GameObject.FindGameObjectWithTag("Player");
		}
	}

	protected void OnTriggerEnter(Collider other) {
		if(other != null && enabled) {
			if(other.gameObject == ThePlayer) {
				// get StatsManager
				StatsManager stat = FindObjectOfType(typeof(StatsManager)) as StatsManager;

				// send message
				if(stat!=null) {
					// Disabling the component hides its meshes through OnDisable.
					stat.SendMessage("AddPoint",RewardPoint);
				}

				// desactivate this component
				this.enabled = false;
			}
		}
	}

	private void OnEnable() {
		// show children
		MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();

		// mexh enabling
		if(meshes!=null) {
			foreach(MeshRenderer mesh in meshes) {
				mesh.enabled = true;
			}
		}
	}

	private void OnDisable() {
		// hide children
		MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();

		// mesh disabling
		if(meshes!=null) {
			foreach(MeshRenderer mesh in meshes) {
				mesh.enabled = false;
			}
		}
	}
}
