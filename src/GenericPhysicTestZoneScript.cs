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
    /// Stay fires every physics step per overlap, so avoidance is applied continuously.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.PhysicInteractWith(other.gameObject);
        }
    }
}
