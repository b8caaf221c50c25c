/*
 * Drives the on-screen copy of a remote player from state that is pushed in. SetTransform stores
 * the latest pose, velocity and camera pose, and Update eases the object toward that pose each
 * frame while feeding rigidbody velocity into the Animator. Start attaches AudioSources for clips
 * from the GameData singleton. The action methods set Animator flags and play those sources when
 * GameData.enableSound is on. shootGrenade depends on the camera pose that SetTransform stored.
 */
using System;
using UnityEngine;

public class RemoteThirdPersonSmooth : MonoBehaviour
{
	Vector3 position;
	Quaternion rotation;
	/// <summary>
	/// Stays false until SetTransform first runs, so Update does not pull the object toward the
	/// zero-initialised position and rotation fields.
	/// </summary>
	bool started = false;
	private Animator animator;

    [HideInInspector]
	public float speedX;
	[HideInInspector]
    public float speedY;
    Vector3 previous;

    public GameObject grenade;
    float grenadeSpeed = 20f;
    Vector3 grenadeDisplacement = new Vector3(0,0.2f,0.8f);

    private GameData gameDataRef;
    [HideInInspector]
    public AudioSource patrolVoiceAS;
    [HideInInspector]
    public AudioSource chaseVoiceAS;
    [HideInInspector]
    public AudioSource attackVoiceAS;
    [HideInInspector]
    public AudioSource hitVoiceAS;
    [HideInInspector]
    public AudioSource dieVoiceAS;
    [HideInInspector]
    public AudioSource reloadWeaponAS;
    [HideInInspector]
    public AudioSource launchGrenadeAS;
    [HideInInspector]
    public AudioSource[] jumpAS;

    /// <summary>
    /// Camera pose from the latest SetTransform, used as the grenade spawn point and launch
    /// direction.
    /// </summary>
    Vector3 cameraPositionPlaceHolder;
    Quaternion cameraRotationPlaceHolder;

    public void SetTransform(Vector3 pos, Vector3 rot, Vector3 vel, Vector3 cameraPos, Quaternion cameraRot)
	{
		started = true;
		position = pos;
		// rot is Euler angles in degrees. Velocity goes straight to the rigidbody, so physics
		// keeps moving the object while Update's Lerp pulls it toward pos.
		rotation.eulerAngles = rot;
		rigidbody.velocity = vel;

        cameraPositionPlaceHolder = cameraPos;
        cameraRotationPlaceHolder = cameraRot;
    }

    public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
    {
        // Passing true includes inactive children, and the result also contains the root itself.
        // The first name match wins, and null is returned if none matches.
        Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts) if (t.gameObject.name == withName) return t.gameObject;
        return null;
    }

    void Awake()
    {
		animator = GetComponent<Animator>();
    }

    void Start()
    {
        gameDataRef = GameData.getInstance();

        patrolVoiceAS = AddAudio(gameDataRef.patrolVoice, true, false, 0.5f);
        chaseVoiceAS = AddAudio(gameDataRef.chaseVoice, true, false, 0.6f);
        attackVoiceAS = AddAudio(gameDataRef.attackVoice, true, false, 0.8f);
        hitVoiceAS = AddAudio(gameDataRef.hitVoice, false, false, 0.8f);
        dieVoiceAS = AddAudio(gameDataRef.dieVoice, false, false, 0.8f);
        reloadWeaponAS = AddAudio(gameDataRef.reloadWeapon, false, false, 0.7f);
        launchGrenadeAS = AddAudio(gameDataRef.launchGrenade, false, false, 0.9f);
        // Assumes gameDataRef.jump holds at least three clips.
        jumpAS = new AudioSource[3];
        jumpAS[0] = AddAudio(gameDataRef.jump[0], false, false, 0.8f);
        jumpAS[1] = AddAudio(gameDataRef.jump[1], false, false, 0.8f);
        jumpAS[2] = AddAudio(gameDataRef.jump[2], false, false, 0.8f);
    }

    void Update() {

        RaycastHit hit;
        // Casts a ray straight down. If the ground is more than 0.3 units below, the object sinks
        // at 1 unit per second; with no hit it does not move.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit))
        {
            if (hit.distance > 0.3)
            {
                transform.Translate(Vector3.down * Time.deltaTime * 1.0f, Space.World);
            }
        }
        if (started)
		{
			// Using Time.deltaTime as the factor closes that fraction of the gap each frame, about
			// 1/60 at 60 fps. The approach slows as it nears the target and never lands exactly on
			// it.
			transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime);
			transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime);
        
			if(animator != null)
			{
                //calculate speed x
				speedX = rigidbody.velocity.x;
                speedY = rigidbody.velocity.z;

                previous = transform.position;
                // World-space x and z velocity drive the blend parameters. When both are at most
                // 0.1, they are zeroed and move is cleared so slight drift plays idle.
                if(Mathf.Abs(speedX) > 0.1 || Mathf.Abs(speedY) > 0.1)
                {
                    animator.SetFloat("speed x", speedX);
                    animator.SetFloat("speed y", speedY);
                    animator.SetBool("move", true);
                }
                else
                {
                    animator.SetFloat("speed x", 0.0f);
                    animator.SetFloat("speed y", 0.0f);
                    animator.SetBool("move", false);    
                } 
            }  
		}
    }

	public void shootGrenade()
	{
        GameObject g = (GameObject)GameObject.Instantiate(grenade, cameraPositionPlaceHolder, cameraRotationPlaceHolder);
        // Rotating a forward vector of length 20 launches the grenade along the camera's facing at
        // 20 units per second. The next line stops it from colliding with the thrower.
        g.rigidbody.velocity = cameraRotationPlaceHolder * new Vector3(0, 0, grenadeSpeed);
        Physics.IgnoreCollision(g.collider, this.collider);

        if (animator != null)
        {
            // The grenade is spawned regardless; only the fire flag and sound wait until layer 1
            // is out of the fire state.
            if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire"))
            {
                animator.SetBool("fire", true);
                if (GameData.enableSound)
                {
                    launchGrenadeAS.Play();
                }

            }
        }
    }

    public void reloadGrenadeLauncher()
    {
        // Works as a toggle. Outside the reload state on layer 1 it sets the flag and plays the
        // sound; otherwise it clears the flag.
        if (animator != null && !animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload"))
        {
            animator.SetBool("grenadereload", true);
            if (GameData.enableSound)
            {
                reloadWeaponAS.Play();
            }

        }
        else
        {
            animator.SetBool("grenadereload", false);
        }
    }

	public void jump()
	{
        if (animator != null && !animator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
        {
            animator.SetBool("jump", true);
            if (GameData.enableSound)
            {
                // The integer Range excludes its maximum, so one of the three jump clips is
                // picked.
                jumpAS[UnityEngine.Random.Range(0, jumpAS.Length)].Play();
            }
        }
        else
        {
            animator.SetBool("jump", false);
        }
	}

	bool getSign(float value)
	{
		return (value >= 0.0) ? true : false;
    }

    public void die()
    {
        animator.SetBool("die", true);
        // The five-second delay leaves time for the death animation before removal.
        Destroy(this.gameObject, 5);
    }

    public void hit()
    {
        animator.SetBool("hit", true);
    }

    public void respawn()
    {
        animator.SetBool("respawn", true);
    }

    /// <summary>
    /// Each call adds a new AudioSource to this object, so Start adds ten.
    /// </summary>
    private AudioSource AddAudio(AudioClip clip, bool loop, bool playAwake, float vol)
    {
        AudioSource newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playAwake;
        newAudio.volume = vol;
        return newAudio;

    }
}
