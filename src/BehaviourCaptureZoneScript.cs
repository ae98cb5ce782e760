/*
 * Forwards trigger entries and exits of any collider to ParentBehaviour's capture-zone handlers
 * and skips null colliders. ParentBehaviour has to be set first, and BehaviourZoneScript.Start
 * does this when it links the zones.
 */
using UnityEngine;

public class BehaviourCaptureZoneScript : MonoBehaviour
{
    public BehaviourZoneScript ParentBehaviour;

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.EnteringCaptureZone(other.gameObject); 
        }
    }


    protected virtual void OnTriggerExit(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            ParentBehaviour.LeavingCaptureZone(other.gameObject);
        }
    }
}
