using System;
using RenmeNo;
using RenmeNo.GameStateMachine;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

public class TouchController : MonoBehaviour
{
	private float speed = 9f;
	private Transform thisTransform;
	public Transform cameraPivot;
	private CharacterController character;
	private Vector3 cameraVelocity;
	private Vector3 velocity;
	private float normalizedSpeed;
	private Animator animator;
	private float movementOriginX, movementOriginY;
	private int rightFingerID = -1, leftFingerID = -1;
	private Vector2 leftFingerCenter;
	private Vector2 mDiff;
	private bool canJump = true;
	private Vector2 leftFingerInput, rightFingerInput;
	private int moveStickDiff = 100;
	private float rotationX, rotationY;
	private float originalRotation;
	private int minimumY = -55;
	private int maximumY = 55;
	private float jumpSpeed = 20;

	private Vector3 moveDirection = Vector3.zero;
	private bool jump = false;
	private bool doubleJump = false;
	public bool doubleJumpingEnabled = true;
	private bool jumpingEnabled = true;
	private Vector3 velocityJ; 

	[HideInInspector] public bool isRemotePlayer = false;
	public GameObject grenade;
	private float grenadeSpeed = 22f;
	private float shootRate = 1f;
	private float elapsedTime;

	private GameObject fPGallina;

	private float moveOutlineX, moveOutlineY;
	private float movePadX, movePadY;

	public GUITexture moveOutline;
	public GUITexture movePad;
	public GUITexture jumpButton;
	public GUITexture fireButton;

	private PlayerCharacter playerCharacter;
	private GameData gameDataRef;

	[HideInInspector]
	public AudioSource[] jumpAS;

	[HideInInspector]
	public AudioSource reloadWeaponAS;

	[HideInInspector]
	public AudioSource launchGrenadeAS;

	Rect touchBtnRectInset = new Rect(-10, -10, 20, 20);

	void Awake()
	{
		gameDataRef = GameData.getInstance();

		fPGallina = getChildGameObject(gameObject, "GallinaPlayer");

		animator = fPGallina.GetComponent<Animator>();

		

		character = GetComponent<CharacterController>();

		jumpAS = new AudioSource[3];
		jumpAS [0] = AddAudio(gameDataRef.jump[0], false, false, 0.8f);
		jumpAS [1] = AddAudio(gameDataRef.jump[1], false, false, 0.8f);
		jumpAS [2] = AddAudio(gameDataRef.jump[2], false, false, 0.8f);
		reloadWeaponAS = AddAudio(gameDataRef.reloadWeapon, false, false, 0.7f);
		launchGrenadeAS = AddAudio(gameDataRef.launchGrenade, false, false, 1.0f);
	}

	private Vector3 interfaceBtnScale = new Vector3(.1f, .1f, .1f);
	private float controlSensitivity = 55;
	void disposeTouchButtons() {

		movePad = findGUITexture ("pad");
		moveOutline = findGUITexture ("outline");
		jumpButton = findGUITexture ("JumpBtn");
		fireButton = findGUITexture ("FireBtn");

		if(movePad != null){
			movePad.transform.position = new Vector2 (-1, -1);
			movePad.transform.localScale = interfaceBtnScale;
			movePad.pixelInset = touchBtnRectInset;
		}

		if(moveOutline != null){
			moveOutline.transform.position = new Vector2 (-1, -1);
			moveOutline.transform.localScale = interfaceBtnScale;
			moveOutline.pixelInset = touchBtnRectInset;
		}

		if(fireButton != null){
			fireButton.transform.position = new Vector2 (.8f, .2f);
			fireButton.transform.localScale = interfaceBtnScale;
			fireButton.pixelInset = touchBtnRectInset;
		}

		if(jumpButton != null){
			jumpButton.transform.position = new Vector2 (.9f, .3f);
			jumpButton.transform.localScale = interfaceBtnScale;
			jumpButton.pixelInset = touchBtnRectInset;
		}

		// Maps touchSensitivity onto 25 + s * 40, e.g. 0 gives 25 and 1 gives 65.
		controlSensitivity = 25 + (gameDataRef.touchSensitivity * 40);

	}

