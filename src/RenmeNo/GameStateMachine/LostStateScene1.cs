/*
 * Runs the lost-game state. On entry it returns to the HHLevel0 scene if needed, plays the lose
 * sound and caches the player's character. Each update it silences the scene music, and its GUI
 * offers either restarting the level or going back to the menu.
 */
using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine {
    public class LostStateScene1: IStateBase {    	
    private StateManager manager;
    private PlayerCharacter playerCharacter;
    
	public LostStateScene1(StateManager managerRef) {
		manager = managerRef;
            
        if (Application.loadedLevelName != "HHLevel0")
        {
            // LoadLevel finishes at the end of the frame, so the music is muted in StateUpdate,
            // once the hub scene is there.
            Application.LoadLevel("HHLevel0");
        }	        
        if (GameData.enableSound) {
            manager.gameDataRef.loseSoundAS.Play();   
        }
        playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter();
    }
    
	public void StateUpdate() {
        // No lookup runs while a load is in progress; after that, every update disables the
        // AudioSource of any object named Music.
        GameObject music = Application.isLoadingLevel ? null : GameObject.Find("Music");
        if (music != null) {
            music.GetComponent<AudioSource>().enabled = false;
        }
	}
    
    public void ShowIt(){
        GUI.depth = 1;
        GUI.skin = manager.gameDataRef.guiSkin;        
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), manager.gameDataRef.lostStateSplash);
        // Both buttons are 200 by 150 and centred horizontally; on an 800 by 600 screen, Restart
        // sits at (300, 100) and Menu at (300, 250), directly below it since 100 + 150 = 250.
        if (GUI.Button (new Rect (Screen.width/2 - 100, Screen.height/2 - 200, 200, 150), "Restart Level"))
        {
            // The cached character is refilled to maxHealth and maxAmmo before leaving, so the
            // next state starts with full values.
            playerCharacter.health = GameData.maxHealth;
            playerCharacter.ammo = GameData.maxAmmo;
            manager.SwitchState(new PlayStateScene(manager, 1));            
        }
        if (GUI.Button (new Rect (Screen.width/2 - 100, Screen.height/2 - 50, 200, 150), "Go to Menu"))
        {
            playerCharacter.health = GameData.maxHealth;
            playerCharacter.ammo = GameData.maxAmmo;              
            manager.SwitchState(new SetupState(manager));
        }
    }   
        
	}
}
