/*
 * Runs the multiplayer play phase of a level. The constructor loads the level scene, resets the
 * static match state and pushes the initial status through AppwarpInit; then it either claims room
 * master or asks the owner for the game time. StateUpdate runs each frame: it caches the player
 * character once the level is loaded, then waits for goFlag before it advances the match clock,
 * handles death and ends the match at matchTime. ShowIt draws a loading screen, then a waiting
 * banner that polls readiness once per second until goFlag is set, then the HUD. The static send
 * methods broadcast prefixed chat strings through WarpClient.
 */
using UnityEngine;
using com.shephertz.app42.gaming.multiplayer.client;
using System.Collections;
using System.Collections.Generic;

namespace RenmeNo.GameStateMachine
{
	public class MPPlayStateScene : IStateBase
	{
		
		/// <summary>
		/// Match clock in seconds. It is reset on construction and advanced only while goFlag is
		/// set, and sendGameTimeMsgToAllPlayers sends it to other players.
		/// </summary>
		public static float gameElapsedTime = 0;
		/// <summary>
		/// Match length in seconds. StateUpdate ends the match when the truncated clock reaches it,
		/// and the HUD shows matchTime minus the clock, clamped at 0.
		/// </summary>
		public static int matchTime = 120;
		/// <summary>
		/// Maps targetId to Target. The constructor clears it and, in this code, refills it only
		/// when respawning; the HUD draws one silo icon per entry.
		/// </summary>
		public static Hashtable targets = new Hashtable();
		public static bool gotILoseMsg = false;
		public static string winningPlayer = string.Empty;
		public static List<string> damageProps = new List<string>();
		public static List<string> scoreProps = new List<string>();

		private StateManager manager;
		private Transform[] waypoints;
		private GameObject[] pointList;
		private GameObject botGameObject;
		private PlayerCharacter playerCharacter;
		private AudioSource musicAudioSource;
		private string levelName = string.Empty;
		public int numberOfTargets = 4;
		/// <summary>
		/// Recomputed every HUD frame as matchTime minus the whole seconds elapsed.
		/// </summary>
		private int timeLeft = 90;
		/// <summary>
		/// qty and currentAvgFPS hold the sample count and the running mean for
		/// UpdateCumulativeMovingAverageFPS.
		/// </summary>
		private int qty;
		private float currentAvgFPS;
		public static Dictionary<string, object> currentRoomProperties;
		public static Dictionary<string, object> currentRoomScores;
		public static Dictionary<string, object> currentRoomHealths;

		/// <summary>
		/// Sums frame time while waiting for players and is reset each time it passes one second,
		/// so readiness polls happen about once per second.
		/// </summary>
		private float elapsedTime = 0.0f;
		/// <summary>
		/// Ensures the match-end step in StateUpdate runs only once per instance.
		/// </summary>
		private bool gameOver = false;
		public static int maxScore = 0;
		public static string winnerPlayerName = string.Empty;

		public bool respawning;
		/// <summary>
		/// Counts readiness polls; once it passes 20 (about 21 seconds of waiting), goFlag is
		/// forced true.
		/// </summary>
		public int retry = 0;
		/// <summary>
		/// StateUpdate holds the clock until this is true; ShowIt resets it to false whenever the
		/// player character is missing or another level is loading.
		/// </summary>
		public static bool goFlag = false;
		/// <summary>
		/// This flag and the next make the ready and playing notifications one-shot per waiting
		/// period, and both are reset together with goFlag.
		/// </summary>
		private bool notifiedReadiness = false;
		private bool notifiedStartPlay = false;
		public static bool lastHitter = false;
		
