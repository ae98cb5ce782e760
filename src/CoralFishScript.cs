using UnityEngine;

public class CoralFishScript : GenericBehaviourScript {
	// Use this for initialization
	protected override void Start() {
		base.Start();
		// Fish start wandering as soon as the base setup has run.
		State = STATE.WANDER;
	}

	// Update is called once per frame
	protected void Update() {
	
	}
}
