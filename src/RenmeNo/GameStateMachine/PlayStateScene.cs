/*
 * Runs one single-player level as a state of the state machine. The constructor records the level,
 * loads its scene if needed, resolves the difficulty and fetches the rule that sets the match
 * length. StateManager calls StateUpdate each frame to advance the clock and pick the outcome, and
 * calls ShowIt from OnGUI to draw either a loading splash or the HUD. Both methods wait until the
 * scene has loaded and StateUpdate has fetched the player character. The static targets table and
 * clock are shared and reset by each new instance, and the summed target damage decides the win.
 */
using RenmeNo.GameStateMachine;
using UnityEngine;
using System.Collections;


namespace RenmeNo.GameStateMachine
{
    public class PlayStateScene : IStateBase
    {
        private StateManager manager;
        private string levelName = string.Empty;
        private Transform[] waypoints;
        private GameObject[] pointList;
        private GameObject botGameObject;
        /// <summary>
        /// Static, so it outlives any one instance; keys are not read here, and each value is cast
        /// to Target when drawn or summed.
        /// </summary>
        public static Hashtable targets = new Hashtable();
        /// <summary>
        /// Sets the win threshold at 100 damage per target (400 with the default 4); it is not
        /// taken from the size of targets.
        /// </summary>
        public int numberOfTargets = 4;
        private GameRule gameRule;
        /// <summary>
        /// Static and accumulated only in StateUpdate; the constructor zeroes it so each level
        /// starts its clock from 0.
        /// </summary>
        private static float gameElapsedTime = 0f;
        private PlayerCharacter playerCharacter;
        private AudioSource musicAudioSource;
        private int matchTime = 90;
        private int timeLeft = 90; // 1:30
        private bool respawned;

        public PlayStateScene(StateManager managerRef, int playLevel)
        {
            Debug.Log("Constructing PlayStateScene");

            // Clears targets left from an earlier level so their damage does not count toward this
            // level's win.
            if(targets != null)
                targets.Clear();
            respawned = false;
            gameElapsedTime = 0f;
            manager = managerRef;
            manager.gameDataRef.currentPlayLevel = playLevel;
            levelName = "HHLevel" + playLevel;
            // Loads the scene only if it is not already current, so entering a level whose scene
            // is already loaded does not reload it.
            if (Application.loadedLevelName != levelName)
            {
                Application.LoadLevel(levelName);
            }
    
            Screen.showCursor = false;
            // GetInt yields 0 for a missing key, so both a missing and a zero value fall back to
            // difficulty 1, which is written back.
            if (PlayerPrefs.GetInt ("GameDiffLevel") == 0 || !PlayerPrefs.HasKey ("GameDiffLevel"))
            {
                PlayerPrefs.SetInt("GameDiffLevel", 1);
                manager.gameDataRef.currentDiffLevel = 1;
            }
            else
            {
              
                manager.gameDataRef.currentDiffLevel = PlayerPrefs.GetInt ("GameDiffLevel");
            }

        
            // The rule depends on both difficulty and level; its MatchTime becomes the seconds
            // allowed before the timeout loss.
            gameRule = manager.gameDataRef.getGameRule(manager.gameDataRef.currentDiffLevel,manager.gameDataRef.currentPlayLevel);
            matchTime = gameRule.MatchTime;


            // The music object is optional here; without it the source stays null and no music
            // setting is applied.
            if (musicAudioSource == null && GameObject.Find("Music") != null)
            {
                musicAudioSource = GameObject.Find("Music").GetComponent<AudioSource>();
                musicAudioSource.enabled = (PlayerPrefs.GetInt("enableMusic") == 1);
            }
        }

        /// <summary>
        /// Formats seconds as minutes and zero-padded seconds, e.g. 75 gives "1:15" and 65 gives
        /// "1:05".
        /// </summary>
        private string formatTimeLeft(int pTimeLeft)
        {

            int lMin = pTimeLeft / 60;

            int lSec = (pTimeLeft % 60);

            if (lSec < 10){
                return string.Empty + lMin + ":0" + lSec;
            }
            else
                return string.Empty + lMin + ":" + lSec;

        }

