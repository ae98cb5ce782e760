/*
 * Spawns up to MaxCountToSpawn random prefabs at its own position, one at a time, and only while
 * SpawningSwitch on PlayerNeighboorhood is on. After each spawn, it waits until the last one has
 * moved away or been destroyed. Each spawn is registered with PlayerNeighboorhood, and OnEnable
 * refills the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnScript : MonoBehaviour {
	
	public List<Object> Prefabs;
	
	private bool SpawnReady = true;
	
	public float SpawnMinDist = 16;
	public int MaxCountToSpawn = 20;
	public int SpawnCount;
	
	public PlayerNeighboorhood PlayerNeighboorhoodScript;
	private Transform LastBot;
	
	
	void Start () {
	}
	
	void Update () {
	
		if(SpawnCount > 0 && SpawnReady && PlayerNeighboorhoodScript.SpawningSwitch)
		{
			GameObject Bot =Instantiate(Prefabs[Random.Range(0, Prefabs.Count)] ) as GameObject;
			Bot.transform.position = transform.position;
			LastBot = Bot.transform;
			SpawnReady = false;
			SpawnCount --;
			if(PlayerNeighboorhoodScript != null)
			{
				PlayerNeighboorhoodScript.SendMessage("RegisterFish", Bot);
			}
		}
		if(!SpawnReady)
		{
			if(LastBot != null)
			{
				// The check compares against squared distance, so the default of 16 releases the
				// next spawn once the last one is 4 units away.
				if((LastBot.position - transform.position).sqrMagnitude > 
					(SpawnMinDist))
				{
					SpawnReady = true;
				}
			}
			else
			{
				SpawnReady = true;
			}
		}
	}
	
	void OnEnable()
	{
		SpawnCount = MaxCountToSpawn;
	}
}
