using UnityEngine;

/// <summary>
/// Destroys its object once LifeTime drops below zero.
/// </summary>
public class WaterSurfaceEffectScript : MonoBehaviour {

	public float LifeTime = .5f;

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
		LifeTime -= Time.deltaTime;

		if(LifeTime < 0) {
			// destroy this object
			Destroy(gameObject);
		}
	}
}
