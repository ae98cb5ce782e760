using UnityEngine;
using System.Collections.Generic;

public class WaypointScript : MonoBehaviour
{
	private GameObject[] m_Path;

	public bool PathReverse;
	private int m_PathIndex;
	private int m_PathLength;

	public bool IsRinged = true; // is this a ringed path (end connected with strat?)

	private bool m_IsAnEnd; // is this waypoint an end of an unringed path?

	public string TargetLayer = "EnnemyTag";

	void Start ()
	{
		// Get all waypoints and put them in a Dictionary
		var waypoints = GameObject.FindGameObjectsWithTag(tag);
		// Sorting by name gives every waypoint with this tag the same path order. Add throws if
		// two waypoints share a name.
		var map = new SortedDictionary<string, GameObject>();

		m_PathLength = waypoints.Length;
		int i;

		for (i = 0; i < m_PathLength; i++)
		{
			map.Add(waypoints[i].name, waypoints[i]);
		}
		
		// Initialize the path array
		m_Path = new GameObject[m_PathLength];

		// Convert Dictionary into array using alphanumeric sort
		int j = 0;

		foreach (KeyValuePair<string, GameObject> kvp in map)
		{
			m_Path[j] = kvp.Value;
			if (kvp.Key == gameObject.name)
			{
				m_PathIndex = j; // Marks this waypoint's position on the path
			}
			j++;
		}
		
		// Assign rotations
		for (i = 0; i < m_PathLength; i++)
		{
			// The modulo wraps the last waypoint back to the first. With 4 waypoints, index 3
			// looks at index 0.
			int nextIndex = (i + 1) % m_PathLength;
			m_Path[i].transform.LookAt(m_Path[nextIndex].transform, Vector3.up);
		}
		
		// Verify wether this waypoint is an end of an unringed path
		if (!IsRinged && m_PathIndex == m_PathLength - 1)
		{
			m_IsAnEnd = true;
		}

		// Is trigger?
		collider.isTrigger = true;
	}

	void OnTriggerEnter (Collider _other)
	{
		// Check for collision with layer "TargetLayer"
		if(_other != null && _other.gameObject.layer == LayerMask.NameToLayer(TargetLayer))
		{
			GenericBehaviourScript generic = _other.GetComponentInChildren<GenericBehaviourScript>();
			if(generic != null)
			{
				// Send the path information to genericbehaviourscript
				generic.SetPathFollowing( m_Path, PathReverse, m_PathIndex, m_PathLength );
			}
		}
	}

	/// <summary>
	/// On an end waypoint, the fish is sent to wander only after it leaves, so the path data it got
	/// on entry is overridden.
	/// </summary>
	void OnTriggerExit (Collider _other)
	{
		// When the end of an unringed path is reached, wander around
		if(m_IsAnEnd)
		{
			GenericBehaviourScript generic = _other.GetComponentInChildren<GenericBehaviourScript>();
			if(generic != null)
			{
				generic.Wander();
			}
		}
	}
}