        public void StateUpdate()
        {

            // While the level scene is still loading nothing runs, so the clock does not advance
            // during the load.
            if (Application.isLoadingLevel && Application.loadedLevelName != levelName ) {
                return;
            }

            // On the first ready frame the character is fetched, refilled and respawned, and the
            // frame returns before any timing or outcome checks.
            if (playerCharacter == null) {
                // For first sequence.

                playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter ();
                playerCharacter.health = GameData.maxHealth;
                playerCharacter.ammo = GameData.maxAmmo;
                playerCharacter.respawn ();
                return;
            }

            gameElapsedTime += Time.deltaTime;


            // Each check calls SwitchState, which only replaces the active state, so when more
            // than one holds in the same frame the last call made wins; a level outside 1 to 5
            // switches nothing.
            if (playerCharacter != null && playerCharacter.health <= 0) {
                if (manager.gameDataRef.currentPlayLevel == 1) {
                    manager.SwitchState (new LostStateScene1 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 2) {
                    manager.SwitchState (new LostStateScene2 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 3) {
                    manager.SwitchState (new LostStateScene3 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 4) {
                    manager.SwitchState (new LostStateScene4 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 5) {
                    manager.SwitchState (new LostStateScene5 (manager));
                }
            }


            // Timeout loss: elapsed seconds on the shared clock compared with the rule's match
            // time.
            if (gameElapsedTime >= matchTime) {
                // time end lost - no points
                if (manager.gameDataRef.currentPlayLevel == 1) {
                    manager.SwitchState (new LostStateScene1 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 2) {
                    manager.SwitchState (new LostStateScene2 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 3) {
                    manager.SwitchState (new LostStateScene3 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 4) {
                    manager.SwitchState (new LostStateScene4 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 5) {
                    manager.SwitchState (new LostStateScene5 (manager));
                }

            }


            // Win once summed target damage reaches the threshold, e.g. 4 targets need 400.
            if (calculateTotalDamage() >= (100f * numberOfTargets)) {

                int lNextPlayLevel = (manager.gameDataRef.currentPlayLevel + 1);

                // Level 5 is the last, so winning it saves 5 again as the next level.
                if (lNextPlayLevel > 5) {
                    lNextPlayLevel = 5;
                }
                // Bonus is whole seconds left times difficulty: match 90, elapsed 62.4, difficulty
                // 2 gives (90 - 62) * 2 = 56.
                playerCharacter.score = playerCharacter.score + ( matchTime - (int)gameElapsedTime) * (manager.gameDataRef.currentDiffLevel );
                manager.gameDataRef.SavePlayerPrefs (playerCharacter.getPlayerId(), playerCharacter.getPlayerName (), manager.gameDataRef.currentDiffLevel, lNextPlayLevel, playerCharacter.score);

                if (manager.gameDataRef.currentPlayLevel == 1) {
                    manager.SwitchState (new WonStateScene1 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 2) {
                    manager.SwitchState (new WonStateScene2 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 3) {
                    manager.SwitchState (new WonStateScene3 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 4) {
                    manager.SwitchState (new WonStateScene4 (manager));
                } else if (manager.gameDataRef.currentPlayLevel == 5) {
                    manager.SwitchState (new WonStateScene5 (manager));
                }
            }
        }

        private int qty = 0;
        private float currentAvgFPS = 0f;
        
        /// <summary>
        /// Cumulative moving average: qty counts samples and each new one adds its difference over
        /// the new count, e.g. average 60 after one sample and a new 30 gives 60 + (30 - 60) / 2 =
        /// 45.
        /// </summary>
        private float UpdateCumulativeMovingAverageFPS(float newFPS)
        {
            return currentAvgFPS += (newFPS - currentAvgFPS) / ++qty;
        }


        public void ShowIt()
        {
            GUI.depth = 1;
            GUI.skin = manager.gameDataRef.guiSkin;

            // Same loading test as StateUpdate plus a null character, so the splash shows until
            // the first ready frame has fetched the player.
            if (playerCharacter == null || (Application.isLoadingLevel && Application.loadedLevelName != levelName)) {
                GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), manager.gameDataRef.beginStateSplash, ScaleMode.ScaleAndCrop);
                GUI.Label(new Rect(60,20,400,40), "Loading level " + manager.gameDataRef.currentPlayLevel + " ... Please wait!", manager.gameDataRef.guiSkin.GetStyle("bigBannerStyle"));
                GUI.Label(new Rect(60,100,500,40), "You're entitled to fire all eggs you can grab.\n But don't forget to tear-down all\nthe silos!!!!", manager.gameDataRef.guiSkin.GetStyle("bigBannerStyle"));
                return;
            }

            timeLeft = matchTime - (int)gameElapsedTime;

            // draws crosshair
            GUI.DrawTexture(new Rect((Screen.width / 2) - 100, (Screen.height / 2) - 100, 200, 200), manager.gameDataRef.crossHair, ScaleMode.ScaleToFit);


            // draw health icon top left
            GUI.DrawTexture(new Rect(10, 10, 50, 50), manager.gameDataRef.playerIcon, ScaleMode.ScaleToFit);
            // Picks a health image by integer division by 11, e.g. health 55 selects index 5.
            GUI.DrawTexture(new Rect(50, 10, 50, 50), manager.gameDataRef.healthStatus[playerCharacter.health/11], ScaleMode.ScaleToFit);


            // draws score

            GUI.Label (new Rect (80, 10, 100, 50), string.Empty + playerCharacter.score, "bigBannerStyle");
            GUI.DrawTexture(new Rect((Screen.width / 2) - 140, 10, 25, 25), manager.gameDataRef.timeLeftClock, ScaleMode.ScaleToFit);
            GUI.Label(new Rect((Screen.width/2)-100, 10, 100, 50), string.Empty + formatTimeLeft (timeLeft), GUI.skin.GetStyle("bigBannerStyle"));

            // draw silos status
            int count = 0;
            // Hashtable enumeration order is not insertion order, so an icon's position is not
            // tied to a particular target.
            foreach (DictionaryEntry entry in targets)
            {
                // Incremented before use, so the first icon sits at width - 200 and each next one
                // 50 pixels to the right.
                count ++;

                // The cast applies to localDamage before dividing, so damage 0 picks index 5 and
                // 100 picks 0; e.g. 45.7 becomes 45, 45 / 20 = 2, index 3.
                GUI.DrawTexture(new Rect((Screen.width - 250)+ (count *50), 10, 50, 50), manager.gameDataRef.silosStatus[5-(int)((Target)entry.Value).localDamage /20], ScaleMode.ScaleToFit);
            }



            // draws ammo
            for (int counter = 0; counter < playerCharacter.ammo; counter++) {
                // One icon per round of ammo, 30 pixels apart, starting at the screen centre.
                GUI.DrawTexture (new Rect ((Screen.width/2) + (counter * 30), 10, 30, 30), manager.gameDataRef.ammoIcon, ScaleMode.ScaleToFit);
            }
        }

        /// <summary>
        /// Sums localDamage over all targets; an empty table gives 0, which never meets the win
        /// threshold.
        /// </summary>
        public float calculateTotalDamage() {

            float lHpDamageAgregate =0 ;
            foreach (Target target in targets.Values) {
                lHpDamageAgregate = lHpDamageAgregate + target.localDamage;
            }
            return lHpDamageAgregate;
        }

    }

}
