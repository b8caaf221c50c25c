/*
 * Turns local input into movement, jumping and grenade fire for the first-person player, and keeps
 * the player model's Animator in step with it. Awake gathers the motor, colliders, camera,
 * animator and the shared GameData and PlayerCharacter singletons, and adds one AudioSource per
 * sound to this object. Each Update first checks that the player is local and, in multiplayer,
 * that the round has started. It then advances the fire timer, sets Animator parameters and fires
 * through shootGrenade while Fire1 is held. Finally it hands a shaped direction and a jump flag to
 * the CharacterMotor. In multiplayer, jumps, shots and empty-magazine attempts are announced to
 * other players under the stored player name.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterMotor))]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Character/FPS Input Controller")]

public class FPSInputController : MonoBehaviour
{
/// <summary>
/// The motor receives inputMoveDirection and inputJump every frame; RequireComponent guarantees it
/// is present.
/// </summary>
private CharacterMotor motor;
/// <summary>
/// This collider and the CharacterController below are used only to stop each new grenade from
/// colliding with this player.
/// </summary>
private CapsuleCollider ccollider;
private CharacterController ccontroller;
private PlayerCharacter playerCharacter;

public GameObject projectile;
public GameObject fPCamera;
private GameObject fPGallina;
private Animator animator;
/// <summary>
/// shootGrenade fires only once elapsedTime reaches shootRate, so with 1.0 a shot goes out at most
/// once a second; grenadeSpeed is the launch speed along the camera's forward axis.
/// </summary>
private float grenadeSpeed = 22.0f;
private float shootRate = 1.0f;
private float elapsedTime=0.0f;
private float curspeed = 9.0f;
private GameData gameDataRef;
[HideInInspector]
public AudioSource[] jumpAS;
[HideInInspector]
public AudioSource reloadWeaponAS;
[HideInInspector]
public AudioSource launchGrenadeAS;
[HideInInspector]
public bool isRemotePlayer=false;


    void Awake()
    {
        motor = GetComponent<CharacterMotor>();
        ccollider = GetComponent<CapsuleCollider>();
        ccontroller = GetComponent<CharacterController>();

        // Finding by name overwrites any camera assigned in the inspector; grenades spawn at this
        // camera and fly along its facing.
        fPCamera = GameObject.Find("Main Camera");
        // An object named GallinaPlayer must exist, or GetComponent on the null result throws; a
        // missing Animator only leaves animator null, which every later use checks.
        fPGallina = GameObject.Find ("GallinaPlayer");
        animator = fPGallina.GetComponent<Animator>();
        
        // GameData's instance must already be set here, because its clips are read just below.
        gameDataRef = GameData.getInstance();
        playerCharacter = PlayerCharacter.getInstance();
        
        // One source per jump clip, so gameDataRef.jump needs at least three entries.
        jumpAS = new AudioSource[3];
        jumpAS[0] = AddAudio(gameDataRef.jump[0], false, false, 0.8f);
        jumpAS[1] = AddAudio(gameDataRef.jump[1], false, false, 0.8f);
        jumpAS[2] = AddAudio(gameDataRef.jump[2], false, false, 0.8f);
        reloadWeaponAS = AddAudio(gameDataRef.reloadWeapon, false, false, 0.7f);            
        launchGrenadeAS = AddAudio(gameDataRef.launchGrenade, false, false, 0.9f);        
    }
     
    void Start()
    {
        playerCharacter = PlayerCharacter.getInstance();
    }
  
    void Update()
    {
        if (isRemotePlayer){
            return;
        }
        // In multiplayer, input is ignored until the play state raises goFlag.
        if (gameDataRef.isMultiPlayer && !RenmeNo.GameStateMachine.MPPlayStateScene.goFlag){
            return;
        }
        
        // The timer only runs past the guards above, so time spent remote or waiting for the start
        // does not count toward the next shot.
        elapsedTime += Time.deltaTime;
        
        // Move the controller
        if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") !=0 ){            
            // Full diagonal input gives sqrt(1 + 1) ≈ 1.41, so the speed parameter can go above 1,
            // unlike the clamped motor direction below.
            float magnitude = Mathf.Sqrt(Input.GetAxis("Horizontal")*Input.GetAxis("Horizontal") + Input.GetAxis("Vertical")*Input.GetAxis("Vertical")); 
            if (animator != null)
            {
                animator.SetFloat("speed", magnitude); 
                if (Input.GetAxis("Horizontal") != 0){
                    animator.SetBool("strafe", true);   
                } else {
                    animator.SetBool("strafe", false);   
                }
                if (Input.GetAxis("Vertical") != 0){
                    animator.SetBool("goAhead", true);
                } else {
                    animator.SetBool("goAhead", false);                    
                }
            }
        } else {
            if (animator != null)
            {
                // "move" is cleared here when idle; nothing in this method sets it true.
                animator.SetBool("move", false); 
                animator.SetFloat("speed", 0);   
                animator.SetBool("goAhead", false); 
                animator.SetBool("strafe", false);   
            }
        }
        if (Input.GetButton ("Fire1")){
            shootGrenade();
        } else {
            if (animator != null)
            {
                // "fire" is cleared only after layer 1 has left its "fire" state, so a fire
                // animation that has started plays out.
                if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire")){
                    animator.SetBool("fire", false);   
                }
            }
        }
        
        // Input
        Vector3 directionVector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

        // Example: input (0.5, 0, 0) has length 0.5, normalizes to (1, 0, 0), and its squared
        // length 0.25 gives (0.25, 0, 0); diagonal (1, 0, 1) has length 1.41, which clamps to 1
        // and gives (0.71, 0, 0.71).
        if (directionVector != Vector3.zero) {
            // Get the length of the directon vector and then normalize it
            // Dividing by the length is cheaper than normalizing when we already have the length anyway
            float directionLength = directionVector.magnitude;
            directionVector = directionVector / directionLength;

            // Make sure the length is no bigger than 1
            directionLength = Mathf.Min(1, directionLength);

            // Make the input vector more sensitive towards the extremes and less sensitive in the middle
            // This makes it easier to control slow speeds when using analog sticks
            directionLength = directionLength * directionLength;

            // Multiply the normalized direction vector by the modified length
            directionVector = directionVector * directionLength;
        }
        // Apply the direction to the CharacterMotor
        if (animator != null)
        {
            if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire")){
                animator.SetBool("fire", false);   
            }
        }
        if (animator != null)
        {
            // The same rule applies to the "grenadereload" flag that reloadGrenadeLauncher sets.
            if (!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload")){
                animator.SetBool("grenadereload", false);   
            }
        }
        
        // The rotation turns input given relative to the player into world space, so "forward"
        // follows the way the player faces.
        motor.inputMoveDirection = transform.rotation * directionVector;
        // Fire2 also jumps. The motor reads the held button; the sound and the network message go
        // once, on the frame the button is pressed.
        motor.inputJump = Input.GetButton("Jump") || Input.GetButton("Fire2");        
        // Play Jump Sound
        if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Fire2")) {              
            // A static flag that GameData.Start loads from PlayerPrefs.
            if (GameData.enableSound) {
                playJumpSound();    
            }
            if (GameData.getInstance().isMultiPlayer) {
                // The player name saved in PlayerPrefs identifies the sender.
                RenmeNo.GameStateMachine.MPPlayStateScene.sendIJumpMsgToOtherPlayers(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME));
            }
        }

    }

    void playJumpSound() {
        // Random.Range with int arguments excludes the upper bound, so one of indexes 0 to 2 is
        // chosen.
        jumpAS[Random.Range(0, jumpAS.Length)].Play();
    }
    
    void setIsRemotePlayer(bool isRemoteBool) {
        isRemotePlayer = isRemoteBool;
    }
    
    void shootGrenade (){
        if(elapsedTime >= shootRate){
            // With no ammo, no grenade spawns and elapsedTime is not reset, so the reload message
            // goes out on every frame Fire1 stays held; ammo comes back only through
            // reloadGrenadeLauncher.
            if (playerCharacter.ammo <= 0){
                if (GameData.getInstance().isMultiPlayer) {
                    RenmeNo.GameStateMachine.MPPlayStateScene.sendIReloadMsgToOtherPlayers(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME));
                }
                return;
            }
            
            if (GameData.getInstance().isMultiPlayer) {
                RenmeNo.GameStateMachine.MPPlayStateScene.sendIFireMsgToOtherPlayers(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME));
            }
             
            playerCharacter.ammo -= 1;
            
            GameObject instantiatedProjectile = (GameObject) Instantiate(projectile, fPCamera.transform.position, fPCamera.transform.rotation);
            // TransformDirection turns the local (0, 0, 22) into world space, giving 22 units per
            // second along the camera's forward axis.
            instantiatedProjectile.rigidbody.velocity = fPCamera.transform.TransformDirection(new Vector3(0,0, grenadeSpeed));
            // The projectile prefab must carry a Grenade component, which receives the shooter's
            // id and name.
            instantiatedProjectile.GetComponent<Grenade>().playerId = playerCharacter.playerId;     
            instantiatedProjectile.GetComponent<Grenade>().playerName = PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
            
            // The grenade spawns at the camera on this player, so all three of the player's
            // colliders are excluded from hitting it.
            Physics.IgnoreCollision(instantiatedProjectile.collider, collider);
            Physics.IgnoreCollision(instantiatedProjectile.collider, ccollider); 
            Physics.IgnoreCollision(instantiatedProjectile.collider, ccontroller);
  
            // Resetting only after a real shot keeps the one-second spacing between grenades.
            elapsedTime = 0.0f;
            
            if (animator != null)
            {
                // The animation and launch sound start only when layer 1 is not already in "fire",
                // so a quick repeat does not restart them.
                if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire")){
                    animator.SetBool("fire", true);   
                    if (GameData.enableSound) {
                        launchGrenadeAS.Play();
                    }
                }
            }    
        }
    }
    
    /// <summary>
    /// Ammo is refilled to maxAmmo at once. If there is an animator not yet in its reload state,
    /// the method starts the reload animation and sound and returns. If the animator is already in
    /// that state, it clears the flag instead. With no animator, only the ammo changes.
    /// </summary>
    public void reloadGrenadeLauncher() {
        playerCharacter.ammo = GameData.maxAmmo; 
        if (animator != null)
        {
            if (!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload")){
                animator.SetBool("grenadereload", true);      
                if (GameData.enableSound) {
                    reloadWeaponAS.Play();
                }
                return;
            }
        }
        if (animator != null)
        {
            animator.SetBool("grenadereload", false);        
        }   
    }    

    /// <summary>
    /// Each call adds a separate AudioSource to this object, so several clips can play at the same
    /// time.
    /// </summary>
    AudioSource AddAudio (AudioClip clip, bool loop, bool playAwake, float vol) {
        AudioSource newAudio;
        newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playAwake;
        newAudio.volume = vol;
        return newAudio;
    } 
    
}
