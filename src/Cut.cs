/*
 * On a collision, reads the first contact point. If the struck collider has a rigidbody, it spawns
 * the blood prefab loaded from Resources by name and parents it to the struck object at the
 * contact point. In either case it sends OnHit to a HealthController found on the struck object or
 * its children.
 */
using UnityEngine;

public class Cut : MonoBehaviour {
    
    public string BloodPrefabName = "BloodTrailPrefab";

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision != null)
        {
            ContactPoint contact = collision.contacts[0];

            if (contact.otherCollider != null && contact.otherCollider.gameObject != null)
            {
                if (contact.otherCollider.rigidbody != null)
                {
                    GameObject blood = Instantiate(Resources.Load(BloodPrefabName)) as GameObject;
                    blood.transform.parent = contact.otherCollider.gameObject.transform;
                    // Only the target's x scale is used: blood at local scale 1 on a target with x
                    // scale 2 ends at 2.
                    blood.transform.localScale = blood.transform.localScale * contact.otherCollider.gameObject.transform.localScale.x;

                    blood.transform.position = contact.point;
                }

                HealthController hp = contact.otherCollider.gameObject.GetComponentInChildren<HealthController>();
                if (hp != null)
                {
                    hp.SendMessage("OnHit");
                }
            }
        }
    }
}
