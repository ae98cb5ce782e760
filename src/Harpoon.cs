/*
 * A projectile: Launch detaches it and gives it a local-space impulse, and its first collision
 * with a contact collider embeds it there. On that hit it removes its own rigidbody and collider
 * and parents itself to the struck object at the contact point. It then spawns blood for rigidbody
 * targets, or unparented smoke otherwise, and sends OnHit to any HealthController found. Finally
 * it destroys this script, so later contacts are not handled.
 */
using UnityEngine;

public class Harpoon : MonoBehaviour {

    public string PrefabName = "HarpoonPrefab";
    public string SmokePrefabName = "SoilSmokePrefab";
    public string BloodPrefabName = "BloodTrailPrefab";
    /// <summary>
    /// Applied in Launch as a relative impulse, so it acts along the harpoon's own axes and the
    /// speed gained is this vector divided by the rigidbody mass: 15 units per second forward at
    /// mass 1.
    /// </summary>
    public Vector3 StartVelocity = Vector3.forward * 15.0f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision != null)
        {
            ContactPoint contact = collision.contacts[0];

            if (contact.otherCollider != null && contact.otherCollider.gameObject != null)
            {
                // Destroy rigidbody of harpoon
                Destroy(rigidbody);
                
                // Destroy physic collider
                Destroy(collider);

                // Stick harpoon into target
                transform.parent = contact.otherCollider.gameObject.transform;
                transform.position = contact.point;
                // Faces the point one unit against the contact normal, so the harpoon's forward
                // axis lies along the reversed normal.
                transform.LookAt(contact.point - contact.normal);

                // Make a cool effect
                if (contact.otherCollider.rigidbody != null)
                {
                    GameObject blood = Instantiate(Resources.Load(BloodPrefabName)) as GameObject;
                    blood.transform.parent = contact.otherCollider.gameObject.transform;
                    blood.transform.localScale = blood.transform.localScale * contact.otherCollider.gameObject.transform.localScale.x;
                    
                    blood.transform.position = contact.point;
                }
                else
                {
                    GameObject smoke = Instantiate(Resources.Load(SmokePrefabName)) as GameObject;
                    smoke.transform.position = contact.point;
                    smoke.transform.localScale = smoke.transform.localScale * contact.otherCollider.gameObject.transform.localScale.x;
                    smoke.transform.LookAt(contact.point - contact.normal);
                }

                // Throw a hit event to the hit object
                HealthController hp = contact.otherCollider.gameObject.GetComponentInChildren<HealthController>();
                if (hp != null)
                {
                    hp.SendMessage("OnHit");
                }

                // Remove shooting script
                Destroy(this);
            }
        }
    }

    public void Launch()
    {
        // Remove from parent
        transform.parent = null;

        // Fly
        rigidbody.AddRelativeForce(StartVelocity, ForceMode.Impulse);
    }
}
