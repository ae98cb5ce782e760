/*
 * Keeps a population of fish around this object. Every Delay seconds, while spawned plus
 * registered fish number below a cap, it instantiates a prefab chosen by weight, places it away
 * from the forward view and sends it toward the player. Fish that come within SpawnCloseDist are
 * switched to wandering, and far ones outside the view cone are destroyed. When frames run slow,
 * the cap drops and out-of-view fish are removed. A sphere trigger enables SpawnScript components
 * that enter it and disables them on exit, and Start must run first because it builds the lists
 * and cumulative weights.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerNeighboorhood : MonoBehaviour
{
    // Variables
    public float SqrDisparitionDist;
    private float WanderDist;

    public Terrain Soil;
    public GameObject ThePlayer;
    public Object[] PrefabList;
    /// <summary>
    /// Weights that match PrefabList by index; Start rewrites them in place into cumulative
    /// fractions of their total.
    /// </summary>
    public float[] SpawnStrengthList;
    private List<GameObject> SpawnedList;
    private List<GameObject> RegisteredFishList;

    // Anti lag
    public int ConstantFishCount = 20;
    /// <summary>
    /// The live cap, lowered by one on each slow frame and reset to ConstantFishCount on the next
    /// fast one.
    /// </summary>
    private int EffectiveFishCount = 20;

    // Spawn Delay
    public float Delay = 0.5f;
    private float Timer = 0.5f;

    // Distances
    public float SpawnFarDist = 40.0f;
    public float SpawnCloseDist = 10.0f;
    public float MapRadius = 990.0f;
    private float MaxHeight = 200.0f;
    public bool SpawningSwitch = true;

    // Spawning script
    public float SpawnActivationDist = 200.0f;

    // Initialization
    void Start()
    {
        // Initialising the spawn power list
        float sum = 0.0f;
        foreach( float weight in SpawnStrengthList )
        {
            sum += weight;
        }

        if(sum == 0.0f)
        {
            // With all weights zero, the sum becomes 1 so nothing divides by zero; every
            // cumulative value then stays 0, and since Random.value is never below 0, no fish is
            // ever spawned.
            sum = 1.0f;
        }
        float prev = 0.0f;
        for (int i = 0; i < SpawnStrengthList.Length; i++ )
        {
            // Weights 1 and 3 give a sum of 4 and cumulative values 0.25 and 1.0, so Spawning
            // picks index 0 for a draw below 0.25 and index 1 for a draw from 0.25 up to 1.
            SpawnStrengthList[i] = SpawnStrengthList[i] / sum + prev;
            prev = SpawnStrengthList[i];
        }

        // Wander dist
        WanderDist = SpawnCloseDist * SpawnCloseDist;

        // Instantiate list of fish
        SpawnedList = new List<GameObject>();
        RegisteredFishList = new List<GameObject>();

        // Load map height
        MaxHeight = GameObject.Find("Watersurface").transform.position.y - 5.0f;

        // Find the soil
        if (Soil == null)
        {
            Soil = Terrain.activeTerrain;
        }

        // Find the player
        if (ThePlayer == null)
        {
            ThePlayer = GameObject.Find("Player");
        }

        // Find sphere collider or Adding it
        SphereCollider sphere = gameObject.GetComponentInChildren<SphereCollider>();
        if (sphere == null)
        {
            sphere = gameObject.AddComponent<SphereCollider>();
        }

        if (sphere != null)
        {
            // The trigger radius sets how far away SpawnScript objects get enabled.
            sphere.radius = SpawnActivationDist;
            sphere.isTrigger = true;
        }
    }
    
    void Update()
    {
        // Is there less than x fish?
        if (SpawnedList.Count + RegisteredFishList.Count < EffectiveFishCount)
        {
            SpawningSwitch = true;
        }
        else
        {
            SpawningSwitch = false;
        }

        // Spawn a fish
        Spawning();

        // Find and destroy in excess
        UnSpawning();

        // Verify wether fish arrived
        Arrivance();

        // Are we lagging?
        AntiLag();
    }

    // Strategy: While we loose framerate, decrease the number of fish, once we get the required frameate again then everything is good
    void AntiLag ()
    {
        // A smoothed frame time above 0.034 seconds, under about 29 frames per second, lowers the
        // cap. It also destroys at most one fish per list that lies more than 1.1 times the main
        // camera's field of view, in degrees, from this object's forward.
        if (Time.smoothDeltaTime > 0.034)
        {
            EffectiveFishCount--;

            // Find fishes no longer  visible
            foreach (GameObject fish in SpawnedList)
            {
                if (fish != null)
                {
                    Vector3 dir = fish.transform.position - transform.position;

                    if (Vector3.Angle(dir, transform.forward) > Camera.mainCamera.fov * 1.1f)
                    {
                        Destroy(fish);
                        SpawnedList.Remove(fish);
                        // Leaving the loop right after Remove avoids continuing a foreach over a
                        // changed list.
                        break;
                    }
                }
            }

            // Find fishes no longer  visible
            foreach (GameObject fish in RegisteredFishList)
            {
                if (fish != null)
                {
                    Vector3 dir = fish.transform.position - transform.position;

                    if (Vector3.Angle(dir, transform.forward) > Camera.mainCamera.fov * 1.1f)
                    {
                        Destroy(fish);
                        RegisteredFishList.Remove(fish);
                        break;
                    }
                }
            }
        }
        else // Restore number of fishes to initial value
        {
            EffectiveFishCount = ConstantFishCount;
        }
    }

    // Spawn a fish
    void Spawning ()
    {
        if(Timer < 0.0f)
        {
            if (SpawningSwitch)
            {
                // Random spawn
                float luck = Random.value;
                for (int i = 0; i < SpawnStrengthList.Length; i++)
                {
                    if (luck < SpawnStrengthList[i])
                    {
                        GameObject fish = Instantiate(PrefabList[i]) as GameObject;

                        // Spawn fish in player direction
                        Vector3 direction = Random.insideUnitSphere;
                        // A direction within the field-of-view angle of forward is reversed, so
                        // fish appear behind or beside rather than ahead. The unit-sphere sample
                        // can be shorter than 1, so the distance is at most SpawnFarDist: for
                        // example, 20 for a length of 0.5 at the default 40.
                        if (Vector3.Angle(direction, transform.forward) < Camera.mainCamera.fov)
                        {
                            direction = -direction;
                        }
                        Vector3 pos = transform.position + direction * SpawnFarDist;

                        // Bounds on the semi-sphere
                        pos.x = Mathf.Min(MapRadius, pos.x);
                        // x and z are held inside ±MapRadius and y below MaxHeight, then y is
                        // raised to at least 10 units over the sampled terrain height; the terrain
                        // floor is applied last, so it wins when the two conflict.
                        pos.x = Mathf.Max(-MapRadius, pos.x);
                        pos.z = Mathf.Min(MapRadius, pos.z);
                        pos.z = Mathf.Max(-MapRadius, pos.z);
                        pos.y = Mathf.Min(pos.y, MaxHeight);
                        pos.y = Mathf.Max(pos.y, Soil.SampleHeight(pos) + 10.0f);

                        fish.transform.position = pos;

                        // Define the follow player's nieghboorhood action
                        GenericBehaviourScript genericType = fish.GetComponentInChildren<GenericBehaviourScript>();
                        if (genericType != null)
                        {
                            genericType.GoTo(ThePlayer);
                        }
                        

                        SpawnedList.Add(fish);
                        // At most one fish is spawned per timer tick.
                        break;
                    }
                }
            }

            // The timer restarts even when the cap blocked spawning.
            Timer = Delay;
        }
        else
        {
            Timer -= Time.deltaTime;
        }
    }

    // Remove the fish to far
    void UnSpawning()
    {
        // Cleaning empty entries
        do { } while (SpawnedList.Remove(null));

        // Remove too far fish
        foreach (GameObject fish in SpawnedList)
        {
            if(fish != null)
            {
                Vector3 dir = fish.transform.position - transform.position;
                // A fish is culled only when it is beyond the disappearance distance and outside
                // the widened view cone, one per list per frame.
                if (dir.sqrMagnitude > SqrDisparitionDist)
                {
                    if (Vector3.Angle(dir, transform.forward) > Camera.mainCamera.fov * 1.1f)
                    {
                        Destroy(fish);
                        SpawnedList.Remove(fish);
                        break;
                    }
                }
            }
        }

        // Cleaning empty entries
        do { } while (RegisteredFishList.Remove(null));

        // Remove too far fish
        foreach (GameObject fish in RegisteredFishList)
        {
            if (fish != null)
            {
                if ((fish.transform.position - transform.position).sqrMagnitude > SqrDisparitionDist)
                {
                    Vector3 dir = fish.transform.position - transform.position;

                    if (Vector3.Angle(dir, transform.forward) > Camera.mainCamera.fov * 1.1f)
                    {
                        Destroy(fish);
                        RegisteredFishList.Remove(fish);
                        break;
                    }
                }
            }
        }
    }

    // Detecters fish arrivance
    void Arrivance()
    {
        foreach (GameObject fish in SpawnedList)
        {
            if (fish != null)
            {
                // This is the squared close distance: with SpawnCloseDist 10, fish within 10 units
                // get Wander, and it is called again every frame they stay there.
                if ((fish.transform.position - transform.position).sqrMagnitude < WanderDist)
                {
                    GenericBehaviourScript genericType = fish.GetComponentInChildren<GenericBehaviourScript>();

                    if(genericType != null)
                    {
                        genericType.Wander();
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other != null && other.gameObject != null )
        {
            SpawnScript spawn = other.gameObject.GetComponentInChildren<SpawnScript>();

            if (spawn != null)
            {
                // The back-reference is set before enabling, so it is already in place when the
                // component becomes active.
                spawn.PlayerNeighboorhoodScript = this;
                spawn.enabled = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other != null && other.gameObject != null)
        {
            SpawnScript spawn = other.gameObject.GetComponentInChildren<SpawnScript>();

            if (spawn != null)
            {
                spawn.enabled = false;
            }
        }
    }

    // Call by a SpawnScript
    void RegisterFish(GameObject _Fish)
    {
        // Registered fish count toward the cap and are culled by UnSpawning and AntiLag, but
        // Arrivance never switches them to wandering.
        RegisteredFishList.Add(_Fish);
    }
}
