using UnityEngine;

public class BloodCloud : MonoBehaviour {

	#region Serialized Variables
	public float LifeTime = 4;
	#endregion
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Counts down in seconds and destroys the cloud once it drops below zero.
		LifeTime -= Time.deltaTime;
		if (LifeTime < 0) {
			Destroy(gameObject);
		}
	}
}
