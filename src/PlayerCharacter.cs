/*
 * Keeps one player object alive for the whole game. Awake keeps the first instance across scene
 * loads and destroys any later copy, then fills ammo and builds one AudioSource per voice clip.
 * Start loads or creates the stored player name and id and finds the animated child model. Each
 * frame, rigidbody velocity is fed to the animator and one-shot animator flags are cleared.
 * Collisions with bullets, grenades, rechargers and healers change health and ammo and play
 * voices, and the two respawn methods move the player to a random tagged spawn point.
 */
using UnityEngine;
using RenmeNo.GameStateMachine;
using System;

public class PlayerCharacter : MonoBehaviour
{
	private StateManager manager;

	[HideInInspector]
	public float speedX;

	[HideInInspector]
	public float speedY;

	[HideInInspector]
	public int health = GameData.maxHealth;

	public PlayerCharacter()
	{
		health = GameData.maxHealth;
	}

	private Vector3 previous;
	
	[HideInInspector]
	public int playerId = 1;

	[HideInInspector]
	public string playerName = "New Player";

	//to update the view and position of the player
	private Transform playertransform;
	
	//get the game object of the children model, must give to Gallina OBJ a name!!!
	private GameObject fPGallina;
	
	private Animator animator;

	public void Awake()
	{
		if(instanceRef == null)
		{
			instanceRef = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		ammo = GameData.maxAmmo;
		ambientAudioSource = this.gameObject.GetComponent<AudioSource>();
		gameDataRef = GameData.getInstance();
		
		// Each AddAudio call attaches a separate AudioSource, so the heal, hit, die and reload
		// sounds can play at the same time without cutting each other off.
		healVoiceAS = AddAudio(gameDataRef.healVoice, false, false, 1f);
		hitVoiceAS = AddAudio(gameDataRef.hitVoice, false, false, 1f);
		dieVoiceAS = AddAudio(gameDataRef.dieVoice, false, false, 1f);
		
		reloadWeaponAS = AddAudio(gameDataRef.reloadWeapon, false, false, 0.7f);
	}

	//---------------------------------------------
	[HideInInspector]
	public int score;

	[HideInInspector]
	public int ammo;

	private GameData gameDataRef;

	private AudioSource ambientAudioSource;
	
	[HideInInspector]
	public AudioSource hitVoiceAS;
	
	[HideInInspector]
	public AudioSource dieVoiceAS;
	
	[HideInInspector]
	public AudioSource reloadWeaponAS;

	[HideInInspector]
	public AudioSource healVoiceAS;

	private Transform[] playerSpawnPoints;

	private GameObject[] playerSpawnPointList;

	private static PlayerCharacter instanceRef;

	public static PlayerCharacter getInstance()
	{
		return instanceRef;
	}

	private void Start()
	{
		//get a reference for the static State Manager instance
		this.manager = StateManager.getInstance();
		playerName = getPlayerName();
		playerId = getPlayerId();
		
		// The child must be named exactly GallinaPlayer; the search includes inactive children,
		// and if nothing matches, fPGallina is null and the next line cannot reach an Animator.
		fPGallina = getChildGameObject(this.gameObject, "GallinaPlayer");
		animator = fPGallina.GetComponent<Animator>();
		
		ambientAudioSource.enabled = (PlayerPrefs.GetInt("enableSound") == 1) ? true : false;
	}
	
	public int getPlayerId()
	{
		int playerId = PlayerPrefs.GetInt("PlayerId");
		
		// PlayerPrefs returns 0 for a missing key, so 0 means no id yet; a new id is 0.1 to 1
		// scaled by 10^9, e.g. 0.5 gives 500000000, which is never 0, so it is reused on later
		// runs.
		if(playerId == 0)
		{
			playerId = (int)(UnityEngine.Random.Range(0.1f, 1f)*1000000000);
			PlayerPrefs.SetInt("PlayerId", playerId);
		}

		return playerId;
	}

	public void MPrespawn()
	{	
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.die")) {
			animator.SetBool ("respawn", true);
		}
		
		playerSpawnPointList = GameObject.FindGameObjectsWithTag("PlayerSpawnPoint");
		
		playerSpawnPoints = new Transform[playerSpawnPointList.Length];
		int i = 0;
		foreach(GameObject obj in playerSpawnPointList)
		{
			playerSpawnPoints[i] = obj.transform;
			i++;
		}

		// Range with ints excludes the upper bound, so with 4 spawn points the index is 0 to 3; at
		// least one PlayerSpawnPoint object must exist. The list is rebuilt on every call, so it
		// picks up the points present in the scene at that moment.
		int playerTargetPointIndex = UnityEngine.Random.Range(0, playerSpawnPointList.Length);
		this.gameObject.transform.position = playerSpawnPoints[playerTargetPointIndex].position;
		
		this.GetComponent<AppwarpPlayer> ().enabled = true;
	}

