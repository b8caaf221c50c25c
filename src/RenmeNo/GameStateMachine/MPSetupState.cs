using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace RenmeNo.GameStateMachine
{
	/// <summary>
	/// This state is the Multiplayer's LOBBY. 
	/// Terminology : Create or Find a Session (=room).
	/// Users can define a name for a room they want to create, or look at the list of available rooms
	/// and join an exisiting room.
	/// Once the room participants are ready and the match is started, they are redirected to the multiplayer play scene.
	/// </summary>
	public class MPSetupState : IStateBase
	{
		/// <summary>
		/// Exactly one of these four flags is meant to be true; ShowIt picks the screen by testing
		/// them in this order, so every button that changes screen sets all four.
		/// </summary>
		private bool findOrCreateSession = true;
		private bool viewSessionList	 = false;
		private bool defineSessionParams = false;
		private bool showLobby			 = false;

		private string pplayerName		= string.Empty;
		private string roomName			= string.Empty;
		private string maxSessionPlayers= string.Empty;
		
		private GUIStyle buttonStyle = new GUIStyle();
		private GUIStyle boxStyle = new GUIStyle ();
		
		private StateManager manager = null;
		private PlayerCharacter playerCharacter = null;
		private int playerScoreRecordMP = 0;

		// for Selecting among the list of multi-player rooms available
		private int selectedPlayersIndex= 0;
		/// <summary>
		/// Player counts offered for a room, from 2 up to the limit of 6 shown on the create
		/// screen.
		/// </summary>
		private int[] selectedPlayerNumber = new int[]{2, 3,4,5,6};
		private int selectedRoomIndex 	= 0;
	
		/// <summary>
		/// Seconds between server polls; elapsedTime is reset after each request, so at most one
		/// room query goes out per interval.
		/// </summary>
		private float pollTime	 = 5f;
		private bool  roomsCollected = false;
		private bool readyToPlay = false;

		//----------------
		//core HeroHustle AppWarp infos:
		public static string[] matchingRoomsIds = null;
		public static RoomData[] matchingRoomsData = null;
		/// <summary>
		/// These statics outlive the state object, so a new MPSetupState sees whatever the previous
		/// instance or the AppWarp listeners left in them.
		/// </summary>
		public static RoomData createdRoom = null;
		public static string[] currentJoinedRoomUsersList = null;

		//----------------
		
		private bool requestedRooms = false; 
		/// <summary>
		/// Lobby chat transcript, shown as is in the lobby text area; cleared whenever a room is
		/// entered.
		/// </summary>
		public static string chatMsg = string.Empty;
		private string chatMsgToSend = string.Empty;
		private float elapsedTime = 0.0f;
		public bool startMatch = false;

		/// <summary>
		/// Set when a GO_MSG for this room arrives; it only starts the match while the local player
		/// is ready, and is reset once used and whenever a room is entered.
		/// </summary>
		public static bool gotGoMsg = false;
		public static  ArrayList ownedRoomsList = null;
		private bool subscribed = false;
		public static ArrayList friendsList = null;
		
		/// <summary>
		/// Sender and room id of a pending invitation; the invitation button only appears while
		/// callingFriend is non-empty and not this player.
		/// </summary>
		public static string callingFriend = null;
		public static string callingRoomId = null;

		public bool isInRoom = false;
		public bool notifiedReadyLobbyStatus = false;

		public bool previousReadyToPlay = false;

		public static bool IamRoomCreator = false;


		  /// <summary>
		/// Constructor, called upon switching state from some other state
		/// </summary>
		/// <param name="managerRef">Manager reference.</param>
		public MPSetupState (StateManager managerRef)
		{

			Debug.Log ("Constructing MPSetupState");
			manager = managerRef;

			// make sure we load the right level, which has all the assets relevant for this state
			// contains just the GameObject with AppWarpInit script needed to be able to use AppWarp
			// and a Camera because it is standalone 
			if (Application.loadedLevelName != "HHLevel0") 
				Application.LoadLevel ("HHLevel0");
			
			// auto-fill the playerName with the last played character-name (as from previous games)
			// this might be a preitter good guess if user wants to play some more
			pplayerName = PlayerPrefs.GetString (SetupState.PLAYERNAME_PREFS_VARNAME);
		
			// If auto-filling doesn't work (or wasn't played at all yet) auto-generate a random playerName. 
			// This should at least guarantee that players can roam in multi-player mode and be uniquely identified
			if ((pplayerName == null) || (!PlayerPrefs.HasKey (SetupState.PLAYERNAME_PREFS_VARNAME))) {
				// Ticks digits 5 to 9 give a five-digit suffix, e.g. "Player" + "12345"; the ticks
				// string is long enough that Substring(5, 5) never runs out of characters.
				pplayerName = "Player" + (System.DateTime.UtcNow.Ticks.ToString ().Substring (5, 5));	
				PlayerPrefs.SetString (SetupState.PLAYERNAME_PREFS_VARNAME, pplayerName);
			}
		
			// fill the playerScoreRecord with previously set values in prefs
			if (PlayerPrefs.HasKey ("playerScoreRecordMP")) {
				playerScoreRecordMP = PlayerPrefs.GetInt ("playerScoreRecordMP");
			} else {
				// Stores 0 so that later reads of the key always find a value.
				PlayerPrefs.SetInt ("playerScoreRecordMP", 0);
			}

			// Ids of rooms this player created; only these get a [DEL] button, and only for these
			// does the lobby show "Start Match!".
			ownedRoomsList = PlayerPrefsX.getList("ownedRoomsList");	
			if (ownedRoomsList == null){
				ownedRoomsList = new ArrayList();	
				PlayerPrefsX.setList("ownedRoomsList",ownedRoomsList);
			}

			friendsList  = PlayerPrefsX.getList("friendsList");
			if (friendsList == null){
				friendsList = new ArrayList();	
				PlayerPrefsX.setList("friendsList",friendsList);
			}

			Screen.showCursor = true;
			// Connects only when not already connected, so returning to the lobby reuses the live
			// connection and session id.
			if(WarpClient.GetInstance().GetConnectionState()==0){
				WarpClient.GetInstance().Connect(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
				PlayerPrefs.SetInt("SessionId",WarpClient.GetInstance().GetSessionId());
			}
		}//End of MPSetupState constructor
	

		/// <summary>
		/// Called each render tick and update the state depending on what is happening.
		/// </summary>
		public void StateUpdate ()
		{	
		}
		  
		/// <summary>
		/// Inform the other player that you are ready to play by sending GO_MSG
		/// </summary>
		void sendGoMsgToOtherPlayers ()
		{
			// The room id is part of the message so that receivers can ignore a GO sent for a
			// different room.
			WarpClient.GetInstance ().SendChat ("GO_MSG_" + PlayerPrefs.GetString ("RoomId"));
		}


		/// <summary>
		/// Sends the result and then marks this player out of the room; the status update runs as a
		/// coroutine on the StateManager because this method is static.
		/// </summary>
		public static  void sendIWinMsgToOtherPlayers ()
		{
			WarpClient.GetInstance ().SendChat ("I_WIN");
			StateManager.getInstance ().StartCoroutine (AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
		}
		
		public static  void sendILoseMsgToOtherPlayers ()
		{

			WarpClient.GetInstance ().SendChat ("I_LOSE");
			StateManager.getInstance ().StartCoroutine (AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
		}

		/// <summary>
		/// Unlike win or lose, dying sets DEAD_STATUS instead of OUTROOM_STATUS.
		/// </summary>
		public static  void sendIDieMsgToOtherPlayers ()
		{
			WarpClient.GetInstance ().SendChat ("I_DIE");
			StateManager.getInstance ().StartCoroutine (AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.DEAD_STATUS));
		}


		/// <summary>
		/// Simple chat message based communications
		/// </summary>
		/// <param name="msg">Message.</param>
		void SendChatMsgToOtherPlayers (string msg)
		{
			string user = PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME);
			if (user != null) {
				// Names longer than 3 characters are cut to three plus a dot, e.g. "Player12345"
				// becomes "Pla.: hi".
				WarpClient.GetInstance ().SendChat ((user.Length > 3 ? user.Substring (0, 3) + "." : user) + ": " + msg);
			}
		}

		/// <summary>
		/// The invite goes as a private chat to one user; the receiver reads the room id after the
		/// "PLAY_WITH_ME_" prefix.
		/// </summary>
		public static void inviteFriendToPlay(string username, string roomId){
			WarpClient.GetInstance().sendPrivateChat(username,"PLAY_WITH_ME_" + roomId);
		}

		//returns true if I am the room MASTER, and false otherwise
		public static  bool amITheRoomOwner ()
		{
			// Ownership is decided by comparing the stored player name with
			// AppwarpInit.roomMaster, so two players with the same name would both count as owner.
			if (AppwarpInit.roomMaster.Equals (PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME))) {
				Debug.Log ("** ** ** I AM THE RoomMaster !!" + PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));	
				return true;
			}
			Debug.Log ("I AM NOT The RoomMaster !! - " + AppwarpInit.roomMaster);	
			return false;
		}


		/// <summary>
		/// Simple GUI options menu to choose from : if it opens off a menu option can be configured here to show
		/// its content properly. This state has no specific renderer configured in StateManager and there for
		/// goes straight to ShowIt method here
		/// </summary>
		public void ShowIt ()
		{

		
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			// Drives both polling timers below; it keeps counting while no poll is due.
			elapsedTime += Time.deltaTime;
		
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), manager.gameDataRef.setupStateSplash, ScaleMode.StretchToFill);
		
			if (findOrCreateSession == true) {
				// Coming back to the first screen leaves and unsubscribes the current room once,
				// then clears the saved id and name so the lobby does not rejoin.
				if(isInRoom){
					WarpClient.GetInstance().LeaveRoom(PlayerPrefs.GetString("RoomId"));
					WarpClient.GetInstance().UnsubscribeRoom(PlayerPrefs.GetString("RoomId"));
					PlayerPrefs.SetString("RoomId",string.Empty);
					PlayerPrefs.SetString("RoomName",string.Empty);
					isInRoom = false;
				}
				subscribed = false;
				GUI.Label (new Rect (20, 20, 400, 60), "Find or Create a Room", GUI.skin.GetStyle ("bannerStyle"));

				if (GUI.Button (new Rect (20, 100, 192, 112), "Create a Room")) {
					findOrCreateSession = false;
					viewSessionList = false;
					defineSessionParams = true;
					showLobby = false;
					
					// Reuses the last room name, unless leaving a room emptied it; otherwise the
					// ticks make the default name differ from earlier ones.
					if (PlayerPrefs.HasKey ("RoomName") && PlayerPrefs.GetString ("RoomName") != string.Empty) {
						roomName = PlayerPrefs.GetString ("RoomName");
					} else {
						roomName = "Session_" + System.DateTime.UtcNow.Ticks;
						PlayerPrefs.SetString ("RoomName", roomName);
					}
				}

				if (GUI.Button (new Rect (20, 200, 192, 112), "Find a Room")) {
					findOrCreateSession = false;
					viewSessionList = true;
					defineSessionParams = false;
					showLobby = false;
					// A null list triggers a fresh room query on the next poll.
					matchingRoomsData = null;
				}

				if (GUI.Button (new Rect (20, 300, 192, 112), "Main Menu")) {
					manager.SwitchState (new SetupState (manager));
				}

			} else {// IF not looking to create new session then let user decide which room to join

				if (viewSessionList == true) {
					subscribed = false;
					// user selects last item on the list

					GUI.Label (new Rect (20, 20, 400, 60), "Active Rooms", GUI.skin.GetStyle ("bannerStyle"));

					if(matchingRoomsData != null){

						int i = 0;
						if (matchingRoomsData.Length == 0){
							GUI.Label(new Rect(20, 100, 400,60),"...no Rooms Found!");
						}
						
						foreach (global::com.shephertz.app42.gaming.multiplayer.client.events.RoomData rda in matchingRoomsData) {
							
							i++;
							// Deleting sets the list to null, which forces a reload; the foreach
							// keeps running over the old array for the rest of this pass.
							if(ownedRoomsList.Contains(rda.getId())){
								if (GUI.Button (new Rect (570, 100 + i * 40, 80, 40), "[DEL]", GUI.skin.GetStyle ("bannerStyle"))) {

									WarpClient.GetInstance().DeleteRoom(rda.getId());
									ownedRoomsList.Remove(rda.getId());
									matchingRoomsData = null;
								
								}
							}
							if (GUI.Button (new Rect (20, 100 + i * 40, 550, 40), rda.getName () + " [JOIN]", GUI.skin.GetStyle ("bannerStyle"))) {
								findOrCreateSession = false;
								viewSessionList = false;
								defineSessionParams = false;
								showLobby = true;
								
								chatMsg = string.Empty;
								readyToPlay = false;
								gotGoMsg = false;
								requestedRooms = false;
								
								// i is 1-based here because it is incremented before the buttons
								// are drawn.
								selectedRoomIndex = i;
								PlayerPrefs.SetString ("RoomName", rda.getName ());
								PlayerPrefs.SetString ("RoomId", rda.getId ());
								
								WarpClient.GetInstance ().JoinRoom (PlayerPrefs.GetString ("RoomId"));
								WarpClient.GetInstance ().SubscribeRoom (PlayerPrefs.GetString ("RoomId"));
								
								manager.StartCoroutine (AppwarpInit.getInstance ().updateMyMPStatus (AppwarpInit.INROOM_STATUS));
								isInRoom = true;
								subscribed = true;
								
							}
							// Draws at most 15 rooms so the list stays on screen.
							if (i >14)break;
							
						}
						// Accepting an invitation only stores the room; the lobby screen joins and
						// subscribes on its next pass because subscribed is false.
						if(callingFriend != null && !callingFriend.Equals(string.Empty) && !callingFriend.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME)) && GUI.Button(new Rect(Screen.width-200, 50, 200, 100), "Friend invitation : " + callingFriend,GUI.skin.GetStyle("Label"))){
							
							PlayerPrefs.SetString("RoomId",callingRoomId);
							PlayerPrefs.SetString ("RoomName", callingFriend + "'s Room");
							
							findOrCreateSession = false;
							viewSessionList = false;
							defineSessionParams = false;
							showLobby = true;
							
							chatMsg = string.Empty;
							readyToPlay = false;
							gotGoMsg = false;
							requestedRooms = false;
							
							callingFriend = string.Empty;
						}

					}
					else
					{
						GUI.Label (new Rect (20,80, 550,30), "Retrieving Rooms... Please Wait!",GUI.skin.GetStyle("bannerStyle"));

						if(elapsedTime> pollTime)
						{
						

							// Asks for rooms holding 0 to 5 users; the reply arrives
							// asynchronously through the listener, which fills matchingRoomsData.
							try {WarpClient.GetInstance().GetRoomsInRange(0,5);
							}catch(Exception e){
								Debug.LogError("Exception : " + e);
							}
							elapsedTime = 0.0f; //stop Spin Lock 
						}
					}

					if (GUI.Button (new Rect (20, 520, 192, 112), "Refresh")) {
						
						matchingRoomsData = null;
					}
					if (GUI.Button (new Rect (220, 520, 192, 112), "Back")) {
						findOrCreateSession = true;
						viewSessionList = false;
						defineSessionParams = false;
						showLobby = false;
					}
				} else {//create new session
					
					if (defineSessionParams == true) {
					
						subscribed = false;
						GUI.Label (new Rect (20, 20, 400, 50), "New MP Room Paramaters", GUI.skin.GetStyle("bannerStyle"));

						GUI.Label (new Rect (20, 100, 400, 50), "Room name",GUI.skin.GetStyle("bannerStyle"));

						// The room name is limited to 20 characters.
						roomName = GUI.TextField (new Rect (20, 150, 350, 50), roomName,20);

						GUI.Label (new Rect (20, 200, 350, 50), "(max 6 players per room)");


	//Create button                                    ---- start creating the game session here
						if (GUI.Button (new Rect (20, 520, 192, 112), "Create Room")) {
							
							if (PlayerPrefs.HasKey ("RoomName")) {
								
								findOrCreateSession = false;
								viewSessionList = false;
								defineSessionParams = false;
								chatMsg = string.Empty;
								showLobby = true;
								readyToPlay = false;
								gotGoMsg = false;

								PlayerPrefs.SetString ("RoomName", roomName);
								// The empty id makes the lobby show "Creating Game Room..." until
								// createAndJoinRoom stores the new id.
								PlayerPrefs.SetString("RoomId",string.Empty);
								PlayerPrefs.SetInt("maxUsers",6);
							
								manager.StartCoroutine(AppwarpInit.getInstance().createAndJoinRoom());
								isInRoom = true;
							}
						
						}

						if (GUI.Button (new Rect (220, 520, 192, 112), "Cancel")) {
							manager.StartCoroutine (AppwarpInit.getInstance ().updateMyMPStatus (AppwarpInit.OUTROOM_STATUS));
							findOrCreateSession = true;
							viewSessionList = false;
							defineSessionParams = false;
							showLobby = false;
						}

					}
					//------------------------------------------lobby of the game where all connected players will
					// wait until at least around of them hit play. 
					else {
						if (showLobby == true) {
							// Nothing else in the lobby is drawn or polled until a room id exists.
							if (PlayerPrefs.GetString("RoomId") == string.Empty){
								GUI.Label(new Rect(20, 20, 400,40), "Creating Game Room...",GUI.skin.GetStyle("bannerStyle"));
								return;
							}

							// Join and subscribe happen once per lobby entry; the screens before
							// this one reset subscribed to false.
							if (!subscribed){
								WarpClient.GetInstance().JoinRoom( PlayerPrefs.GetString("RoomId") );
								WarpClient.GetInstance().SubscribeRoom( PlayerPrefs.GetString("RoomId") );
								isInRoom = true;
								subscribed = true;

								manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.INROOM_STATUS));

							}

							GUI.Label (new Rect (20, 20, 400, 40), "Game Lobby", GUI.skin.GetStyle("bannerStyle"));

							GUI.Label (new Rect (20, 60, 550, 50), "Room : " + PlayerPrefs.GetString ("RoomName"), GUI.skin.GetStyle("bannerStyle"));

							GUI.Label(new Rect(20,110,130,30),"Ready ?",GUI.skin.GetStyle("bannerStyle"));


							readyToPlay = GUI.Toggle(new Rect(150,110,50,50), readyToPlay,readyToPlay? GameData.getInstance().filledCheckbox:GameData.getInstance().emptyCheckbox,GUI.skin.GetStyle("bigBannerStyle"));

							// Ready state is sent to the server only when the toggle changes, "OK"
							// or "KO", not on every pass.
							if (readyToPlay != previousReadyToPlay){
								notifiedReadyLobbyStatus = false;
							}
							if (readyToPlay) {
								GUI.Label (new Rect (210, 110, 100,30), "Yeah!",GUI.skin.GetStyle("bannerStyle"));
								if (!notifiedReadyLobbyStatus){
									manager.StartCoroutine(AppwarpInit.getInstance().updateMyLobbyreadyStatus("OK"));
									notifiedReadyLobbyStatus = true;
								}
							} else {
								if(!notifiedReadyLobbyStatus){
									manager.StartCoroutine(AppwarpInit.getInstance().updateMyLobbyreadyStatus("KO"));
									notifiedReadyLobbyStatus = true;
								}
							}
							previousReadyToPlay = readyToPlay;
							GUI.TextArea (new Rect (20, 160, 550, 240), chatMsg);

							chatMsgToSend = GUI.TextField (new Rect (20, 400, 550, 50), chatMsgToSend,50);

							if (GUI.Button (new Rect (580, 390, 64, 64), "Send") ||
							    Input.GetKey (KeyCode.Return)||Input.GetKeyDown (KeyCode.Return)) {
								if (!chatMsgToSend.Equals(string.Empty))
									SendChatMsgToOtherPlayers (chatMsgToSend);
								chatMsgToSend = string.Empty;
							}
							
							int numberOfReadyUsers = 0;
							if (currentJoinedRoomUsersList != null) {
		
								int y=0;
						
								if(friendsList != null){
									GUI.Label(new Rect(Screen.width-350, 20, 300, 40), "Invite Friends :",GUI.skin.GetStyle("bannerStyle"));


									foreach(string f in friendsList){
									
										// The loop stops after a removal because the list changed
										// while it was being enumerated.
										if (GUI.Button(new Rect(Screen.width-350,60+y*25,50,30),"[DEL]",GUI.skin.GetStyle("Label"))&& friendsList.Contains(f)){
											friendsList.Remove(f);
											PlayerPrefsX.setList("friendsList",friendsList);
											break;
										}

										if(GUI.Button(new Rect(Screen.width-300,60+y*25,300,25),f + " [invite]",GUI.skin.GetStyle("Label"))){

											inviteFriendToPlay(f,PlayerPrefs.GetString("RoomId"));
										}
										y++;
										// At most six friends are listed.
										if (y>5)
											break;
									}

								} 
								GUI.Label(new Rect(Screen.width-350, 200, 300, 30), "Users in the room :",GUI.skin.GetStyle("bannerStyle"));
								y=0;
								foreach (string user in currentJoinedRoomUsersList) {

									// A user counts as ready when the room property
									// lobbystatus_<name> is "OK".
									if(MPPlayStateScene.currentRoomProperties.ContainsKey("lobbystatus_" + user) &&
									   MPPlayStateScene.currentRoomProperties["lobbystatus_" + user].Equals("OK")){
										GUI.Label(new Rect(Screen.width-380, 230+y*25, 70, 35), "(ready)");
										numberOfReadyUsers++;
									}

									if (GUI.Button(new Rect(Screen.width-300,230+y*25,350,35),user+ " [ADD]",GUI.skin.GetStyle("Label"))&&
									    !friendsList.Contains(user)&& !user.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME))){
										
										friendsList.Add(user);
										PlayerPrefsX.setList("friendsList",friendsList);
									}
									y++;
								}
								
							}
							
							if (readyToPlay) {
	// Ok button:
								if (!ownedRoomsList.Contains(PlayerPrefs.GetString("RoomId"))){
									if (GUI.Button(new Rect(420, 460, 192, 112), "Join Match!")){
											startMatch = true;
											IamRoomCreator = false;
									}
								}else{
									if (GUI.Button (new Rect (420, 460, 192, 112), "Start Match!")) {
										startMatch = true;
										sendGoMsgToOtherPlayers ();

										IamRoomCreator = true;
									} 
								}
							}

							Debug.Log("gotGoMsg : " + gotGoMsg);
							Debug.Log("startMatch : " + startMatch);
							Debug.Log("readyToPlay : " + readyToPlay);

							if (readyToPlay) {
								// Either this player pressed start or a GO message came in; all
								// flags are cleared before the switch so the lobby cannot fire
								// twice.
								if (startMatch == true || gotGoMsg == true) {
									gotGoMsg = false;
									startMatch = false;
									readyToPlay = false;
									findOrCreateSession = false;
									viewSessionList = false;
									defineSessionParams = false;
									showLobby = false;
									if(playerCharacter !=null){
										playerCharacter.score =0;
										playerCharacter.health=GameData.maxHealth;
										playerCharacter.ammo = GameData.maxAmmo;
									}
									manager.gameDataRef.isMultiPlayer = true;
									// This player's own ready flag is dropped from the local
									// properties so that it does not carry into the next lobby
									// visit.
									MPPlayStateScene.currentRoomProperties.Remove("lobbystatus_" + PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));

									manager.SwitchState (new MPPlayStateScene (manager, 1, WarpClient.GetInstance(), false)); //room 1
								}
							}

							// Refreshes room users and properties every pollTime seconds while in
							// the lobby.
							if(elapsedTime>pollTime){
								WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
								elapsedTime = 0.0f;
							}
							if (GUI.Button (new Rect (20, 460, 192, 112), "Main Menu")) {
								manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
								AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();
								manager.SwitchState (new SetupState (manager));
							}
							if (GUI.Button (new Rect (220, 460, 192, 112), "Cancel")) {
								findOrCreateSession = true;
								viewSessionList = false;
								defineSessionParams = false;
								showLobby = false;
								manager.StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
								AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();
								
							}
						}
					}
					//---------------------------------------/lobby---------------
				}
			}
			
		}
	}
}
