/*
 * Sets up a multiplayer scene and keeps it stocked with bots. Awake clears the shared active-bot
 * table and collects the tagged spawn points. It also finds the bot template and picks touch or
 * mouse/keyboard control from a stored preference. Update then clones the template at a random
 * spawn point whenever fewer bots are active than the game rule allows. Each clone is recorded in
 * the shared table.
 */
using UnityEngine;


public class MPSceneSetup : MonoBehaviour {
		
		private Transform[] spawnPoints;
		private GameObject[] botSpawnPointList;
		private  GameObject botGameObject;
		private float minRespawnInterval = 3.0f;
		private GameRule gameRule;
		private GameData gameDataRef;
		private float elapsedRespawnTime;
		private int spawnWPIndex;
		
		void Awake() {
		
				gameDataRef = GameData.getInstance ();
				
				if (gameDataRef != null) {
						// Update compares this table's count with the rule's bot limit, so it must
						// start empty for this scene.
						gameDataRef.activeBotsHT.Clear();
				}
				
				botSpawnPointList = GameObject.FindGameObjectsWithTag ("BotSpawnPoint");
				// The array keeps the order in which the tagged objects were found.
				spawnPoints = new Transform[botSpawnPointList.Length];
				int i=0;
				foreach (GameObject bsp in botSpawnPointList) {
						spawnPoints[i] = bsp.transform;
						i++;
				}
				
				// Bots are clones of this scene object, not a prefab.
				botGameObject = GameObject.Find ("ChickenBot");
		
				GameObject playerCharacterSysObj = GameObject.Find ("Player");
				GameObject mainCameraSysObj = GameObject.Find ("Main Camera");
				
				if (playerCharacterSysObj != null) {
						Transform playerTransform = playerCharacterSysObj.transform;
						if (!playerTransform) {
								Debug.LogError ("Player doesn't exist.. Please add one with Tag named 'Player'");
						}
				
												
						CharacterMotor characterMotor = playerCharacterSysObj.GetComponent<CharacterMotor> ();
						MouseLook playerMouseLook = playerCharacterSysObj.GetComponent<MouseLook>();
						FPSInputController fpsInputController = playerCharacterSysObj.GetComponent<FPSInputController> ();
						TouchController touchController = playerCharacterSysObj.GetComponent<TouchController>();
						MouseLook mainCameraMouseLook = mainCameraSysObj.GetComponent<MouseLook>();
						
						// PlayerPrefs.GetInt returns 0 when the key is missing, so an unset
						// preference selects touch control.
						int inputIF = PlayerPrefs.GetInt("InputIF");
							
						// Only 0 means touch. Any other value enables the motor, both look scripts
						// and the FPS controller, and disables touch input.
						if (inputIF == 0)
						{
							characterMotor.enabled = false;
							playerMouseLook.enabled = false;
							fpsInputController.enabled = false;
							touchController.enabled = true;
							mainCameraMouseLook.enabled = false;						
						}
						else
						{
							characterMotor.enabled = true;
							playerMouseLook.enabled = true;
							fpsInputController.enabled = true;
							touchController.enabled = false;	
							mainCameraMouseLook.enabled = true;												
						
						}
				} else {
						Debug.LogError ("GameData::getCurrentPlayerCharacter() - Player object null!!!!");
				}
		}
		
		// Use this for initialization
		void Start () {
			// deadBots is reset here, but active bots are cleared earlier in Awake.
			gameDataRef.deadBots = 0;
		}
		
		// Update is called once per frame
		void Update () {
				// The timer keeps growing while the bot limit is reached. If more than 3 seconds
				// have passed when a bot leaves the table, a replacement spawns on the next frame.
				elapsedRespawnTime += Time.deltaTime;
				if (gameDataRef.activeBotsHT.Count < gameDataRef.getGameRule ().Numbot) {
						if (elapsedRespawnTime > minRespawnInterval) {
								// Only one bot spawns per frame, and the timer resets, so the next
								// bot waits more than 3 seconds.
								instantiateRandomBot ();
								elapsedRespawnTime = 0;
						}
				}		
		}

		void instantiateRandomBot () {

				// Redraws until the index differs from the previous one, so two bots in a row
				// never share a spawn point; a single point is drawn once.
				int prevSpawnWPIndex = spawnWPIndex;
				// spawnWPIndex starts at 0, so with two or more points the first bot never uses
				// point 0.
				do {
				spawnWPIndex = Random.Range (0, spawnPoints.Length);
				} while (spawnWPIndex == prevSpawnWPIndex && spawnPoints.Length > 1);

				GameObject aBotObj = (GameObject)(Instantiate(botGameObject, 
				                                                     spawnPoints[spawnWPIndex].position, 
				                                                     spawnPoints[spawnWPIndex].rotation));
				// Entries are keyed by the clone's transform instance ID.
				gameDataRef.activeBotsHT.Add(aBotObj.transform.GetInstanceID(),aBotObj);																						   
		}

		
}
