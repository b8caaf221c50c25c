/*
 * Drives one grenade-throwing chicken bot: Initialize finds the player, builds a four-state
 * machine (patrol, chase, attack, dead) over the tagged waypoints and adds one AudioSource per
 * sound. Each fixed step it lets the bot sink to the ground, clears animator flags whose animation
 * has ended, then calls Reason and then Act on the current state. It also starts and stops the
 * looping voices to match that state. Hits from Bullet or Grenade objects lower health and may
 * score for the player, and at zero or below the bot is removed from the active-bot table and
 * moved to Dead.
 */
using UnityEngine;

using Pathfinding;

using System;

//
// NPC FSM class handling all the events occurs to the NPC in each state
// 
public class NPCChickenController : AdvancedFSM
{
	/// <summary>
	/// With 34 taken per hit, a bot starting at 100 goes 100, 66, 32, -2 and dies on the third hit.
	/// </summary>
	public int health = 0;

	[HideInInspector]
	public long id = 0;

	Transform[] waypoints;
	Transform[] spawnPoints;

	public GameObject grenade;

	/// <summary>
	/// nextActivationTime and fPGallina: fPGallina is the child named GallinaBot, and the Animator
	/// is taken from it.
	/// </summary>
	float nextActivationTime = 0;
	GameObject fPGallina;

	Animator animator;
	
	Seeker seeker;
	CharacterController controller;

	GameData gameDataRef;

	PlayerCharacter playerCharacter = null;

	private int ammo;

	[HideInInspector]
	public AudioSource
		patrolVoiceAS;
	[HideInInspector]
	public AudioSource
		chaseVoiceAS;
	[HideInInspector]
	public AudioSource
		attackVoiceAS;
	[HideInInspector]
	public AudioSource
		hitVoiceAS;
	[HideInInspector]
	public AudioSource
		dieVoiceAS;
	[HideInInspector]
	public AudioSource
		reloadWeaponAS;
	[HideInInspector]
	public AudioSource
		launchGrenadeAS;

	public bool isModel = false;

	private float grenadeSpeed = 20f;
	private Vector3 grenadeDisplacement = new Vector3(0f, 0.2f, 0.8f);

	/// <summary>
	/// The state machine is built before fPGallina and the animator are looked up, so the
	/// PatrolState constructor finds its own copy of the child.
	/// </summary>
	protected override void Initialize()
	{
		GameObject objPlayer = GameObject.Find("Player");
		playerTransform = objPlayer ? objPlayer.transform : null;
		if (!playerTransform)
			print("Player doesn't exist.. Please add one with Tag named 'Player'");

		seeker = GetComponent<Seeker>();
		controller = GetComponent<CharacterController>();

		ConstructFSM ();

		shootRate = 2.0f;

		fPGallina = getChildGameObject(gameObject, "GallinaBot");
		animator = fPGallina.GetComponent<Animator>();

		// Replaces the id set in Awake with a fresh UTC tick count.
		id = System.DateTime.UtcNow.Ticks;

		gameDataRef = GameData.getInstance();

		// The three state voices loop and are started and stopped from FSMFixedUpdate; the other
		// four are one-shots played on events; none play on awake.
		patrolVoiceAS = AddAudio(gameDataRef.patrolVoice, true, false, 0.5f);
		chaseVoiceAS = AddAudio(gameDataRef.chaseVoice, true, false, 0.6f);
		attackVoiceAS = AddAudio(gameDataRef.attackVoice, true, false, 0.8f);
		hitVoiceAS = AddAudio(gameDataRef.hitVoice, false, false, 0.8f);
		dieVoiceAS = AddAudio(gameDataRef.dieVoice, false, false, 0.8f);
		reloadWeaponAS = AddAudio(gameDataRef.reloadWeapon, false, false, 0.7f);
		launchGrenadeAS = AddAudio(gameDataRef.launchGrenade, false, false, 0.9f);
	}

	public void Awake()
	{
		
		ammo = GameData.maxAmmo;
		health = GameData.maxHealth;
		id = System.DateTime.UtcNow.Ticks;
		isModel = true;
	}

	/// <summary>
	/// Searches the whole child hierarchy, inactive objects included, and returns the first object
	/// with that exact name, or null when none matches.
	/// </summary>
	public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
	{
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts)
		{
			if (t.gameObject.name == withName)
				return t.gameObject;
		}
		return null;
	}



	//Update each frame
	protected override void FSMUpdate()
	{
		// elapsedTime keeps growing until ShootBullet resets it, so it measures the time since the
		// last throw.
		elapsedTime += Time.deltaTime;
	}

