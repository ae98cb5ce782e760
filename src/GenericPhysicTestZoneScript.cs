using UnityEngine;

/// <summary>
/// Trigger child reporting every overlapping collider each physics step for avoidance.
/// </summary>
public class GenericPhysicTestZoneScript : MonoBehaviour {

    public GenericBehaviourScript ParentBehaviour;

	// Use this for initialization
	protected virtual void Start () {
        ParentBehaviour = this.transform.parent.gameObject.GetComponentInChildren<GenericBehaviourScript>();
	}

    /// <summary>
    /// Stay fires every physics step per overlap, so avoidance is applied continuously; a dead
    /// creature's zone, switched off, no longer steers its body.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if (enabled && other != null && other.gameObject != null)
        {
            ParentBehaviour.PhysicInteractWith(other.gameObject);
        }
    }
}
