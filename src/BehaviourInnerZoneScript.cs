/*
 * Forwards trigger entries and exits to ParentBehaviour's inner-zone handlers and skips null
 * colliders. These handlers only flag creatures that are already captured, and ParentBehaviour is
 * assigned by BehaviourZoneScript.Start.
 */
using UnityEngine;

public class BehaviourInnerZoneScript : MonoBehaviour
{
    public BehaviourZoneScript ParentBehaviour;

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.EnteringInnerZone(other.gameObject);
        }
    }


    protected virtual void OnTriggerExit(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.LeavingInnerZone(other.gameObject);
        }
    }
}
