using UnityEngine;
using System.Collections.Generic;

public class Steering : MonoBehaviour {

	public enum STATE {
		NONE, SEEK, FLEE, PURSUIT, EVASION, ARRIVAL, WANDER,
		PATHFOLLOW, FLOCKING, LFOLLOWING, SWARMING
	}

	public STATE m_State;

	// Target
	public GameObject m_StaticTarget;
	public GameObject m_MovingTarget;
	// Path following
	public GameObject[] m_Path;
	public bool m_PathReverse;
	private float m_FollowDist;
	public int m_PathIndex;
	public int m_PathLength;
	// Flocking & leader following
	public float m_SqrFlockingZone = 10f;
	public float m_WanderRadius = 5f;
	public float m_WanderDistance = 3f;
	public Vector3 m_FlockSepCohesAlign = new Vector3(2f, 1f, 1f); // S/C/A
	// Collision
	public float m_AnticipationTime = 1f;
	public float m_SqrAnticipationDist = 1f;
	public float m_SqrSeparationDist = 9f;
	// Forces
	public Vector3 m_MaxAbsoluteForce = new Vector3(100f, 100f, 100f);
	public Vector3 m_MaxLocalForce = new Vector3(100f, 100f, 100f);
	// Managing
	public float m_MaxRadianDelta = 0.5235988f;
	public float m_MainVelocity = 3f;
	private bool m_Managing = true;

	void Start () {
	}

	/// <summary>
	/// Clamps each axis to plus or minus m_MaxLocalForce, then applies it in the body's own frame.
	/// ForceMode.Acceleration ignores mass, so every agent responds the same whatever its mass.
	/// </summary>
	private void SetForceLocal( Vector3 _Force) {
		_Force.x = Mathf.Min(_Force.x, m_MaxLocalForce.x);
		_Force.x = Mathf.Max(_Force.x, -m_MaxLocalForce.x);
		_Force.y = Mathf.Min(_Force.y, m_MaxLocalForce.y);
		_Force.y = Mathf.Max(_Force.y, -m_MaxLocalForce.y);
		_Force.z = Mathf.Min(_Force.z, m_MaxLocalForce.z);
		_Force.z = Mathf.Max(_Force.z, -m_MaxLocalForce.z);
		rigidbody.AddRelativeForce(_Force, ForceMode.Acceleration);
	}

	/// <summary>
	/// Same per-axis clamp as SetForce, but in world axes against m_MaxAbsoluteForce. Each call
	/// adds to what Unity accumulates this physics step, so several behaviours called in one
	/// FixedUpdate sum up. Each call is clamped on its own, not the total.
	/// </summary>
	private void SetForce( Vector3 _Force) {
		_Force.x = Mathf.Min(_Force.x, m_MaxAbsoluteForce.x);
		_Force.x = Mathf.Max(_Force.x, -m_MaxAbsoluteForce.x);
		_Force.y = Mathf.Min(_Force.y, m_MaxAbsoluteForce.y);
		_Force.y = Mathf.Max(_Force.y, -m_MaxAbsoluteForce.y);
		_Force.z = Mathf.Min(_Force.z, m_MaxAbsoluteForce.z);
		_Force.z = Mathf.Max(_Force.z, -m_MaxAbsoluteForce.z);

		rigidbody.AddForce(_Force, ForceMode.Acceleration);
	}

	/// Looking direction managing
	private void LookManaging() {
		Vector3 velocity = rigidbody.velocity;

		Vector3 direction = transform.forward;
		// Turns the facing at most m_MaxRadianDelta radians per call; 0.5235988 rad is 30 degrees.
		// The magnitude delta of 0 keeps the vector at unit length.
		direction = Vector3.RotateTowards(direction, velocity, m_MaxRadianDelta, 0);
		// Builds a point three units ahead of the body so LookAt has a world-space target in the
		// new direction.
		direction *= 3;
		direction += transform.position;
		transform.LookAt(direction);
	}

