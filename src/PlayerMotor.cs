/*
 * FixedUpdate pushes the rigidbody with a local-space force built from inputMoveDirection.
 * LateUpdate then caps its speed at MaxSpeed, or at SprintSpeed while inputSprint is set, with
 * either cap quartered while the linked Player is scoped.
 */
using UnityEngine;

public class PlayerMotor : MonoBehaviour {

    // Links
    public Player Theplayer;
	
	// Variables
    [System.NonSerialized] // No serialized to avoid conflicting input
	public bool inputSprint;
	
	public float MaxWalkForce = 20.0f;
	public float MaxFlyForce = 10.0f;
	public float MaxStrafeForce = 10.0f;
	public float MaxSpeed = 20.0f;
	public float SprintSpeed = 30.0f;
    
    [System.NonSerialized]
    public Vector3 inputMoveDirection = Vector3.zero;
	
	void Start ()
	{
        // Component auto-detection
        if (Theplayer == null)
        {
            Theplayer = gameObject.GetComponentInChildren<Player>();
        }
	}
	
    void FixedUpdate () {
        // Calculate how fast we should be moving
        Vector3 targetVelocity = Vector3.zero;
			
		// Apply a force that attempts to reach our target velocity
        targetVelocity.x = inputMoveDirection.x * MaxStrafeForce;
        targetVelocity.y = inputMoveDirection.y * MaxFlyForce;
        // Each axis gets its own factor: an input of (1, 0, 1) gives the force (10, 0, 20) with
        // the defaults.
        targetVelocity.z = inputMoveDirection.z * MaxWalkForce;
			
		rigidbody.AddRelativeForce(targetVelocity, ForceMode.Force);
    }
	
	void LateUpdate()
	{
        float CutMultiplier = 1.0f;

        if (Theplayer != null && Theplayer.bScope)
        {
            CutMultiplier = 0.25f;
        }

		if(inputSprint)
		{
            if (rigidbody.velocity.magnitude > SprintSpeed * CutMultiplier)
            {
                // Scaling the normalized velocity keeps its direction and only shortens it; when
                // scoped with the defaults, the cap is 20 × 0.25 = 5.
                rigidbody.velocity = rigidbody.velocity.normalized * SprintSpeed * CutMultiplier;
            }
		}
		else
		{
            if (rigidbody.velocity.magnitude > MaxSpeed * CutMultiplier)
            {
                rigidbody.velocity = rigidbody.velocity.normalized * MaxSpeed * CutMultiplier;
            }
		}
	}
}
