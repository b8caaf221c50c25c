/*
 * Prepares a play scene. Awake clears the shared active-bot table, collects every BotSpawnPoint
 * transform, clones the ChickenBot template once per bot the game rule asks for, and switches on
 * the player's touch or keyboard controls according to the stored InputIF value. Update then tops
 * the bot count back up, one bot at a time with more than three seconds between spawns, and
 * enableControls lets other code switch all player input and the ad script off and back on.
 */
using UnityEngine;

/*
 * SceneSetup.cs
 * This will do the setup for enabling controls and preparing for spawning enemies.
 */
 
 public class SceneSetup : MonoBehaviour
 {
 	private Transform[] spawnPoints;
	
	private GameObject[] botSpawnPointList;
	
	// predefined bot to instantiate
	private GameObject botGameObject;

	// store current game rule
	private GameRule gameRule;

	private GameData gameDataRef;

	private float elapsedRespawnTime = 0f;

 	private float minRespawnInterval = 3f;

	public SceneSetup() {
		
	}

	private CharacterMotor playerCharMotor;

	private MouseLook mouseLook;

	private FPSInputController FPSInputController;

	private TouchController TouchController;

	private MouseLook mouseLookCamera;

	private GoogleMobileAdsScript playerAds;

	private int spawnWPIndex;

	private static SceneSetup instanceRef;

	public static SceneSetup getInstance()
	{
		return instanceRef;
	}

	private void Awake() 
	{
		if(instanceRef==null)
		{	
			instanceRef = this;
		}

		gameDataRef = GameData.getInstance();

		if(gameDataRef!=null)
			gameDataRef.activeBotsHT.Clear();

		botSpawnPointList = GameObject.FindGameObjectsWithTag("BotSpawnPoint");

		spawnPoints = new Transform[botSpawnPointList.Length];
		int i = 0;
		foreach(GameObject obj in botSpawnPointList)
		{
			spawnPoints[i] = obj.transform;
			i++;
		}	 

		botGameObject = GameObject.Find("ChickenBot");

		// instantiate bots according to the game rule bot number

		for(int j=0;j<gameDataRef.gameRule.Numbot;j++)
		{
			instantiateRandomBot();
		}

		GameObject playerGameObject = GameObject.Find("Player");

		GameObject mainCameraGameObject = GameObject.Find("Main Camera");
		
		if(playerGameObject!=null) 
		{
			Transform playerTransform = playerGameObject.transform;	
			if(!playerTransform) {
				Debug.LogError("Player doesn't exist.. Please add one with Tag named 'Player'");
			}
			playerCharMotor 		= playerGameObject.GetComponent<CharacterMotor>();

			mouseLook 				= playerGameObject.GetComponent<MouseLook>();
			FPSInputController 		= playerGameObject.GetComponent<FPSInputController>();
			TouchController 		= playerGameObject.GetComponent<TouchController>();
			mouseLookCamera 		= mainCameraGameObject.GetComponent<MouseLook>();
			playerAds 				= playerGameObject.GetComponentInChildren<GoogleMobileAdsScript>();

			var inputIF = PlayerPrefs.GetInt("InputIF");
			
			// A missing InputIF key reads as 0, so touch is the default; any non-zero value
			// selects the keyboard path with mouse look and the character motor.
			if(inputIF == 0) // touch
			{ 
				playerCharMotor.enabled = false;
				mouseLook.enabled = false;
				FPSInputController.enabled = false;
				TouchController.enabled = true;
				mouseLookCamera.enabled = false;
			}
			else // keyboard
			{
				playerCharMotor.enabled = true;
				mouseLook.enabled = true;
				FPSInputController.enabled = true;
				TouchController.enabled = false;
				mouseLookCamera.enabled = true;
			}
		}
		else 
		{
			Debug.LogError("GameData::getCurrentPlayerCharacter() - Player object null!!!!");
		}
		
	}
	
	public void enableControls(bool enable)
	{				
		// Returns without changes when no active object is named Player; disabling also turns off
		// the touch controller and the ad script.
		if(GameObject.Find("Player")==null)
		{
			return;
		}

		if(enable)
		{
			var inputIF = PlayerPrefs.GetInt("InputIF");
					
			if(inputIF == 0) // touch
			{ 
				playerCharMotor.enabled = false;
				mouseLook.enabled = false;
				FPSInputController.enabled = false;
				TouchController.enabled = true;
				mouseLookCamera.enabled = false;
			}
			else // keyboard
			{
				playerCharMotor.enabled = true;
				mouseLook.enabled = true;
				FPSInputController.enabled = true;
				TouchController.enabled = false;
				mouseLookCamera.enabled = true;
			}				
			
			playerAds.enabled = true;
		}
		else
		{
			
			playerCharMotor.enabled = false;
			mouseLook.enabled = false;
			FPSInputController.enabled = false;
			TouchController.enabled = false;
			mouseLookCamera.enabled = false;
			playerAds.enabled = false;
		}
	}

	void Start()
	{
		gameDataRef.deadBots = 0;
	}

		
	void Update()
	{
		//check if bots destoryed if yes then respawn within 3 seconds
		elapsedRespawnTime += Time.deltaTime;
				
		// The timer keeps running while the bot count is full, so after a long quiet spell a lost
		// bot is replaced on the next frame; e.g. at 10 s elapsed one bot spawns and the timer
		// resets to 0, and the next waits more than 3 s.
		if(gameDataRef.activeBotsHT.Count < gameDataRef.getGameRule().Numbot && elapsedRespawnTime > minRespawnInterval)
		{
			// needs to respawn a new bot here.
			instantiateRandomBot();
			elapsedRespawnTime = 0f;
		}
	}

	// instantiate random bot method
	private void instantiateRandomBot()
	{
		// The do-while redraws until the index differs from the last one unless there is only one
		// point; e.g. with 3 points and last index 1, it stops on 0 or 2. spawnWPIndex starts at
		// 0, so the first bot also avoids point 0 when there are several.
		int lastSpawnWPIndex = spawnWPIndex;

		do
		{
			spawnWPIndex = Random.Range(0, spawnPoints.Length);
		}while(spawnWPIndex==lastSpawnWPIndex && spawnPoints.Length > 1);

		// The template is switched on only around Instantiate, so the clone is created active
		// while the template goes back to inactive.
		botGameObject.SetActive(true);

		GameObject botInstance = (GameObject)Object.Instantiate(botGameObject, spawnPoints[spawnWPIndex].position, spawnPoints[spawnWPIndex].rotation);
		botGameObject.SetActive(false);
		botInstance.gameObject.SetActive(true);

		gameDataRef.activeBotsHT.Add(botInstance.transform.GetInstanceID(), botInstance);
	}
 }
