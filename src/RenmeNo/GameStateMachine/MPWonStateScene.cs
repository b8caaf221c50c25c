using UnityEngine;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace RenmeNo.GameStateMachine
{
	/// <summary>
	/// Multi Player Win State -- IT is the screen appearing in a blink when a player won the match!
	/// </summary>
	public class MPWonStateScene : IStateBase
	{
		
		/// <summary>
		/// The win screen shows the score of the current player character.
		/// </summary>
		private StateManager manager = null;
		private PlayerCharacter playerCharacter = null;

		public static global::com.shephertz.app42.gaming.multiplayer.client.WarpClient warpClient = null;
		public static Listener listener;
		//----------------

		public MPWonStateScene(StateManager managerRef,global::com.shephertz.app42.gaming.multiplayer.client.WarpClient warpClientRef):this(managerRef){
			// The static listener and client are set only by this constructor; the one-argument
			// constructor leaves them as they were.
			listener = AppwarpInit.listener;
			warpClient =warpClientRef;
		}
		public MPWonStateScene (StateManager managerRef)
		{
			manager = managerRef;
			// make sure we have the right level loaded for this game state
			if (Application.loadedLevelName != "HHLevel0") 
				Application.LoadLevel ("HHLevel0");

			// get rid of the background sound (to hear  the cool MP300 win sound effect!
			GameObject.Find ("Music").GetComponent<AudioSource> ().enabled = false;

			// if sound and fx are enabled, play the sound
			if (GameData.enableSound) {
				manager.gameDataRef.winSoundAS.Play ();
			}


			playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter ();
		}

		// no changing characters in the Win state...
		public void StateUpdate ()
		{
		}

		/// <summary>
		/// Simple GUI menu with some write up on the Background
		/// </summary>
		public void ShowIt ()
		{
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;

			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), manager.gameDataRef.wonStateSplash, ScaleMode.StretchToFill);
			
			GUI.Label (new Rect (Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 200), "You WON the Match!!\nTotal Score : " + playerCharacter.score, "bigBannerStyle");
			if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 50, 200, 150), "Back to Lobby")) {
				// Both buttons mark this player out of the room and leave it before changing
				// state, so the next lobby starts with no room.
				manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
				AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();
				
				
				manager.SwitchState (new MPSetupState (manager));
			}

			if (GUI.Button (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 250, 200, 150), "Go to Menu")) {
				manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
				AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();

				manager.SwitchState (new SetupState (manager));
			}
		}
	}
}
