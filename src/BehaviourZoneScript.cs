/*
 * Holds creatures of one layer inside a zone for a limited time and drives them as a group. Two
 * child trigger spheres feed it: entering the outer capture sphere registers a creature and sets
 * it IDLE, while the inner sphere only toggles IsIn on entries that are already registered. Each
 * physics step, registered creatures outside the inner sphere are steered back toward the zone
 * centre, and those inside are gathered for one group steering call chosen by ZoneBehaviour. Once
 * CaptureTime runs out, a creature flees the centre until it leaves the capture sphere, where it
 * is released or destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviourZoneScript : MonoBehaviour {

    public enum ZONEBEHAVIOUR
    {
        SEPARATION,
        COHESION,
        ALIGNEMENT,
        FLOCKING,
        SWARMING,
        LEADERFOLLOWING
    }
    public ZONEBEHAVIOUR ZoneBehaviour = ZONEBEHAVIOUR.SWARMING;
    public float ZoneRadius = 10;
    public float ZoneCaptureRadius = 20;
    public float CaptureTime = 30f;
    public bool DeathIssue = false;
    /// <summary>
    /// Holds a layer name, although it reads like a tag: it is compared with the creature's layer
    /// through LayerMask.NameToLayer on both capture entry and capture exit.
    /// </summary>
    public string TargetLayer = "EnnemyTag";

    /// <summary>
    /// Per-creature capture record. Because it is a struct, every change is made on a copy and
    /// written back into Targetlist by index, as FixedUpdate and the zone handlers do.
    /// </summary>
    public struct BehaviourZoneElem
    {
        public GameObject TargetObject;
        public GenericBehaviourScript TargetBehaviour;
        public Steering TargetSteer;
        public float RemainingTime;
        public bool IsIn;
    }

    /// <summary>
    /// Captured creatures in entry order. Each GameObject appears at most once, because
    /// EnteringCaptureZone checks for it before adding.
    /// </summary>
    private List<BehaviourZoneElem> Targetlist;
    /// <summary>
    /// Rebuilt each FixedUpdate from the creatures that are inside the inner sphere and whose time
    /// has not run out.
    /// </summary>
    private List<GameObject> ActiveList;

	// Use this for initialization
	void Start () 
	{
	    // Both lists exist only from this point on; the zone handlers and FixedUpdate rely on
	    // them.
	    Targetlist = new List<BehaviourZoneElem>();
	    ActiveList = new List<GameObject>();
        bool CaptureZoneExist = false;
        bool InnerZoneExist = false;
        // Colliders tagged CaptureZone or BehaviourZone anywhere under this object become the two
        // trigger spheres. Their radius field is replaced by the half-diagonal of the world
        // bounds, so a sphere of world radius 10 has extents (10,10,10) and yields about 17.3.
        foreach( var col in this.gameObject.GetComponentsInChildren<Collider>() )
        {
            if( col.tag == "CaptureZone")
            {
                CaptureZoneExist = true;
                ZoneCaptureRadius = col.bounds.extents.magnitude;
                col.isTrigger = true;
                // Adds the forwarding script only when neither the collider's object nor its
                // children already carry one, so no second handler is stacked.
                if (col.gameObject.GetComponentInChildren<BehaviourCaptureZoneScript>() == null)
                    col.gameObject.AddComponent<BehaviourCaptureZoneScript>();
            }
            else if( col.tag == "BehaviourZone")
            {
                InnerZoneExist = true;
                ZoneRadius = col.bounds.extents.magnitude;
                col.isTrigger = true;
                if (col.gameObject.GetComponentInChildren<BehaviourInnerZoneScript>() == null)
                    col.gameObject.AddComponent<BehaviourInnerZoneScript>();
            }
        }
	    // If no tagged capture collider exists, a child sphere trigger centred on this object is
	    // built, using the inspector value ZoneCaptureRadius as its local radius.
	    if( !CaptureZoneExist )
	    {
	        GameObject GO = new GameObject("CaptureZone");
	        GO.transform.parent = this.transform;
	        GO.transform.localPosition = Vector3.zero;
            SphereCollider SCol = GO.AddComponent<SphereCollider>();
	        GO.AddComponent<BehaviourCaptureZoneScript>();
	        SCol.radius = ZoneCaptureRadius;
	        SCol.isTrigger = true;
	    }
        if (!InnerZoneExist)
        {
            GameObject GO = new GameObject("BehaviourZone");
            GO.transform.parent = this.transform;
            GO.transform.localPosition = Vector3.zero;
            SphereCollider SCol = GO.AddComponent<SphereCollider>();
            GO.AddComponent<BehaviourInnerZoneScript>();
            SCol.radius = ZoneRadius;
            SCol.isTrigger = true;
        }
        // Links the first forwarding scripts found under this object, so that the zone callbacks
        // reach this instance.
        this.gameObject.GetComponentInChildren<BehaviourCaptureZoneScript>().ParentBehaviour = this;
        this.gameObject.GetComponentInChildren<BehaviourInnerZoneScript>().ParentBehaviour = this;

	}
	
	void FixedUpdate () 
	{
	    ActiveList.Clear();
	    bool Fail = false;
	    // Removes destroyed creatures one per pass. Removing inside a foreach would break the
	    // enumeration, so the loop breaks out after each removal and restarts until a pass finds
	    // none.
	    while (!Fail)
	    {
	        Fail = true;
            foreach (var elem in Targetlist)
            {
                if (elem.TargetObject == null)
                {
                    Targetlist.Remove(elem);
                    Fail = false;
                    break;
                }
            }
            
	    }
	    for (int i = 0 ; i < Targetlist.Count ; i++)
	    {
	        var elem = Targetlist[i];
	        // Time is spent whether or not the creature is inside. With CaptureTime 30 and a 0.02
	        // s step, the creature starts fleeing after about 1500 steps.
	        elem.RemainingTime -= Time.deltaTime;
	        if( elem.RemainingTime  < 0 )
	        {
	            // Expired creatures keep fleeing the centre each step and are left out of the
	            // group until LeavingCaptureZone releases them.
	            elem.TargetSteer.Flee(this.transform.position);
                
            }
	        else if( elem.IsIn )
	        {
	            ActiveList.Add(elem.TargetObject);
	            // Swarming members stop physical avoidance here. LeavingCaptureZone turns it back
	            // on only when DeathIssue is false.
	            if( ZoneBehaviour == ZONEBEHAVIOUR.SWARMING )
                    elem.TargetBehaviour.EnablePhysicInteraction = false;
	        }
	        else
                elem.TargetSteer.Arrival(this.transform.position);
	        // Writes the modified struct copy back; without this, the decremented time and the
	        // flags would be lost.
	        Targetlist[i] = elem;
	    }
	    // A group needs at least two members. The first gathered creature's Steering is called
	    // with the remaining list, so with three creatures inside, that call receives the other
	    // two.
	    if( ActiveList.Count > 1)
	    {
	        var Steer = ActiveList[0].GetComponentInChildren<Steering>();
	        ActiveList.RemoveAt(0);
	        switch (ZoneBehaviour)
	        {
	            case ZONEBEHAVIOUR.ALIGNEMENT:
	                Steer.AlignementOfGroup(ActiveList);
	                break;
	            case ZONEBEHAVIOUR.COHESION:
	                Steer.CohesionOfGroup(ActiveList);
	                break;
	            case ZONEBEHAVIOUR.FLOCKING:
	                Steer.FlockingOfGroup(ActiveList);
	                break;
	            case ZONEBEHAVIOUR.LEADERFOLLOWING:
	                Steer.LeadingOfGroup(ActiveList);
	                break;
	            case ZONEBEHAVIOUR.SEPARATION:
	                Steer.SeparationOfGroup(ActiveList);
	                break;
	            case ZONEBEHAVIOUR.SWARMING:
	                Steer.SwarmingOfGroup(ActiveList);
	                break;
	            default:
	                break;
	        }
	    }
	}
    /// <summary>
    /// Marks an already captured creature as inside. Creatures that are not in Targetlist are
    /// ignored, so the layer check made on capture entry also covers this zone.
    /// </summary>
    public void EnteringInnerZone(GameObject _Target)
    {
        if (_Target != null)
        {
            GenericBehaviourScript Behaviour = _Target.GetComponentInChildren<GenericBehaviourScript>();
            if (Behaviour != null)
            {
                for (int i = 0; i < Targetlist.Count; i++)
                {
                    if (Targetlist[i].TargetObject == _Target)
                    {
                        var elem = Targetlist[i];
                        elem.IsIn = true;
                        Targetlist[i] = elem;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Clears IsIn. While time remains, FixedUpdate then replaces group steering with Arrival back
    /// toward the centre.
    /// </summary>
    public void LeavingInnerZone(GameObject _Target)
    {
        if (_Target != null)
        {
            GenericBehaviourScript Behaviour = _Target.GetComponentInChildren<GenericBehaviourScript>();
            if (Behaviour != null)
            {
                for (int i = 0; i < Targetlist.Count; i++)
                {
                    if (Targetlist[i].TargetObject == _Target)
                    {
                        var elem = Targetlist[i];
                        elem.IsIn = false;
                        Targetlist[i] = elem;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Registers a creature once, and only if it is on the target layer and carries a
    /// GenericBehaviourScript. A duplicate entry leaves the existing record and its remaining time
    /// untouched. A new record starts with CaptureTime, outside the inner zone, with its behaviour
    /// set to IDLE.
    /// </summary>
    public void EnteringCaptureZone(GameObject _Target)
    {
        if (_Target != null)
        {
            GenericBehaviourScript Behaviour = _Target.GetComponentInChildren<GenericBehaviourScript>();
            if (Behaviour != null && _Target.layer == LayerMask.NameToLayer(TargetLayer))
            {
                bool AlreadyIn = false;
                int Index = 0;
                for (Index = 0; Index < Targetlist.Count; Index++)
                {
                    if (Targetlist[Index].TargetObject == _Target)
                    {
                        AlreadyIn = true;
                        break;
                    }
                }
                if (!AlreadyIn)
                {
                    var elem = new BehaviourZoneElem();
                    elem.TargetObject = _Target;
                    elem.TargetBehaviour = Behaviour;
                    elem.TargetSteer = _Target.GetComponentInChildren<Steering>();
                    elem.RemainingTime = CaptureTime;
                    elem.IsIn = false;
                    elem.TargetBehaviour.State = GenericBehaviourScript.STATE.IDLE;
                    Targetlist.Add(elem);
                }
            }
        }
    }
    /// <summary>
    /// Leaving the capture sphere before time runs out changes nothing, so FixedUpdate keeps
    /// steering the creature back. After expiry, the record is removed and the creature either
    /// returns to WANDER with physics restored or is destroyed when DeathIssue is set.
    /// </summary>
    public void LeavingCaptureZone(GameObject _Target)
    {
        if (_Target != null)
        {
            GenericBehaviourScript Behaviour = _Target.GetComponentInChildren<GenericBehaviourScript>();
            if (Behaviour != null && _Target.layer == LayerMask.NameToLayer(TargetLayer))
            {
                for (int i = 0; i < Targetlist.Count; i++)
                {
                    var elem2 = Targetlist[i];
                    if (elem2.TargetObject == _Target)
                    {
                        if(Targetlist[i].RemainingTime < 0)
                        {
                            // need to free object
                            var elem = Targetlist[i];
                            if (!DeathIssue)
                            {
                                elem.TargetBehaviour.State = GenericBehaviourScript.STATE.WANDER;
                                elem.TargetBehaviour.EnablePhysicInteraction = true;
                            }
                            else
                            {
                                // Destroy target because he is eatable.
                                Destroy(elem.TargetObject);
                            }
                             
                            // The removal is followed by break, so the index loop never continues
                            // over the shifted list.
                            Targetlist.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
    }

}
