/*
 * Drives the player's weapons each frame: a harpoon reload cycle, a scope toggle, and a cut with a
 * cooldown. CurrentRechargeTime counts down from RechargeTime after each shot, and a harpoon can
 * fire only once it is negative. NbHarpoon falls by one per shot and is not refilled here. bScope
 * is shared by the scope toggle, the cut, OnUnscope and PlayerMotor's speed cap, and
 * CurrentCutDelay also decides whether CutCollider is solid.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	
    public InGameState InGame;

    public int NbHarpoon = 2;
    public Object HarpoonPrefab;
    public GameObject HarpoonSpawn;
    public GameObject ReserveHarpoonSpawn;

    public float RechargeTime = 1.0f;
    /// <summary>
    /// At the default of zero, the first frame takes the recharging branch, which subtracts
    /// deltaTime, drops below zero and shows the spawn points again.
    /// </summary>
    public float CurrentRechargeTime;

    public float RechargingRotation = 45.0f;
    public Transform RechargingRotate;

    /// <summary>
    /// Checked on every armed frame, so while it stays true a new harpoon fires as soon as each
    /// recharge ends.
    /// </summary>
    public bool inputHarpoon;

    public float CutDelay = 0.5f;
    private float CurrentCutDelay;
    public Collider CutCollider;

    public bool bScope;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Validate rearming
        if(CurrentRechargeTime < 0.0f)
        {
            // Reserve harpoon visibility
            if(NbHarpoon > 1)
            {
                ReserveHarpoonSpawn.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
            }
            else
            {
                ReserveHarpoonSpawn.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
            }

            // Spawn visibility
            if (NbHarpoon > 0)
            {
                HarpoonSpawn.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
            }
            else
            {
                HarpoonSpawn.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
            }


            // Are there harpoons ?
            if (NbHarpoon > 0 && inputHarpoon)
            {
                FireHarpoon();
            }
        }
        else
        {
            // Hide reserve
            ReserveHarpoonSpawn.active = false;
            HarpoonSpawn.active = false;

            // Are we recharging...
            CurrentRechargeTime -= Time.deltaTime;

            // Update recharging animation
            if(CurrentRechargeTime < RechargeTime / 2.0f)
            {
                // Each half of the recharge lasts RechargeTime / 2 and turns the pivot by
                // RechargingRotation in total. The first half tilts it forward and this branch,
                // below half the remaining time, turns it back. With RechargeTime 1 and 45, the
                // rate is 90 per second.
                float rotating = -Time.deltaTime / (RechargeTime / 2.0f) * RechargingRotation;
                RechargingRotate.RotateAroundLocal(Vector3.right, rotating);
            }
            else
            {
                float rotating = Time.deltaTime / (RechargeTime / 2.0f) * RechargingRotation;
                RechargingRotate.RotateAroundLocal(Vector3.right, rotating);
            }

            // Prevent deformation
            if(CurrentRechargeTime < 0.0f)
            {
                // Summed per-frame steps do not land exactly on the start pose, so the pivot is
                // snapped back and both spawn points are reactivated.
                RechargingRotate.localRotation = Quaternion.identity;
                ReserveHarpoonSpawn.active = true;
                HarpoonSpawn.active = true;
            }
        }

        // Scope
        Animation anim = gameObject.GetComponentInChildren<Animation>();
        if (anim != null)
        {
            if (Input.GetButtonDown("Scope"))
            {
                if (!bScope)
                {
                    anim.PlayQueued("scoping", QueueMode.PlayNow);
                    anim.PlayQueued("scope", QueueMode.CompleteOthers);
                    bScope = true;
                }
                else
                {
                    anim["unscoping"].speed = -1;
                    // A speed of -1, with time set to the clip length, plays unscoping backward
                    // from its last frame.
                    anim["unscoping"].time = anim["unscoping"].length;
                    anim.Play("unscoping");
                    anim.Blend("nage");
                    bScope = false;
                }
            }
        }

        // Cut
        if (CurrentCutDelay < 0.0f)
        {
            if (anim != null)
            {
                // A cut needs a negative cooldown and an Animation component; the cooldown still
                // counts down without one.
                if (Input.GetButtonDown("Cut"))
                {
                    // Replace by quick unscope if in scope mode
                    if (!bScope)
                    {
                        anim.PlayQueued("cut", QueueMode.PlayNow);
                        anim.PlayQueued("nage", QueueMode.CompleteOthers);
                    }
                    else
                    {
                        anim.PlayQueued("fastunscoping", QueueMode.PlayNow);
                        anim.PlayQueued("cut", QueueMode.CompleteOthers);
                        anim.PlayQueued("nage", QueueMode.CompleteOthers);
                        bScope = false;
                    }

                    // Restarting the cooldown also makes CutCollider solid until it runs out.
                    CurrentCutDelay = CutDelay;
                }
            }
        }
        else
        {
            CurrentCutDelay -= Time.deltaTime;
        }

        // Deactivate collider when not cutting
        if (CutCollider != null)
        {
            if (CurrentCutDelay > 0.0f)
            {
                // As a trigger the collider raises no collision events, so contacts on it register
                // only during the CutDelay seconds after a cut, 0.5 by default.
                CutCollider.isTrigger = false;
            }
            else
            {
                CutCollider.isTrigger = true;
            }
        }
    }

    /// <summary>
    /// The recharge starts first, and Launch is called only after the spawn point's pose is copied,
    /// so the impulse follows the spawn direction.
    /// </summary>
    void FireHarpoon()
    {
        // Re-Arm
        CurrentRechargeTime = RechargeTime;

        // Spawn a harpoon
        GameObject harpoon = Instantiate(HarpoonPrefab) as GameObject;
        harpoon.transform.position = HarpoonSpawn.transform.position;
        harpoon.transform.rotation = HarpoonSpawn.transform.rotation;

        // Hide spawner
        HarpoonSpawn.active = false;

        // Remove ownership of harpoon + Fly
        harpoon.GetComponentInChildren<Harpoon>().Launch();

        // Decrease counter
        NbHarpoon--; 
    }

    void OnGUI()
    {
        // Draw GUI
        if (!InGame.Lose && InGame.enabled)
        {
            GUI.skin = InGame.skin;

            // Number of harpoons
            Rect HarpoonRect = new Rect(Screen.width * 14 / 16, Screen.height * 14 / 16, Screen.width / 16, Screen.height / 16);
            // The label fills one cell of a 16-by-16 screen grid, one cell in from the
            // bottom-right corner; on a 1600 by 900 screen it is Rect(1400, 787, 100, 56) after
            // integer division.
            GUI.Label(HarpoonRect, NbHarpoon.ToString());
        }
    }

    // On Run Scripted comp
    void OnUnscope()
    {
        // Unscope !
        Animation anim = gameObject.GetComponentInChildren<Animation>();
        if (anim != null)
        {
            // Runs the same backward unscoping as the scope button and does nothing when not
            // scoped.
            if(bScope)
            {
                anim["unscoping"].speed = -1;
                anim["unscoping"].time = anim["unscoping"].length;
                anim.Play("unscoping");
                anim.Blend("nage");
                bScope = false;
            }
        }
    }
}
