using UnityEngine;

/// <summary>
/// Drives the boat from externally set inputs (AccelerationInput, DirectionInput, ActionInput),
/// bobs it between MinHeight and MaxHeight, and drives foam, spray, engine particles and motor
/// pitch from its speed.
/// </summary>
public class BoatScript : MonoBehaviour {
	
	public GUISkin skin;

	public ParticleEmitter[] RebondEmitters;

	public ParticleEmitter[] EcumeEmitter;

	public ParticleEmitter[] MotorEmitter;

	public AudioSource MotorSound;

	public float AccelerationInput = 0;

	public float DirectionInput = 0;

	public bool ActionInput = false;

	public string Hint = "Press F or Enter to dip";

	public float WaterHeight = 210;

	public float MinHeight = 205;

	public float MaxHeight = 215;

	public Vector2 Xlimits = Vector2.zero;

	public Vector2 Zlimits = Vector2.zero;

	public Vector3 PlayerLocalKeepPosition = Vector3.zero;

	public float DirectionSensibility = 1;

	public float MaxSpeed = 25;

	public float Power = 1000;

	public float ShakingPeriod = 5;

	public float SpeedShakingPeriod = .25f;


	/// <summary>
	/// Copied from the first motor emitter in Start, then scaled by MotorFlushFactor, so that
	/// emitter's inspector velocity is the full-speed value.
	/// </summary>
	private float MaxMotorEmittorSpeed = 1;

	/// <summary>
	/// Always +1 or -1. It moves ShakeTime up or down so the timer bounces between 0 and
	/// ShakePeriod.
	/// </summary>
	private float ShakeSens = -1;

	private float ShakePeriod = 3;

	private float MotorFlushFactor = 0;

	private float Drag = 0;

	private float ShakeTime = 0;

	private bool Nodraw = false;


	private void Start () {
		// get the maximum velocity of a flush motor emitter component
		if(MotorEmitter!=null && MotorEmitter.Length>0)
			MaxMotorEmittorSpeed = MotorEmitter[0].localVelocity.y;

		// get an audio component is none has been setted in the inspector window
		if(MotorSound==null)
			MotorSound = gameObject.GetComponentInChildren<AudioSource>();

		// get the rigibody drag component
		Drag = rigidbody.drag;
	}

	private void FixedUpdate () {
		// get the MotorFlushFactor for the flush effect
		MotorFlushFactor = new Vector3(rigidbody.velocity.x,0,rigidbody.velocity.z).magnitude/MaxSpeed;

		// animate physics
		if(AccelerationInput > 0) {
			// add forces
			rigidbody.AddForce(transform.forward*AccelerationInput*Power);

			// clear drag when accelerating
			rigidbody.drag = 0;
		} else {
			// reset drag to default
			rigidbody.drag = Drag;
		}

		// adjust position in Y element
		transform.position = new Vector3(transform.position.x,
		                                 MinHeight + (MaxHeight-MinHeight)*
		                                 (ShakeTime/ShakePeriod),
	                                 	transform.position.z);

		// is boat out position limits ?
		if(	transform.position.x < Xlimits.x
		  ||transform.position.x > Xlimits.y
		  ||transform.position.z < Zlimits.x
		  ||transform.position.z > Zlimits.y) {
			// look at center when out position limits
			Vector3 toCentre = -transform.position;
			toCentre.y = 0;
			DirectionInput = Vector3.Angle(transform.forward, toCentre) * Mathf.Sign(Vector3.Cross(transform.forward, toCentre).y);
			// The angle on the water, signed by the side the centre lies on, gives a -1..1 turn
			// input towards the centre until the boat is back inside the limits.
			DirectionInput /= 180;

			// hide Gui hint when boat is not in game board
			Nodraw = true;
		} else {
			// don't hide Gui
			Nodraw = false;
		}

		// animate direction
		if(DirectionInput!=0) {
			// rotate boat
			transform.RotateAround(Vector3.up,
			                       DirectionInput*DirectionSensibility);
		}

		// adjust velocity power
		if(rigidbody.velocity.magnitude > MaxSpeed) {
			// flush
			rigidbody.velocity = rigidbody.velocity.normalized*MaxSpeed;
		}

		// look a position in direction ( y axis kept constant )
		transform.LookAt(transform.position + new Vector3(transform.forward.x,0,transform.forward.z));
	}

