using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine{
/// <summary>
/// Victory screen for the first level. ShowIt draws it on each GUI pass, and StateUpdate has
/// nothing to do.
/// </summary>
public class WonStateScene1 : IStateBase {

	// Private
	private StateManager	manager;
	private PlayerCharacter playerCharacter;

	// Constructor
	public WonStateScene1( StateManager managerRef  ) {
		
		// Set the state manager to the one created
		manager		= managerRef;

		// Load HHLevel0 only when another scene is active, so building this state from inside that
		// scene doesn't reload it.
		if (Application.loadedLevelName != "HHLevel0")
			Application.LoadLevel("HHLevel0");
		

		// Get audio audiosource of the Music slot and turned it off
		GameObject.Find ("Music").GetComponent<AudioSource>().enabled = false;
		if (GameData.enableSound == true)
			manager.gameDataRef.winSoundAS.Play ();

		// Saves 2, the same level number that Next Level passes to PlayStateScene, so the stored
		// progress and the next level agree.
		PlayerPrefs.SetInt ("GamePlayLevel", 2);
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
		
		// The 300x200 banner is centred: on a 1280x720 screen it spans x 490 to 790 and y 210 to
		// 410.
		GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 200),
		           "You WON the First level!!\n" +
		           "Total Score : "+playerCharacter.score
		           ,
		           "bigBannerStyle");

		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 50, 200, 150), "Next Level")) {
			// If user wins, change to PlayState again
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new PlayStateScene( manager, 2 ) );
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
