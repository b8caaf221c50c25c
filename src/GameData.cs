/*
 * Holds game-wide settings, assets and shared state in one instance that survives scene loads and
 * is reached through getInstance. Awake keeps the first copy and creates its shared sound sources.
 * Start loads sound, music and touch settings from PlayerPrefs and writes defaults for any missing
 * keys. Level rules come from an in-memory table of difficulty and play levels, built on first use
 * and turned into GameRule objects. The class also keeps a registry of player characters by id, a
 * cached reference to the local player's character, and the saved high scores and last-game
 * settings.
 */
using UnityEngine;
using System.Collections;
using System.Data;
using RenmeNo.GameStateMachine;

public class GameData : MonoBehaviour {
    
    [HideInInspector]
    private DataTable table;
    [HideInInspector]
    public GameRule gameRule;

        
    public Texture2D setupStateSplash;
    public Texture2D beginStateSplash;
    public Texture2D lostStateSplash;
    public Texture2D wonStateSplash;
    public Texture crossHair;
    
    public Texture playerIcon;
    public Texture scoreIcon;
    public Texture botsIcon;
    public Texture healthIcon;
    public Texture ammoIcon;
    public Texture disclaimer;
    public Texture logo;
    public Texture[] healthStatus;    
    public Texture[] silosStatus;    
    public Texture2D comboBoxBackground;
    public Texture timeLeftClock;
    public Texture moveOutlineTexture;
    public Texture movePadTexture;
    public Texture jumpButtonTexture;
    public Texture fireButtonTexture;
    public Texture emptyCheckbox;
    public Texture filledCheckbox;   
    
    [HideInInspector]
    public AudioSource crackEggAS;
    [HideInInspector]
    public AudioSource winSoundAS;
    [HideInInspector]
    public AudioSource loseSoundAS;
    [HideInInspector]
    public AudioSource introMusicAS;
    public AudioClip introMusic;
    public AudioClip patrolVoice;
    public AudioClip chaseVoice;
    public AudioClip attackVoice;
    public AudioClip hitVoice;
    public AudioClip dieVoice;
    public AudioClip reloadWeapon;
    public AudioClip launchGrenade;  
    public AudioClip[] jump;    
    public AudioClip crackEgg;
    public AudioClip healVoice;
    public AudioClip winSound;
    public AudioClip loseSound;
    [HideInInspector]
    public int deadBots = 0;

    public int currentPlayLevel;
    [HideInInspector]
    public int achievements=0;
    [HideInInspector]
    public PlayerCharacter playerCharacter;
    public GUISkin guiSkin;
    
    [HideInInspector]
    public Hashtable playerCharacters = new Hashtable();

    [HideInInspector]
    public int activeBots = 1;
    [HideInInspector]
    public int currentDiffLevel=1;
    
    [HideInInspector]
    //HashTable to register the bots in the Multi-Player Game Mode
    public Hashtable activeBotsHT=new Hashtable();
        
    public float touchSensitivity = .5f;
    
    [HideInInspector]
    public static int maxAmmo = 6;
    [HideInInspector]
    public static int maxHealth = 100;   

    public static int REMOTEHIT_SCORE_DELTA = 20;
    public static int REMOTEHIT_FULLDAMAGE_DELTA = 20;
    public static int PLAYERHIT_FULLDAMAGE_DELTA = 20;
       
#region Menu
    // Color channels run from 0 to 1, so the 0-255 values are scaled.
    public static Color normalTextFontColor = new Color(225/255f, 160/255f, 65/255f);
    public static Color hoverTextFontColor = new Color(210/255f, 160/255f, 65/255f);
    public static Color activeTextFontColor = new Color(235/255f, 210/255f, 130/255f);	
    public static Color focusedTextFontColor = new Color(255/255f, 210/255f, 130/255f);		
#endregion    
    /// <summary>
    /// Start overwrites both flags from PlayerPrefs, so before Start runs they hold their default
    /// of true.
    /// </summary>
    public static bool enableSound = true;
    public static bool enableMusic = true;

    /// <summary>
    /// Set by the first Awake; getInstance returns null until then.
    /// </summary>
    private static GameData instanceRef;
    private AudioSource musicAudioSource;
    
    //Check if game is in multi-player mode, the object representing the player is else initialised as a multiplayer player
    [HideInInspector]
    public bool isMultiPlayer=false;
    
    //Time alloted to players to respawn after being killed
    public static float MP_RESPAWN_TIME = 10f;
    
    /// <summary>
    /// The first instance survives scene loads and later copies destroy themselves and return at
    /// once.
    /// </summary>
    public void Awake () {	
        if (instanceRef == null) 
        { 
            instanceRef = this; 
            DontDestroyOnLoad(gameObject); 
        } else { 
            DestroyImmediate(gameObject); 
            return;
        }        
        
        // Only the surviving instance creates these sources, so they live on the persistent
        // object; the intro music loops.
        winSoundAS = AddAudio(winSound, false, false, 1f);
        loseSoundAS = AddAudio(loseSound, false, false, 1f);
        crackEggAS = AddAudio(crackEgg, false, false, 0.8f);        
        introMusicAS = AddAudio(introMusic, true, true, 0.9f);
    }
    
