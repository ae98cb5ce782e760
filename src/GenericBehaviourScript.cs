/*
 * Runs a creature's steering state machine and decides how it reacts to the creatures it notices.
 * Start sets up two child trigger spheres and then copies the tuning fields into the Steering
 * component. Entries and exits of the awareness zone arrive as InteractWith and StopInteractWith,
 * and overlaps with the physics test zone arrive as PhysicInteractWith. Reactions compare
 * food-chain levels, fall back to the social behaviour on a tie, and change State and the Target
 * list. FixedUpdate reads both of these each physics step to pick one Steering call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericBehaviourScript : MonoBehaviour
{
    // Behaviour
    public SOCIALBEHAVIOUR SocialBehaviour = SOCIALBEHAVIOUR.IGNORE;
    /// <summary>
    /// Compared in InteractWith: a creature with a higher level makes this one flee, a lower one
    /// makes it chase, and an equal one defers to SocialBehaviour.
    /// </summary>
    public int FoodChainLevel;

    // State
    public STATE State;

    // Target
    public List<GameObject> Target;
    /// <summary>
    /// Steering component found under this object in Start; every movement call goes through it.
    /// </summary>
    private Steering SteerCompoment;

    // Behaviour Tuning
    public float AnticipationTime = 1f;
    public float FlockingSeparationWeight = 2f;
    public float FlockingCohesionWeight = 1f;
    public float FlockingAlignementWeight = 1f;
    public float SeparationDistance = 3f;
    public float WanderRadius = 5f;
    public float WanderDistance = 3f;
    public bool EnablePhysicInteraction = true;

    // Movement Tuning
    public float MainVelocity = 3f;
    public Vector3 MaxAbsoluteSpeed = new Vector3(10f, 10f, 10f);
    public Vector3 MaxLocalSpeed = new Vector3(10, 10, 10f);
    public Vector3 MaxAbsoluteForce = new Vector3(100, 100, 100);
    public Vector3 MaxLocalForce = new Vector3(100, 100, 100);
    /// <summary>
    /// Pi/6 radians, which is 30 degrees, copied into Steering in Start.
    /// </summary>
    public float MaxRadianDelta = (float) Math.PI/6;

    // Collider Tuning
    private float PhysicTestZone = 10f;
    /// <summary>
    /// Awareness sphere radius. It is replaced by a tagged collider's bounds half-diagonal when one
    /// exists, and it is squared into Steering's flocking zone.
    /// </summary>
    public float AwareZone = 10f;


    public enum STATE
    {
        IDLE,
        WANDER,
        GOTO,
        FLEEFROM,
        FLOCK, 
        SWARM, 
        PATH, 
        LFOLLOW,
        STATIC
    }
    public enum SOCIALBEHAVIOUR
    {
        FEAR,
        IGNORE,
        FOLLOWING,
        LEADING,
        FLOCKING, 
        SWARMING,
    }

	// Use this for initialization
	protected virtual void Start () 
    {
        // Components
        SteerCompoment = this.gameObject.GetComponentInChildren<Steering>();
        // Behaviour collider setup
        Target = new List<GameObject>();

        // Same discovery as for the capture zones: tagged colliders under this object become
        // triggers, are recentred on this object and get their forwarding script. If they are
        // absent, spheres are created instead.
        bool AwareZoneExist = false;
        bool TestZoneExist = false;
        foreach ( var col in this.gameObject.GetComponentsInChildren<Collider>() )
        {
            if( col.tag == "AwareZone" )
            {
                AwareZoneExist = true;
                AwareZone = col.bounds.extents.magnitude;
                col.transform.localPosition = Vector3.zero;
                col.isTrigger = true;
                if (col.gameObject.GetComponentInChildren<GenericAwareZoneScript>() == null)
                    col.gameObject.AddComponent<GenericAwareZoneScript>();
            }
            else if( col.tag == "PhysicTestZone" )
            {
                TestZoneExist = true;
                PhysicTestZone = col.bounds.extents.magnitude;
                col.transform.localPosition = Vector3.zero;
                col.isTrigger = true;
                if (col.gameObject.GetComponentInChildren<GenericPhysicTestZoneScript>() == null)
                    col.gameObject.AddComponent<GenericPhysicTestZoneScript>();
            }
        }
        if( !AwareZoneExist )
        {
            GameObject GO = new GameObject("AwareZone");
            GO.transform.parent = this.transform;
            GO.transform.localPosition = Vector3.zero;
            SphereCollider Col = GO.AddComponent<SphereCollider>();
            GO.AddComponent<GenericAwareZoneScript>();
            Col.radius = AwareZone;
            Col.isTrigger = true;
        }
        if (!TestZoneExist)
        {
            // Without a tagged test zone, the radius is this object's own collider half-diagonal
            // plus the distance covered in AnticipationTime at MainVelocity. A half-diagonal of
            // 1.5 with the defaults 3 and 1 gives 4.5.
            PhysicTestZone = this.collider.bounds.extents.magnitude;
            PhysicTestZone += MainVelocity * AnticipationTime;
            GameObject GO = new GameObject("PhysicTestZone");
            GO.transform.parent = this.transform;
            GO.transform.localPosition = Vector3.zero;
            SphereCollider Col = GO.AddComponent<SphereCollider>();
            GO.AddComponent<GenericPhysicTestZoneScript>();
            Col.radius = PhysicTestZone;
            Col.isTrigger = true;
        }

        // Link
        this.gameObject.GetComponentInChildren<GenericAwareZoneScript>().ParentBehaviour = this;
        this.gameObject.GetComponentInChildren<GenericPhysicTestZoneScript>().ParentBehaviour = this;

        // Movement tuning
        SteerCompoment.m_AnticipationTime = AnticipationTime;
        // Distances are passed squared. With the defaults, separation 3 gives 9 and anticipation 3
        // × 1 also gives 9; GOTO and FLEEFROM compare the anticipation value with sqrMagnitude.
        SteerCompoment.m_SqrSeparationDist = SeparationDistance * SeparationDistance;
        SteerCompoment.m_SqrAnticipationDist = MainVelocity * AnticipationTime * MainVelocity * AnticipationTime;
        // Flocking weights are packed as x for separation, y for cohesion and z for alignment; the
        // defaults give (2, 1, 1).
        SteerCompoment.m_FlockSepCohesAlign = new Vector3(FlockingSeparationWeight, FlockingCohesionWeight, FlockingAlignementWeight);
        SteerCompoment.m_MainVelocity = MainVelocity;
        SteerCompoment.m_MaxAbsoluteForce = this.MaxAbsoluteForce;
        SteerCompoment.m_MaxLocalForce = this.MaxLocalForce;
        SteerCompoment.m_MaxRadianDelta = this.MaxRadianDelta;
        SteerCompoment.m_WanderDistance = this.WanderDistance;
        SteerCompoment.m_WanderRadius = this.WanderRadius;
        SteerCompoment.m_SqrFlockingZone = this.AwareZone * this.AwareZone;
        SteerCompoment.m_State = Steering.STATE.NONE;
	}
	
    /// <summary>
    /// Runs each physics step after destroyed entries are cleaned out of Target. IDLE and STATIC
    /// issue no steering call, so a captured creature set to IDLE moves only when
    /// BehaviourZoneScript steers it.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        // Cleaning Target
        while (Target.Remove(null));
        // An empty list must leave WANDER before the switch, since the states that read Target
        // (GOTO and FLEEFROM read Target[0]) need it.
        if (Target.Count == 0 && (State == STATE.GOTO || State == STATE.FLEEFROM || State == STATE.FLOCK || State == STATE.SWARM || State == STATE.LFOLLOW))
            State = STATE.WANDER;

        // State Machine
	    switch (State)
	    {
            case STATE.IDLE:
	            break;
            case STATE.WANDER:
	            SteerCompoment.Wander();
	            break;
            case STATE.GOTO:
	            Vector3 Dir = Target[0].transform.position - this.transform.position;
                float Sqrdist = Dir.sqrMagnitude;
	            // Targets with a rigidbody beyond the anticipation distance get Pursuit, and
	            // nearer or body-less targets get Seek. With the default 9, a target 4 units away
	            // (16) is pursued, while one 2 units away (4) is sought.
	            if (Target[0].rigidbody != null && Sqrdist > SteerCompoment.m_SqrAnticipationDist )
                    SteerCompoment.Pursuit(Target[0]);
                else
                    SteerCompoment.Seek(Target[0]);
	            break;
            case STATE.FLEEFROM:
                float _Sqrdist = (Target[0].transform.position - this.transform.position).sqrMagnitude;
                // Mirrors GOTO: distant targets with a rigidbody get Evasion, and near or
                // body-less ones get Flee.
                if (Target[0].rigidbody != null && _Sqrdist > SteerCompoment.m_SqrAnticipationDist)
                    SteerCompoment.Evasion(Target[0]);
                else
                    SteerCompoment.Flee(Target[0]);
	            break;
            case STATE.FLOCK:
	            // Flocking, swarming and leader following act on a snapshot array of the whole
	            // Target list.
	            SteerCompoment.Flocking(Target.ToArray());
	            break;
            case STATE.SWARM:
	            SteerCompoment.Swarming(Target.ToArray());
	            break;
            case STATE.PATH:
	            SteerCompoment.PathFollow();
	            break;
            case STATE.LFOLLOW:
	            SteerCompoment.LeaderFollowing(Target.ToArray());
	            break;
            default:
	            break;
	    }

	}


    /// <summary>
    /// Ignored while already in PATH, so a running path is not reset. Entering PATH hands the path
    /// and index to Steering and drops all targets.
    /// </summary>
    public void SetPathFollowing( GameObject[] _Path, bool _PathReverse , int _PathIndex, int _PathLength)
    {
        if( State != STATE.PATH )
        {
            SteerCompoment.m_Path = _Path;
            SteerCompoment.m_PathReverse = _PathReverse;
            SteerCompoment.m_PathIndex = _PathIndex;
            SteerCompoment.m_PathLength = _PathLength;
            State = STATE.PATH;
            Target.Clear();
        }
    }
    /// <summary>
    /// The first call switches to LFOLLOW and clears old targets. Later calls only append, so the
    /// list can collect several leaders, including the same one more than once.
    /// </summary>
    public void SetLeaderFollow( GameObject _Leader )
    {
        if( State != STATE.LFOLLOW )
        {
            Target.Clear();
            State = STATE.LFOLLOW;
        }
        Target.Add(_Leader);
    }
    /// <summary>
    /// Same pattern as SetLeaderFollow, applied to flocking: the list is cleared when entering the
    /// state and appended to otherwise.
    /// </summary>
    public void SetFlockingWith( GameObject _Other )
    {
        if( State != STATE.FLOCK )
        {
            Target.Clear();
            State = STATE.FLOCK;
        }
        Target.Add(_Other);
    }
    public void SetSwarmingWith( GameObject _Other )
    {
        if( State != STATE.SWARM )
        {
            Target.Clear();
            State = STATE.SWARM;
        }
        Target.Add(_Other);
    }

    /// <summary>
    /// Called when something enters the awareness sphere. For example, a level 1 creature meeting a
    /// level 2 one flees, and a level 2 meeting a level 1 chases. With equal levels SocialBehaviour
    /// decides, and objects without a GenericBehaviourScript are ignored.
    /// </summary>
    public virtual void InteractWith(GameObject _other)
    {
        GenericBehaviourScript Other = _other.GetComponentInChildren<GenericBehaviourScript>();
        if( Other != null )
        {
            if (Other.FoodChainLevel > this.FoodChainLevel )
                FleeFrom(_other);
            else if (Other.FoodChainLevel < this.FoodChainLevel)
                GoTo(_other);
            else
            {
                switch (SocialBehaviour)
                {
                    case SOCIALBEHAVIOUR.FEAR:
                        FleeFrom(_other);
                        break;
                    case SOCIALBEHAVIOUR.FLOCKING:
                        SetFlockingWith(_other);
                        break;
                    case SOCIALBEHAVIOUR.FOLLOWING:
                        SetLeaderFollow(_other);
                        break;
                    case SOCIALBEHAVIOUR.IGNORE:
                        break;
                    case SOCIALBEHAVIOUR.LEADING:
                        // LEADING changes the other creature rather than this one, making it
                        // follow this object.
                        Other.SetLeaderFollow(this.gameObject);
                        break;
                    case SOCIALBEHAVIOUR.SWARMING:
                        SetSwarmingWith(_other);
                        break;
                    default:
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Only an object that is actually in Target counts. The state falls back to WANDER only when
    /// the last target leaves, so a flock keeps flocking while any member remains in range.
    /// </summary>
    public void StopInteractWith(GameObject _other)
    {
        if (Target.Remove(_other) && Target.Count == 0)
        {
            State = STATE.WANDER;
        }
    }
    /// <summary>
    /// Called every physics step for each overlap in the test sphere. The creature being chased is
    /// not avoided; anything else is steered around, and this object's own collider is made solid.
    /// When physical interaction is off, as it is for swarming captives, the collider becomes a
    /// trigger instead.
    /// </summary>
    public virtual void PhysicInteractWith( GameObject _other)
    {
        if (EnablePhysicInteraction)
        {
            if (!(State == STATE.GOTO && _other == Target[0]))
            {
                AvoidThis(_other);
                collider.isTrigger = false;
            }
        }
        else
        {
            collider.isTrigger = true;
        }
    }

    public void Wander()
    {
        State = STATE.WANDER;
        Target.Clear();
    }
    /// <summary>
    /// An ongoing GOTO keeps its first target; later prey is ignored until the state changes.
    /// </summary>
    public void GoTo(GameObject _Target)
    {
        if(State != STATE.GOTO)
        {
            Target.Clear();
            Target.Add(_Target);
            State = STATE.GOTO;
        }
    }
    /// <summary>
    /// Likewise, an ongoing flight keeps its first threat even when another one arrives.
    /// </summary>
    public void FleeFrom(GameObject _Target)
    {
        if( State != STATE.FLEEFROM )
        {
            Target.Clear();
            Target.Add(_Target);
            State = STATE.FLEEFROM;
        }
    }
    /// <summary>
    /// Objects with a rigidbody get UnalignedCollisionAvoid, and objects without one get
    /// ObstacleAvoid.
    /// </summary>
    public void AvoidThis(GameObject _Other)
    {
        if( _Other.rigidbody != null )
            SteerCompoment.UnalignedCollisionAvoid(_Other);
        else
            SteerCompoment.ObstacleAvoid(_Other);
    }
}
