using UnityEngine;
using RenmeNo.GameStateMachine;

namespace RenmeNo.GameStateMachine{
/// <summary>
/// Victory screen for the second level. Only the banner text and the level numbers differ from the
/// first.
/// </summary>
public class WonStateScene2 : IStateBase {

	// Private
	private StateManager	manager;
	private PlayerCharacter playerCharacter;

	// Constructor
	public WonStateScene2( StateManager managerRef  ) {
		
		// Set the state manager to the one created
		manager		= managerRef;
		
		if (Application.loadedLevelName != "HHLevel0")
			Application.LoadLevel("HHLevel0");
		

		// Get audio audiosource of the Music slot and turned it off
		GameObject.Find ("Music").GetComponent<AudioSource>().enabled = false;
		if (GameData.enableSound == true)
			manager.gameDataRef.winSoundAS.Play ();

		// Saves 3, matching the level that Next Level passes to PlayStateScene.
		PlayerPrefs.SetInt ("GamePlayLevel", 3);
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
		           "You WON the Second level!!\n" +
		           "Total Score : "+playerCharacter.score
		           ,
		           "bigBannerStyle");
		
		// GUI.Button returns true only on the pass that handles the click, so the refill and the
		// switch run once per click.
		if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 50, 200, 150), "Next Level")) {
			// If user wins, change to PlayState again
			playerCharacter.health = GameData.maxHealth;
			playerCharacter.ammo = GameData.maxAmmo;
			manager.SwitchState( new PlayStateScene( manager, 3 ) );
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
