/*
 * Shows the multiplayer game-over screen. The constructor ensures HHLevel0 is loaded, mutes the
 * Music object, plays the win sound and shows the cursor. ShowIt builds a score table from
 * MPPlayStateScene's static room scores and highlights the winner. Both buttons run the same
 * teardown: mark this player out of room, leave the room, clear targets and scores, and leave,
 * unsubscribe from and delete the room whose ID is in PlayerPrefs. The buttons differ only in the
 * next state, MPSetupState or SetupState.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;


namespace RenmeNo.GameStateMachine 
{
	public class MPEndMatchStateScene : IStateBase
	{
		
		private StateManager manager;
		/// <summary>
		/// Static, so it is shared by all instances. Only the three-argument constructor assigns
		/// it, from AppwarpInit.listener.
		/// </summary>
		public static Listener listener;		

		/// <summary>
		/// Chains to the one-argument constructor first, so scene loading, audio and cursor setup
		/// finish before the listener is copied.
		/// </summary>
		public MPEndMatchStateScene(StateManager managerRef, 
			WarpClient warpClientRef, Dictionary<string, object> currentRoomScoresParam) 
			: this(managerRef)
		{

			listener = AppwarpInit.listener;

		}

		public MPEndMatchStateScene (StateManager managerRef)
		{
			

			Debug.Log("Constructing MPEndMatchStateScene");
			manager = managerRef;
			if(Application.loadedLevelName != "HHLevel0")
			{
				Application.LoadLevel ("HHLevel0");
			}
			// Requires an object named Music to exist at this moment. GameObject.Find returns null
			// otherwise, and the chained GetComponent would throw.
			GameObject.Find("Music").GetComponent<AudioSource>().enabled = false;
			if(GameData.enableSound)
			{
				manager.gameDataRef.winSoundAS.Play();
			}
			// Makes the cursor visible so the player can click the buttons below.
			Screen.showCursor = true;
		}
		


		public void StateUpdate(){
			
		}
		
		
		public void ShowIt(){
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), manager.gameDataRef.wonStateSplash, ScaleMode.StretchToFill);



			GUI.Label(new Rect(20, 20, 450, 80), "Game Over !",  "bigBannerStyle");


			GUI.Label(new Rect(20, 100, 450, 80), "Final Scores ",  "bigBannerStyle");
			
			// Row index for the score table. Rows sit at y = 250 + yStep × 50, so the third entry
			// (yStep 2) is drawn at y 350.
			int yStep = 0;

			GUI.Label(new Rect(20, 200, 400, 50), "Player",  "bannerStyle");
			GUI.Label(new Rect(420, 200, 150, 50), "Score",  "bannerStyle");


			// When the scores are null or empty, only the headers and buttons are drawn. Otherwise
			// rows follow the dictionary's enumeration order.
			if(MPPlayStateScene.currentRoomScores != null 
			   && MPPlayStateScene.currentRoomScores.Count > 0) {
				
				foreach (KeyValuePair<string, object> pair in MPPlayStateScene.currentRoomScores) {
					string playerName = pair.Key;
					// Unboxing cast: it throws if a score was stored as anything other than a
					// boxed int.
					int roomScore = (int) pair.Value;
					// The winner's row is drawn in the large style, shows
					// MPPlayStateScene.maxScore instead of this entry's value, and adds " WINS!"
					// at x 540.
					if(playerName.Equals(MPPlayStateScene.winnerPlayerName)) {
						GUI.Label(new Rect(20, 250 + yStep * 50, 400, 50), playerName,  "bigBannerStyle");
						GUI.Label(new Rect(420, 250 + yStep * 50, 120, 50), "" + MPPlayStateScene.maxScore,  "bigBannerStyle");
						GUI.Label(new Rect(540, 250 + yStep * 50, 120, 50), " WINS!",  "bigBannerStyle");
					} else {
						GUI.Label(new Rect(20, 250 + yStep * 50, 400, 50), playerName,  "bannerStyle");
						GUI.Label(new Rect(420, 250 + yStep * 50, 150, 50), "" + roomScore,  "bannerStyle");
					}
					yStep++;
				}
			} 


			if(GUI.Button (new Rect(20, 500, 200, 150), "Back to Arena")){
				// The coroutine runs on the manager because this state class is not a
				// MonoBehaviour and cannot start coroutines itself.
				manager.StartCoroutine( AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
				
				AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();

				MPPlayStateScene.targets.Clear();

				// The switch does not end this handler. The score clear and the three WarpClient
				// calls below still run after the new state is set.
				manager.SwitchState(new MPSetupState(manager));

				if (MPPlayStateScene.currentRoomScores != null) {
					MPPlayStateScene.currentRoomScores.Clear();
				}

				// Leave, unsubscribe and delete are sent in that order, each with the room ID read
				// again from PlayerPrefs.
				WarpClient.GetInstance().LeaveRoom(PlayerPrefs.GetString("RoomId") );
				WarpClient.GetInstance().UnsubscribeRoom(PlayerPrefs.GetString("RoomId") );
				WarpClient.GetInstance().DeleteRoom(PlayerPrefs.GetString("RoomId") );

			}
			
			// Same teardown as Back to Arena, but it returns to the single-player SetupState.
			if(GUI.Button (new Rect(250, 500, 200, 150), "Main Menu")){
				manager.StartCoroutine( AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
				
				AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();
				MPPlayStateScene.targets.Clear();
				manager.SwitchState(new SetupState(manager));

				if (MPPlayStateScene.currentRoomScores != null) {
					MPPlayStateScene.currentRoomScores.Clear();
				}


				WarpClient.GetInstance().LeaveRoom(PlayerPrefs.GetString("RoomId") );
				WarpClient.GetInstance().UnsubscribeRoom(PlayerPrefs.GetString("RoomId") );
				WarpClient.GetInstance().DeleteRoom(PlayerPrefs.GetString("RoomId") );
			}
			
		}
	}
}
