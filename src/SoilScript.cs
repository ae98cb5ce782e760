using UnityEngine;

public class SoilScript : MonoBehaviour {

	public string PrefabName = "SoilSmokePrefab";

	/// <summary>
	/// Spawns one smoke prefab per contact point, scaled by the x scale of the other collider's
	/// object.
	/// </summary>
	private void OnCollisionEnter(Collision collision) {
		foreach(ContactPoint contact in collision.contacts) {
			// instanciate a particle effect
			GameObject smoke = Instantiate(Resources.Load(PrefabName)) as GameObject;

			// adjust position
			smoke.transform.position = contact.point;

			// size considering scale factor
			smoke.transform.localScale = smoke.transform.localScale *
				contact.otherCollider.gameObject.transform.localScale.x;

			// turn to face normal
			smoke.transform.LookAt(contact.point+contact.normal);
		}
	}
}
