/*
 * Keeps one persistent AppWarp client for the game: Awake initializes it and registers the sibling
 * Listener, Start connects under a stored or generated player name, and Update polls the client
 * every frame. Incoming chat strings reach onMsg, which routes prefixed commands to remote player
 * objects, score and health refreshes or state switches, and keeps everything else as chat text.
 * onBytes turns binary packets into remote player objects, which are found by their GameObject
 * name. Most room work follows one pattern: clear the shared
 * MPPlayStateScene.currentRoomProperties, request live room info, wait until the dictionary is
 * filled again, then read or write per-player keys such as score_, health_ and status_.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using RenmeNo.GameStateMachine;

/**
 * This scripts handles AppWarp API.
 */
public class AppwarpInit : MonoBehaviour
{

	/// <summary>
	/// Taken from a Listener component on this same GameObject in Awake and registered for every
	/// listener type, so that component must sit next to this script.
	/// </summary>
	public static Listener listener;	
	/// <summary>
	/// Singleton slot: the first instance to run Awake claims it, and any later copy destroys
	/// itself.
	/// </summary>
	private static AppwarpInit instanceRef;
	/// <summary>
	/// Passed to WarpClient.initialize in Awake, so both keys must be set in the inspector before
	/// this object awakens.
	/// </summary>
	public string apiKey = "YOUR_APPWARP_API_KEY";
	public string secretKey = "YOUR_APPWARP_SECRET_KEY";
	public bool useUDP = true;
	public float interval = 0.1f;
	/// <summary>
	/// Used to skip this player's own messages in onMsg and onBytes; Start overwrites it with the
	/// value stored in PlayerPrefs.
	/// </summary>
	public static string username = string.Empty;
	/// <summary>
	/// Instantiated by onBytes the first time a packet arrives from a player who has no object in
	/// the scene yet.
	/// </summary>
	public GameObject remotePrefab;
	
	/// <summary>
	/// Stored as values of per-player room properties; checkPlayersStatus treats only READY and
	/// PLAYING as ready to start.
	/// </summary>
	public static string LOADING_STATUS = "LOADING";
	public static string INROOM_STATUS = "INROOM";
	public static string LOBBY_READY_STATUS = "LOBBYREADY";
	public static string READY_STATUS = "READY";
	public static string PLAYING_STATUS = "PLAYING";
	public static string PAUSED_STATUS = "PAUSED";
	public static string DEAD_STATUS = "DEAD";
	public static string OUTROOM_STATUS = "OUTROOM";
		
	/// <summary>
	/// Set locally by updateRoomMaster, and on other devices when a ROOMMSTR_ message arrives.
	/// </summary>
	public static string roomMaster = string.Empty;
	
	// Use this for initialization
	void Awake()
	{
		// DontDestroyOnLoad keeps this object across scenes, so a copy that arrives with a
		// reloaded scene is destroyed, which keeps one client setup and one set of listener
		// registrations.
		if (instanceRef == null) {
			instanceRef = this;
			DontDestroyOnLoad(gameObject);
			WarpClient.initialize(apiKey,secretKey);
			WarpClient.setRecoveryAllowance(90);
			// Must be assigned before registerListeners, which hands this reference to every
			// Add...Listener call.
			listener = GetComponent<Listener>();
			registerListeners();
		} else {
			DestroyImmediate(gameObject);
		}
	}

	void Start() {
		// A name is generated only when none is stored: five digits cut from the tick count at
		// offset 5 are appended to "NewPlayer". The stored value is then always read back, so a
		// saved name wins over the static field.
		if(!PlayerPrefs.HasKey(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME) || username == null)
		{
			username = "NewPlayer"+System.DateTime.UtcNow.Ticks.ToString().Substring(5,5);
			PlayerPrefs.SetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME,username);
		}
		username = PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
		
		// Connect is issued only when the client reports connection state 0.
		if (WarpClient.GetInstance().GetConnectionState() == 0) {
			WarpClient.GetInstance().Connect(username);		
		}
		