    public static GameData getInstance() {
        return instanceRef;
    }
    
    public void Start() {
        // Settings are stored as 1 or 0, and any nonzero stored value reads as enabled, so 2 also
        // turns sound on.
        if (!PlayerPrefs.HasKey("enableSound")){
            PlayerPrefs.SetInt("enableSound", 1);
            enableSound = true;
        } else {
            enableSound = (PlayerPrefs.GetInt("enableSound") == 0) ? false : true; 
        }
        if (!PlayerPrefs.HasKey("enableMusic")){
            PlayerPrefs.SetInt("enableMusic", 1);
            enableMusic = true;
        } else {
            enableMusic = (PlayerPrefs.GetInt("enableMusic") == 0) ? false : true; 
        }
        if (!PlayerPrefs.HasKey("TouchSensitivity")) {
            PlayerPrefs.SetFloat("TouchSensitivity", 0.5f);
            touchSensitivity = 0.5f;    
        } else {
            touchSensitivity = PlayerPrefs.GetFloat("TouchSensitivity"); 
        }

        // This runs only while no music source is cached and an object named Music exists; that
        // object's audio is disabled and the looping intro music plays instead.
        if (musicAudioSource == null && GameObject.Find("Music") != null) {
            musicAudioSource = GameObject.Find("Music").GetComponent<AudioSource>();
            musicAudioSource.enabled = false;
            introMusicAS.Play();
        }
        
        // The object named Player only gates the fetch; the character itself comes from
        // PlayerCharacter.getInstance.
        GameObject player = GameObject.Find("Player");
        if (player != null) {
            Transform t = player.transform;
            if (!t) {
                Debug.LogError ("Player doesn't exist... Please add one with Tag named 'Player'");
            }
            
            playerCharacter = PlayerCharacter.getInstance(); 
        }               
    }
    
    /// <summary>
    /// Builds fifteen rows, one for each pair of difficulty 1 to 3 and play level 1 to 5, with
    /// columns in the order the GameRule constructor takes them. Higher pairs have shorter matches
    /// and more bots: row (1, 1) has MatchTime 150 and Numbot 2, while (3, 5) has 60 and 12.
    /// </summary>
    private void createTable(){
        table = new DataTable("GameData");
	table.Columns.Add(new DataColumn("GameDiffLevel", typeof(int)));
	table.Columns.Add(new DataColumn("GamePlayLevel", typeof(int)));
	table.Columns.Add(new DataColumn("MatchTime", typeof(int)));
	table.Columns.Add(new DataColumn("Numbot", typeof(int)));
	table.Columns.Add(new DataColumn("VelBot", typeof(int)));
	table.Columns.Add(new DataColumn("RadiusBot", typeof(int)));
	table.Columns.Add(new DataColumn("PercDamageBot", typeof(int)));
	table.Columns.Add(new DataColumn("HitPntBbot", typeof(int)));
        
	table.Rows.Add(new object[] { 1,	1,	150,	2,	2,	15,	34,	10		});
	table.Rows.Add(new object[] { 1,	2,	150,	2,	3,	15,	34,	10		});
	table.Rows.Add(new object[] { 1,	3,	150,	3,	3,	15,	34,	15		});
	table.Rows.Add(new object[] { 1,	4,  150,	4,	4,	20,	34,	15		});
	table.Rows.Add(new object[] { 1,	5,  120,	4,	4,	20,	34,	15		});
	table.Rows.Add(new object[] { 2,	1,	120,	3,	2,	20,	34,	15		});
	table.Rows.Add(new object[] { 2,	2,	120,	3,	3,	25,	34,	15		});
	table.Rows.Add(new object[] { 2,	3,	120,	4,	3,	25,	25,	15		});
	table.Rows.Add(new object[] { 2,	4,	120,	5,	4,	25,	25,	20		});
	table.Rows.Add(new object[] { 2,	5,	90,	    6,	4,	25,	25,	20		});
	table.Rows.Add(new object[] { 3,	1,  90,     7,	5,	30,	25,	20		});
	table.Rows.Add(new object[] { 3,	2,  90,     8,	5,	30,	25,	20		});
	table.Rows.Add(new object[] { 3,	3,	90,     9,	5,	30,	20,	20		});
	table.Rows.Add(new object[] { 3,	4,	90,     10,	6,	30,	20,	25		});
	table.Rows.Add(new object[] { 3,	5,	60,     12,	6,	30,	20,	25		});
    }
    
    /// <summary>
    /// With no stored rule, it falls back to difficulty 1, play level 1, which also stores that
    /// rule.
    /// </summary>
    public GameRule getGameRule() {
        if (gameRule == null) {
            Debug.Log("No Game Rule found! (null)");
            return getGameRule(1,1);
        }
        return gameRule;
    } 
    
