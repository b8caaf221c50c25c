using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine{
/// <summary>
/// Victory screen for the fourth level. Next Level leads to level 5, whose won screen offers no
/// further level.
/// </summary>
public class WonStateScene4 : IStateBase {
	
	// Private
	private StateManager	manager;
	private PlayerCharacter playerCharacter;
	
	// Constructor
	public WonStateScene4( StateManager managerRef  ) {
		
		// Set the state manager to the one created
		manager		= managerRef;
		
		// Reloads HHLevel0 only when a different scene is active.
		if (Application.loadedLevelName != "HHLevel0")
			Application.LoadLevel("HHLevel0");
		

		// Get audio audiosource of the Music slot and turned it off
		GameObject.Find ("Music").GetComponent<AudioSource>().enabled = false;
		if (GameData.enableSound == true)
			manager.gameDataRef.winSoundAS.Play ();
		
		// Saves 5, the level that Next Level starts.
		PlayerPrefs.SetInt ("GamePlayLevel", 5);
		playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter ();
	}
	
	// represent one iteration in a loop that would trigger the update for the state
	public void StateUpdate() {
		// we don't need a loop
		return;
	}
	
	// For this WonState, we leverage the OnGUI() to show up user interface
	public void ShowIt() {
		
		// Setup the GUI depth and style skin 
		GUI.depth = 1;
		GUI.skin = manager.gameDataRef.guiSkin;
		
		// Automatiically resizes the full screen background
		GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height), 
			manager.gameDataRef.wonStateSplash, ScaleMode.StretchToFill );
		
		// The banner shows the score of the character fetched once in the constructor.
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 200),
		           "You WON the Fourth level!!\n" +
		           "Total Score : "+playerCharacter.score
		           ,
		           "bigBannerStyle");
		
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 50, 200, 150), "Next Level")) {
			// If user wins, change to PlayState again
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new PlayStateScene( manager, 5 ) );
		}
		
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 250, 200, 150), "Go to Menu")) {
			// If user chooses to go to menu, switch to SetupState
			manager.SwitchState( new SetupState(manager) );
		}
	}
	
	
	
} // End of this class
} // End of namespace