	private void Update() {
		// adjust shaking period
		ShakePeriod = ShakingPeriod + (1-(1-MotorFlushFactor)*(1-MotorFlushFactor))*SpeedShakingPeriod;

		// animate timer
		ShakeTime += ShakeSens * Time.deltaTime;

		// change condition on shake timer
		if (ShakeTime > ShakePeriod)
			ShakeSens = -1;

		// change condition on shake timer
		if (ShakeTime < 0)
			ShakeSens = 1;

		// action ?
		if (ActionInput && !Nodraw) {
			// get a component associated to an activator and send a message
			ButtonActivator but = gameObject.GetComponentInChildren<ButtonActivator>();

			// Only a ButtonActivator among this boat's children receives the switch.
			if(but != null) {
				but.SendMessage("OnSwitch");
			}

			// get InGameState
			InGameState lvl = FindObjectOfType(typeof(InGameState)) as InGameState;

			// send message to InGameState for any action on boat
			if(lvl!=null) {
				// find Player
				GameObject player = GameObject.FindGameObjectWithTag("Player");

				// break Transform links
				if(player != null) {
					// Move localy the player to center then break link
					player.transform.localPosition = Vector3.zero;
					// Zeroing the local position before unparenting leaves the player at the
					// boat's origin in world space.
					player.transform.parent = null;
					player.rigidbody.isKinematic = false;
				}

				// send message
				lvl.SendMessage("OnRespawn");
			}

			// reset action
			ActionInput = false;
		}
	}

	private void LateUpdate () {
		// foam emittor enabling
		if(transform.position.y < WaterHeight
		   && MotorFlushFactor > .05f) {
			// Foam shows only while the boat sits below WaterHeight and moves faster than 5% of
			// MaxSpeed.
			foreach(ParticleEmitter emit in EcumeEmitter) {
				emit.emit = true;
			}
		} else {
			foreach(ParticleEmitter emit in EcumeEmitter) {
				emit.emit = false;
			}
		}

		// emittor rebond enabling
		if(transform.position.y < MinHeight
		   && MotorFlushFactor > .05f) {
			// Spray shows only below MinHeight, the bottom of the bob.
			foreach(ParticleEmitter emit in RebondEmitters) {
				emit.emit = true;
			}
		} else {
			foreach(ParticleEmitter emit in RebondEmitters) {
				emit.emit = false;
			}
		}

		// adjust pitch
		if(MotorSound!=null) {
			// Pitch 0 at rest, up to about 1 at MaxSpeed.
			MotorSound.pitch = MotorFlushFactor;
		}

		// motor emitters animation
		if(MotorFlushFactor > .05f) {
			// for each emit, enable it and adjust properties
			foreach(ParticleEmitter emit in MotorEmitter) {
				// emit
				emit.emit = true;

				// set speed
				emit.localVelocity = new Vector3(0,MaxMotorEmittorSpeed*MotorFlushFactor,0);
			}
		} else {
			foreach(ParticleEmitter emit in MotorEmitter) {
				// no emit
				emit.emit = false;
			}
		}
	}

	private void OnEnable() {
		// play and enabled audio
		if(MotorSound!=null) {
			MotorSound.Play();
			MotorSound.mute = false;
		}

		// deactivate fog when boat is active
		RenderSettings.fog = false;

		// desactivate kinematic
		rigidbody.isKinematic = false;

		// find player object
		GameObject player = GameObject.FindGameObjectWithTag("Player");

		// make player a child of this object
		if(player != null) {
			// Parent first, so PlayerLocalKeepPosition is read relative to the boat.
			player.transform.parent = transform;
			player.transform.localPosition = PlayerLocalKeepPosition;
			// Kinematic, so the player's own physics doesn't fight the boat carrying it.
			player.rigidbody.isKinematic = true;
		}
	}

	/// <summary>
	/// Undoes OnEnable: the boat freezes, fog returns and the player is released at the boat's
	/// origin.
	/// </summary>
	private void OnDisable() {
		// activate kinematic
		rigidbody.isKinematic = true;

		// keep collisions detected
		rigidbody.detectCollisions = true;

		// reset collision detection to be sure boat route is collision relevant
		rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;

		// mute and stop audio
		if(MotorSound!=null) {
			MotorSound.Stop();
			MotorSound.mute = true;
		}

		// activate fog when boat is not used
		RenderSettings.fog = true;

		// disable all emitter when boat is not active
		foreach(ParticleEmitter emit in MotorEmitter) {
			if(emit!=null)
				emit.emit = false;
		}
		foreach(ParticleEmitter emit in RebondEmitters) {
			if(emit!=null)
				emit.emit = false;
		}
		foreach(ParticleEmitter emit in EcumeEmitter) {
			if(emit!=null)
				emit.emit = false;
		}

		// find the tagged as Player
		GameObject player = GameObject.FindGameObjectWithTag("Player");

		// break the link and move the player at center
		if(player != null) {
			player.transform.localPosition = Vector3.zero;
			player.transform.parent = null;
		}
	}

	private void OnGUI() {
		// draw a Gui Message when boat is in game board and ingameState is enabled
		if(!Nodraw) {
			// get InGameState
			InGameState game = FindObjectOfType(typeof(InGameState)) as InGameState;

			// test if we are in game state to draw infos
			if(game!=null && game.enabled) {
				// set skin
				GUI.skin = skin;

				// center it onto game hud
				Rect rect = new Rect(0,0,Hint.Length*15,Screen.height/16);

				// center it width wise
				rect.x = (Screen.width-rect.width)/2;

				// lower part of the screen
				rect.y = (Screen.height-rect.height)*5/8;
				GUI.Label(rect,Hint);
			}
		}
	}
}