    public GameRule getGameRule(int pGameDiffLevel, int pGamePlayLevel){    
        if (table == null){
            createTable();
        }
           
        // Example: (2, 3) builds the filter "GameDiffLevel = 2 AND GamePlayLevel = 3". Each pair
        // appears in the table at most once. If no row matches, gameRule keeps its previous value,
        // null if never set.
        DataRow[] datarows = table.Select("GameDiffLevel = " + pGameDiffLevel + " AND GamePlayLevel = " + pGamePlayLevel);
        foreach (DataRow row in datarows) {
            // Row (2, 3, 120, 4, 3, 25, 25, 15) becomes a GameRule with Level 2, MatchNum 3,
            // MatchTime 120, Numbot 4, VelBot 3, RadiusBot 25, PercDamageBot 25 and HitPntBot 15.
            gameRule = new GameRule((int) row[0], (int) row[1], (int) row[2], (int) row[3], (int) row[4], (int) row[5], (int) row[6],(int) row[7]);            
        }
        currentDiffLevel = pGameDiffLevel;
        return gameRule;
    }  
    
    public void registerPlayer(PlayerCharacter playerCharacter) {
	// Hashtable.Add throws ArgumentException for a key already present, so each playerId can be
	// registered only once.
	playerCharacters.Add(playerCharacter.playerId, playerCharacter);
    }
    
    public void updatePlayerCharacterScore(int pPlayerId, int pDeltaScore) {
        // pPlayerId must already be registered; the Hashtable indexer yields null for an unknown
        // key.
        PlayerCharacter playerCharacter = playerCharacters[pPlayerId] as PlayerCharacter;         
        playerCharacter.score = playerCharacter.score + pDeltaScore;
    }
    
    public PlayerCharacter getCurrentPlayerCharacter() {
       // The result is cached after the first success, so later calls skip the scene search.
       if (playerCharacter == null)
       {
           GameObject player = GameObject.Find("Player");
           if (player != null) {
               Transform t = player.transform;
               if (!t) {
                   Debug.LogError ("Player doesn't exist.. Please add one with Tag named 'Player'");
               }                
               
               playerCharacter = PlayerCharacter.getInstance();               
           } else {
               Debug.Log ("GameData::getCurrentPlayerCharacter() - Player object null!!!!");
           }
       }       
       return playerCharacter; 
   }
    
   //use only in Multi-player mode!
   public PlayerCharacter getCurrentMultiPlayerCharacter() {    
       // This shares the cached playerCharacter field with getCurrentPlayerCharacter, so once
       // either has filled it, this returns the same reference without looking for MultiPlayer.
       if (playerCharacter == null)
       {
           GameObject player = GameObject.Find("MultiPlayer");
           if (player != null) {
               Transform t = player.transform;
               if (!t) {
                   Debug.LogError ("MultiPlayer object doesn't exist.. Please add one with Tag named 'Player'");
               }                
               
               playerCharacter = PlayerCharacter.getInstance();               
           } else {
               Debug.LogError ("GameData::getCurrentPlayerCharacter() - Player object null!!!!");
           }
       }       
       return playerCharacter;    
   }    
    
    public PlayerCharacter getPlayerCharacter(int pPlayerId) {
        PlayerCharacter playerCharacter = playerCharacters[pPlayerId] as PlayerCharacter;        
        if (playerCharacter == null) {
            Debug.LogError("Could not retrieve player chacracter object from game Data!!! : " + pPlayerId);   
        }
        return playerCharacter;
    }
    
    AudioSource AddAudio (AudioClip clip, bool loop, bool playAwake, float vol) {
        AudioSource newAudio;
        newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playAwake;
        newAudio.volume = vol;
        return newAudio;
    }    
    
    public void SavePlayerPrefs(int playerID, string pPlayerName, int pGameDiffLevel, int pGamePlayLevel, int pScore) {  
        // GetInt returns 0 for a missing key, so the first positive score for a difficulty becomes
        // its record.
        int score = PlayerPrefs.GetInt("PlayerScoreRecordLevel"+pGameDiffLevel);
        
        // Example: with 150 stored, a score of 200 replaces both the record and its name; another
        // 150 does not, because the test is strictly greater.
        if (pScore > score) {
            PlayerPrefs.SetInt("PlayerScoreRecordLevel"+pGameDiffLevel, pScore);
            PlayerPrefs.SetString("PlayerScoreRecordLevel"+pGameDiffLevel+"Name", pPlayerName);
        }        
        
        // The last-game values are written whether or not a record was set; Save then writes all
        // changed prefs to disk.
        PlayerPrefs.SetInt("GameDiffLevel", pGameDiffLevel);
        PlayerPrefs.SetInt("GamePlayLevel", pGamePlayLevel);
        PlayerPrefs.SetInt("GamePlayScore", pScore);
        PlayerPrefs.SetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME, pPlayerName);
        PlayerPrefs.SetInt("PlayerId", playerID);
        PlayerPrefs.Save();        
    }
}
