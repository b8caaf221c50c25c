/*
 * Shows the multiplayer death screen. The constructor mutes the Music object, plays the lose
 * sound, caches the player character, zeroes the timer and shows the cursor. StateUpdate advances
 * the timer each frame, keeps controls disabled, and after 4 seconds pins the character at the
 * origin. ShowIt shows a countdown until GameData.MP_RESPAWN_TIME has passed, then offers a
 * respawn button. That button refills stats, notifies other players and re-enters
 * MPPlayStateScene. The menu button leaves the room instead.
 */
using UnityEngine;
using com.shephertz.app42.gaming.multiplayer.client;

namespace RenmeNo.GameStateMachine
{
	public class MPLostStateScene : IStateBase
	{
		private StateManager manager;
		private PlayerCharacter playerCharacter;
		/// <summary>
		/// Position the dead character is held at once 4 seconds have passed.
		/// </summary>
		private Vector3 originPos = new Vector3(0.0f, 0.0f, 0.0f);

		
		/// <summary>
		/// Seconds since construction. It drives both the 4-second move and the respawn countdown.
		/// </summary>
		private float elapsedTime;

		/// <summary>
		/// Static, and set only by the two-argument constructor. An instance built with the
		/// one-argument form uses whatever client a previous instance stored when it respawns.
		/// </summary>
		public static WarpClient warpClient;
		public static Listener listener;

		public MPLostStateScene(StateManager managerRef, 
			WarpClient warpClientRef) 
			: this(managerRef)
		{
			
			listener = AppwarpInit.listener;
			warpClient = warpClientRef;
		}
		

		public MPLostStateScene (StateManager managerRef)
		{
			Debug.Log("Constructing MPLostStateScene");
			manager = managerRef;
			GameObject.Find("Music").GetComponent<AudioSource>().enabled = false;
			if(GameData.enableSound)
			{
				manager.gameDataRef.loseSoundAS.Play();
			}
			playerCharacter = manager.gameDataRef.getCurrentPlayerCharacter();

			elapsedTime = 0f;
			Screen.showCursor = true;
		}
		
		public void StateUpdate(){
			elapsedTime += Time.deltaTime;

			// Applied on every frame after 4 seconds, so the character stays at the origin rather
			// than being moved only once.
			if(elapsedTime > 4f) {
				playerCharacter.transform.position = originPos;
			}

			// Reapplied every frame while this state is active, but only when a SceneSetup
			// instance exists.
			if(SceneSetup.getInstance() != null) {
				SceneSetup.getInstance().enableControls(false);
			}
		}
		
		public void ShowIt(){
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), manager.gameDataRef.lostStateSplash, ScaleMode.StretchToFill);

			if(elapsedTime < GameData.MP_RESPAWN_TIME) {
				// The (int) cast truncates, so 2.7 seconds remaining is shown as 2.
				float waitTime = GameData.MP_RESPAWN_TIME - elapsedTime;
				GUI.Label(new Rect(20, 20, 600, 80), "Waiting for respawn..."+ (int)waitTime, 
				          GUI.skin.GetStyle("bigBannerStyle"));
			} else {
				if(GUI.Button (new Rect(Screen.width/2 - 100,Screen.height/2 -200,200,150),"Respawn Level")) {
					playerCharacter.health = GameData.maxHealth;
					playerCharacter.ammo = GameData.maxAmmo;

					// The multiplayer flag is set before the new play state is built.
					manager.gameDataRef.isMultiPlayer = true;

					// Other players are told about the respawn before the local character respawns
					// and the state switches.
					MPPlayStateScene.sendRespawnMsgToOtherPlayers(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));

					playerCharacter.MPrespawn();
					// Re-enters play at scene 1 with the stored static client, passing true as the
					// final argument.
					manager.SwitchState(new MPPlayStateScene(manager, 1, warpClient, true));
				}
			}
			
			if(GUI.Button (new Rect(Screen.width/2 - 100,Screen.height/2 -50,200,150),"Back to Menu")){

				// Marks this player as out of room and leaves the current room before returning to
				// the single-player setup state.
				manager.StartCoroutine (AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
				AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();

				manager.SwitchState(new SetupState(manager));


			}
		}
	}
}
