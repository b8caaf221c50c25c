using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine{
/// <summary>
/// Victory screen for the third level. Only the banner text and the level numbers differ from the
/// other won states.
/// </summary>
public class WonStateScene3 : IStateBase {
	
	// Private
	private StateManager	manager;
	private PlayerCharacter playerCharacter;
	
	// Constructor
	public WonStateScene3( StateManager managerRef  ) {
		
		// Set the state manager to the one created
		manager		= managerRef;
		
		if (Application.loadedLevelName != "HHLevel0")
			Application.LoadLevel("HHLevel0");

		
		// Get audio audiosource of the Music slot and turned it off
		GameObject.Find ("Music").GetComponent<AudioSource>().enabled = false;
		if (GameData.enableSound == true)
			manager.gameDataRef.winSoundAS.Play ();
		
		// Saves 4, so the stored progress matches the level that Next Level starts.
		PlayerPrefs.SetInt ("GamePlayLevel", 4);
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
		
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 200),
		           "You WON the Third level!!\n" +
		           "Total Score : "+playerCharacter.score
		           ,
		           "bigBannerStyle");
		
		// Both buttons are 200 wide at width/2 - 100, which centres them. Next starts 50 px below
		// the centre line and the menu button 250 px below.
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 50, 200, 150), "Next Level")) {
			// If user wins, change to PlayState again
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new PlayStateScene( manager, 4 ) );
		}
		
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 250, 200, 150), "Go to Menu")) {
			// If user chooses to go to menu, switch to SetupState
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new SetupState(manager) );
		}
	}
	
	
	
} // End of this class
} // End of namespace
