/*
 * Adds one harpoon while the player stays in the trigger, at most once per HarpoonRate seconds and
 * never beyond MaxHarpoon. The timer keeps falling while the player is outside, so the first
 * refill on entry is immediate. MenuState overwrites both limits from its difficulty tables.
 */
using UnityEngine;

public class RechargingZone : MonoBehaviour {
	
	private float Timer;
	public Player ThePlayerScript;
	public float HarpoonRate = 1;
	public int MaxHarpoon = 2;
	
	void Start () {
	}
	
	
	void Update () {
		Timer -= Time.deltaTime;
	}
	
	
	void OnTriggerStay(Collider other) {
		
		if(other != null)
		{
			if(other.gameObject == ThePlayerScript.gameObject && Timer < 0 
				&& ThePlayerScript.NbHarpoon < MaxHarpoon)
			{
				Timer = HarpoonRate;
				ThePlayerScript.NbHarpoon += 1;
			}
		}
	}
}
