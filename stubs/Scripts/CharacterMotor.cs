// Stand-in for Unity's standard asset CharacterMotor (not the real script): each frame it moves its object's
// CharacterController along inputMoveDirection at a walking speed, with gravity, and jumps on inputJump when grounded.
using UnityEngine;

public class CharacterMotor : MonoBehaviour {
	public Vector3 inputMoveDirection = Vector3.zero;
	public bool inputJump = false;
	public float maxSpeed = 6f;
	public float jumpSpeed = 8f;

	private CharacterController controller;
	private float fallSpeed;

	void Awake() {
		controller = GetComponent<CharacterController>();
	}

	void Update() {
		if (controller.isGrounded)
			fallSpeed = inputJump ? jumpSpeed : 0;
		fallSpeed += Physics.gravity.y * Time.deltaTime;
		Vector3 move = new Vector3(inputMoveDirection.x, 0, inputMoveDirection.z) * maxSpeed;
		move.y = fallSpeed;
		CollisionFlags flags = controller.Move(move * Time.deltaTime);
		if ((flags & CollisionFlags.Above) != 0 && fallSpeed > 0)
			fallSpeed = 0;
	}
}