protected override void FSMFixedUpdate()
	{

		if(playerCharacter == null)
		{
			playerCharacter = gameDataRef.getCurrentPlayerCharacter();
		}

		RaycastHit hit;
		// Lets the bot sink at 1 unit per second while the ground below is more than 0.2 away; if
		// the ray hits nothing the bot does not move.
		if (Physics.Raycast(transform.position, -Vector3.up, out hit))
		{
			if (hit.distance > 0.2f)
			{
				transform.Translate(-Vector3.up *Time.deltaTime * 1.0f, Space.World);
			}
		}

		// Animator flags set by events are cleared once their animation is no longer playing: fire
		// and grenadereload on layer 1, hit and die on layer 0.
		if(!(animator.GetCurrentAnimatorStateInfo(1).IsName("fire")))
		{
			animator.SetBool("fire", false);
		}

		if(!(animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload")))
		{
			animator.SetBool("grenadereload", false);
		}

		if(!(animator.GetCurrentAnimatorStateInfo(0).IsName("hit")))
		{
			animator.SetBool("hit", false);
		}

		if(!(animator.GetCurrentAnimatorStateInfo(0).IsName("die")))
		{
			animator.SetBool("die", false);
		}

		// Reason runs first so that a transition it triggers through SetTransition is made before
		// Act.
		CurrentState.Reason(playerTransform, transform);
		CurrentState.Act(playerTransform, transform);

		if(GameData.enableSound)
		{
			if (CurrentStateID.Equals(FSMStateID.Patrolling))
			{
				if (!patrolVoiceAS.isPlaying)
				{
					patrolVoiceAS.Play();
				}
			
				if (chaseVoiceAS.isPlaying)
				{
					chaseVoiceAS.Stop();
				}
			
				if (attackVoiceAS.isPlaying)
				{
					attackVoiceAS.Stop();
				}
			}
			else if (CurrentStateID.Equals(FSMStateID.Chasing))
			{
				if (!chaseVoiceAS.isPlaying)
				{
					chaseVoiceAS.Play();
				}
			
				if (patrolVoiceAS.isPlaying)
				{
					patrolVoiceAS.Stop();
				}
			
				if (attackVoiceAS.isPlaying)
				{
					attackVoiceAS.Stop();
				}
			}
			else  if (CurrentStateID.Equals(FSMStateID.Attacking))
			{
				if (!attackVoiceAS.isPlaying)
				{
					attackVoiceAS.Play();
				}
			
				if (patrolVoiceAS.isPlaying)
				{
					patrolVoiceAS.Stop();
				}
			
				if (chaseVoiceAS.isPlaying)
				{
					chaseVoiceAS.Stop();
				}
			}
			else // DEAD
			{
				if (attackVoiceAS.isPlaying)
				{
					attackVoiceAS.Stop();
				}
			
				if (patrolVoiceAS.isPlaying)
				{
					patrolVoiceAS.Stop();
				}
			
				if (chaseVoiceAS.isPlaying)
				{
					chaseVoiceAS.Stop();
				}
			}
		}
	}

	public void SetTransition(Transition t) 
	{
		PerformTransition(t);
	}

	private void ConstructFSM()
	{
		// Every state receives the same waypoint array, filled in the order FindGameObjectsWithTag
		// returns the tagged objects.
		pointList = GameObject.FindGameObjectsWithTag("WandarPoint");
		waypoints = new Transform[pointList.Length];
		
		int i = 0;
		foreach(GameObject obj in pointList)
		{
			waypoints[i] = obj.transform;
			i++;
		}


		PatrolState patrol = new PatrolState(waypoints, transform);
		patrol.AddTransition (Transition.SawPlayer, FSMStateID.Chasing);
		patrol.AddTransition (Transition.NoHealth, FSMStateID.Dead);

		ChaseState chase = new ChaseState(waypoints, transform);
		chase.AddTransition (Transition.LostPlayer, FSMStateID.Patrolling);
		chase.AddTransition (Transition.ReachPlayer, FSMStateID.Attacking);
		chase.AddTransition (Transition.NoHealth, FSMStateID.Dead);
		
		AttackState attack = new AttackState(waypoints, transform);
		attack.AddTransition (Transition.LostPlayer, FSMStateID.Patrolling);
		attack.AddTransition (Transition.SawPlayer, FSMStateID.Chasing);
		attack.AddTransition (Transition.NoHealth, FSMStateID.Dead);
		
		DeadState dead = new DeadState();
		// Dead only maps NoHealth back to itself, so once dead the bot takes no other transition.
		dead.AddTransition (Transition.NoHealth, FSMStateID.Dead);
		
		AddFSMState(patrol);
		AddFSMState(chase);
		AddFSMState(attack);
		AddFSMState(dead);
	}

	void OnCollisionEnter(Collision collision)
	{
		//Ignore if the object is already dead
		if(CurrentStateID == FSMStateID.Dead)
		{
			return;
		}

		//If a Bullet or Grenade hit us then we decrease the health

        if (collision.gameObject.tag == "Bullet" ||
            collision.gameObject.tag == "Grenade"
            )
		{
			int
				playerId;
			playerId = collision.gameObject.GetComponent<Grenade>().playerId;
			// Only the player's own grenades score for him.
			if(playerCharacter != null && playerId == playerCharacter.playerId)
			{
				playerCharacter.score += gameDataRef.gameRule.HitPntBot;
			}
			health -= 34;
			if (health <= 0)
			{	
				if (animator != null)
				{
					if (!animator.GetCurrentAnimatorStateInfo(0).IsName("die"))
					{
						animator.SetBool("die", true);
					}
					if (GameData.enableSound)
					{
						dieVoiceAS.Play();
					}
				}
				
				// The bot is keyed in activeBotsHT by its transform's instance ID.
				gameDataRef.activeBotsHT.Remove(gameObject.transform.GetInstanceID());
				SetTransition(Transition.NoHealth);
			}
			else
			{
				if(animator != null)
				{
					if(!animator.GetCurrentAnimatorStateInfo(0).IsName("hit"))
					{
						animator.SetBool("hit", true);
					}
					if(GameData.enableSound)
					{
						hitVoiceAS.Play();
					}
				}
			}
		}
	}

	bool getSign(float value){
		// Zero counts as positive.
		return value >= 0;
	}

	/// <summary>
	/// Returns the vertical part of an aim vector whose horizontal part is the full horizontal
	/// offset to the target. normRiser is the tangent of the lower launch angle that reaches the
	/// target at this speed. For example, with speed 20, gravity 9.81 and a target 10 away at the
	/// same height, it is (400 - sqrt(160000 - 9623.6)) / 98.1 ≈ 0.125, about 7 degrees, and the
	/// riser is about 1.25. If the target is out of reach at this speed, the square root's argument
	/// is negative and the result is NaN.
	/// </summary>
	public float calculateBallsiticArcNormalizedRiser(Vector3 start, Vector3 target, float velocity)
	{
		float velocitySquared = velocity * velocity;
		float gravity = Mathf.Abs(Physics.gravity.y);
		float deltaX = target.x - start.x;
		float deltaZ = target.z - start.z;
		float horDist = Mathf.Sqrt(deltaX * deltaX + deltaZ * deltaZ);

		bool backwardsLaunch = !getSign(horDist);
		
		if (backwardsLaunch)
		{
			horDist = -horDist;
		}
		
		float deltaY = target.y - start.y;
		float normRiser = ((velocitySquared - Mathf.Sqrt(velocitySquared * velocitySquared - gravity * (gravity * horDist * horDist + 2 * deltaY * velocitySquared)))/(gravity * horDist));
		float riser = normRiser * horDist;
		return riser;
	}

	protected void Explode(){

	}

	/// <summary>
	/// One round is spent on each grenade that leaves, once the cooldown allows a launch; the sixth
	/// empties the launcher and refills it through reloadGrenadeLauncher.
	/// </summary>
	public void ShootBullet()
	{
		// shootRate is set to 2 in Initialize, so this allows at most one throw every two seconds.
		if (elapsedTime >= shootRate)
		{
			ammo--;
			if(ammo <= 0)
			{
				reloadGrenadeLauncher();
			}

			//Instantiate the grenade

			GameObject bulletGO = (GameObject)Instantiate(grenade, transform.position + transform.rotation * grenadeDisplacement, transform.rotation);

			Vector3 intentDesti = playerTransform.position - this.transform.position;
			float riser = calculateBallsiticArcNormalizedRiser(this.transform.position, playerTransform.position, grenadeSpeed);
			// The horizontal offset plus the riser is normalized and then scaled, so the grenade
			// leaves at exactly grenadeSpeed, tilted up by the ballistic angle.
			bulletGO.rigidbody.velocity = new Vector3(intentDesti.x, riser, intentDesti.z).normalized * grenadeSpeed;
			//Ignore the collision between the bullet and the enemy
			Physics.IgnoreCollision(bulletGO.collider, collider);

			elapsedTime = 0.0f;

			// The fire animation and launch sound start only if layer 1 is not already in fire.
			if (!animator.GetCurrentAnimatorStateInfo(1).IsName("fire"))
			{
				animator.SetBool("fire", true);

				if(GameData.enableSound)
				{
					launchGrenadeAS.Play();
				}
			}
		}
	}

	public void reloadGrenadeLauncher()
	{
		ammo = GameData.maxAmmo;
		// A reload already playing clears its flag instead of starting again; the ammo is refilled
		// either way.
		if(!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload"))
		{
			animator.SetBool("grenadereload", true);
			if(GameData.enableSound)
			{
				reloadWeaponAS.Play();
			}
		}
		else
		{
			animator.SetBool("grenadereload", false);
		}
	}

	private AudioSource AddAudio (AudioClip clip, bool loop, bool playAwake, float vol)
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