		PlayerPrefs.SetInt("SessionId", WarpClient.GetInstance().GetSessionId());
	}

	private void registerListeners() {
		WarpClient.GetInstance().AddConnectionRequestListener(listener);
		WarpClient.GetInstance().AddChatRequestListener(listener);
		WarpClient.GetInstance().AddLobbyRequestListener(listener);
		WarpClient.GetInstance().AddNotificationListener(listener);
		WarpClient.GetInstance().AddRoomRequestListener(listener);
		WarpClient.GetInstance().AddUpdateRequestListener(listener);		
		WarpClient.GetInstance().AddZoneRequestListener(listener);

		WarpClient.GetInstance().Update();
	}

	public static AppwarpInit getInstance() {
		return instanceRef;
	}
	
	void Update()
	{
		try{
			// The client is driven by polling, so this call must run every frame; catching the
			// exception keeps one failure from stopping the polling on later frames.
			WarpClient.GetInstance().Update();
		}catch(Exception  e){
			Debug.LogError("Exception during AppWap update : " + e);
		}
		
			
	}

	void OnGUI()
	{
		// Only style values are set here; nothing is drawn in this method.
		GUI.depth = 1;
		GUI.contentColor = Color.yellow;
		GUI.skin.label.fontSize = 20;
		
	}
	
	void OnApplicationQuit() {
		// Leaving first lets the master handover and possible room deletion go out while the
		// connection is still open.
		leaveAndUnsubscribeCurrentRoom();
		WarpClient.GetInstance().Disconnect();
	}
	
	// ***** FUNCTIONAL METHODS BEGIN *****
	
	/**
	 * Sends remote player hit message to other users
	 */
	public void sendRemotePlayerHitMsgToOtherPlayers(int damage, string hitPlayer, string hittingPlayerName) {
		// Format is REMOTEHIT_<damage>:<hitPlayer>:<hitter>; onMsg splits at the first two colons,
		// so hitPlayer must not contain a colon, while hitter may.
		WarpClient.GetInstance().SendChat("REMOTEHIT_"+damage+":"+hitPlayer+":"+hittingPlayerName);
	}
	
	public void sendRandIntMsgToOtherPlayers(string user, int RandInt) {
		// Receivers take no action on RANDINT_ messages.
		WarpClient.GetInstance().SendChat("RANDINT_"+user+":"+RandInt);
	}
	
	public void sendUpdateScoreMsgToOtherPlayers() {
		// Receivers respond by reloading every player's score from the room properties.
		WarpClient.GetInstance().SendChat("UPDATE_SCORE");
	}
	
	public void sendUpdateHealthMsgToOtherPlayers() {
		WarpClient.GetInstance().SendChat("UPDATE_HEALTH");
	}
	
	private int calculateRandInt() {
		// Always returns 1, so every reply to ASKRANDINT_ carries the value 1.
		return 1;
	}
	
	/**
	 * Handles incoming messages in this game
	 */
	public void onMsg(string sender, string msg) {
		// Commands are picked by prefix in a single else-if chain, so the first matching branch
		// wins.
		Debug.Log("**** MSG : sender : " + sender + " - msg : " + msg);
		
		// Messages sent by this player skip the dispatch, but they still reach the chat filter at
		// the end of the method.
		if(sender != username) {
			if(msg.StartsWith("GO_MSG_")) { 	// someone wants to start the game...
				// "GO_MSG_" is 7 characters long; the game go flag is set only when the rest
				// equals the stored RoomId.
				string player = msg.Substring(7,msg.Length-7);
				if(player != null && player.Equals(PlayerPrefs.GetString("RoomId")))
					MPSetupState.gotGoMsg = true;
			}
			else if(msg.Equals("I_WIN")) {
				MPPlayStateScene.winnerPlayerName = sender;
			}
			else if(msg.Equals("I_LOSE")) {
			}
			else if(msg.StartsWith("PLAY_WITH_ME_")) {
			}
			else if(msg.StartsWith("TARGET_HIT_")) {
				// A target hit changes both scores and target damage, so both refresh; each
				// coroutine clears and refetches the same shared dictionary.
				StartCoroutine(updateCurrentRoomScores());				
				StartCoroutine(updateLocalTargetsStatus());
			}
			else if(msg.StartsWith("JUMP_")) {
				// Remote players are GameObjects named after the player (onBytes names them that
				// way); if the object or its RemoteThirdPersonSmooth component is missing, the
				// action is skipped.
				GameObject currentGameObject = GameObject.Find(sender);
				if(currentGameObject != null) {
					RemoteThirdPersonSmooth remote = currentGameObject.GetComponent<RemoteThirdPersonSmooth>();
					if(remote != null) {
						remote.jump();
					}
				}
			}
			else if(msg.StartsWith("RELOAD_")) {
				GameObject currentGameObject = GameObject.Find(sender);
				if(currentGameObject != null) {
					RemoteThirdPersonSmooth remote = currentGameObject.GetComponent<RemoteThirdPersonSmooth>();
					if(remote != null) {
						remote.reloadGrenadeLauncher();
					}
				}
			}
			else if(msg.StartsWith("FIRE_")) {
				GameObject currentGameObject = GameObject.Find(sender);
				if(currentGameObject != null) {
					RemoteThirdPersonSmooth remote = currentGameObject.GetComponent<RemoteThirdPersonSmooth>();
					if(remote != null) {
						remote.shootGrenade();
					}
				}
			}
			else if(msg.StartsWith("I_DIE")) {
				// The room properties refresh runs as a coroutine, so the remote death below is
				// triggered right away and does not wait for it.
				StartCoroutine(refreshRoomProperties());
				GameObject currentGameObject = GameObject.Find(sender);
				if(currentGameObject != null) {
					RemoteThirdPersonSmooth remote = currentGameObject.GetComponent<RemoteThirdPersonSmooth>();
					if(remote != null) {
						remote.die();
					}
				}
			}
			else if(msg.StartsWith("REMOTEHIT_")) {
				
				// Example: "REMOTEHIT_25:alice:bob" gives damageHit "25:alice:bob", damageSep 2
				// and damage 25, then playerHitPlus "alice:bob" and playerSep 5, so playerHit is
				// "alice" and hittingPlayerName is "bob". damageSep > 0 rejects an empty damage
				// field.
				string damageHit = msg.Substring(10,msg.Length-10);
				int damageSep = damageHit.IndexOf(":");
				int damage;
				if(damageSep > 0 && int.TryParse(damageHit.Substring(0,damageSep), out damage)) {
					string playerHitPlus = damageHit.Substring(damageSep+1,damageHit.Length - (damageSep+1));				
					int playerSep = playerHitPlus.IndexOf(":");
					if(playerSep >= 0) {
						string playerHit = playerHitPlus.Substring(0,playerSep);
						string hittingPlayerName = playerHitPlus.Substring(playerSep+1,playerHitPlus.Length - (playerSep+1));				
						
						// Damage is applied only on the device whose stored player name matches
						// the hit player; every other device ignores the message.
						if(playerHit.Equals(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME))) {
							/// update player's health
							AppwarpPlayer.getInstance().getCurrentPlayerCharacter().health -= damage;
						}
					}
				}
			}
			
			else if(msg.StartsWith("UPDATE_SCORE")) {
				// Triggered by sendUpdateScoreMsgToOtherPlayers on another device.
				StartCoroutine(updateCurrentRoomScores());
			}
			
			else if(msg.StartsWith("UPDATE_HEALTH")) {
				// Triggered by sendUpdateHealthMsgToOtherPlayers on another device.
				StartCoroutine(updateCurrentRoomHealths());
			}
			
			else if(msg.StartsWith("START_PLAY")) { // Not used...
				
			}
			else if(msg.StartsWith("END_PLAY")) {
				// Each receiver first writes its own final score to the room, then reloads all
				// scores.
				StartCoroutine(updateMyMPScore(AppwarpPlayer.getInstance().getCurrentPlayerCharacter().score));
				StartCoroutine(updateCurrentRoomScores());
			}
			else if(msg.StartsWith("TIME_")) {			
				float elapsed;
				// "TIME_" is 5 characters long; if the rest fails to parse, the elapsed time is
				// left unchanged.
				if(float.TryParse(msg.Substring(5, msg.Length-5), out elapsed))
					MPPlayStateScene.gameElapsedTime = elapsed;
			}
			else if(msg.StartsWith("TIMEOWNERRESP_")) {			
				float elapsed;
				// "TIMEOWNERRESP_" is 14 characters long; "TIME_" does not match it because its
				// fifth character is 'O'.
				if(float.TryParse(msg.Substring(14, msg.Length-14), out elapsed))
					MPPlayStateScene.gameElapsedTime = elapsed;
				Debug.Log("TIMEOWNERRESP_ : " + MPPlayStateScene.gameElapsedTime);
			}
			else if(msg.StartsWith("TIMEOWNERREQ_")) {
				Debug.Log("TIMEOWNERREQ_ : " );
				// Only the room owner answers, passing the requester's name to the time broadcast.
				if(MPSetupState.amITheRoomOwner()) {
					Debug.Log("sendGameTimeMsgToAllPlayers : " + MPPlayStateScene.gameElapsedTime);
					MPPlayStateScene.sendGameTimeMsgToAllPlayers(sender);				
				}
			}			
			else if(msg.StartsWith("RESPAWN_")) { // Not Used...
				
			}			
			else if(msg.StartsWith("ROOMMSTR_")) {
				// "ROOMMSTR_" is 9 characters long; the rest is the new master's name as sent by
				// updateRoomMaster.
				roomMaster = msg.Substring(9,msg.Length-9);				
			}
			else if(msg.StartsWith("ASKRANDINT_")) {
				// Only the room owner replies, so a single answer goes out per request.
				if(MPSetupState.amITheRoomOwner()) {					
					sendRandIntMsgToOtherPlayers(sender, calculateRandInt());					
				}
			}
			else if(msg.StartsWith("RANDINT_")) { // not used
				
			}
			else if(msg.StartsWith("KICKOUT_")) {
				// "KICKOUT_" is 8 characters long; the target may be the room id, which removes
				// every player in that room, or this player's name, which removes only this
				// player.
				if(PlayerPrefs.GetString("RoomId").Equals(msg.Substring(8,msg.Length-8)) ||
					PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME).Equals(msg.Substring(8,msg.Length-8)))
				{
					leaveAndUnsubscribeCurrentRoom();
					Debug.Log("KICKOUT : " + msg.Substring(8,msg.Length-8));
					// After leaving, control returns to a new multiplayer setup state.
					StateManager.getInstance().SwitchState(new MPSetupState(StateManager.getInstance()));
				}
			}
		}
		
			
		// Any message that matches no command prefix is treated as chat and put in front of
		// chatMsg, so the newest line shows first. This includes messages sent by this player.
		if(!msg.StartsWith("ASKRANDINT_") && !msg.StartsWith("RANDINT_") && !msg.StartsWith("TIMEOWNERRESP_") && !msg.StartsWith("TIMEOWNERREQ_") && !msg.StartsWith("KICKOUT_") &&
			!msg.StartsWith("GO_MSG") && !msg.StartsWith("RESPAWN_") && !msg.StartsWith("TIME_") && !msg.Equals("I_WIN") && !msg.Equals("I_LOSE") &&
			!msg.StartsWith("PLAY_WITH_ME_") && !msg.StartsWith("TARGET_HIT_") && !msg.StartsWith("JUMP_") && !msg.StartsWith("RELOAD_") && !msg.StartsWith("FIRE_") &&
			!msg.Equals("UPDATE_SCORE") && !msg.Equals("I_DIE") && !msg.StartsWith("READY2PLAY_") && !msg.StartsWith("START_PLAY") &&
			!msg.StartsWith("END_PLAY") && !msg.StartsWith("REMOTEHIT_") && !msg.StartsWith("ROOMMSTR_") && !msg.Equals("UPDATE_HEALTH"))
			MPSetupState.chatMsg=msg+"\n"+MPSetupState.chatMsg;											
	}
	
	/* retrieve local target status: this is important:
	 * makes all players' devices see same game scenario even
	 * if one of them drops connection and reconnects...
	 * since app is backgrouned, when target is destroyed,
	 * message is lost...			
	 */
	public IEnumerator updateLocalTargetsStatus() {
		// Runs after a TARGET_HIT_ message so that this device's targets match the shared damage
		// values, even after missed messages.
		Debug.Log("updateLocalTargetsStatus");
		
		// Clearing first makes an empty dictionary mean "not refreshed yet", which the wait loop
		// below relies on.
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));		
		
		// The loop has no timeout; if the dictionary is never filled again, the coroutine keeps
		// polling every 0.1 s.
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			Debug.Log("updateLocalTargetsStatus : not yet received room info...");
			yield return new WaitForSeconds(0.1f);
		}
		Debug.Log("updateLocalTargetsStatus : Yeah! updated local target status!!");
		// Runs only after fresh properties have arrived, because checkMatchEnd reads them.
		getInstance().checkMatchEnd();
		
	}
	
	/**
	 * Checks if game should end.
	 */
	public void checkMatchEnd() {
		Debug.Log("checkMatchEnd()");
		
		int targetId=0;
		int destroyedTargets=0;		
		
		Debug.Log("MPPlayStateScene.targets count : " + MPPlayStateScene.targets.Count);
		
		// Target ids are the keys of MPPlayStateScene.targets and match room properties named
		// "targetDamage"+id; a target with no such property keeps its previous local damage.
		foreach(DictionaryEntry entry in MPPlayStateScene.targets) {		
			targetId = (int)entry.Key;
			if(!MPPlayStateScene.currentRoomProperties.ContainsKey("targetDamage"+targetId))
				continue;
			Target target = (Target)entry.Value;
			target.localDamage = Convert.ToSingle(MPPlayStateScene.currentRoomProperties["targetDamage"+targetId]);
			Debug.Log("target" + targetId + ".localDamage : " + target.localDamage);
			// A damage of 100 or more counts as destroyed, and destroyTarget runs on every check,
			// including for targets already destroyed.
			if(target.localDamage >= 100) {
				MPPlayStateScene.destroyTarget(targetId);
				destroyedTargets++;
			}
		}
		
		Debug.Log("destroyedTargets : " + destroyedTargets);
		
		// Example: damages 100, 100, 100 and 40 give 3, so the match goes on; one more hit that
		// reaches 100 makes it 4 and ends the match. This matches the four targetDamage properties
		// seeded in createAndJoinRoom.
		if(destroyedTargets >= 4) {
			endMatch();		
		}
		else {
			// Cleared when the match continues, so lastHitter set for this hit does not carry over
			// to a later end.
			MPPlayStateScene.lastHitter = false;
		}
	}
	
	/**
	 * Method calls end match scene, sends end match msg to other players
	 * and break association with room. 
	 */
	public void endMatch() {		
		Debug.Log("endMatch");		
		
		// The guard keeps END_PLAY from being sent by every device; the flag is cleared right
		// after so it goes out once.
		if(MPPlayStateScene.lastHitter) { // only the player that hitted latest target send END PLAY msg
			MPPlayStateScene.sendEndPlaytMsgToOtherPlayers(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME));
			MPPlayStateScene.lastHitter=false;
		}
		
		// The score refresh is started but not awaited: the state switch below runs in the same
		// frame and gets the currentRoomScores object that exists at that moment.
		StartCoroutine(updateCurrentRoomScores());
		if(AppwarpPlayer.getInstance() != null && AppwarpPlayer.getInstance().getCurrentPlayerCharacter() != null) {
			AppwarpPlayer.getInstance().getCurrentPlayerCharacter().health = GameData.maxHealth;
			AppwarpPlayer.getInstance().getCurrentPlayerCharacter().ammo = GameData.maxAmmo;
		}
		
		// remove from owned list: this user
		// left room by going to scoreboard
		if(MPSetupState.ownedRoomsList != null) {
			if(MPSetupState.ownedRoomsList.Contains(PlayerPrefs.GetString("RoomId"))) {
				MPSetupState.ownedRoomsList.Remove(PlayerPrefs.GetString("RoomId"));			
				PlayerPrefsX.setList("ownedRoomsList",MPSetupState.ownedRoomsList);			
			}			
		}
		
		MPPlayStateScene.gameElapsedTime = 0f;
		// Elapsed time is reset before the end-match state is entered.
		StateManager.getInstance().SwitchState(new MPEndMatchStateScene(StateManager.getInstance(), WarpClient.GetInstance(), MPPlayStateScene.currentRoomScores));
	}
	
	/**
	 * Method checks current status of players
	 */
	public IEnumerator checkPlayersStatus(string status) {
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		string key = string.Empty;
		bool retVal = true;
		int numPlayers = 0;
		foreach (KeyValuePair<string, object> entry in MPPlayStateScene.currentRoomProperties) {
			key = entry.Key;
			// Only status_ keys count; one status outside READY and PLAYING stops the scan.
			if(key != null && key.StartsWith("status_")) {
				numPlayers ++;
				Debug.Log("PLAYER status : " + key + " - value : " + MPPlayStateScene.currentRoomProperties[key]);
				if(!MPPlayStateScene.currentRoomProperties[key].Equals(PLAYING_STATUS) && !MPPlayStateScene.currentRoomProperties[key].Equals(READY_STATUS)) {
					retVal = false;
					break;
				}
			}				
		}		
		
		// Example: status_a READY and status_b PLAYING give goFlag true; a lone player gives
		// false, since more than one is required.
		MPPlayStateScene.goFlag=retVal && (numPlayers > 1);
			
	}
	
	/**
	 * Updates healths of current room's players
	 */
	public IEnumerator updateCurrentRoomHealths() {			
		Debug.Log("updateCurrentRoomHealths!");
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
			
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		string key = string.Empty;
		int value = 0;		
		// A new dictionary is made on each refresh, so players missing from the room properties
		// disappear from it.
		MPPlayStateScene.currentRoomHealths = new Dictionary<string, object>(); 
		foreach (KeyValuePair<string, object> entry in MPPlayStateScene.currentRoomProperties) {			
			key = entry.Key;			
			if(key.StartsWith("health_")) {
				// The name is cut after the prefix: "health_bob" (length 10) gives Substring(7,
				// 3), which is "bob".
				value = Convert.ToInt32(entry.Value);				
				if(key != null)
					MPPlayStateScene.currentRoomHealths[key.Substring(key.IndexOf("health_")+7,key.Length-7)] = value;
			}
		}
			
	}
	
	/**
	 * After receiving current room properties, this updates the corresponding status dictionary 
	 */
	public void updateCurrentRoomScoreRecords() {
		
		string key = string.Empty;
		int value = 0;
		// maxScore starts at 0 and the winner at empty, so if every score is 0 or below, no winner
		// is named.
		MPPlayStateScene.maxScore = 0;
		MPPlayStateScene.winnerPlayerName = string.Empty;
		
		MPPlayStateScene.currentRoomScores = new Dictionary<string, object>();
		
		Debug.Log("*** *** updateCurrentRoomScoreRecords *** ***");
		
		foreach (KeyValuePair<string, object> entry in MPPlayStateScene.currentRoomProperties) {			
			key = entry.Key;			
			if(!key.StartsWith("score_")) {
				continue;				
			}				
			value = Convert.ToInt32(entry.Value);
			
			Debug.Log("+++++++++ Player : " + key.Substring(key.IndexOf("score_")+6, key.Length-6) + " - Score : " + value);
			
			if(key != null) {
				MPPlayStateScene.currentRoomScores[key.Substring(key.IndexOf("score_")+6, key.Length-6)] = value;			
				// The comparison is strict, so on a tie the first player found in enumeration
				// order stays the winner.
				if(value > MPPlayStateScene.maxScore) {
					MPPlayStateScene.maxScore = value;
					MPPlayStateScene.winnerPlayerName = key.Substring(key.IndexOf("score_")+6, key.Length-6);
				}
			}
		}
	}
	
	/**
	 * Updates scroes of current room's players
	 */
	public IEnumerator updateCurrentRoomScores() {			
		Debug.Log("updateCurrentRoomScores!");
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
			
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			// Same refresh pattern, polling every 0.05 s instead of 0.1 s.
			yield return new WaitForSeconds(0.05f);
		}
		
		updateCurrentRoomScoreRecords();
	}
	
	public void onBytes(byte[] msg) {
		// The first 64 bytes hold 16 floats, so a shorter packet is dropped.
		if(msg == null || msg.Length < 64)
			return;
		float [] pos = new float[16];
		// The bytes after the floats are UTF-16 characters, two bytes each; integer division drops
		// an odd trailing byte.
		char[] charName= new char[(msg.Length-64)/2];
		// Raw byte copy, so the sender must lay out the floats in the same byte order and
		// positions.
		Buffer.BlockCopy(msg, 0, pos, 0, 64);
		Buffer.BlockCopy(msg, 64, charName, 0, charName.Length*2);
		String remoteName = new String(charName);
		if(remoteName != username)
		{
			GameObject player = GameObject.Find(remoteName);
			if(player == null)
			{
				// A new remote object is named after its player so that GameObject.Find in onMsg
				// and onUserLeft can locate it later.
				GameObject other = (GameObject)Instantiate(remotePrefab,new Vector3(pos[0],pos[1],pos[2]),Quaternion.identity);
				other.name=remoteName;
			}
			else
			{
				// The name label is expected to be the fourth child of the remote object and to
				// carry a TextMesh.
				player.transform.GetChild(3).GetComponent<TextMesh>().text=remoteName;
				RemoteThirdPersonSmooth rs = player.GetComponent<RemoteThirdPersonSmooth>();
				// Floats 0-2, 3-5, 6-8 and 9-11 form four vectors, and floats 12-15 form a
				// quaternion in x, y, z, w order.
				rs.SetTransform(new Vector3(pos[0],pos[1],pos[2]),new Vector3(pos[3],pos[4],pos[5]),new Vector3(pos[6],pos[7],pos[8]),new Vector3(pos[9],pos[10],pos[11]),new Quaternion(pos[12],pos[13],pos[14],pos[15]));
			}
		}
	}
	
	public void updateRoomMaster(string playerName) {
		roomMaster = playerName;
		// Other devices set roomMaster when they receive this message under the ROOMMSTR_ prefix.
		MPPlayStateScene.sendRoomMasterMsgToOtherPlayers(playerName);
		Debug.Log("updateRoomMaster : " + playerName);
	}
	
	public IEnumerator refreshRoomProperties() {
		Debug.Log("refreshRoomProperties !!");
		// Only refetches the properties; callers use the filled dictionary afterwards.
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
			
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.05f);
		}
	}

	
	/**
	 * Player's score is updated
	 */
	public IEnumerator updateMyMPScore(int score) {
		Debug.Log("updateMyMPScore : " + score);
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		// The key takes the form score_<playerName>, which updateCurrentRoomScoreRecords reads
		// back.
		string thisKey = "score_"+PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
		MPPlayStateScene.currentRoomProperties[thisKey] = score;
		// Only this player's own key is sent, so other players' newer values stay.
		WarpClient.GetInstance().UpdateRoomProperties(
			PlayerPrefs.GetString("RoomId"),
			new Dictionary<string, object> { { thisKey, score } }, 
			null);
	}
	
	/**
	 * Player's health is updated
	 */
	public IEnumerator updateMyMPHealth(int health) {
		Debug.Log("updateMyMPHealth : " + health);
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		string thisKey = "health_"+PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
		// The local cache is written at once, so code reading the shared dictionary sees the new
		// health without another fetch.
		MPPlayStateScene.currentRoomProperties[thisKey] = health;
		// Only this player's own key is sent, so other players' newer values stay.
		WarpClient.GetInstance().UpdateRoomProperties(
			PlayerPrefs.GetString("RoomId"),
			new Dictionary<string, object> { { thisKey, health } }, 
			null);
	}
	
	/**
	 * Player's status updated in lobby
	 */
	public IEnumerator updateMyLobbyreadyStatus(string status) {
		Debug.Log("updateMyLobbyreadyStatus : " + status);
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
			
		// Lobby readiness uses a separate lobbystatus_ prefix, so checkPlayersStatus, which reads
		// status_ keys, ignores it.
		string thisKey = "lobbystatus_"+PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
		MPPlayStateScene.currentRoomProperties[thisKey] = status;
		// Only this player's own key is sent, so other players' newer values stay.
		WarpClient.GetInstance().UpdateRoomProperties(
			PlayerPrefs.GetString("RoomId"),
			new Dictionary<string, object> { { thisKey, status } }, 
			null);
	}
	
	/**
	 * Player's status updated
	 */
	public IEnumerator updateMyMPStatus(string status) {
		Debug.Log("updateMyMPStatus : " + status);
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
		}
		
		string thisKey = "status_"+PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);		
		MPPlayStateScene.currentRoomProperties[thisKey] = status;
		// The key was just written, so for OUTROOM the removal always happens, and that is what
		// leaves ownProperties empty below.
		if(MPPlayStateScene.currentRoomProperties.ContainsKey(thisKey) && "OUTROOM".Equals(status.ToString()))
			MPPlayStateScene.currentRoomProperties.Remove(thisKey);
		
		// Only this player's own key is sent, so other players' newer values stay; OUTROOM sends
		// none.
		Dictionary<string, object> ownProperties = new Dictionary<string, object>();
		if(MPPlayStateScene.currentRoomProperties.ContainsKey(thisKey))
			ownProperties[thisKey] = status;
		WarpClient.GetInstance().UpdateRoomProperties(
			PlayerPrefs.GetString("RoomId"),
			ownProperties, 
			null);
	}
	
	
	/**
	 * Called only if this user decided to create game room
	 */
	public IEnumerator createAndJoinRoom() {
		Debug.Log("createAndJoinRoom");
		
		Dictionary<string, object> tableProperties = new Dictionary<string, object>();
		tableProperties.Add("targetDamage1", 0);
		tableProperties.Add("targetDamage2", 0);
		tableProperties.Add("targetDamage3", 0);		
		tableProperties.Add("targetDamage4", 0);
		
		// Clearing the field first makes the wait loop below stop only when a new value is
		// assigned after this call.
		if(MPSetupState.createdRoom != null) {
			MPSetupState.createdRoom = null;
		}
		
		// The room is created with the name, owner and maxUsers stored in PlayerPrefs and the four
		// target damage counters at 0.
		WarpClient.GetInstance().CreateRoom(PlayerPrefs.GetString("RoomName"),PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME), PlayerPrefs.GetInt ("maxUsers"),tableProperties,600);
		while(MPSetupState.createdRoom == null) {
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/**
	 * Called for all players when decided to participate in match.
	 */
	public IEnumerator JoinAndSubscribeRoom() {
		Debug.Log("JoinAndSubscribeRoom");
		
		if(MPPlayStateScene.currentRoomProperties != null)
			MPPlayStateScene.currentRoomProperties.Clear();
			
		int trialCounter = 0;
			
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		while(MPPlayStateScene.currentRoomProperties == null || 
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0) {
			yield return new WaitForSeconds(0.1f);
			trialCounter ++;
			// 50 tries at 0.1 s is about five seconds; after that the join goes ahead even without
			// room info.
			if(trialCounter > 50) // 5 seconds
				break;
		}
		
		// Join and subscribe are both issued for the stored RoomId.
		WarpClient.GetInstance().JoinRoom(PlayerPrefs.GetString("RoomId"));
		WarpClient.GetInstance().SubscribeRoom(PlayerPrefs.GetString("RoomId"));
	}
	
	/**
	 * Action called once winner has been declared
	 */
	public void leaveAndUnsubscribeCurrentRoom() {
		Debug.Log("leaveAndUnsubscribeCurrentRoom()");		
		
		// Runs before LeaveRoom, while the joined-users list still includes this player, so the
		// handover and the deletion check use that list.
		setNewRoomMasterAndPossiblyDeleteRoom();
		
		WarpClient.GetInstance().LeaveRoom(PlayerPrefs.GetString("RoomId"));
		WarpClient.GetInstance().UnsubscribeRoom(PlayerPrefs.GetString("RoomId"));
		
		if(AppwarpPlayer.getInstance() != null && AppwarpPlayer.getInstance().getCurrentPlayerCharacter() != null) {
			AppwarpPlayer.getInstance().getCurrentPlayerCharacter().health = GameData.maxHealth;
			AppwarpPlayer.getInstance().getCurrentPlayerCharacter().ammo = GameData.maxAmmo;
		}
		
		// remove from owned list: this user
		// left room by going to scoreboard
		if(MPSetupState.ownedRoomsList != null) {
			if(MPSetupState.ownedRoomsList.Contains(PlayerPrefs.GetString("RoomId"))) {
				MPSetupState.ownedRoomsList.Remove(PlayerPrefs.GetString("RoomId"));			
				PlayerPrefsX.setList("ownedRoomsList",MPSetupState.ownedRoomsList);			
			}			
		}
		
		MPPlayStateScene.gameElapsedTime = 0f;
		
	}
	
	public void deleteRoom() {
		WarpClient.GetInstance().DeleteRoom(PlayerPrefs.GetString("RoomId"));		
	}
	
	public void setNewRoomMasterAndPossiblyDeleteRoom() {
		setNewRoomMaster();		
		// A list of length 0 or 1 means this player is the last one left, so the room is deleted;
		// a null list skips deletion.
		if(MPSetupState.currentJoinedRoomUsersList != null && MPSetupState.currentJoinedRoomUsersList.Length <= 1) { 
			// only one player, quitting room need to delete room.
			Debug.Log("Delete Room : " + PlayerPrefs.GetString("RoomId"));			
			WarpClient.GetInstance().DeleteRoom(PlayerPrefs.GetString("RoomId"));
		}
	}
	
	public void setNewRoomMaster() {
		if(MPSetupState.currentJoinedRoomUsersList == null)
			return;
			
		// Takes the first user other than this player, for example "ann" from [me, ann, ben]; only
		// the room owner passes mastership, and the loop stops at that first user either way.
		foreach(string uName in MPSetupState.currentJoinedRoomUsersList) {
			if(!uName.Equals(PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME))) {
				if(MPSetupState.amITheRoomOwner()) {
					updateRoomMaster(uName);			
				}
				break;
			}
		}
	}
	
	public void debugRoomProperties() {
		Debug.Log("** ** ** currentRoomProperties START ** ** **");
		foreach (KeyValuePair<string, object> entry in MPPlayStateScene.currentRoomProperties) {
			Debug.Log("Key : " + entry.Key + " - value : " + entry.Value);
		}		
		Debug.Log("** ** ** currentRoomProperties END ** ** **");
	}
	
	public void onUserLeft(string user)
	{
		Debug.Log("onUserLeft : " + user);
		// Finds the remote player's object by name, the same name onBytes gave it, and destroys it
		// if it exists.
		GameObject leftUser = GameObject.Find(user);
		if(leftUser != null) {
			Destroy(leftUser);
		}
	}
}