	/// <summary>
	/// Scans every GUITexture in the scene by name and returns the first match, or null if none is
	/// found.
	/// </summary>
	public GUITexture findGUITexture(String name){

		GUITexture[] guiTextures = FindObjectsOfType(typeof(GUITexture)) as GUITexture[];
		

		foreach(GUITexture guiTexture in guiTextures){
			if(guiTexture.name == name){
				Debug.Log("Found GUITexture : " + guiTexture.name);
				return guiTexture;
			}

		}
		Debug.Log("GUITexture not found : " + name);
		return null;
	}

	void Start()
	{
		playerCharacter = PlayerCharacter.getInstance();
		thisTransform = GetComponent<Transform>();

		originalRotation = transform.rotation.eulerAngles.y;

		disposeTouchButtons();

		jump = false;
		doubleJump = false;
	}

	public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
	{
		// Passing true includes inactive children; the search also checks fromGameObject itself.
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts) if (t.gameObject.name == withName) return t.gameObject;
		return null;
	}

	private void setIsRemotePlayer(bool isRemoteBool){
		isRemotePlayer = isRemoteBool;
	}

	void Update()
	{

		// In multiplayer no input is handled until the match start flag is set.
		if (gameDataRef.isMultiPlayer && !MPPlayStateScene.goFlag) {
			return;
		}

		if(isRemotePlayer){
			return;
		}

		// Buttons may not exist yet when Start runs, so lookup is retried every frame until the
		// pad is found; touches are ignored until then.
		if (movePad == null) {
			disposeTouchButtons();
			return;
		}

		// Time since the last shot, compared with shootRate in shootGrenade.
		elapsedTime += Time.deltaTime;

		if (animator != null)
		{
			// Releases the fire flag once layer 1 has left the fire state, so the next shot can
			// play the animation again.
			if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire"))
			{
				animator.SetBool("fire", false);
			}

		}

		if (animator != null)
		{
			if (!animator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
			{
				animator.SetBool("jump", false);
			}
		}
		


		foreach (Touch touch in Input.touches)
		{

			//Check for the beginning of a touch
			if (touch.phase == TouchPhase.Began)
			{

				//check to see which side of the screen it hit on
				//then check to see if we haven't hit any buttons

				//Check Jump Button
				if (jumpButton.HitTest(touch.position))
				{

					// Acted on in the movement step below this frame, as a ground jump or a double
					// jump.
					jump = true; //flag that we want the character to jump

					if (GameData.enableSound)
					{
						playJumpSound();
					}

					//Jump Animation
					if (animator != null)
					{
						animator.SetBool("jump", true);
					}

					//Send Jump msg to other clients
					if (GameData.getInstance().isMultiPlayer)
					{
						MPPlayStateScene.sendIJumpMsgToOtherPlayers (PlayerPrefs.GetString (SetupState.PLAYERNAME_PREFS_VARNAME));
					}
				}
				// 	Check Fire Button
				else if (fireButton.HitTest(touch.position))
				{
					shootGrenade();
				}
				//Check if it's in the left side of the screen
				else if (touch.position.x < Screen.width / 2)
				{

					//we need to save the finger index and the center of the input
					leftFingerID = touch.fingerId;

					//and we need to save this position as the left finger's center
					leftFingerCenter = touch.position;

					//Set the player's controller to be displayed at the left fingers' input center
					moveOutlineX = touch.position.x / Screen.width;
					moveOutlineY = touch.position.y / Screen.height;
					moveOutline.transform.position = new Vector2(moveOutlineX, moveOutlineY);
					movePadX = touch.position.x / Screen.width;
					movePadY = touch.position.y / Screen.height;
					movePad.transform.position = new Vector2(movePadX, movePadY);

				}

				//it must be on the right side of the screen
				else
				{
					//we need to track the index of this finger
					rightFingerID = touch.fingerId;
				}
			}

			//Check for the movement of a touch, or a finger held still (its delta is zero)
			else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{

				//Check which side of the screen the touch been on
				if (touch.position.x < Screen.width / 2)
				{

					//Check if this is the left finger
					if (leftFingerID == touch.fingerId)
					{

						mDiff = touch.position - leftFingerCenter;

						//Normalize speed from 0 - 100, based on the max distance of 100 pixels
						float nSpeed = mDiff.magnitude * 100 / moveStickDiff;

						//clamp to 100
						if (nSpeed > 100)
						{
							nSpeed = 100;
						}

						// Stick deflection scaled to 0..1: a 50 px drag with moveStickDiff 100
						// gives nSpeed 50 and an input of length 0.5; drags past 100 px are capped
						// at 1.
						leftFingerInput = mDiff.normalized * nSpeed / 100;

						//Move control sprite back to origin
						movePad.transform.position = new Vector2(movePadX, movePadY);

						//calculate new controller position
						movePadX = leftFingerCenter.x / Screen.width + (mDiff.normalized.x * nSpeed / 100 * moveStickDiff / Screen.width);
						movePadY = leftFingerCenter.y / Screen.height + (mDiff.normalized.y * nSpeed / 100 * moveStickDiff / Screen.height);
						movePad.transform.position = new Vector2(movePadX, movePadY);

					}

				}

				//This must be the right finger
				else
				{
					//check the id to make sure
					if (rightFingerID == touch.fingerId)
					{
						// Right-finger look delta is scaled by frame time; a finger held still
						// brings a zero delta and stops the turn.
						rightFingerInput = touch.deltaPosition * Time.smoothDeltaTime;

					}
				}

			}
			//Check for the end or the cancellation of a touch
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{

				//Check to see which finger it was
				if (touch.fingerId == leftFingerID)
				{
					//reappear mobile controller off the screen
					movePad.transform.position = new Vector2(-1, -1);
					moveOutline.transform.position = new Vector2(-1, -1);

					//clear the finger index
					leftFingerID = -1;
					leftFingerInput = new Vector2(0, 0);

				}

				//it was the right finger
				if (touch.fingerId == rightFingerID)
				{
					//clear the finger index
					rightFingerID = -1;
					rightFingerInput = new Vector2(0, 0);
				}

			}

		}

		// The cast drops the fractional part of the sensitivity, so 25 + 0.5 * 40 = 45 but 25 +
		// 0.33 * 40 = 38.2 becomes 38.
		rotationX += rightFingerInput.x * (int)controlSensitivity;
		rotationY += rightFingerInput.y * (int)controlSensitivity;

		// Pitch is kept within minimumY..maximumY degrees (-55..55) so the camera cannot turn past
		// straight up or down.
		rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

		//Camera Rotation
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, originalRotation + rotationX, 0), 0.7f);
		// Quaternion.x is a quaternion component rather than an angle in degrees, so the pitch set
		// here comes almost entirely from rotationY.
		cameraPivot.localRotation = Quaternion.Lerp(cameraPivot.localRotation, Quaternion.Euler(cameraPivot.localRotation.x - rotationY, 0, 0), 0.5f);

		//Character Movement & Animation
		moveDirection = thisTransform.TransformDirection(new Vector3(leftFingerInput.x, 0, leftFingerInput.y));

		if (animator != null)
		{
			if (leftFingerInput.x != 0 || leftFingerInput.y != 0)
			{
				animator.SetBool("move", true);

				normalizedSpeed = Mathf.Sqrt(leftFingerInput.x * leftFingerInput.x + leftFingerInput.y * leftFingerInput.y);
				animator.SetFloat("speed", normalizedSpeed);

				if (leftFingerInput.x != 0)
				{
					animator.SetBool("strafe", true);
				}
				else
				{
					animator.SetBool("strafe", false);
				}

				if (leftFingerInput.y != 0)
				{
					animator.SetBool("goAhead", true);
				}
				else
				{
					animator.SetBool("goAhead", false);
				}


			}
			else
			{
				animator.SetBool("move", false);
				animator.SetBool("goAhead", false);
				animator.SetBool("strafe", false);
				animator.SetFloat("speed", 0);
			}
		}

		moveDirection *= speed;

		// Gravity is added every frame as a constant downward push, separate from the vertical
		// velocity built up in velocityJ while airborne.
		moveDirection += Physics.gravity;

		if (character.isGrounded)
		{

			// Landing resets the air jump, so doubleJump only allows one extra jump per time off
			// the ground.
			doubleJump = false;

			if (jump && jumpingEnabled)
			{
				// A jump keeps a third of the current ground velocity as momentum and sets
				// vertical speed to jumpSpeed.
				velocityJ = character.velocity / 3;
				velocityJ.y = jumpSpeed;
			}
			else
			{
				velocityJ = new Vector3(0, 0, 0);
			}
		}
		else
		{

			// A second jump press while airborne restarts vertical speed at jumpSpeed, and can
			// happen only once before landing.
			if (!doubleJump && jump && doubleJumpingEnabled)
			{
				velocityJ = character.velocity / 3;
				velocityJ.y = jumpSpeed;
				doubleJump = true;
			}

			//normal movement
			velocityJ.y += Physics.gravity.y * Time.smoothDeltaTime;
		}
		moveDirection += velocityJ;

		character.Move(moveDirection * Time.smoothDeltaTime);
		// jump is a one-frame request; clearing it here means a press that is not used this frame
		// is dropped.
		jump = false;

	}

	private void shootGrenade()
	{
		
		
		// Shots are limited to one per shootRate seconds; when ammo is empty, elapsedTime is not
		// reset.
		if (elapsedTime >= shootRate)
		{
			//check if there is ammo available
			if (playerCharacter.ammo <= 0)
			{
				return;
			}
			
			if (GameData.getInstance().isMultiPlayer)
			{
				// Other players are told before the grenade is spawned, after both the rate and
				// ammo checks pass.
				MPPlayStateScene.sendIFireMsgToOtherPlayers (PlayerPrefs.GetString (SetupState.PLAYERNAME_PREFS_VARNAME));
			}
			
			playerCharacter.ammo--;

			// The grenade spawns at the camera pivot and flies along its forward axis at
			// grenadeSpeed.
			GameObject grenadeClone = (GameObject)Instantiate(grenade, cameraPivot.position, cameraPivot.rotation);
			grenadeClone.rigidbody.velocity = cameraPivot.transform.TransformDirection(new Vector3(0, 0, grenadeSpeed));
			grenadeClone.GetComponent<Grenade>().playerId = playerCharacter.playerId;


			grenadeClone.GetComponent<Grenade>().playerName = PlayerPrefs.GetString (SetupState.PLAYERNAME_PREFS_VARNAME);
			
			// Stops the new grenade from hitting the thrower's own collider as it spawns.
			Physics.IgnoreCollision(grenadeClone.collider, collider);
			elapsedTime = 0;
			
			if (animator != null)
			{
				if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire"))
				{
					// The fire animation and sound are skipped if layer 1 is still in the fire
					// state.
					animator.SetBool("fire", true);
					
					if (GameData.enableSound)
					{
						launchGrenadeAS.Play();
					}
				}
			}
		}
	}

	void OnGUI()
	{
	}

	public void reloadGrenadeLauncher()
	{
		// Ammo is refilled straight away, whatever state the reload animation is in.
		playerCharacter.ammo = GameData.maxAmmo;

		if (animator != null)
		{
			// A second reload request while the reload animation is playing clears the flag
			// instead of restarting it.
			if (!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload"))
			{
				animator.SetBool("grenadereload", true);
				
				if (GameData.enableSound)
				{
					reloadWeaponAS.Play();
				}
			}
			else
			{
				if (animator != null)
				{
					animator.SetBool("grenadereload", false);
				}
			}
			
		}



		if (GameData.getInstance().isMultiPlayer)
		{
			MPPlayStateScene.sendIReloadMsgToOtherPlayers (PlayerPrefs.GetString (SetupState.PLAYERNAME_PREFS_VARNAME));

		}
	}

	public void playJumpSound()
	{
		// Random.Range with int bounds excludes the upper bound, so this picks one of the three
		// jump sounds.
		jumpAS[Random.Range(0, jumpAS.Length)].Play();
	}

	/// <summary>
	/// Each call adds another AudioSource to this GameObject, so it is only meant for setup in
	/// Awake.
	/// </summary>
	private AudioSource AddAudio(AudioClip clip, bool loop, bool playAwake, float vol)
	{
		AudioSource newAudio;

		newAudio = gameObject.AddComponent<AudioSource>();
		newAudio.clip = clip;
		newAudio.loop = loop;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;

		return newAudio;
	}
}
