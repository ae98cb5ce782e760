/*
 * Relays trigger entry and exit in the awareness sphere to its GenericBehaviourScript as
 * InteractWith and StopInteractWith. Start looks the behaviour up from the parent object, and
 * GenericBehaviourScript.Start also assigns it directly.
 */
using UnityEngine;

public class GenericAwareZoneScript : MonoBehaviour {

    public GenericBehaviourScript ParentBehaviour;

	// Use this for initialization
	protected virtual void Start () {
        ParentBehaviour = this.transform.parent.gameObject.GetComponentInChildren<GenericBehaviourScript>();
	}


    protected virtual void OnTriggerEnter(Collider other)
    {
        if( other != null && other.gameObject != null )
        {
            ParentBehaviour.InteractWith(other.gameObject);
        }
    }


    protected virtual void OnTriggerExit(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.StopInteractWith(other.gameObject);
        }
    }

}
