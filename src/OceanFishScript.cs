using UnityEngine;

public class OceanFishScript : GenericBehaviourScript {
	// Use this for initialization
	protected override void Start() {
		base.Start();
		// Set after base.Start so the base setup cannot override the wander state.
		State = STATE.WANDER;
	}

	// Update is called once per frame
	protected void Update() {
		
	}
}
