/*
 * Passes any collider that enters this trigger to the parent shark's Eat, looking up SharkScript
 * on the parent when none is assigned.
 */
using UnityEngine;

public class SharkMoothScript : MonoBehaviour {
	// Use this for initialization
	public SharkScript ParentBehaviour;
	protected virtual void Start() {
		if (ParentBehaviour == null)
		{
			ParentBehaviour = transform.parent.gameObject.GetComponent<SharkScript>();
		}
	}

	protected void OnTriggerEnter (Collider other) {
		if (enabled && other != null && other.gameObject != null)
		{
			ParentBehaviour.Eat(other.gameObject);
		}
	}
}