		/// <summary>
		/// With respawn true the player is rejoining: the score is kept, targets are collected from
		/// the scene and the player does not wait for others to be ready.
		/// </summary>
		public MPPlayStateScene(StateManager managerRef, int playLevel, WarpClient warpClientRef, bool respawn) 
		{
			respawning = respawn;

			Debug.Log("Constructing MPPlayStateScene");

			// Clearing first matters because Hashtable.Add throws on a duplicate key, and the
			// respawn branch adds ids again.
			if(targets != null)
			{
				targets.Clear();
			}

			gameElapsedTime = 0;

			manager = managerRef;
			
			manager.gameDataRef.currentPlayLevel = playLevel;
			levelName = "HHLevel" + playLevel + "MP";
			Debug.Log("levelName : " + levelName);
			// Loads only when a different scene is current, so building the state again in the
			// same level does not reload it.
			if(Application.loadedLevelName != levelName)
			{
				Application.LoadLevel(levelName);
			}
			
			Screen.showCursor = false;

			// A missing or zero stored difficulty becomes 1 in both the prefs and the game data;
			// any other stored value is used as is.
			if (PlayerPrefs.GetInt("GameDiffLevel") == 0 || !PlayerPrefs.HasKey("GameDiffLevel"))
			{
				PlayerPrefs.SetInt("GameDiffLevel", 1);
				manager.gameDataRef.currentDiffLevel = 1;
			}
			else
			{
				manager.gameDataRef.currentDiffLevel = PlayerPrefs.GetInt("GameDiffLevel");
			}
			
			if (musicAudioSource == null && GameObject.Find("Music") != null)
			{
				musicAudioSource = GameObject.Find("Music").GetComponent<AudioSource>();
				// An absent enableMusic key reads as 0, which leaves the music disabled.
				musicAudioSource.enabled = PlayerPrefs.GetInt("enableMusic") == 1 ? true : false;
			}

			// Appended on every construction; the static list is not cleared here.
			damageProps.Add("targetDamage"+1);
			damageProps.Add("targetDamage"+2);
			damageProps.Add("targetDamage"+3);
			damageProps.Add("targetDamage"+4);

			if(respawning)
			{
				// Clearing the cached character makes StateUpdate fetch it again and reset health
				// and ammo.
				playerCharacter = null;
				GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("Target");
				foreach (GameObject targetGO in targetObjects)
				{
					Target targetObj = targetGO.GetComponent<Target>();
					// Each object tagged Target must carry a Target component, and ids must be
					// unique or Add throws.
					targets.Add(targetObj.targetId, targetObj);
				}
			}

			manager.StartCoroutine(AppwarpInit.getInstance().updateLocalTargetsStatus());

			if(!respawning)
			{
				// Only a fresh start resets the server-side score to 0; a respawn keeps it.
				manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPScore(0));
			}

			AppwarpInit.getInstance().sendUpdateScoreMsgToOtherPlayers();
			if(SceneSetup.getInstance() != null)
			{
				SceneSetup.getInstance().enableControls(true);
			}

			// The room creator claims room master under its stored player name and clears the flag
			// so it does not claim again; every other player asks the owner for the current game
			// time instead.
			if(MPSetupState.IamRoomCreator)
			{
				AppwarpInit.getInstance().updateRoomMaster(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
				MPSetupState.IamRoomCreator = false;
			}
			else
			{
				Debug.Log("MPPlayStateScene.sendAskGameTimeMsgForRoomOwnerPlayer ()!");
				sendAskGameTimeMsgForRoomOwnerPlayer();
			}
			retry = 0;
		}

		//---------------------------------------------------------------

