/*
 * Receives the AppWarp client callbacks and turns their results into shared state. That state is
 * the static state flag (1 after a successful connect, lobby, subscribe or join, 0 after failures,
 * leaves and disconnects), room data in MPSetupState, and saved room ids in PlayerPrefs. Failed
 * connects, joins and subscriptions start coroutines that wait on one shared clock and then retry,
 * each kind with its own attempt counter. Chat, peer byte updates and departing users are passed
 * on to the AppwarpInit component on the same object. Only one instance is kept, and it persists
 * across scene loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.events;
using RenmeNo.GameStateMachine;




public class Listener : MonoBehaviour, ConnectionRequestListener, ChatRequestListener, LobbyRequestListener, NotifyListener, RoomRequestListener, UpdateRequestListener, ZoneRequestListener {
	
	//state -- 0 - disconnected
	//state -- 1 - got connected
        
    public static int state = 0;
  
    /// <summary>
    /// Taken from the same GameObject in Awake; it stays null on a duplicate that is being
    /// destroyed.
    /// </summary>
    private AppwarpInit m_apppwarpInit; 


    
    //The currently shown debug
    string debug = string.Empty;
    /// <summary>
    /// Each message is prepended, so getDebug returns entries newest-first.
    /// </summary>
    void Log(string msg) { debug = msg + "\n" + debug;
	}
		
	//Get the current debug text
	public string getDebug() { return debug; }
        

	private static Listener instanceRef;
	
	public void Awake()
	{
        // The first Listener is kept and marked to survive scene loads; any later copy destroys
        // its whole GameObject immediately.
        if (instanceRef == null)
		{
			instanceRef = this;
			DontDestroyOnLoad(gameObject);
            m_apppwarpInit = GetComponent <AppwarpInit>();
        }
		else
		{
			DestroyImmediate(gameObject); //We already have our instance, destroy ourselves while this is the first run
		}
        
    }
	
	////////////////////////////////////////////////////////////////////////
	//////////////////REQUESTS CALLBACK METHODS ///////////////////////////
	////////////////////////////////////////////////////////////////////////


	void Start()
	{
	}

	/// <summary>
	/// This static clock is advanced by Update and read by every retry coroutine. Each coroutine
	/// zeroes it after making its call, which also restarts the wait of any other retry still
	/// pending.
	/// </summary>
	private static float elapsedTime;
	private int _recoverAttemptsCount = 0;
	/// <summary>
	/// Holds the session id of the last successful connect. It is zero until then, which makes a
	/// recoverable error use plain recovery instead of session recovery.
	/// </summary>
	private int connectionSessionId;
	private int max_recovers = 6;

	public void onConnectDone(ConnectEvent eventObj)
	{
		switch (eventObj.getResult())
		{

			case WarpResponseResultCode.SUCCESS:
				// A fresh connection clears the recovery count, so later failures get the full
				// retry allowance again.
				_recoverAttemptsCount = 0;
				try
				{
					// A UDP setup failure is only logged; the connection still counts as up.
					WarpClient.GetInstance().initUDP();
				}
				catch (Exception ex1)
				{
					this.Log("Exception while initializing UDP : " + ex1.Message);
				}
				connectionSessionId = WarpClient.GetInstance().GetSessionId();
				state = 1;
       
				break;
			case WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE:
				if (connectionSessionId != 0)
				{
                    
					this.StartCoroutine(RecoverConnectionWithSessionId());
                    
				}
				else
				{
					this.StartCoroutine(RecoverConnection());
                    
                }
                        
				break;
			case WarpResponseResultCode.SUCCESS_RECOVERED:
				this.Log("Connection succesfully recovered!");
				state = 1;
				ConnectionRecovered();                    
				break;
			default:
				// Any other result retries the full connect while fewer than 15 attempts are
				// counted. The recovery coroutines increase the same counter.
				if(_recoverAttemptsCount < 15){
				this.StartCoroutine(Reconnect());
				}
 
				break;

		}
	}
    
   void Update()
    {
		elapsedTime += Time.deltaTime;
    }
       


	public IEnumerator RecoverConnection()
	{
		// Only a first attempt restarts the clock; for later ones it has been running since the
		// previous attempt zeroed it. For example, attempt 1 fires after about 5 s; if the next
		// recoverable error arrives 2 s later, elapsedTime is near 2, so this waits about 3 s
		// more.
		if (_recoverAttemptsCount == 0)
		{
			elapsedTime = 0f;
		}

		while (elapsedTime < 5f)
		{
			// Polling every 0.1 s, rather than one long wait, lets the delay be measured on the
			// shared clock.
			yield return new WaitForSeconds(0.1f);
		}

		Debug.Log("Recovering Connection - attempt N. : " + _recoverAttemptsCount);
		// The outcome comes back through onConnectDone, which either resets the counter or
		// schedules the next attempt.
		WarpClient.GetInstance().RecoverConnection();
        _recoverAttemptsCount++;
		elapsedTime = 0f;
    }

	public IEnumerator RecoverConnectionWithSessionId()
	{
		if (_recoverAttemptsCount == 0)
		{
			elapsedTime = 0f;
		}

		while (elapsedTime < 5f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		this.Log("Recovering Connection with session ID - attempt N. : " + _recoverAttemptsCount);
		// Asks for the earlier session back under the saved player name.
		WarpClient.GetInstance().RecoverConnectionWithSessioId(connectionSessionId,PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
		_recoverAttemptsCount++;
		elapsedTime = 0f;
	}
	

	public IEnumerator Reconnect()
	{
		if (_recoverAttemptsCount == 0)
		{
			elapsedTime = 0f;
		}

		// Full reconnects wait 4 s; join and subscribe retries wait 3 s.
		while (elapsedTime < 4f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		this.Log("Reconnecting - attempt N. : " + _recoverAttemptsCount);
		WarpClient.GetInstance().Connect(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
		_recoverAttemptsCount++;
		elapsedTime = 0f;
	}

	private int _retryJoinRoomAttemptsCount = 0;
	
	
	public IEnumerator RetryJoinRoom() 
	{
		
		
		if (_retryJoinRoomAttemptsCount == 0)
		{
			elapsedTime = 0f;
		}

		while (elapsedTime < 3f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		this.Log("RetryJoinRoom - attempt N. : " + _retryJoinRoomAttemptsCount);
        // Retries the room id saved under RoomId, which onCreateRoomDone writes; the result
        // returns through onJoinRoomDone.
        WarpClient.GetInstance().JoinRoom(PlayerPrefs.GetString("RoomId"));
		_retryJoinRoomAttemptsCount++;
		elapsedTime = 0f;
		}
	
	private int _retrySubscribeRoomAttemptsCount = 0;
	
	
	public IEnumerator RetrySubscribeRoom() 
	{
		
		
		if (_retrySubscribeRoomAttemptsCount == 0)
		{
			elapsedTime = 0f;
		}

		while (elapsedTime < 3f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		this.Log("RetrySubscribeRoom - attempt N. : " + _retrySubscribeRoomAttemptsCount);
        // The result returns through onSubscribeRoomDone.
        WarpClient.GetInstance().SubscribeRoom(PlayerPrefs.GetString("RoomId"));
		_retrySubscribeRoomAttemptsCount++;
		elapsedTime = 0f;
		
	}

	public void ConnectionRecovered()
	{
		_recoverAttemptsCount = 0;
	}



	public void onInitUDPDone(byte res)
	{
		Log("onInitUDPDone : " + res);
	}

	public void onLog(String message)
	{
		Log(message);
	}

	public void onDisconnectDone(ConnectEvent eventObj)
	{

		Log("onDisconnectDone : " + eventObj.getResult());
		// With state 0, AppwarpPlayer stops sending until a later success sets state back to 1.
		state = 0;
	}

	public void onJoinLobbyDone(LobbyEvent eventObj)
	{
		Log("onJoinLobbyDone : " + eventObj.getResult());
		if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
		{
			state = 1;
		}
	}

	public void onLeaveLobbyDone(LobbyEvent eventObj)
	{
		Log("onLeaveLobbyDone : " + eventObj.getResult());
	}

	public void onSubscribeLobbyDone(LobbyEvent eventObj)
	{
		Debug.Log("onSubscribeLobbyDone : " + eventObj.getResult());
		if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
		{
			state = 1;
			// Subscribing is followed at once by joining the lobby, whose callback sets state
			// again.
			WarpClient.GetInstance().JoinLobby();
		}
	}

	public void onUnSubscribeLobbyDone(LobbyEvent eventObj)
	{
		Debug.Log("onUnSubscribeLobbyDone : " + eventObj.getResult());
	}

	public void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj)
	{
		Log("onGetLiveLobbyInfoDone : " + eventObj.getResult());
	}

	public void onDeleteRoomDone(RoomEvent eventObj)
	{
		Log("onDeleteRoomDone : " + eventObj.getResult());
	}

	public void onGetAllRoomsDone(AllRoomsEvent eventObj)
	{
		Log("onGetAllRoomsDone : " + eventObj.getResult());
		// The id list is replaced whatever the result.
		MPSetupState.matchingRoomsIds = eventObj.getRoomIds(); 
	}

	public void onCreateRoomDone(RoomEvent eventObj)
	{
		Debug.Log("onCreateRoomDone : " + eventObj.getResult());
		RoomData roomData = eventObj.getData();
		if (roomData == null){
			Log("roomData NULL!");
			return;
		}
		
		// The new room becomes the saved current room that the join and subscribe retries read
		// back.
		MPSetupState.createdRoom = roomData;
		
		PlayerPrefs.SetString("RoomId", roomData.getId());
		PlayerPrefs.SetString("RoomName", roomData.getName());
		
		// The saved owned-room list is read, extended with the new id without a duplicate check,
		// and written back; a missing list starts empty.
		var list = PlayerPrefsX.getList("ownedRoomsList");
        if (list == null)
        {
			list = new System.Collections.ArrayList();
		}
		list.Add(roomData.getId());
		
		
		MPSetupState.ownedRoomsList = list;
		PlayerPrefsX.setList("ownedRoomsList", list);
	}

	public void onGetOnlineUsersDone(AllUsersEvent eventObj)
	{
		Log("onGetOnlineUsersDone : " + eventObj.getResult());
		String[] names = eventObj.getUserNames();
	}

	public void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj)
	{
		Log("onGetLiveUserInfoDone : " + eventObj.getResult());
	}

	public void onSetCustomUserDataDone(LiveUserInfoEvent eventObj)
	{
		Log("onSetCustomUserDataDone : " + eventObj.getResult());
	}
	
	public void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj) 
	{

		Log("onGetMatchedRoomsDone result : " + eventObj.getResult());
		if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
		{
			// Only a successful match replaces the stored rooms; on failure the previous data
			// stays.
			MPSetupState.matchingRoomsData = eventObj.getRoomsData();
		}
		
	}

	public void onSubscribeRoomDone(RoomEvent eventObj)
	{
		// Success sets state 1 and clears the count. A room not found or moved ends retrying. Any
		// other result retries while fewer than 4 attempts are counted; the count is not cleared
		// on that path, so the fifth failure in a row starts no further retry.
		switch (eventObj.getResult())
		{
			case WarpResponseResultCode.SUCCESS:
				state = 1;
				_retrySubscribeRoomAttemptsCount = 0;
				break;
			case WarpResponseResultCode.RESOURCE_NOT_FOUND:
				state = 0;
				_retrySubscribeRoomAttemptsCount = 0;
				break;
			case WarpResponseResultCode.RESOURCE_MOVED:
				state = 0;
				_retrySubscribeRoomAttemptsCount = 0;
				break;
			default:
				state = 0;
				if (_retrySubscribeRoomAttemptsCount < 4)
				{
					this.StartCoroutine(RetrySubscribeRoom());
				}
				break;
		}
		Debug.Log("onSubscribeRoomDone : " + eventObj.getResult());
		if (eventObj.getData() != null){
			Debug.Log("onSubscribeRoomDone data : " + eventObj.getData().getId());
		}else{
			Debug.Log("onSubscribeRoomDone - eventObj.getData() NULL!!!");
		}
	}

	public void onUnSubscribeRoomDone(RoomEvent eventObj)
	{
		// Unsubscribing, like leaving, drops state to 0 whatever the result.
		state = 0;
		Debug.Log("onUnSubscribeRoomDone : " + eventObj.getResult());
		if (eventObj.getData() != null){
			Debug.Log("onUnSubscribeRoomDone data : " + eventObj.getData().getId());
		}else{
			Debug.Log("onUnSubscribeRoomDone - eventObj.getData() NULL!!!");
		}
	}

	public void onJoinRoomDone(RoomEvent eventObj)
	{
		// Follows the same policy as onSubscribeRoomDone, with its own counter.
		switch (eventObj.getResult())
		{
			case WarpResponseResultCode.SUCCESS:
				state = 1;
				_retryJoinRoomAttemptsCount = 0;
				break;
			case WarpResponseResultCode.RESOURCE_NOT_FOUND:
				_retryJoinRoomAttemptsCount = 0;
				state = 0;
				break;
			case WarpResponseResultCode.RESOURCE_MOVED:
				_retryJoinRoomAttemptsCount = 0;
				state = 0;
				break;
			default:
				state = 0;
				if (_retryJoinRoomAttemptsCount < 4)
				{
					this.StartCoroutine(RetryJoinRoom());
				}
				break;
		}
		Debug.Log("onJoinRoomDone : " + eventObj.getResult());
		if (eventObj.getData() != null){
			Debug.Log("onJoinRoomDone data : " + eventObj.getData().getId());
		}else{
			Debug.Log("onJoinRoomDone - eventObj.getData() NULL!!!");
		}
	}

	
	
	
	public void onLockPropertiesDone(byte result)
	{
		Log("onLockPropertiesDone : " + result);
	}

	public void onUnlockPropertiesDone(byte result)
	{
		Log("onUnlockPropertiesDone : " + result);
	}

	public void onLeaveRoomDone(RoomEvent eventObj)
	{
		state = 0;
		Debug.Log("onLeaveRoomDone : " + eventObj.getResult());
		if (eventObj.getData() != null){
			Debug.Log("onLeaveRoomDone data : " + eventObj.getData().getId());
		}else{
			Debug.Log("onLeaveRoomDone - eventObj.getData() NULL!!!");
		}
	}

	public void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj)
	{
		Log("onGetLiveRoomInfoDone : " + eventObj.getResult());
		if (eventObj == null || eventObj.getJoinedUsers() == null) 
		{
			Log("Event obj null!!");
			return;
		}
		
		if(eventObj.getResult() == WarpResponseResultCode.SUCCESS)
		{
			Log("LiveRoomInfoEvent event received with success status");
            
            //In order to send private msg need to get the user objects associated with userNames.
            MPSetupState.currentJoinedRoomUsersList = eventObj.getJoinedUsers();
            //update room properties
            MPPlayStateScene.currentRoomProperties = eventObj.getProperties();
         
        }
        else
        {
            Log("LiveRoomInfoEvent event received with fail status. Status is :" + eventObj.getResult());
        }
	}

	public void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj)
	{
        Log("onSetCustomRoomDataDone : " + eventObj.getResult());
	}

	public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj)
	{
        if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
        {
            Log("UpdateProperty event received with success status");
        }
        else
        {
            Log("Update Propert event received with fail status. Status is :" + eventObj.getResult());
        }
	}

	public void onSendChatDone(byte result)
	{
		Log("onSendChatDone result : " + result);
	}

	public void onSendPrivateChatDone(byte result)
	{
        
		Log("onSendPrivateChatDone : " + result);
	}

	public void onSendUpdateDone(byte result)
	{
        
		Log("onSendUpdateDone(byte)");
	}

	public void onSendPrivateUpdateDone(byte result)
	{
		Log("onSendPrivateUpdateDone(byte)");
	}
	
	public void onPrivateUpdateReceived (String inStr, byte[] bytes, bool booler)
	{
		Log("onPrivateUpdateReceived(string, byte[], bool) called!");
	}

	//////////////////////////////////////////////////
	/////////// NOTIFICATIONS ////////////////////////
	//////////////////////////////////////////////////

	
	public void onRoomCreated(RoomData eventObj)
	{
		Log("onRoomCreated");
		// The lobby hears of every player's new room; only this player's own are kept.
		if (!PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME).Equals(eventObj.getRoomOwner()))
			return;
		String[] roomsCreated = PlayerPrefsX.GetStringArray("RoomsCreatedArray");
		// Array.Resize creates a one-element array when nothing is stored yet; otherwise it grows
		// by one. For example, two saved ids become three, with the new id at index 2.
		Array.Resize(ref roomsCreated, (roomsCreated == null ? 0 : roomsCreated.Length) + 1);
		roomsCreated[roomsCreated.Length - 1] = eventObj.getId();
		PlayerPrefsX.SetStringArray("RoomsCreatedArray", roomsCreated);
		
		// The in-memory owned list is rebuilt from this array, replacing whatever onCreateRoomDone
		// put there.
		MPSetupState.ownedRoomsList = new System.Collections.ArrayList(roomsCreated);
	}

	public void onNextTurnRequest(string inStr)
	{
		Log("onNextTurnRequest(string inStr) called!");
		
	}

	public void onRoomDestroyed(RoomData eventObj)
	{
		Log("onRoomDestroyed");
		// Only the in-memory list is trimmed; the lists saved in PlayerPrefs keep the id.
		if (MPSetupState.ownedRoomsList != null && MPSetupState.ownedRoomsList.Contains(eventObj.getId()))
		{
			MPSetupState.ownedRoomsList.Remove(eventObj.getId());
		}
	}

    public void onUserLeftRoom(RoomData eventObj, string username)
    {
        Log("onUserLeftRoom : " + username);
        // Passes the departed user's name on to AppwarpInit.onUserLeft.
        m_apppwarpInit.onUserLeft(username);
     
	}
    
	public void onUserJoinedRoom(RoomData eventObj, string username)
	{
		
		Log("onUserJoinedRoom : " + username);
	}

	public void onUserLeftLobby(LobbyData eventObj, string username)
	{
		
		Log("onUserLeftLobby : " + username);
	}

	public void onUserJoinedLobby(LobbyData eventObj, string username)
	{
		
		
		Log("onUserJoinedLobby : " + username);
	}

	/// <summary>
	/// This overload also receives the locked-properties table but only logs the sender.
	/// </summary>
	public void onUserChangeRoomProperty(RoomData roomData, string sender, System.Collections.Generic.Dictionary<string,
	        System.Object> properties, System.Collections.Generic.Dictionary<string, string> lockedPropertiesTable)
	{
        Log("onUserChangeRoomProperty : " + sender);
	}

	public void onPrivateChatReceived (String sender, String message)
	{
		
		
		//Detected a player calling out to our current roomId. Player wants to challenge us.
		Log(sender + " sent a private chat Message !! - onPrivateChatReceived");
		// Only an invitation, PLAY_WITH_ME_ and the room id, is taken; its 13-character prefix is
		// dropped.
		if (!message.StartsWith("PLAY_WITH_ME_"))
			return;
		// A newer invitation overwrites any earlier one. For example, PLAY_WITH_ME_42 yields room
		// id 42.
		MPSetupState.callingFriend = sender;
		MPSetupState.callingRoomId = message.Substring(13, message.Length-13);
	}

	public void onMoveCompleted(MoveEvent move)
	{
        Log("onMoveCompleted by : " + move.getSender());
	}

	public void onChatReceived(ChatEvent eventObj)
	{
		Log(eventObj.getSender() + " sent a Message !! - ListenerInit");
        if (m_apppwarpInit != null){
            m_apppwarpInit.onMsg(eventObj.getSender(),eventObj.getMessage());
        }
	}

	public void onUpdatePeersReceived(UpdateEvent eventObj)
	{
		if(m_apppwarpInit != null){
			// Peer packets, such as those AppwarpPlayer builds, are passed on as raw bytes;
			// AppwarpInit.onBytes does the decoding.
			m_apppwarpInit.onBytes(eventObj.getUpdate());
		} else {
			Debug.Log("** ** ** ** m_apppwarpInit is null!!");
		}
	}

	public void onUserChangeRoomProperty(RoomData roomData, String sender, System.Collections.Generic.Dictionary<string, System.Object> properties)
	{
		
		Log("Notification for User Changed Room Property received");
		
		Log(roomData.getId());
		Log(sender);
		
		// Each changed property is logged as a key line followed by a value line.
		foreach (KeyValuePair<string, object> pair in properties)
		{
            Log("KEY:" + pair.Key);
            Log("VALUE:" +  pair.Value.ToString());
		}

	}

	/// <summary>
	/// Pause, resume, game start and game stop notifications are accepted and ignored.
	/// </summary>
	public void onUserPaused(String a, bool b, String c)
	{
	}

	public void onUserResumed(String a, bool b, String c)
	{
	}
	
	public void onGameStarted(string a, string b, string c)
	{ 
	}

	public void onGameStopped(string a, string b)
	{
	}

}
