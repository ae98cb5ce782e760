using UnityEngine;

/// <summary>
/// Reads input each frame and pushes it into the player motor, player, boat and every
/// ButtonActivator.
/// </summary>
public class InputManaging : MonoBehaviour {
	
	
	
	private PlayerMotor PlayerControl;
	private Player PlayerActions;
	
	private BoatScript BoatControl;
	
	private bool Action;
	
	
	void Start () {
		
	}
	
	void Update () {
		
		// One press is shared by the boat and all activators in the same frame.
		Action = Input.GetButtonDown("Action");
		
		// References are looked up lazily because the player or boat may not exist yet or may be
		// replaced.
		GameObject ThePlayer = GameObject.FindGameObjectWithTag("Player");
		if(ThePlayer != null)
		{
			if(PlayerControl == null)
				PlayerControl = ThePlayer.GetComponentInChildren<PlayerMotor>();
			if(PlayerActions == null)
				PlayerActions = ThePlayer.GetComponentInChildren<Player>();
			
		}
		if(BoatControl == null)
			BoatControl = FindObjectOfType(typeof(BoatScript)) as BoatScript;
		
		// Précupèration des valeurs du joystick
		DirectionManaging();
		SprintManaging();
		AttackManaging();
		ButtonActivatorManaging();
		BoatManaging();
	}
	
	void DirectionManaging() {
		if(PlayerControl != null)
		{
			
			Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			if (direction != Vector3.zero) {
				// Get the length of the directon vector and then normalize it
				// Dividing by the length is cheaper than normalizing when we already have the length anyway
				float directionLength = direction.magnitude;
				// Zero vector is excluded above, so this division never divides by zero.
				direction = direction / directionLength;
				
				// Make sure the length is no bigger than 1
				directionLength = Mathf.Min(1, directionLength);
				
				// Make the input vector more sensitive towards the extremes and less sensitive in the middle
				// This makes it easier to control slow speeds when using analog sticks
				directionLength = directionLength * directionLength;
				
				// Multiply the normalized direction vector by the modified length
				direction = direction * directionLength;
			}
			// Always written, so releasing the stick sets zero movement.
			PlayerControl.inputMoveDirection = direction;
		}
	}
	
	void SprintManaging() {
		if(PlayerControl != null)
			PlayerControl.inputSprint = Input.GetButton("Sprint");
	}
	
	void AttackManaging() {
		
		// Guarded on PlayerControl, not PlayerActions; both are set together only when the player
		// has both components.
		if(PlayerControl != null)
			PlayerActions.inputHarpoon = Input.GetButton("Harpoon");
	}
	
	void BoatManaging()
	{
		if(BoatControl != null)
		{
			BoatControl.AccelerationInput = Input.GetAxis("Vertical");
			BoatControl.DirectionInput = Input.GetAxis("Horizontal");
			BoatControl.ActionInput = Action;
		}
	}
	
	void ButtonActivatorManaging()
	{
		// Searched every frame so activators enabled later also receive the action flag.
		Object[] ButtonActivatorList = FindObjectsOfType(typeof(ButtonActivator));
		if (ButtonActivatorList.Length != 0)
		{
			foreach(ButtonActivator button in ButtonActivatorList)
			{
				if(button != null)
					button.Action = Action;
			}
		}
	}
}