		private string formatTimeLeft(int pTimeLeft)
		{
		    // For example, 75 gives 1 and 15, so "1:15"; 65 gives 1 and 5, and the padding branch
		    // makes "1:05".
		    int vMinutes = pTimeLeft / 60;
		    int vSeconds = pTimeLeft % 60;

		    if(vSeconds < 10)
		    {
		        return(string.Empty+vMinutes+":0"+vSeconds);
		    }
		   	else
		    {
		        return(string.Empty+vMinutes+":"+vSeconds);
		    }
		}
		//---------------------------------------------------------------
		public void StateUpdate()
		{
			// Does nothing while a different level is still loading.
			if(Application.isLoadingLevel && Application.loadedLevelName != levelName)
			{
				return;
			}

			//------------------------------------------------------
			if(playerCharacter == null)
			{
				//If started, initialize player character
				playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter();

				//Restore health and ammo after reconnecting or playing again
				playerCharacter.health = GameData.maxHealth;
				playerCharacter.ammo = GameData.maxAmmo;

				//Cache respaw position
	        	playerCharacter.MPrespawn();

				//Reset score unless respawning
				if(!respawning)
				{
					playerCharacter.score = 0;
				}
			}
			else
			{
				// Until every player is ready, the clock stays frozen.
				if(!goFlag)
				{
					return;
				}
				gameElapsedTime += Time.deltaTime;
				
				//If scene is loaded and player is not dead
				//Behave accordingly
				
				if(playerCharacter != null && playerCharacter.health <= 0)
				{
					Debug.Log("Player dead!!");
					// On death the room master role is handed off and the death is broadcast; only
					// level 1 leaves this state from here, so on other levels this block runs
					// again each frame while health stays at or below 0.
					AppwarpInit.getInstance().setNewRoomMaster();
					MPSetupState.sendIDieMsgToOtherPlayers();

					if(manager.gameDataRef.currentPlayLevel == 1)
					{
						manager.SwitchState(new MPLostStateScene(manager, WarpClient.GetInstance()));
					}
				}


				// The cast truncates, so 119.9 gives 119 and the match ends on the first frame at
				// or past 120 seconds; it applies only to level 1.
				if(((int)gameElapsedTime >= matchTime) && manager.gameDataRef.currentPlayLevel == 1 && !gameOver)
				{
					gameOver = true;
					//Send Allow match end msg if I'm the actual room owner
					if(MPSetupState.amITheRoomOwner())
					{
						sendEndPlaytMsgToOtherPlayers(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
					}
					AppwarpInit.getInstance().endMatch();
				}

			}

		}	
		//--------------------------------------------------
		public static void destroyTarget(int targetId)
		{
			GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("Target");
			foreach (GameObject targetGO in targetObjects)
			{
				Target targetObj = targetGO.GetComponent<Target>();
				if(targetObj != null)
				{
					if(targetObj.targetId == targetId && !targetObj.destroyed)
					{
						targetObj.destroySilo();
					}
				}
			}
		}
		//---------------------------------------------------------------
		public void ShowIt()
		{
			//First display the UI
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			
			
			if(playerCharacter == null || (Application.isLoadingLevel && Application.loadedLevelName != levelName))
			{
				// Resetting here means every new load goes through the readiness handshake again.
				goFlag = false;
				notifiedReadiness = false;
				notifiedStartPlay = false;


				GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), manager.gameDataRef.beginStateSplash, ScaleMode.StretchToFill);
				GUI.Label(new Rect(20, 20, 550, 40), "Loading level "+manager.gameDataRef.currentPlayLevel+" ... Please wait!", manager.gameDataRef.guiSkin.GetStyle("bigBannerStyle"));
	            GUI.Label(new Rect(20, 100, 550, 40), "Fire all eggs you can grab,\n tear down all SILOS\n and ...RUN!!", manager.gameDataRef.guiSkin.GetStyle("bigBannerStyle"));
			}
			else
			{
				if(!goFlag)
				{
					//Now in proper scene and playing, display the UI components
					
					elapsedTime += Time.deltaTime;
					GUI.Label(new Rect(20, 10, 550, 40), "Waiting for other players... ", manager.gameDataRef.guiSkin.GetStyle("bigBannerStyle"));
					if(!notifiedReadiness)
					{
						sendReadyToPlaytMsgToOtherPlayers(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
						manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.READY_STATUS));
						notifiedReadiness = true;
					}

					if(elapsedTime > 1.0f)
					{
						elapsedTime = 0;
						//check readiness state in order to set GO flag to true
						if(!respawning)
						{
							// This method sets goFlag only after more than 20 polls; it starts the
							// status check coroutine but does not read its result.
							if(retry > 20)
							{
								goFlag = true;
							}
							else
							{
								manager.StartCoroutine(AppwarpInit.getInstance().checkPlayersStatus(AppwarpInit.READY_STATUS));
								retry ++;
							}
						}
						else
						{
							//A respawning player does not wait until all players are ready
							goFlag = true;
						}
					}
				}
				else
				{
					if(!notifiedStartPlay)
					{
						manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.PLAYING_STATUS));
						// Only the room owner on a fresh start announces the start of play.
						if(MPSetupState.amITheRoomOwner() && !respawning)
						{
							//Room owner sends msg about game start
							sendStartPlaytMsgToOtherPlayers(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
						}
						notifiedStartPlay = true;
					}
	
					timeLeft = matchTime - (int)gameElapsedTime;

					GUI.DrawTexture (new Rect (Screen.width/2 - 100, Screen.height/2 - 100, 200, 200), manager.gameDataRef.crossHair, ScaleMode.ScaleToFit);		
					
		            //Points/kills info
					GUI.DrawTexture (new Rect (10, 10, 50, 50), manager.gameDataRef.playerIcon, ScaleMode.ScaleToFit);		
		            // health/11 picks the icon: 100 gives 9 and 55 gives 5, so healthStatus needs
		            // an entry for every health value up to maxHealth divided by 11.
		            GUI.DrawTexture (new Rect (50, 10, 50, 50), manager.gameDataRef.healthStatus[playerCharacter.health/11], ScaleMode.ScaleToFit);		
		            GUI.Label (new Rect (80, 10, 100, 50), string.Empty+playerCharacter.score, "bigBannerStyle");

