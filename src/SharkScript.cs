/*
 * Shark behaviour on GenericBehaviourScript. Update copies HealthController health into Life,
 * switches to flocking below 50 and scales the "nage" animation with speed. FixedUpdate skips base
 * movement while static, chases a nearby player once hurt, and flees or gives up on that chase. A
 * child mouth trigger calls Eat, which destroys lower food-chain prey and leaves a blood cloud, or
 * sends OnHit to a health holder.
 */
using UnityEngine;

public class SharkScript : GenericBehaviourScript {
	public enum SHARKSTATE { SOMETHING, NONE };
	public float Life = 100;
	public SHARKSTATE OTHERSTATE = SHARKSTATE.NONE;
	public string PrefabName = "BloodCloudPrefab";
	protected override void Start() {
		base.Start();
	}
	
	protected void Update() {
		Life = gameObject.GetComponentInChildren<HealthController>().health;
		if (Life < 50) {
			SocialBehaviour = SOCIALBEHAVIOUR.FLOCKING;
		}
		Animation BiteAnim = gameObject.GetComponentInChildren<Animation>();
		if (BiteAnim != null)
		{
			float Speed = rigidbody.velocity.magnitude / MainVelocity;
			BiteAnim["nage"].speed = Speed;
		}
	}
	protected override void FixedUpdate() {
		if (State != STATE.STATIC) {
			base.FixedUpdate();
		}
		if (Life < 100f) {
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
			{
				Vector3 fromPlayer = transform.position - player.transform.position;
				// Compared squared: the range is AwareZone times the square root of 2.5; with
				// AwareZone 20, about 31.6 units.
				if (fromPlayer.sqrMagnitude < 2.5f*AwareZone * AwareZone) {
					Target.Clear();
					Target.Add(player);
					State = STATE.GOTO;
				}
			}
		}
		// Reads Target[0], so the GOTO state expects at least one target.
		if (State == STATE.GOTO && Target[0].name == "Player") {
			AmbiantManager manager = FindObjectOfType (typeof(AmbiantManager)) as AmbiantManager;
			manager.bFear = true;
			if (Life < 25f) {
				State = STATE.FLEEFROM;
			}
			// Drops the chase beyond 200 units, compared squared to avoid a square root.
			if ((transform.position - Target[0].transform.position).sqrMagnitude > 200*200) {
				State = STATE.WANDER;
			}
		}
	}
	public override void InteractWith(GameObject _other) {
		GenericBehaviourScript otherScript = _other.GetComponentInChildren<GenericBehaviourScript>();
		if (otherScript != null) {
			if (otherScript.FoodChainLevel > FoodChainLevel) {
				FleeFrom(_other);
			}
			else if (otherScript.FoodChainLevel < FoodChainLevel && Random.value > 1 -Life / 100) {
				GoTo(_other);
			}
			else {
				switch (SocialBehaviour) {
				case SOCIALBEHAVIOUR.FEAR:
					FleeFrom(_other);
					break;
				case SOCIALBEHAVIOUR.FLOCKING:
					SetFlockingWith(_other);
					break;
				case SOCIALBEHAVIOUR.FOLLOWING:
					SetLeaderFollow(_other);
					break;
				case SOCIALBEHAVIOUR.IGNORE:
					break;
				case SOCIALBEHAVIOUR.LEADING:
					otherScript.SetLeaderFollow(gameObject);
					break;
				case SOCIALBEHAVIOUR.SWARMING:
					SetSwarmingWith(_other);
					break;
				}
			}
		}
		else if (_other.name == "Player") {
			GoTo(_other);
		}
	}

	public void Eat(GameObject _Target) {
		Animation BiteAnim = gameObject.GetComponentInChildren<Animation>();
		GenericBehaviourScript targetScript = _Target.GetComponentInChildren<GenericBehaviourScript>();
		if( targetScript != null) {
			if (targetScript.FoodChainLevel < FoodChainLevel) {
				Life += _Target.rigidbody.mass*_Target.transform.localScale.x;
				// The cloud is loaded from Resources by PrefabName and takes the prey's position
				// and scale before the prey is destroyed.
				GameObject cloud = Instantiate(Resources.Load(PrefabName)) as GameObject;
				cloud.transform.position = _Target.transform.position;
				cloud.transform.localScale = _Target.transform.localScale;
				Destroy(_Target);
				if (BiteAnim != null) {
					BiteAnim.Play("bite");
					BiteAnim.Blend("nage");
				}
			}
		}
		else {
			// Creatures without a GenericBehaviourScript are hurt through an OnHit message instead
			// of being eaten.
			HealthController targetHealth = _Target.GetComponentInChildren<HealthController>();
			if( targetHealth != null) {
				targetHealth.SendMessage("OnHit");
				if (BiteAnim != null) {
					BiteAnim.Play("bite");
					BiteAnim.Blend("nage");
				}
			}
		}
	}
}