	public void respawn()
	{
		playerSpawnPointList = GameObject.FindGameObjectsWithTag("PlayerSpawnPoint");
		
		playerSpawnPoints = new Transform[playerSpawnPointList.Length];
		int i = 0;
		foreach(GameObject obj in playerSpawnPointList)
		{
			playerSpawnPoints[i] = obj.transform;
			i++;
		}

		int playerTargetPointIndex = UnityEngine.Random.Range(0, playerSpawnPointList.Length);
		this.gameObject.transform.position = playerSpawnPoints[playerTargetPointIndex].position;
	}
	
	public string getPlayerName()
	{
		string playerName = PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME);
		
		// A name is made only when none is stored: Player plus the five digits starting at index 5
		// of the current UTC tick count, saved so later runs reuse it.
		if(!PlayerPrefs.HasKey(SetupState.PLAYERNAME_PREFS_VARNAME) || playerName == null) 
		{
			playerName = "Player"+DateTime.UtcNow.Ticks.ToString().Substring(5,5);
			PlayerPrefs.SetString(SetupState.PLAYERNAME_PREFS_VARNAME, playerName);
		}
		
		return playerName;
	}
	
	public static GameObject getChildGameObject(GameObject fromGameObject, string withName) 
	{
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts) 
		{
			if (t.gameObject.name == withName) return t.gameObject;
		}
		return null;
	}
	
	private void Update() 
	{
		speedX = rigidbody.velocity.x;
		speedY = rigidbody.velocity.y;

		if(animator != null)
		{
			animator.SetFloat("speed x", speedX);
			animator.SetFloat("speed y", speedY);
			
			// Each flag is cleared on any frame its state is not current on its layer (layer 1 for
			// grenadereload, layer 0 for the others), so a flag set by a collision or a reload
			// stays true only while that state is current.
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("hit"))
				animator.SetBool("hit", false);
			
			if(!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload"))
				animator.SetBool("grenadereload", false);
			
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("die"))
				animator.SetBool("die", false);
		}
	}
	
	private void OnCollisionEnter(Collision collision) 
	{
		if(collision.gameObject.tag == "Bullet" || collision.gameObject.tag == "Grenade")	
		{

			// Each bullet or grenade costs 5; from 100 that takes 20 hits to reach 0. The hit that
			// reaches 0, and any later one, plays the death animation and voice.
			if(health>0) health-=5;
			if(health<=0) 
			{
				health = 0;
				
				if(animator!=null)
				{
					if (!animator.GetCurrentAnimatorStateInfo(0).IsName("die"))
					{
						animator.SetBool("die", true);
					}
					
					if(GameData.enableSound)
						dieVoiceAS.Play();
				}
			}
			else
			{
				if(animator!=null)
				{
					if (!animator.GetCurrentAnimatorStateInfo(0).IsName("hit"))
					{
						animator.SetBool("hit", true);
				    }
				}
				
				if(GameData.enableSound)
					hitVoiceAS.Play();
			}
		}
		
		if(collision.gameObject.tag == "Recharger") 
		{
			if(ammo < GameData.maxAmmo)
				reloadGrenadeLauncher();	
		}
		
		if(collision.gameObject.tag == "Healer") 
		{
			// Healing restores full health in one step and plays the voice only when health was
			// below the maximum, so touching a healer at full health does nothing.
			if(health < GameData.maxHealth)
			{
				if(GameData.enableSound)
					healVoiceAS.Play();
				
				health = GameData.maxHealth;
			}
		}
	}
	
	public void reloadGrenadeLauncher()
	{
		ammo = GameData.maxAmmo;
		// Ammo is refilled in both branches; if the reload state is already current on layer 1,
		// the flag is cleared instead of raised and no sound plays.
		if (!animator.GetCurrentAnimatorStateInfo(1).IsName("grenadereload")) 
		{
			animator.SetBool("grenadereload", true);
			
			if(GameData.enableSound) 
				reloadWeaponAS.Play();
		}
		else
		{
			animator.SetBool("grenadereload", false);
		}
	}
	
	private AudioSource AddAudio(AudioClip clip, bool loop, bool playAwake, float vol) 
	{
	    AudioSource newAudio = this.gameObject.AddComponent<AudioSource>();
	    newAudio.clip = clip; 
	    newAudio.loop = loop; 
	    newAudio.playOnAwake = playAwake; 
	    newAudio.volume = vol;
	    
	    return newAudio;
	}
}