					GUI.DrawTexture (new Rect (Screen.width/2 - 140,10, 25, 25), manager.gameDataRef.timeLeftClock, ScaleMode.ScaleToFit);
					GUI.Label (new Rect (Screen.width/2 - 100, 10, 100, 50), string.Empty+formatTimeLeft((timeLeft >= 0 ? timeLeft : 0)), GUI.skin.GetStyle("bigBannerStyle"));

					int targetsListIdx = 0;
					int dmgVal = 0;
					foreach (DictionaryEntry de in targets )
			        {
						targetsListIdx++;
						// Each 20 damage is one level, capped at 5, and the icon index is 5 minus
						// that level: 0 damage gives index 5, 45 gives index 3 and 100 or more
						// gives index 0. Hashtable order is unspecified, so icon slots do not
						// follow target id.
						dmgVal = (int)(((Target)de.Value).localDamage/20);
						GUI.DrawTexture (new Rect (Screen.width - 250 + targetsListIdx *50, 10, 50, 50), manager.gameDataRef.silosStatus[5 - (dmgVal <= 5 ? dmgVal : 5)], ScaleMode.ScaleToFit);
					}

					//Ammunition
					for(int i = 0; i < playerCharacter.ammo; i++)
					{
						// One icon per round of ammo, 30 px apart, drawn to the right of the
						// screen centre.
						GUI.DrawTexture (new Rect (Screen.width/2 + i*30, 10, 30, 30), manager.gameDataRef.ammoIcon, ScaleMode.ScaleToFit);		
					}
					
				}
			}


		}
		//------------------------------------------------------------
		/// <summary>
		/// Updates the Cumulative Moving Average type of FPS.
		/// </summary>
		/// <returns>The new average FPS value.</returns>
		/// <param name="newFPS">The new FPS value.</param>
		private float UpdateCumulativeMovingAverageFPS(float newFPS)
		{
		    // new average = old average * (n-1)/n + new value /n
		    qty++;
		    // Example: with an average of 60, qty becomes 2 and a new value of 30 gives 60 + (30 -
		    // 60) / 2 = 45.
		    currentAvgFPS += ( (newFPS - currentAvgFPS) / qty );
		
		    return currentAvgFPS;
		}

		//Send messages to others and allow them to destroy the targets and fire bullets under my player nickname
		//Msgs
		public static void sendIFireMsgToOtherPlayers(string senderName)
		{
			// Each message is a fixed prefix followed by the sender name, sent as room chat.
			WarpClient.GetInstance().SendChat("FIRE_"+senderName);
		}

		public static void sendIJumpMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("JUMP_"+senderName);
		}

		public static void sendIReloadMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("RELOAD_"+senderName);
		}
		
		public static void sendTargetHitMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("TARGET_HIT_"+senderName);
		}

		public static void sendStartPlaytMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("START_PLAY_"+senderName);
		}

		//Used to change roomMaster id after room disposal or current room owner death
		public static void sendRoomMasterMsgToOtherPlayers(string roomMaster)
		{
			// Carries the new room master name after the prefix.
			WarpClient.GetInstance().SendChat("ROOMMSTR_"+roomMaster);
		}

		public static void sendReadyToPlaytMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("READY2PLAY_"+senderName);
		}

		public static void sendEndPlaytMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("END_PLAY_"+senderName);
		}

		public static void sendRespawnMsgToOtherPlayers(string senderName)
		{
			WarpClient.GetInstance().SendChat("RESPAWN_"+senderName);
		}

		public static void sendAskGameTimeMsgForRoomOwnerPlayer()
		{
			// The request carries only the prefix, with no sender name.
			WarpClient.GetInstance().SendChat("TIMEOWNERREQ_");
		}

		public static void sendGameTimeMsgToAllPlayers(string destination)
		{
			// The text is the prefix plus the current clock; the destination argument is not part
			// of it.
			WarpClient.GetInstance().SendChat("TIMEOWNERRESP_"+gameElapsedTime);
		}

		public static void sendKickOutMsgToOtherPlayers()
		{
			// Carries the RoomId stored in the prefs.
			WarpClient.GetInstance().SendChat("KICKOUT_"+PlayerPrefs.GetString("RoomId"));
		}

		public static void sendAskForRandIntMsgToOtherPlayers(string senderName)
		{
			// Only the prefix is sent; senderName is not part of the text.
			WarpClient.GetInstance().SendChat("ASKRANDINT_");
		}

	}
}
