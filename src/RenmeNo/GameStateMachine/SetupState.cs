/*
 * Runs the main menu of the state machine, with options, credits and a quit confirmation as
 * sub-screens chosen by four flags. The constructor makes sure the menu scene is loaded, seeds
 * missing preference keys and reads the saved difficulty, input choice, name and score records.
 * ShowIt, called from OnGUI, draws whichever screens have their flag set. Its buttons either
 * change the flags so one screen shows at a time or leave the menu through SwitchState to a play
 * or online setup state. StateUpdate returns to the main menu on Escape, saving the options first
 * if they were open.
 */
using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine
{
	public class SetupState : IStateBase
	{		
		/// <summary>
		/// These four flags pick the visible screen; every button that changes one sets all four,
		/// so only one is true afterwards.
		/// </summary>
		private bool confirmDialog = false;
		private bool optionsDialog = false;
		private bool creditsScreen = false;
		
		/// <summary>
		/// Name edited on the options screen; it is written to preferences only on Back/Save or
		/// Escape.
		/// </summary>
		string pplayerName = string.Empty;
		
		/// <summary>
		/// Zero-based index into comboBoxList, stored in preferences as index + 1 (1 to 3).
		/// </summary>
		private int selectedItemIndex = 0;
		private int selectedInputIndex = 0;

		/// <summary>
		/// Only width and height are used, as the size of every menu button.
		/// </summary>
		private Rect buttnRect = new Rect(0,0,192,112);
		
		private bool mainMenu = true;
		
		GUIContent[] comboBoxList;
		NewComboBox comboBoxControl = new NewComboBox();
		private GUIStyle buttonStyle = new GUIStyle();
		private GUIStyle boxStyle = new GUIStyle();
		private StateManager manager;
		
		private int gameDiffLevel = 1;
		
		private AudioSource musicAudioSource;

		private PlayerCharacter playerCharacter;

		private int playerScoreRecordLevel1 = 0;
		private int playerScoreRecordLevel2 = 0;
		private int playerScoreRecordLevel3 = 0;

		public SetupState(StateManager managerRef)
		{			
		
			Debug.Log("Constructing SetupState");
			manager = managerRef;
			playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter();
			
			// Loads the menu scene only if a different scene is current, e.g. when coming back
			// from a level.
			if (Application.loadedLevelName != "HHLevel0") {
				Application.LoadLevel ("HHLevel0");
			}

			comboBoxList = new GUIContent[3];
			
			comboBoxList[0] = new GUIContent("Normal");
			comboBoxList[1] = new GUIContent("Advanced");
			comboBoxList[2] = new GUIContent("Monster");
			
			
			gameDiffLevel = PlayerPrefs.GetInt("GameDiffLevel");
			Debug.Log("GameDiffLevel : "+gameDiffLevel);
			
			// A saved difficulty from 1 to 3 selects index 0 to 2; anything else, including 0 from
			// a missing key, resets to Normal and is saved.
			if(gameDiffLevel > 0 && gameDiffLevel <= 3) { 
				selectedItemIndex = gameDiffLevel -1;
			}
			else
			{
				selectedItemIndex = 0;
				PlayerPrefs.SetInt("GameDiffLevel", 1);
				gameDiffLevel = 1;
			}
			
			// Seeds a missing input choice with 0; the read below then returns the stored value
			// either way.
			if (!PlayerPrefs.HasKey("InputIF"))
			{
				PlayerPrefs.SetInt("InputIF", 0);
				selectedInputIndex = 0;
				
			}
			
			selectedInputIndex = PlayerPrefs.GetInt("InputIF");
			
			pplayerName = PlayerPrefs.GetString(PLAYERNAME_PREFS_VARNAME);
			// GetString returns an empty string for a missing key, so it is the key check that
			// triggers a generated name.
			if (pplayerName == null || !PlayerPrefs.HasKey(PLAYERNAME_PREFS_VARNAME))
			{
				// Takes 5 digits from the middle of the current tick count, so first-run names
				// differ between runs.
				pplayerName = "Player" + System.DateTime.UtcNow.Ticks.ToString().Substring(5, 5);	
				PlayerPrefs.SetString(PLAYERNAME_PREFS_VARNAME, pplayerName);
				
			}
			
			musicAudioSource = GameObject.Find("Music").GetComponent<AudioSource>();
			
			
			musicAudioSource.enabled = (PlayerPrefs.GetInt("enableMusic") == 1);
			// Stops the intro music when the menu opens.
			manager.gameDataRef.introMusicAS.Stop();

			// Seeds the three score records and their holder names so the menu labels have values
			// to show on a first run.
			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel1")) {
				PlayerPrefs.SetInt("PlayerScoreRecordLevel1", 0);
			}
			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel2")) {
				PlayerPrefs.SetInt("PlayerScoreRecordLevel2", 0);
			}
			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel3")) {
				PlayerPrefs.SetInt("PlayerScoreRecordLevel3", 0);
			}

			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel1Name")) {
				PlayerPrefs.SetString("PlayerScoreRecordLevel1Name", "<none>");
			}
			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel2Name")) {
				PlayerPrefs.SetString("PlayerScoreRecordLevel2Name", "<none>");
			}
			if (!PlayerPrefs.HasKey("PlayerScoreRecordLevel3Name")) {
				PlayerPrefs.SetString("PlayerScoreRecordLevel3Name", "<none>");
			}

			playerScoreRecordLevel1 = PlayerPrefs.GetInt("PlayerScoreRecordLevel1");
			playerScoreRecordLevel2 = PlayerPrefs.GetInt("PlayerScoreRecordLevel2");
			playerScoreRecordLevel3 = PlayerPrefs.GetInt("PlayerScoreRecordLevel3");

			// Seeding 1 keeps the Continue button hidden until a higher level has been stored.
			if (!PlayerPrefs.HasKey("GamePlayLevel")) {
				PlayerPrefs.SetInt("GamePlayLevel", 1);
			}

			manager.gameDataRef.isMultiPlayer = false;
		}

		public static string PLAYERNAME_PREFS_VARNAME = "PlayerName";

		public void StateUpdate()
		{
			// Escape always returns to the main menu; options are saved first only if that screen
			// was open, and this path does not store the touch sensitivity.
			if(Input.GetKey(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Escape)){
				
				if (optionsDialog)
				{
					PlayerPrefs.SetInt("GameDiffLevel", selectedItemIndex+1);
					PlayerPrefs.SetString(PLAYERNAME_PREFS_VARNAME, pplayerName);
					
					PlayerPrefs.SetInt("enableSound", GameData.enableSound?1:0);
					PlayerPrefs.SetInt("enableMusic", GameData.enableMusic?1:0);
					
					
					PlayerPrefs.Save();
				}
				creditsScreen = false;
				confirmDialog = false;
				mainMenu = true;
				optionsDialog = false;
			}
			
		}
		
		public void ShowIt()
		{
			
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			// Shows the cursor on every menu draw, since the play state hides it.
			Screen.showCursor = true;
			
			GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), manager.gameDataRef.beginStateSplash, ScaleMode.ScaleAndCrop);
			
			if (mainMenu)
			{	
				GUI.Box(new Rect((Screen.width/2)-256,(Screen.height/2)-128,512,256), manager.gameDataRef.logo);
				
				// Reads the name from preferences rather than the edited field, so a changed name
				// shows here only after it has been saved.
				GUI.Label(new Rect(Screen.width-500, 20, 450, 30), "Player : "+PlayerPrefs.GetString (PLAYERNAME_PREFS_VARNAME), GUI.skin.GetStyle("bannerStyle"));

                GUI.Label(new Rect(Screen.width-500, 80, 450, 30), "Score Records :" , GUI.skin.GetStyle("bannerStyle"));

				GUI.Label(new Rect(Screen.width-450, 110, 450, 30), "Normal : " + playerScoreRecordLevel1 + " ("+PlayerPrefs.GetString ("PlayerScoreRecordLevel1Name")+")" , GUI.skin.GetStyle("bannerStyle"));
				GUI.Label(new Rect(Screen.width-450, 140, 450, 30), "Advanced : " + playerScoreRecordLevel2 + " ("+PlayerPrefs.GetString ("PlayerScoreRecordLevel2Name")+")" , GUI.skin.GetStyle("bannerStyle"));
				GUI.Label(new Rect(Screen.width-450, 170, 450, 30), "Monster : " + playerScoreRecordLevel3  + " ("+PlayerPrefs.GetString ("PlayerScoreRecordLevel3Name")+")", GUI.skin.GetStyle("bannerStyle"));

				// Buttons stack downward from y 25, one button height (112) apart.
				Rect buttonRect = new Rect(15, 5, buttnRect.width, buttnRect.height);
				buttonRect.y += 20;

				if(GUI.Button(buttonRect, "New Game"))
				{

					creditsScreen = false;
					confirmDialog = false;
					optionsDialog = false;
					mainMenu = false;
					
					// new game
					PlayerPrefs.SetInt("GamePlayLevel", 1);
					
					// If no character has been fetched the reset is skipped; the play state
					// fetches and refills it later.
					if(playerCharacter != null)
					{
						playerCharacter.score = 0;
						playerCharacter.health = GameData.maxHealth;
						playerCharacter.ammo = GameData.maxAmmo;
					}
				
					manager.gameDataRef.isMultiPlayer = false;
					
					// Always starts at level 1; the play state constructor loads that level's
					// scene.
					manager.SwitchState(new  PlayStateScene (manager, 1));
				}

				// Continue appears only when a level above 1 is stored; when hidden, the buttons
				// below move up one slot, e.g. Online Arena at y 137 instead of 249.
				if (PlayerPrefs.HasKey("GamePlayLevel") && PlayerPrefs.GetInt("GamePlayLevel") > 1) {
					buttonRect.y += buttnRect.height;
					if(GUI.Button(buttonRect, "Continue Game"))
					{

						creditsScreen = false;
						confirmDialog = false;
						optionsDialog = false;
						mainMenu = false;

						if(playerCharacter != null)
						{
							// Restores the stored score if there is one, otherwise starts from 0,
							// while health and ammo are always refilled.
							if (PlayerPrefs.HasKey("GamePlayScore"))
							{
								playerCharacter.score = PlayerPrefs.GetInt("GamePlayScore");
							}
							else
							{
								playerCharacter.score = 0;
							}
							playerCharacter.health = GameData.maxHealth;
							playerCharacter.ammo = GameData.maxAmmo;
						}
						
						manager.gameDataRef.isMultiPlayer = false;
						
						// Resumes at the stored level rather than level 1.
						manager.SwitchState(new  PlayStateScene (manager, PlayerPrefs.GetInt("GamePlayLevel")));
					}
				}

				
				
				// multi
				buttonRect.y += buttnRect.height;
				if(GUI.Button(buttonRect, "Online Arena"))
				{

						if(playerCharacter != null)
						{
							playerCharacter.score = 0;
							playerCharacter.health = GameData.maxHealth;
							playerCharacter.ammo = GameData.maxAmmo;
						}
						
						// Marks multiplayer so the pause dialog in StateManager runs the online
						// cleanup when leaving back to the menu.
						manager.gameDataRef.isMultiPlayer = true;
						
					manager.SwitchState(new MPSetupState(manager));
				}


				buttonRect.y += buttnRect.height;
				if(GUI.Button(buttonRect, "Options"))
				{
					
					creditsScreen = false;
					confirmDialog = false;
					mainMenu = false;
					optionsDialog = true;
					
				}
				
				
				buttonRect.y += buttnRect.height;
				if(GUI.Button(buttonRect, "Credits"))
				{
					
					mainMenu = false;
					confirmDialog = false;
					optionsDialog = false;
					creditsScreen = true;
					
				}
				
				buttonRect.y += buttnRect.height;
				if(GUI.Button(buttonRect, "Quit"))
				{
					
					optionsDialog = false;
					creditsScreen = false;
					confirmDialog = true;
					mainMenu = false;
					
				}


				
			}
			
			if (optionsDialog)
			{
				
				manager.gameDataRef.isMultiPlayer = false;
				
				GUI.Box(new Rect((Screen.width/2) - 128, 
				                 (Screen.height/2) - 64,
				                 256, 
				                 128), manager.gameDataRef.logo);

                
				GUI.Label(new Rect(20,10,200,30), "Options", GUI.skin.GetStyle("bigBannerStyle"));

				GUI.Label(new Rect(20,80,200,30), "Player Name" , GUI.skin.GetStyle("bannerStyle"));
				
				// The field accepts up to 20 characters, but the clamp below keeps at most 14.
				pplayerName = GUI.TextField(new Rect(20, 120, 350, 40), pplayerName, 20);
				
				if (pplayerName != null)
				{
					// Runs on every draw, so a name never stays below 3 characters: "Al" becomes
					// "Alx", and deleting all text yields "xxx".
					if (pplayerName.Length < 3)
					{
						while (pplayerName.Length < 3)
						{
							pplayerName += "x";
						}
					}
					else 
						if (pplayerName.Length > 14)
						{
							pplayerName = pplayerName.Substring(0, 14);
						}
				}


                GUI.Label(new Rect(20,190,350,30), "Difficulty Level :", GUI.skin.GetStyle("bannerStyle"));
                
                // Three toggles act as radio buttons: clicking an unselected one sets the index,
                // while clicking the selected one returns false and changes nothing, so exactly
                // one stays selected.
                if(GUI.Toggle(new Rect(20, 240, 200, 30), selectedItemIndex==0, comboBoxList[0]))
                {
                    selectedItemIndex = 0;
                }

                if(GUI.Toggle(new Rect(20, 270, 200, 30), selectedItemIndex==1, comboBoxList[1]))
                {
                    selectedItemIndex = 1;
                }

                if(GUI.Toggle(new Rect(20, 300, 200, 30), selectedItemIndex==2, comboBoxList[2]))
                {
                    selectedItemIndex = 2;
                }
				
				// turn sensitivity
				
				GUI.Label(new Rect(20,370,450,30), "Touch turn sensitivity :", GUI.skin.GetStyle("bannerStyle"));
				// The new value takes effect in game data at once but is saved only by Back/Save.
				manager.gameDataRef.touchSensitivity = GUI.HorizontalSlider (new Rect (20f, 400f, 300f, 30f), manager.gameDataRef.touchSensitivity, 0.0f, 1.0f);
				
				
				GameData.enableSound = GUI.Toggle(new Rect(20, 440, 250, 30), GameData.enableSound, GameData.enableSound ? "Sound On" : "Sound Off");
				
				
				GameData.enableMusic = GUI.Toggle(new Rect(20, 490, 250, 30), GameData.enableMusic, GameData.enableMusic ? "Music On" : "Music Off");
				
				// The music toggle is applied to the audio source on every draw, so it is heard at
				// once though saved later.
				if (musicAudioSource !=null)
				{
					musicAudioSource.enabled = GameData.enableMusic;
				}
				else
				{
					Debug.Log("musicAudioSource is null : " + musicAudioSource);
				}
				
				
				if(GUI.Button(new Rect(20,530, buttnRect.width, buttnRect.height),"Back/Save"))
				{
					
					creditsScreen = false;
					confirmDialog = false;
					mainMenu = true;
					optionsDialog = false;		
					
					// Writes every option, including touch sensitivity, and flushes preferences to
					// disk.
					PlayerPrefs.SetFloat("TouchSensitivity", manager.gameDataRef.touchSensitivity);
					PlayerPrefs.SetInt("GameDiffLevel", selectedItemIndex+1);
					
					PlayerPrefs.SetString(PLAYERNAME_PREFS_VARNAME, pplayerName);
					
					
					PlayerPrefs.SetInt("enableSound", GameData.enableSound?1:0);
					
					PlayerPrefs.SetInt("enableMusic", GameData.enableMusic?1:0);
					
					
					PlayerPrefs.Save();
					
				}
				
			}
			
			// Quit confirmation; Yes ends the application and No returns to the main menu.
			if (confirmDialog)
			{
				GUI.Label(new Rect(20,50,400,80), "Do yuo really want to quit? : " , GUI.skin.GetStyle("bigBannerStyle"));
				Rect buttonRect = new Rect(50, 50, buttnRect.width, buttnRect.height);
				buttonRect.y += 150;

				if(GUI.Button(buttonRect, "Yes"))
				{
					
					confirmDialog = false;
					creditsScreen = false;
					optionsDialog = false;
					mainMenu = false;
					Application.Quit();
				}

				buttonRect.y += buttonRect.height;
				if(GUI.Button(buttonRect, "No"))
				{
					
					creditsScreen = false;
					confirmDialog = false;
					optionsDialog = false;
					mainMenu = true;
				}
				
			}
			
			// Credits screen; it clears the multiplayer flag and keeps the main menu hidden while
			// shown.
			if (creditsScreen)
			{
				manager.gameDataRef.isMultiPlayer = false;
				mainMenu = false;
				
				GUI.Box(new Rect((Screen.width/2) - 128, 
				                 (Screen.height/2) - 64,
				                 256, 
				                 128), manager.gameDataRef.logo);
				
				GUI.Label(new Rect(20,10,400,30), "Credits", GUI.skin.GetStyle("bigBannerStyle"));
				
				GUI.Label(new Rect(20,70,400,30), " Dev : Alex Marlow", GUI.skin.GetStyle("bannerStyle"));

				GUI.Label(new Rect(20,100,400,30), " Arts : Jordan Vey", GUI.skin.GetStyle("bannerStyle"));  

				GUI.Label(new Rect(20,130,400,30), " Anim : Sam Corbin", GUI.skin.GetStyle("bannerStyle"));

				GUI.Label(new Rect(20,160,400,30), " Test : Robin Hale", GUI.skin.GetStyle("bannerStyle"));  			
				
				GUI.Label(new Rect(20,200,500,60), " Cheers! Chicks Attack! Talderen It (c) 2015");
				
				GUI.Label(new Rect(20,230,500,60), " Some sound effects were taken from http://www.freesfx.co.uk.");
				
				GUI.Label(new Rect(20,270,500,60), " Some 3D models in this game were taken from www.turbosquid.com - Thanks!");
				
				
				GUI.Label(new Rect(20,340,480,140), " Disclaimer : please note that no animal was\n harmed during this game making, nor\n chicken has ever been abused!\n Hey, always take care of animals!");
				
				if(GUI.Button(new Rect(20,480, buttnRect.width, buttnRect.height),"Back"))
				{
					creditsScreen = false;
					confirmDialog = false;
					optionsDialog = false;
					mainMenu = true;
				}
				
			}
			
			
		}
		
	}
	

}
