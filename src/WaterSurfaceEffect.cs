using UnityEngine;

/// <summary>
/// While something rests on the water, spawns a ripple at each contact every DeltaTime seconds.
/// </summary>
public class WaterSurfaceEffect : MonoBehaviour {

	public string PrefabName = "WaterSurfacePrefab";

	public float DeltaTime = .5f;

	/// <summary>
	/// The first ripple can spawn half a second after start.
	/// </summary>
	private float TheTime = .5f;

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
		TheTime -= Time.deltaTime;
	}

	private void OnCollisionStay(Collision collision) {
		if(TheTime<0) {
			foreach(ContactPoint contact in collision.contacts) {
				// instanciate a particle effect
				GameObject ripple = Instantiate(Resources.Load(PrefabName)) as GameObject;

				// adjust position
				ripple.transform.position = contact.otherCollider.gameObject.transform.position;

				// lower at surface position
				ripple.transform.position = new Vector3(ripple.transform.position.x,transform.position.y+0.1f,ripple.transform.position.z);

				// turn to face normal
				ripple.transform.LookAt(ripple.transform.position+Vector3.up);
			}

			// reset time
			TheTime = DeltaTime;
		}
	}
}
