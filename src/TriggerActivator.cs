/*
 * Keeps the listed scripts and objects off from Start until Activator enters the trigger, then
 * switches them all on. With DesactivationToo, they switch off again when it leaves. Unlike
 * MenuState's toggles, these always set fixed states.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerActivator : MonoBehaviour {
	
	
	public GameObject Activator;
	public bool DesactivationToo;
	public List<MonoBehaviour> ActivatedScripts;
	public List<GameObject> ActivatedObjects;
	
	void Start () {
		
		foreach(MonoBehaviour c in ActivatedScripts)
		{
			if(c != null)
				c.enabled = false;
		}
		
		foreach(GameObject g in ActivatedObjects)
		{
			if(g != null)
				g.active = false;
		}
	}
	
	void Update () {
	}
	
	
	void OnTriggerEnter(Collider other) {
		
		if(other != null)
		{
			// Matches only the collider's own object, so a collider on a child of Activator does
			// not trigger.
			if(other.gameObject == Activator)
			{
				foreach(MonoBehaviour c in ActivatedScripts)
				{
					if(c != null)
						c.enabled = true;
				}
				
				foreach(GameObject g in ActivatedObjects)
				{
					if(g != null)
						g.active = true;
				}
			}
		}
	}
	
	
	void OnTriggerExit(Collider other) {
		// Without DesactivationToo, everything stays on after the Activator leaves.
		if(DesactivationToo)
		{
			if(other != null)
			{
				if(other.gameObject == Activator)
				{
					foreach(MonoBehaviour c in ActivatedScripts)
					{
						if(c != null)
							c.enabled = false;
					}
					
					foreach(GameObject g in ActivatedObjects)
					{
						if(g != null)
							g.active = false;
					}
				}
			}
		}
	}
}
