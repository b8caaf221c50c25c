using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine{
/// <summary>
/// Final victory screen. It saves no level progress and offers a harder replay from level 1 or the
/// main menu.
/// </summary>
public class WonStateScene5 : IStateBase {
	
	// Private
	private StateManager	manager;
	private PlayerCharacter playerCharacter;
	
	// Constructor
	public WonStateScene5( StateManager managerRef  ) {
		
		// Set the state manager to the one created
		manager		= managerRef;
		
		if (Application.loadedLevelName != "HHLevel0")
			Application.LoadLevel("HHLevel0");
		

		// Get audio audiosource of the Music slot and turned it off
		GameObject.Find ("Music").GetComponent<AudioSource>().enabled = false;
		if (GameData.enableSound == true)
			manager.gameDataRef.winSoundAS.Play ();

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
		
		// The banner sits 100 px higher than on the other won screens, leaving room for the larger
		// harder button.
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 2 - 250, 300, 200),
		           "You WON the LAST level!!\n" +
		           "Total Score : "+playerCharacter.score
		           ,
		           "bigBannerStyle");

		// Read on every GUI pass. GetInt yields 0 when the key was never stored.
		int diff = PlayerPrefs.GetInt ("GameDiffLevel");

		// The harder option is drawn only while difficulty is below 3, so this button never stores
		// a value above 3.
		if (diff < 3)
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 50, 300, 200), "More Difficult!")) {
			// If user wins, change to PlayState again
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;

			PlayerPrefs.SetInt ("GameDiffLevel", diff + 1);
			// Restarts at level 1 with the raised difficulty already stored.
			manager.SwitchState( new PlayStateScene( manager, 1 ) );
		}
		
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 150, 200, 150), "Main Menu")) {
			// If user chooses to go to menu, switch to SetupState
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new SetupState(manager) );
		}
	}
	
	
	
} // End of this class
} // End of namespace
