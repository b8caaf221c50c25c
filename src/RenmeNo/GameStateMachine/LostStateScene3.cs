/*
 * Runs the lost screen for scene 3. Construction loads HHLevel0 if it is not already loaded, plays
 * the lose sound if sound is enabled, and caches the player character. ShowIt paints the splash
 * with two buttons. Both buttons restore full health and ammo, then switch to a fresh
 * PlayStateScene for scene 3 or to SetupState.
 */
using UnityEngine;

namespace RenmeNo.GameStateMachine
{
	public class LostStateScene3: IStateBase
	{
		private StateManager manager;
		private PlayerCharacter playerCharacter;
		
		public LostStateScene3 (StateManager managerRef)
		{
			manager = managerRef;
			if(Application.loadedLevelName != "HHLevel0")
			{
				Application.LoadLevel ("HHLevel0");
			}
			if(GameData.enableSound)
			{
				manager.gameDataRef.loseSoundAS.Play();
			}
			// Held in a field so ShowIt can refill this character's stats on either button press.
			playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter();
		}
		
		public void StateUpdate(){
			// The hub scene loads at the end of the frame; its music is muted once it is there.
			GameObject music = Application.isLoadingLevel ? null : GameObject.Find("Music");
			if(music != null)
			{
				music.GetComponent<AudioSource>().enabled = false;
			}
		}
		
		public void ShowIt(){
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;

			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), manager.gameDataRef.lostStateSplash, ScaleMode.StretchToFill);

			// The x position width/2 − 100 with a width of 200 centres the button. On an 800-wide
			// screen it spans x 300–500.
			if(GUI.Button (new Rect(Screen.width/2 - 100,Screen.height/2 -200,200,150),"Restart Level")){
				playerCharacter.health = GameData.maxHealth;
				playerCharacter.ammo = GameData.maxAmmo;
				// Passes 3 as the scene number for the restarted play state.
				manager.SwitchState(new PlayStateScene(manager, 3));
			}
			
			if(GUI.Button (new Rect(Screen.width/2 - 100,Screen.height/2 -50,200,150),"Go to Menu")){
				playerCharacter.health = GameData.maxHealth;
				playerCharacter.ammo = GameData.maxAmmo;
				manager.SwitchState(new SetupState(manager));
			}
		}
	}
}