	// Basic behaviours
	public void Seek( Vector3 _Target) {
		Vector3 directionToTarget = Vector3.Normalize(_Target - transform.position) * m_MainVelocity;
		
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);

	}

	public void Seek( GameObject _Target) {
		Vector3 directionToTarget = Vector3.Normalize(_Target.transform.position - transform.position) * m_MainVelocity;
		
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);

	}

	private void Seek() {
		Vector3 directionToTarget = Vector3.Normalize(m_StaticTarget.transform.position - transform.position) * m_MainVelocity;
		
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	public void Flee( Vector3 _Target) {
		Vector3 directionToTarget = Vector3.Normalize(transform.position - _Target) * m_MainVelocity;
		
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	public void Flee( GameObject _Target) {
		Vector3 directionToTarget = Vector3.Normalize(transform.position - _Target.transform.position) * m_MainVelocity;
		
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	private void Flee() {
		Vector3 directionToTarget = Vector3.Normalize(transform.position - m_StaticTarget.transform.position) * m_MainVelocity;

		rigidbody.AddForce(directionToTarget - rigidbody.velocity);

		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	public void Pursuit( GameObject _Target) {
		Vector3 position = _Target.transform.position + _Target.rigidbody.velocity * m_AnticipationTime;
		Vector3 directionToTarget = Vector3.Normalize(position - transform.position) * m_MainVelocity;
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	private void Pursuit() {
		Vector3 position = m_MovingTarget.transform.position + m_MovingTarget.rigidbody.velocity * m_AnticipationTime;
		Vector3 directionToTarget = Vector3.Normalize(position - transform.position) * m_MainVelocity;
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	public void Evasion( GameObject _Target) {
		Vector3 position = _Target.transform.position + _Target.rigidbody.velocity * m_AnticipationTime;
		Vector3 directionToTarget = Vector3.Normalize(transform.position - position) * m_MainVelocity;
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	private void Evasion() {
		Vector3 position = m_MovingTarget.transform.position + m_MovingTarget.rigidbody.velocity * m_AnticipationTime;
		Vector3 directionToTarget = Vector3.Normalize(transform.position - position) * m_MainVelocity;
		directionToTarget -= rigidbody.velocity;
		SetForce(directionToTarget);
	}

	/// <summary>
	/// Arrival behaviour. Deal with updates and targets itself
	/// </summary>
	public void Arrival( Vector3 _Target) {
		Vector3 realDirection;
		float distance;
		float desiredSpeed1;
		float desiredSpeed2;
		Vector3 desiredVelocity;
		
		realDirection = _Target - transform.position;
		distance = realDirection.magnitude;
		
		// Desired speed grows with the square of the distance and is capped at m_MainVelocity.
		// With m_MainVelocity 3 and m_SqrAnticipationDist 1, a target 0.5 away gives 3 * 0.25 =
		// 0.75, and anything 1 or more away gives the full 3.
		desiredSpeed1 = m_MainVelocity * (distance*distance / m_SqrAnticipationDist);
		desiredSpeed2 = Mathf.Min(desiredSpeed1, m_MainVelocity);
		
		// Dividing by the distance and multiplying by the raw offset scales the offset to a vector
		// whose length is desiredSpeed2.
		desiredVelocity = (desiredSpeed2 / distance) * realDirection;
		
		// Subtracting the current velocity turns the desired velocity into a correcting
		// acceleration, so the body eases in instead of overshooting.
		desiredVelocity -= rigidbody.velocity;
		SetForce(desiredVelocity);
	}

	public void Arrival( GameObject _Target) {
		Vector3 realDirection;
		float distance;
		float desiredSpeed1;
		float desiredSpeed2;
		Vector3 desiredVelocity;
		
		realDirection = _Target.transform.position - transform.position;
		distance = realDirection.magnitude;
		
		desiredSpeed1 = m_MainVelocity * (distance*distance / m_SqrAnticipationDist);
		desiredSpeed2 = Mathf.Min(desiredSpeed1, m_MainVelocity);
		
		desiredVelocity = (desiredSpeed2 / distance) * realDirection;
		
		desiredVelocity -= rigidbody.velocity;
		SetForce(desiredVelocity);
	}

	private void Arrival() {
		Vector3 realDirection;
		float distance;
		float desiredSpeed1;
		float desiredSpeed2;
		Vector3 desiredVelocity;
			
		realDirection = m_StaticTarget.transform.position - transform.position;
		distance = realDirection.magnitude;
		
		desiredSpeed1 = m_MainVelocity * (distance*distance / m_SqrAnticipationDist);
		desiredSpeed2 = Mathf.Min(desiredSpeed1, m_MainVelocity);
		
		desiredVelocity = (desiredSpeed2 / distance) * realDirection;
		
		desiredVelocity -= rigidbody.velocity;
		SetForce(desiredVelocity);
	}

	/// <summary>
	/// Generique function which applies repulsive force when objects with rigidbodies are too close
	/// </summary>
	public void UnalignedCollisionAvoid() {
		// Works on positions predicted m_AnticipationTime seconds ahead, so avoidance starts
		// before bodies touch.
		Vector3 position = transform.position + rigidbody.velocity * m_AnticipationTime;
		
		// m_SqrAnticipationDist is passed here as a plain radius for the overlap query, while
		// elsewhere it is compared against squared distances.
		Collider[] collisions = Physics.OverlapSphere(position, m_SqrAnticipationDist);
		
		// The overlap also returns this body's own collider. For it the predicted positions
		// coincide, and normalizing a zero vector yields zero, so it adds no force.
		foreach(Collider elem in collisions) {
			// If is has a rigidbody, we can repulse it
			if(elem.attachedRigidbody != null) {
				// Getting position+velocity
				Vector3 position2 = elem.gameObject.transform.position + elem.attachedRigidbody.velocity * m_AnticipationTime;
				Steering script;

				// Too close ? -> Repulsion
				if(((position - position2).sqrMagnitude < m_SqrSeparationDist) ){

					// Both bodies are pushed apart along the line between their predicted
					// positions, each by m_MainVelocity. The other body receives the push directly
					// through its own SetForce.
					SetForce(((position - position2).normalized) * m_MainVelocity);

					// Doing it for the other one
					script = elem.gameObject.GetComponent<Steering>();
					
					if(script != null) {
						script.SetForce(((position2 - position).normalized) * m_MainVelocity);
					}
				}

			}

		}
	}

	/// <summary>
	/// Same as the other but to apply one other
	/// </summary>
	/// <param name='_Target'>
	/// If the target is a rigidbody, we apply on it a repulsive force, else none
	/// </param>
	public void UnalignedCollisionAvoid( GameObject _Target) {
		Vector3 position = transform.position + rigidbody.velocity * m_AnticipationTime;
		// Target has a rigidbody	
		if(_Target.rigidbody != null) {
			Vector3 position2 = _Target.transform.position + _Target.rigidbody.velocity * m_AnticipationTime;
			Steering script;
			
			// Too close ? -> Repulsion
			if(((position - position2).sqrMagnitude < m_SqrSeparationDist) ){
				
				SetForce(((position - position2).normalized) * m_MainVelocity);
				
				// Doing it for the other one
				script = _Target.GetComponent<Steering>();
				
				if(script != null) {
					// The target is pushed with its own m_MainVelocity, whereas the overload
					// without a target uses this body's value for both.
					script.SetForce(((position2 - position).normalized) * script.m_MainVelocity);
				}
			}
		}
	}

	/// <summary>
	/// Tricky function : based on the raycast. Need an absolute stop if we hit an other object (simular to a block)
	/// Raycast trough projection
	/// </summary>
	public void ObstacleAvoid() {
		RaycastHit raycastHit;

		Vector3 direction;

		// If it is a clean raycast
		if(rigidbody.SweepTest(transform.forward, out raycastHit, rigidbody.velocity.magnitude * m_AnticipationTime)) {
			// If we are colliding with an obstacle (ie not with a rigidbody)
			if(raycastHit.rigidbody == null) {
				// We check on which side the obstacle is (could be managed better)
				direction = transform.worldToLocalMatrix.MultiplyPoint3x4(raycastHit.transform.position);
				direction.z = 0;

				// If we are close, we anticpate much
				if(raycastHit.distance < 1) {
					direction = transform.localToWorldMatrix * direction *  m_MainVelocity ;
				} else {
					direction = transform.localToWorldMatrix * -direction *  m_MainVelocity ;
				}

				// Apply force
				SetForce(direction);
			}
		}


	}
	
	public void ObstacleAvoid( GameObject _Target) {
		// We assume that normally they use the same anticipation time
		// And we need to project the force based on one reference -> ourselves
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit raycastHit;
		Vector3 direction;

		// If it is a clean raycast from ourselves
		if(_Target.collider.Raycast(ray, out raycastHit, rigidbody.velocity.magnitude * m_AnticipationTime)) {
			// If we are colliding with an obstacle (ie not with a rigidbody)
			if(raycastHit.rigidbody == null) {
				// We check on which side the obstacle is (could be managed better)
				direction = transform.worldToLocalMatrix.MultiplyPoint3x4(raycastHit.transform.position);
				direction.z = 0;
				
				// If we are close, we anticpate much
				if(raycastHit.distance < 1) {
					direction = transform.localToWorldMatrix * direction *  m_MainVelocity ;
				} else {
					direction = transform.localToWorldMatrix * -direction *  m_MainVelocity ;
				}
				
				// Apply force
				SetForce(direction);
			}
		}
	}

	/// <summary>
	/// Same as other but with targets (based analytically defined obstacle)
	/// This is a simple sphere formula
	/// </summary>
	public void ObstacleAvoid( Vector3 _Target, Vector3 _Extends) {
		// The obstacle is treated as a sphere. Its squared reach combines the distance travelled
		// in m_AnticipationTime, the separation distance and the squared extents.
		Vector3	targetPosition = transform.worldToLocalMatrix.MultiplyPoint3x4(_Target);
		
		// With speed 2, m_AnticipationTime 1, m_SqrSeparationDist 9 and extents (1,1,1),
		// squareRadius = 4 + 9 + 3 = 16.
		float	squareRadius = rigidbody.velocity.magnitude * m_AnticipationTime;
		squareRadius *= squareRadius;
		squareRadius += m_SqrSeparationDist + _Extends.sqrMagnitude;
		
		float forward;

		// We check if in front of us
		if(targetPosition.z * targetPosition.z < squareRadius) {
			// If so we compute the distance of the collision to the center (projection)
			forward = targetPosition.z;
			targetPosition.z = 0;

			// If collision we compute force
			if(targetPosition.sqrMagnitude < m_SqrSeparationDist + _Extends.sqrMagnitude) {

				// The push is opposite the lateral offset, scaled to m_MainVelocity, and is
				// flipped back when the obstacle is less than one unit ahead or behind.
				targetPosition = transform.localToWorldMatrix * (-targetPosition.normalized) * m_MainVelocity;

				// If we are close, we anticpate much
				if(forward < 1) {
					targetPosition *= -1;
				}

				// Apply
				SetForce(targetPosition);
			}

		}
	}
	
	public void Wander() {
		Vector3 sphereOfRandom;

		// We search a random direction in a sphere of radius m_WanderRadius
		sphereOfRandom.x = Random.value * 2 - 1;
		sphereOfRandom.y = Random.value * 2 - 1;
		sphereOfRandom.z = Random.value * 2 - 1;

		sphereOfRandom *= m_WanderRadius;

		// We project to an other point in the future, in fuction of our previous directino
		Vector3 sphereOffset = transform.forward * m_WanderDistance;

		Vector3 desiredVelocity = (sphereOfRandom + sphereOffset);

		// The sum of the random offset and the forward offset is scaled by m_MainVelocity, so the
		// desired speed can reach several times m_MainVelocity before the clamp in SetForce.
		desiredVelocity *= m_MainVelocity;

		desiredVelocity -= rigidbody.velocity;

		SetForce(desiredVelocity);
	}

	public void PathFollow() {
		int nextIndex = 0;
		
		// We check the next point (which is going toward next one)
		if(m_PathReverse) {
			nextIndex = m_PathIndex - 1;
			if (nextIndex == -1) {
				nextIndex = m_PathLength - 1;
			}
		} else {
			nextIndex = m_PathIndex + 1;
			if (nextIndex == m_PathLength) {
				nextIndex = 0;
			}
		}

		// Only for the beginning
		if(m_FollowDist == 0) {
			m_FollowDist = m_Path[m_PathIndex].transform.lossyScale.x;
		} 

		// We define the segment direction and norm
		Vector3 direction = m_Path[nextIndex].transform.position - m_Path[m_PathIndex].transform.position;
		float segmentSize = direction.magnitude;

		// We check if we're not driving to the right point	
		Vector3 position = transform.position + rigidbody.velocity * Time.deltaTime ;
		
		Vector3 axisPosition = m_Path[m_PathIndex].transform.worldToLocalMatrix.MultiplyPoint3x4(position);
		
		// Projection on segment
		float axisValue = Vector3.Dot(position - m_Path[m_PathIndex].transform.position, direction.normalized);
		
		// If we are far aside we correct
		axisPosition.z = 0;
		
		// Outside the segment, before the capture distance or past its end, steer straight for the
		// next waypoint.
		if(axisValue > segmentSize || axisValue < m_FollowDist) {
			// We restart the seek process
			SetForce((((m_Path[nextIndex].transform.position - position).normalized) * m_MainVelocity) - rigidbody.velocity);
		} else if(axisPosition.magnitude > m_FollowDist) {
			// We reseek the closest point of the axis
			Vector3 axisSeek = m_Path[m_PathIndex].transform.position + direction.normalized * axisValue * 1.1f;
			axisSeek -= position;
			axisSeek = axisSeek.normalized * m_MainVelocity;
			SetForce(axisSeek - rigidbody.velocity );
		} else {
			// Normal seek
			SetForce((((m_Path[nextIndex].transform.position - position).normalized) * m_MainVelocity) - rigidbody.velocity);
		}

		// Switching waypoints uses the unpredicted position, and the new capture radius comes from
		// the new waypoint's x scale.
		if ((m_Path[nextIndex].transform.position - transform.position).magnitude < m_FollowDist) {
			m_PathIndex = nextIndex;
			m_FollowDist = m_Path[m_PathIndex].transform.lossyScale.x;
		}
	}
	
	// Group behaviours

	/// <summary>
	/// Separation force. Moves away from one neighboor
	/// </summary>
	public void Separation( GameObject _Neighboor) {
		Vector3 resultantForce;
		float squaredForce;

		Vector3 position = transform.position - _Neighboor.transform.position;

		if(position.sqrMagnitude < m_SqrSeparationDist) {
			resultantForce = Vector3.zero;
			// Strength falls linearly in squared distance, from 1 at contact to 0 at the
			// separation radius. With m_SqrSeparationDist 9, a neighbour 1.5 away gives 1 - 2.25/9
			// = 0.75.
			squaredForce = (transform.position - _Neighboor.transform.position).sqrMagnitude / m_SqrSeparationDist;
		
			if(squaredForce < 1) {
				resultantForce = (transform.position - _Neighboor.transform.position) * (1 - squaredForce);

				SetForce(resultantForce * m_FlockSepCohesAlign.x);

			}
		}



	}
	
	/// <summary>
	/// Separation force with others basing on leader energy
	/// </summary>
	/// <param name="Neighboor">
	/// Other Game Objects
	/// </param>
	public void Separation( GameObject[] Neighboor) {
		
		foreach(GameObject elem in Neighboor) {
			Vector3 resultantForce;
			float squaredForce;
			
			Vector3 position = transform.position - elem.transform.position;
			
			if(position.sqrMagnitude < m_SqrSeparationDist) {
				resultantForce = Vector3.zero;
				squaredForce = (transform.position - elem.transform.position).sqrMagnitude / m_SqrSeparationDist;
				
				if(squaredForce < 1) {
					resultantForce = (transform.position - elem.transform.position) * (1 - squaredForce);
					
					SetForce(resultantForce * m_FlockSepCohesAlign.x);
				}
			}
		}
	}

	/// <summary>
	/// Separation force. Moves away from neighboors
	/// </summary>
	private void Separation() {
		// Neighbours are every object sharing this tag, including this one. Its zero offset
		// produces no force.
		GameObject[] Neighboor = GameObject.FindGameObjectsWithTag(tag);
			
		foreach(GameObject elem in Neighboor) {
			Vector3 resultantForce;
			float squaredForce;

			Vector3 position = transform.position - elem.transform.position;

			if(position.sqrMagnitude < m_SqrSeparationDist) {
				resultantForce = Vector3.zero;
				squaredForce = (transform.position - elem.transform.position).sqrMagnitude / m_SqrSeparationDist;

				if(squaredForce < 1) {
					resultantForce = (transform.position - elem.transform.position) * (1 - squaredForce);
					
					SetForce(resultantForce * m_FlockSepCohesAlign.x);
				}

				Steering script = elem.GetComponent<Steering>();

				if(script != null) {
					// The neighbour gets the opposite push, scaled by its own separation weight.
					script.SetForce(-resultantForce * script.m_FlockSepCohesAlign.x);
				}
			}
		}
	}

	/// <summary>
	/// Moves away from neigbhoors but uses only one arrey of vector
	/// Because moving one info of a group makes it move everywhere we move back all infos
	/// </summary>
	public void SeparationOfGroup(List<GameObject> Neighboor) {
		// A copy of the list passed in, with this body added, so the caller's list is kept.
		Neighboor = new List<GameObject>(Neighboor) { gameObject };

		for(int i = 0; i < Neighboor.Count; i++) {
			// Every ordered pair is visited and each visit pushes both members, so every close
			// pair receives its push twice per call.
			for(int j = 0; j < Neighboor.Count; j ++) {
				if(i != j) {
					Vector3 resultantForce;
					float squaredForce;
					
					Vector3 position = Neighboor[i].transform.position - Neighboor[j].transform.position;
					
					if(position.sqrMagnitude < m_SqrSeparationDist) {
						resultantForce = Vector3.zero;
						squaredForce = (Neighboor[i].transform.position - Neighboor[j].transform.position).sqrMagnitude / m_SqrSeparationDist;
						
						if(squaredForce < 1) {
							resultantForce = (Neighboor[i].transform.position - Neighboor[j].transform.position) * (1 - squaredForce);

							Steering script;

							script = Neighboor[i].GetComponent<Steering>();
							
							if(script != null) {
								script.SetForce(resultantForce * script.m_FlockSepCohesAlign.x);
							}

							script = Neighboor[j].GetComponent<Steering>();
							
							if(script != null) {
								script.SetForce(-resultantForce * script.m_FlockSepCohesAlign.x);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Cohesion force for flocking.
	/// The 'Sepcohesalign' is an indicator for the force carried to each one of them.
	/// </summary>
	public void Cohesion( GameObject _Neighboor) {
		Vector3 resultantForce = Vector3.zero;
		resultantForce += _Neighboor.transform.position;
		resultantForce -= transform.position;
		resultantForce = resultantForce.normalized * m_MainVelocity;

		SetForce(resultantForce * m_FlockSepCohesAlign.y);
	}

	/// <summary>
	/// Cohesion force for list of neighboor with only one list of force
	/// 
	/// /!\ CAUTION : doesn't work very well
	/// </summary>
	public void Cohesion( GameObject[] Neighboor) {
		Vector3 resultantForce = Vector3.zero;
		foreach(GameObject elem in Neighboor) {
			resultantForce += elem.transform.position;
		}
		resultantForce /= Neighboor.Length;
		resultantForce -= transform.position;
		resultantForce = resultantForce.normalized * m_MainVelocity;
		
		SetForce(resultantForce * m_FlockSepCohesAlign.y);
	}

	/// <summary>
	/// Cohesion without neighboor info
	/// </summary>
	private void Cohesion() {
		GameObject[] Neighboor = GameObject.FindGameObjectsWithTag(tag);

		Vector3 resultantForce = Vector3.zero;
		int count = 0;
		foreach(GameObject elem in Neighboor) {
			if((transform.position - elem.transform.position).sqrMagnitude < m_SqrFlockingZone) {
				resultantForce += elem.transform.position;
				count++;
			}
		}

		// count includes this object itself, since its own distance is zero, provided
		// m_SqrFlockingZone is positive.
		resultantForce /= count;
		resultantForce -= transform.position;
		resultantForce = resultantForce.normalized * m_MainVelocity;

		SetForce(resultantForce * m_FlockSepCohesAlign.y);
	}

	/// <summary>
	/// Moves apart of the neigbhoors and updates their position
	/// </summary>
	public void CohesionOfGroup(List<GameObject> Neighboor) {
		Vector3 resultantForce = transform.position;
		foreach (GameObject elem in Neighboor) {
			resultantForce += elem.transform.position;
		}
		// The centroid includes this leader as well as the neighbours. That is why the list is
		// divided by Count + 1.
		resultantForce /= Neighboor.Count + 1;
		foreach(GameObject elem in Neighboor) {
			Steering script = elem.GetComponent<Steering>();
			if(script != null) {
				Vector3 thisForce = resultantForce - elem.transform.position;
				// Followers are scaled with this body's m_MainVelocity but weighted by their own
				// cohesion factor.
				thisForce = thisForce.normalized * m_MainVelocity;
				script.SetForce(thisForce * script.m_FlockSepCohesAlign.y);
			}
		}

		resultantForce -= transform.position;
		resultantForce = resultantForce.normalized * m_MainVelocity;
		
		SetForce(resultantForce * m_FlockSepCohesAlign.y);
	}

	/// <summary>
	/// Alignement force based on neighboors.
	/// </summary>
	public void Alignement( GameObject _Neighboor) {
		Vector3 resultantForce = Vector3.zero;
		resultantForce += _Neighboor.rigidbody.velocity;
		resultantForce -= rigidbody.velocity;

		SetForce(resultantForce * m_FlockSepCohesAlign.z);
	}

	public void Alignement( GameObject[] Neighboor) {
		Vector3 resultantForce = Vector3.zero;
		foreach(GameObject elem in Neighboor) {
			resultantForce += elem.rigidbody.velocity;
		}
		resultantForce /= Neighboor.Length;
		resultantForce -= rigidbody.velocity;
		
		SetForce(resultantForce * m_FlockSepCohesAlign.z);
	}

	/// <summary>
	/// Alignement force without neighboor information
	/// </summary>
	private void Alignement() {
		GameObject[] Neighboor = GameObject.FindGameObjectsWithTag(tag);

		Vector3 resultantForce = Vector3.zero;
		int count = 0;
		foreach(GameObject elem in Neighboor) {
			if((transform.position - elem.transform.position).sqrMagnitude < m_SqrFlockingZone) {
				resultantForce += elem.rigidbody.velocity;
				count++;
			}
		}

		resultantForce /= count;
		resultantForce -= rigidbody.velocity;

		SetForce(resultantForce * m_FlockSepCohesAlign.z);
	}

	/// <summary>
	/// Moves because of neighboors forces and decelerate globally
	/// </summary>
	public void AlignementOfGroup(List<GameObject> Neighboor) {
		Vector3 resultantForce = rigidbody.velocity;
		foreach (GameObject elem in Neighboor) {
			resultantForce += elem.rigidbody.velocity;
		}
		// Average velocity of the group, including this body. Every member, this one included, is
		// pulled toward it.
		resultantForce /= Neighboor.Count + 1;
		foreach(GameObject elem in Neighboor) {
			Steering script = elem.GetComponent<Steering>();
			if(script != null) {
				Vector3 thisForce = resultantForce - elem.rigidbody.velocity;
				script.SetForce(thisForce * script.m_FlockSepCohesAlign.z);
			}
		}
		
		resultantForce -= rigidbody.velocity;
		
		SetForce(resultantForce * m_FlockSepCohesAlign.z);
	}


	public void Flocking( GameObject _Neighboor) {
		Separation(_Neighboor);
		Cohesion(_Neighboor);
		Alignement(_Neighboor);
	}
	
	public void Flocking( GameObject[] _Neighboor) {
		Separation(_Neighboor);
		Cohesion(_Neighboor);
		Alignement(_Neighboor);
	}
	
	private void Flocking() {
		GameObject[] Neighboor = GameObject.FindGameObjectsWithTag(tag);

		Vector3 arvForce = Vector3.zero;
		Vector3 cohForce = Vector3.zero;
		Vector3 sepForce = Vector3.zero;
		int count = 0; 

		foreach(GameObject elem in Neighboor) {
			Vector3 position = transform.position - elem.transform.position;

			if(position.sqrMagnitude < m_SqrFlockingZone) {
				arvForce += elem.rigidbody.velocity;
				cohForce += elem.transform.position;

				float squaredForce;

				squaredForce = (transform.position - elem.transform.position).sqrMagnitude / m_SqrSeparationDist;

				if(squaredForce < 1) {
					sepForce = (transform.position - elem.transform.position) * (1 - squaredForce);

					// The separation push is normalized, so only the direction, weighted by
					// m_FlockSepCohesAlign.x, survives.
					SetForce(sepForce.normalized * m_FlockSepCohesAlign.x);					
					
				}
				count++;
			}
		}

		if(count == 0) {
			// With no tagged object in range, the first tagged object is sought as a fallback.
			Seek(Neighboor[0]);
		}
		
		arvForce /= count;
		arvForce -= rigidbody.velocity;
		
		cohForce /= count;
		cohForce -= transform.position;
		cohForce = cohForce.normalized * m_MainVelocity;

		SetForce(cohForce * m_FlockSepCohesAlign.y);
		SetForce(arvForce * m_FlockSepCohesAlign.z);
	}

	/// <summary>
	/// A member for the group, wait to know the new pos
	/// </summary>
	public void FlockingOfGroup(List<GameObject> Neighboor) {
		SeparationOfGroup(Neighboor);
		CohesionOfGroup(Neighboor);
		AlignementOfGroup(Neighboor);
	}

	public void Swarming( GameObject _Neighboor) {
		Cohesion(_Neighboor);
		Alignement(_Neighboor);
	}
	
	public void Swarming( GameObject[] _Neighboor) {
		Cohesion(_Neighboor);
		Alignement(_Neighboor);
	}
	
	private void Swarming() {
		GameObject[] Neighboor = GameObject.FindGameObjectsWithTag(tag);
		
		Vector3 arvForce = Vector3.zero;
		Vector3 cohForce = Vector3.zero;

		int count = 0; 
		
		foreach(GameObject elem in Neighboor) {
			if((transform.position - elem.transform.position).sqrMagnitude < m_SqrFlockingZone) {
				arvForce += elem.rigidbody.velocity;
				cohForce += elem.transform.position;
				
				count++;
			}
		}

		if(count == 0){
			Seek(Neighboor[0]);
		}


		arvForce /= count;
		arvForce -= rigidbody.velocity;
		
		cohForce /= count;
		cohForce -= transform.position;
		cohForce = cohForce.normalized * m_MainVelocity;
		
		SetForce(cohForce * m_FlockSepCohesAlign.y);
		SetForce(arvForce * m_FlockSepCohesAlign.z);
	}

	/// <summary>
	/// Don't allow the ga to deccelerate (each one know the member 
	/// and it's gonna be contradictory
	/// </summary>
	public void SwarmingOfGroup(List<GameObject> Neighboor) {
		CohesionOfGroup(Neighboor);
		AlignementOfGroup(Neighboor);
	}
	/// <summary>
	/// Follows the leader without going inside of it
	/// /!\ Very sensitive and unstable
	/// </summary>
	public void LeaderFollowing( GameObject _Leader) {
		bool bNoLeaderBehind = true;

		// This body's position in the leader's local frame, with z along the leader's forward.
		Vector3 relativePosition = _Leader.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);

		// A follower up to m_MainVelocity units in front of the leader and within the separation
		// radius sideways is pushed aside out of the leader's path.
		if(relativePosition.z > 0 && relativePosition.z < m_MainVelocity) {
			relativePosition.z = 0;
			if(relativePosition.sqrMagnitude < m_SqrSeparationDist) {
				Vector3 force = relativePosition;
				force = _Leader.transform.localToWorldMatrix * force;
				force = force.normalized * m_MainVelocity;
				SetForce(force);

				bNoLeaderBehind = false;
			}
		}

		if(bNoLeaderBehind) {
			// Otherwise it arrives at a point one separation distance behind the leader, using the
			// same quadratic slowdown as Arrival.
			Vector3 direction = _Leader.transform.position - _Leader.transform.forward * Mathf.Sqrt(m_SqrSeparationDist);
			direction -= transform.position;

			float distance = direction.magnitude;
			float desiredSpeed1 = m_MainVelocity * (distance * distance / m_SqrAnticipationDist);
			float desiredSpeed2 = Mathf.Min(desiredSpeed1, m_MainVelocity);
			Vector3 desiredVelocity = (desiredSpeed2 / distance) * direction;

			desiredVelocity -= rigidbody.velocity;

			SetForce(desiredVelocity);
		}
	}

	public void LeaderFollowing( GameObject[] _Leader) {
		bool bNoLeaderBehind = true;

		GameObject closestLeader = null;
		// Closeness is measured in each leader's local space, so a scaled leader distorts the
		// comparison.
		float closestLeaderDist = float.MaxValue;
		foreach(GameObject leader in _Leader ){

			Vector3 relativePosition = leader.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);

			float squaredLeaderDist = relativePosition.sqrMagnitude;
			if (squaredLeaderDist < closestLeaderDist) {
				closestLeaderDist = squaredLeaderDist;
				closestLeader = leader;
			}

			if(relativePosition.z > 0 && relativePosition.z < m_MainVelocity) {
				relativePosition.z = 0;
				if(relativePosition.sqrMagnitude < m_SqrSeparationDist) {
					Vector3 force = relativePosition;
					force = leader.transform.localToWorldMatrix * force;
					force = force.normalized * m_MainVelocity;
					SetForce(force);
					
					bNoLeaderBehind = false;
				}
			}
		}
		
		if(bNoLeaderBehind && closestLeader != null) {
			Vector3 direction = closestLeader.transform.position - closestLeader.transform.forward * Mathf.Sqrt(m_SqrSeparationDist);
			direction -= transform.position;
			
			float distance = direction.magnitude;
			float desiredSpeed1 = m_MainVelocity * (distance * distance / m_SqrAnticipationDist);
			float desiredSpeed2 = Mathf.Min(desiredSpeed1, m_MainVelocity);
			Vector3 desiredVelocity = (desiredSpeed2 / distance) * direction;
			
			desiredVelocity -= rigidbody.velocity;
			
			SetForce(desiredVelocity);
		}
	}

	private void LeaderFollowing() {
		bool bNoLeaderBehind = true;
		
		Vector3 relativePosition = m_MovingTarget.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
		
		if(relativePosition.z > 0 && relativePosition.z < m_MainVelocity) {
			relativePosition.z = 0;
			if(relativePosition.sqrMagnitude < m_SqrSeparationDist) {
				Vector3 force = relativePosition;
				force = m_MovingTarget.transform.localToWorldMatrix * force;
				force = force.normalized * m_MainVelocity;
				SetForce(force);
				
				bNoLeaderBehind = false;
			}
		}
		
		if(bNoLeaderBehind) {
			Vector3 direction = m_MovingTarget.transform.position - m_MovingTarget.transform.forward * Mathf.Sqrt(m_SqrSeparationDist);
			direction -= transform.position;
			
			float distance = direction.magnitude;
			float desiredSpeed1 = m_MainVelocity * (distance * distance / m_SqrAnticipationDist);

			// Unlike the other leader-following variants, this speed is not capped at
			// m_MainVelocity, so a distant follower is limited only by the SetForce clamp.
			Vector3 desiredVelocity = desiredSpeed1 * direction.normalized;
			
			desiredVelocity -= rigidbody.velocity;
			
			SetForce(desiredVelocity);

			Separation();
		}
	}
	/// <summary>
	/// Andd only behave as a group, which a leader concern. So both in 1 function
	/// </summary>
	public void LeadingOfGroup (List<GameObject> _Followers) {
		// The spot behind this leader that all followers aim for.
		Vector3 position = transform.position - transform.forward * Mathf.Sqrt(m_SqrSeparationDist);

		foreach(GameObject elem in _Followers) {
			Steering script = elem.GetComponent<Steering>();
			if(script != null) {
				bool bNoLeaderBehind = true;
				
				Vector3 relativePosition = transform.worldToLocalMatrix.MultiplyPoint3x4(elem.transform.position);

				// Behind the targte or too close -> forces from behind
				if(relativePosition.z > 0 && relativePosition.z < m_MainVelocity * m_AnticipationTime) {
					relativePosition.z = 0;
					if(relativePosition.sqrMagnitude < m_SqrSeparationDist) {
						Vector3 force = relativePosition;
						force = transform.localToWorldMatrix * force;
						force = force.normalized * m_MainVelocity;
						script.SetForce(force);
						
						bNoLeaderBehind = false;
					}
				}
				
				if(bNoLeaderBehind) {
					Vector3 direction = position - elem.transform.position;
					
					float distance = direction.magnitude;
					float desiredSpeed1 = script.m_MainVelocity * (distance * distance / m_SqrAnticipationDist);
					float desiredSpeed2 = Mathf.Min(desiredSpeed1, script.m_MainVelocity);
					Vector3 desiredVelocity = (desiredSpeed2 / distance) * direction;
					
					desiredVelocity -= elem.rigidbody.velocity;
					
					script.SetForce(desiredVelocity);
				}
			}
		}

		// SeparationOfGroup adds this leader to a copy of _Followers.
		SeparationOfGroup(_Followers);
	}

	void FixedUpdate () {
		switch(m_State) {
			case STATE.ARRIVAL :
				Arrival(m_StaticTarget);
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.EVASION :
				Evasion(m_MovingTarget);
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.FLEE :
				Flee(m_StaticTarget);
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.FLOCKING :
				// Flocking and swarming read neighbours by tag, so only the agent's tag decides
				// group membership.
				Flocking();
				ObstacleAvoid();
				break;
			case STATE.SWARMING :
				Swarming();
				break;
			case STATE.LFOLLOWING :
				LeaderFollowing();
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.PATHFOLLOW :
				PathFollow();
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.PURSUIT :
				Pursuit(m_MovingTarget);
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.SEEK :
				Seek(m_StaticTarget);
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
			case STATE.WANDER :
				Wander();
				ObstacleAvoid();
				UnalignedCollisionAvoid();
				break;
		}
		// Facing runs after all forces are added but uses the velocity from before this step's
		// forces apply.
		if(m_Managing) {
			LookManaging();
		}
	}
}
