/*
 * Wandering creature whose "idle" animation speed is twice its speed over MainVelocity, so half
 * MainVelocity plays at normal rate.
 */
using UnityEngine;

public class TurtleScript : GenericBehaviourScript {
	// Use this for initialization
	protected override void Start() {
		base.Start();
		State = STATE.WANDER;
	}
	
	protected void Update() {
		Animation TurtleAnim = gameObject.GetComponentInChildren<Animation>();
		if (TurtleAnim != null) {
			TurtleAnim["idle"].speed = 2 * rigidbody.velocity.magnitude/MainVelocity;
		}
	}
}
