using UnityEngine;

/// <summary>
/// Health regenerates while above zero and drops by hitDamage per hit. Going to zero or below kills a
/// non-player object or sets game over for the player.
/// </summary>
public class HealthController : MonoBehaviour
{
    public float health;
    public bool IsDead;

    public float maxHealth = 100;
    public float hitDamage = 50.0f;
    public float healingSpeed = 5.0f;

    public float DeathTime = 15.0f;
    public bool CorpseDisparition = true;

    private Vector3 AngularVel = Vector3.zero;

    /// <summary>
    /// The normalized health. Limited between 0 and 1.
    /// </summary>
    /// <value>The value.</value>
    public float normalizedHealth
    {
        get
        {
            // Health is clamped to 0..maxHealth after healing and hits. With maxHealth 100 and
            // health 50 this gives 0.5.
            return health / maxHealth;
        }
    }

    // Initialization
    void OnEnable()
    {
        health = maxHealth;
    }

    // Update is called once per frame
    void Update()
    {
        // Healing stops while the game is paused.
        if (Time.deltaTime == 0.0F || Time.timeScale == 0.0F)
        {
            return;
        }

        // Healing
        if (health > 0.0)
        {
            // At 5 per second, healing takes 50 health back to 100 in 10 seconds.
            health += Time.deltaTime * healingSpeed;
            health = Mathf.Clamp(health, 0.0f, maxHealth);
        }
    }

    /// <summary>
    /// A dead body is pushed down at a fixed 4 units per second and keeps its stored tumble until
    /// DeathTime runs out.
    /// </summary>
    void FixedUpdate()
    {
        if(IsDead && rigidbody != null)
        {
            // Time of Death expired : Destroy or Freeze ?
            if(DeathTime < 0)
            {
                if(CorpseDisparition)
                {
                    // Destroy body
                    Destroy(gameObject);
                }
                else if (rigidbody.velocity.magnitude < 4.0f)
                {
                    // Freeze body
                    Destroy(rigidbody);
                }
            }

            // Add force down
            rigidbody.velocity = Vector3.down * 4.0f;

            // Add a little inclination
            rigidbody.angularVelocity = AngularVel;

            // Decrease timer
            DeathTime -= Time.deltaTime;
        }
    }

    void OnHit()
    {
        if (health > 0.0)
        {
            health -= hitDamage;
            // A hit that takes health to zero or below kills. For example, 30 health minus
            // 50 damage gives -20.
            if (health <= 0.0)
            {
                // Check if player dived
                if (gameObject.tag != "Player")
                {
                    // Turn of scripts
                    MonoBehaviour[] scripts = GetComponentsInChildren<MonoBehaviour>();

                    foreach (MonoBehaviour behave in scripts)
                    {
                        // This script stays enabled so the sinking in FixedUpdate keeps running.
                        if(behave != this)
                        {
                            behave.enabled = false;
                        }
                    }

                    // Death mark
                    IsDead = true;

                    // Reset rigidbody
                    rigidbody.drag = 0.0f;
                    rigidbody.angularDrag = 0.5f;
                    rigidbody.freezeRotation = false;

                    // Turn off animations
                    Animation anim = gameObject.GetComponentInChildren<Animation>();
                    if (anim != null)
                    {
                        anim.Stop();
                    }

                    // Add angular velocity in function of velocity
                    Vector3 normVel = rigidbody.velocity.normalized;
                    // The tumble axis comes from the travel direction. Moving along +z (normalized
                    // (0,0,1)) spins about x at 1.
                    AngularVel.x = normVel.z;
                    AngularVel.y = 0.0f;
                    AngularVel.z = normVel.x;

                    // Notify Currency
                    StatsManager stats = FindObjectOfType(typeof(StatsManager)) as StatsManager;

                    if(stats != null)
                    {
                        // The points awarded equal maxHealth, so tougher targets are worth more.
                        stats.SendMessage("AddPoint", (int)maxHealth);
                    }
                }
                else
                {
                    // Game over
                    GameObject.Find("GameLogic").GetComponentInChildren<InGameState>().Lose = true;
                }                
            }

            // If damage overkill, restore health to minimum value
            health = Mathf.Clamp(health, 0.0f, maxHealth);
        }
    }
}
