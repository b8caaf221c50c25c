/*
 * Exercises the online arena end to end. Each test takes a new player name, drives the menus,
 * lobby and match with scripted commands, and has the peer Bob create, join, chat and set room
 * properties. Arena, Lobby and Match build on each other to reach the arena, a lobby with Bob in
 * it, or a running match, while Hud waits out the waiting screen. A Watcher connects as its own
 * client to read a room's users, properties and position updates. The rules tests call the message
 * handler and score logic directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using RenmeNo.GameStateMachine;
using UnityEngine;
using Xunit;

// The online arena through the start; Bob, the other player, is a `peer` of the start on the stand-in server.
public class OnlineTests
{
	/// <summary>
	/// Counts Arena calls across all tests so each one gets a new name, A1, A2 and so on. Me holds
	/// the current name.
	/// </summary>
	static int players;
	static string Me;

	// Online Arena, as a player of a name of his own, of up to three letters that the chat shows whole (the game's online
	// state outlives a start, as statics do).
	static string Arena() {
		Play.Start();
		Me = "A" + ++players;
		// The name is saved and flushed, and then the menu is reopened with the current
		// preferences so the game reads it before Online Arena is clicked.
		PlayerPrefs.SetString(SetupState.PLAYERNAME_PREFS_VARNAME, Me);
		PlayerPrefs.Save();
		Play.Menu(Play.prefs);
		return Play.Do("click Online Arena");
	}

	// The lobby of the player's own room Arena1 (id 1), Bob in it.
	static string Lobby() {
		Arena();
		// Bob joins only after the room exists, and the six-second wait lets the lobby list him.
		return Play.Do("click Create a Room", "type Arena1", "click Create Room", "wait 1", "peer Bob join Arena1", "wait 6");
	}

	// A second and a half into a match in Bob's room Arena1 (id 1), joined later with Join Match!, Bob playing.
	static string Match(int inputIF = 0) {
		Arena();
		// InputIF is set before the match is entered. Bob's PLAYING status lets Join Match! open
		// the match screen HHLevel1MP.
		PlayerPrefs.SetInt("InputIF", inputIF);
		Play.Do("peer Bob create Arena1", "peer Bob set status_Bob PLAYING", "click Find a Room", "wait 5", "click Arena1 [JOIN]", "wait 1", "click emptyCheckbox");
		Assert.Contains("---- HHLevel1MP\n", Play.Do("click Join Match!"));
		Hud();
		return Play.Do("wait 1.5");
	}

	static string Hud() {
		string screen = Play.Do("wait 0.1");
		// Polls every 0.1 s while the waiting label shows, giving up after 100 polls (about ten
		// seconds). It returns the last screen either way.
		for (int i = 0; i < 100 && screen.Contains("Waiting for other players..."); i++) {
			screen = Play.Do("wait 0.1");
		}
		return screen;
	}

	static GameObject Bob {
		get { return GameObject.Find("Bob"); }
	}

	static string Log {
		get { return AppwarpInit.listener.getDebug(); }
	}

	// A third client that watches a room: its users and properties, and the position updates sent in it.
	class Watcher : RoomRequestListener, NotifyListener {
		/// <summary>
		/// A client of its own, connected as Eve and subscribed to the room at construction, so
		/// position updates sent after that reach senders once Pump runs.
		/// </summary>
		WarpClient client = WarpClient.NewClient();
		LiveRoomInfoEvent info;
		string room;
		public List<string> senders = new List<string>();

		public Watcher(string room = "1") {
			this.room = room;
			client.AddRoomRequestListener(this);
			client.AddNotificationListener(this);
			client.Connect("Eve");
			client.SubscribeRoom(room);
		}

		public LiveRoomInfoEvent Room() {
			// The reply lands in info through onGetLiveRoomInfoDone. If none has arrived after
			// Pump, the previous value is returned, which is null at first.
			client.GetLiveRoomInfo(room);
			Pump();
			return info;
		}

		public string[] Users() {
			// A room with no joined users gives an empty array rather than null.
			return Room().getJoinedUsers() ?? new string[0];
		}

		public void Pump() {
			client.Update();
			client.Update();
		}

		public void onGetLiveRoomInfoDone(LiveRoomInfoEvent e) { info = e; }
		/// <summary>
		/// Each update is read as 64 leading bytes followed by the sender's name in UTF-16, two
		/// bytes per char. For example, a 70-byte update gives a three-character name.
		/// </summary>
		public void onUpdatePeersReceived(UpdateEvent e) {
			byte[] b = e.getUpdate();
			char[] name = new char[(b.Length - 64) / 2];
			Buffer.BlockCopy(b, 64, name, 0, name.Length * 2);
			senders.Add(new string(name));
		}
		public void onJoinRoomDone(RoomEvent e) {}
		public void onLeaveRoomDone(RoomEvent e) {}
		public void onSubscribeRoomDone(RoomEvent e) {}
		public void onUnSubscribeRoomDone(RoomEvent e) {}
		public void onUpdatePropertyDone(LiveRoomInfoEvent e) {}
		public void onUserJoinedRoom(RoomData e, string user) {}
		public void onUserLeftRoom(RoomData e, string user) {}
		public void onUserChangeRoomProperty(RoomData e, string user, Dictionary<string, object> p) {}
		public void onChatReceived(ChatEvent e) {}
		public void onPrivateChatReceived(string sender, string message) {}
	}

	[Fact]
	public void CreateARoomShowsItsLobbyAndCancelAndMainMenuLeaveIt() {
		Assert.Contains("Button: Create a Room\n", Arena());
		Play.Do("click Create a Room", "type Arena1");
		Assert.Contains("Label: Creating Game Room...\n", Play.Do("click Create Room"));
		string lobby = Play.Do("wait 1");
		Assert.Contains("Label: Room : Arena1\n", lobby);
		Assert.Contains("Label: Users in the room :\n", lobby);
		// The new lobby lists the player himself with an [ADD] button.
		Assert.Contains("Button: " + Me + " [ADD]\n", lobby);

		// Alone in it, he deletes it as he leaves.
		Assert.Contains("Find or Create a Room", Play.Do("click Cancel"));
		// A five-second search afterwards finds no rooms.
		Assert.Contains("Label: ...no Rooms Found!\n", Play.Do("click Find a Room", "wait 5"));

		// With Bob in Arena2, leaving for the main menu leaves the room behind with Bob as its
		// only user; the watcher reads room id "2".
		Play.Do("click Back", "click Create a Room", "type Arena2", "click Create Room", "wait 1", "peer Bob join Arena2", "wait 6");
		Assert.Contains("Button: New Game\n", Play.Do("click Main Menu"));
		Assert.Equal(new[] { "Bob" }, new Watcher("2").Users());
	}

	[Fact]
	public void FindARoomListsJoinsAndDeletesRooms() {
		Arena();
		Assert.Contains("Label: ...no Rooms Found!\n", Play.Do("click Find a Room", "wait 5"));
		Play.Do("peer Bob create BobRoom");
		Assert.Contains("Button: BobRoom [JOIN]\n", Play.Do("click Refresh", "wait 5"));
		Assert.Contains("Find or Create a Room", Play.Do("click Back"));

		// A room of his own that he is not in, as one left behind by a game that ended without leaving it.
		WarpClient.GetInstance().CreateRoom("Old", Me, 6, new Dictionary<string, object>(), 600);
		string rooms = Play.Do("click Find a Room", "wait 5");
		// [DEL] is offered only for the player's own room Old, placed just before its join button,
		// and clicking it removes Old from the list.
		Assert.Contains("Button: BobRoom [JOIN]\n#4 Button: [DEL]\n#5 Button: Old [JOIN]\n", rooms);
		Assert.Single(Regex.Matches(rooms, "DEL"));
		Assert.DoesNotContain("Old", Play.Do("click [DEL]", "wait 5"));

		string lobby = Play.Do("click BobRoom [JOIN]", "wait 1");
		Assert.Contains("Label: Room : BobRoom\n", lobby);
		Assert.Contains("Button: Bob [ADD]\n", lobby);
		Assert.Contains("Button: " + Me + " [ADD]\n", lobby);
	}

	[Fact]
	public void TheLobbyMarksTheReadyAndSharesTheChat() {
		Lobby();
		// The pattern needs "(ready)" to end the line just before a user's [ADD] button. The
		// player marks himself with the checkbox, and Bob marks himself by setting lobbystatus_Bob
		// to OK.
		string ready = @"\(ready\)\n#\d+ Button: {0} \[ADD\]";
		string screen = Play.Do("click emptyCheckbox", "peer Bob set lobbystatus_Bob OK", "wait 6");
		Assert.Matches(string.Format(ready, Me), screen);
		Assert.Matches(string.Format(ready, "Bob"), screen);

		// The sent chat reaches Bob prefixed with the sender's name. Return sends just as Send
		// does, and the chat area lists messages newest first, each followed by " | ".
		Assert.Contains("[Bob] chat from " + Me + ": " + Me + ": hello\n", Play.Do("type hello", "click Send"));
		Play.Do("type again", "key Return");
		Assert.Contains("TextArea: Bob: hi | " + Me + ": again | " + Me + ": hello | \n", Play.Do("peer Bob chat Bob: hi"));
	}

	[Fact]
	public void FriendsAreAddedKeptInvitedAndDropped() {
		Lobby();
		Play.Do("click Bob [ADD]");
		// Once Bob is a friend, invite sends him the private message PLAY_WITH_ME_1.
		Assert.Contains("[Bob] private chat from " + Me + ": PLAY_WITH_ME_1\n", Play.Do("click Bob [invite]"));

		// The friend survives a restart through the saved preferences and shows with [invite] in a
		// new lobby, and [DEL] drops him.
		Play.Do("quit");
		Play.Menu(Play.prefs);
		Play.Do("click Online Arena", "click Create a Room", "type Arena2", "click Create Room");
		Assert.Contains("Button: Bob [invite]\n", Play.Do("wait 1"));
		Assert.DoesNotContain("Bob [invite]", Play.Do("click [DEL]"));
	}

	[Fact]
	public void AFriendsInvitationTakesThePlayerToHisRoom() {
		Arena();
		// Bob's private PLAY_WITH_ME_1 shows as a friend invitation in the room search, and
		// following it opens "Bob's Room" with the player listed.
		Play.Do("peer Bob create BobRoom", "peer Bob tell " + Me + " PLAY_WITH_ME_1");
		Assert.Contains("Button: Friend invitation : Bob\n", Play.Do("click Find a Room", "wait 5"));
		string lobby = Play.Do("click Friend invitation : Bob", "wait 1");
		Assert.Contains("Label: Room : Bob's Room\n", lobby);
		Assert.Contains("Button: " + Me + " [ADD]\n", lobby);
	}

	[Fact]
	public void StartMatchSendsTheReadyIntoTheMatchThatWaitsForThemThenShowsTheHud() {
		Lobby();
		// With the player ready, Start Match! sends GO_MSG_1 to the room and opens the match on
		// its waiting screen. That screen stays until Bob's status becomes READY, after which the
		// HUD shows 2:00 and full health.
		string screen = Play.Do("click emptyCheckbox", "click Start Match!");
		Assert.Contains("[Bob] chat from " + Me + ": GO_MSG_1\n", screen);
		Assert.Contains("---- HHLevel1MP\n#1 Label: Waiting for other players... \n", Play.Do("wait 3"));
		Play.Do("peer Bob set status_Bob READY");
		string hud = Hud();
		Assert.Contains("Label: 2:00\n", hud);
		Assert.Contains("Texture: healthStatus9\n", hud);
	}

	[Fact]
	public void TheOwnersGoTakesTheReadyInAndHisClockCountsForThoseWhoJoinLater() {
		Arena();
		// Having joined a room whose match is PLAYING, the player answers the owner's GO_MSG_1
		// with TIMEOWNERREQ_. The reply TIMEOWNERRESP_30 then starts his clock at 1:30, that is
		// 120 - 30 = 90 seconds.
		Play.Do("peer Bob create Arena1", "peer Bob set status_Bob PLAYING", "click Find a Room", "wait 5", "click Arena1 [JOIN]", "wait 1", "click emptyCheckbox");
		Assert.Contains("[Bob] chat from " + Me + ": TIMEOWNERREQ_\n", Play.Do("peer Bob chat GO_MSG_1", "wait 0.1"));
		Play.Do("peer Bob chat TIMEOWNERRESP_30");
		Assert.Contains("Label: 1:30\n", Hud());
	}

	[Fact]
	public void ASecondMatchStartedByTheOwnersGoWaitsAndSendsTheReadyAsTheFirstDoes() {
		Arena();
		for (int match = 1; match <= 2; match++) {
			// Each round uses a new room and leaves it afterwards. The second round's GO_MSG_2
			// must bring the same READY2PLAY_ message and waiting screen as the first.
			// TIMEOWNERRESP_119 leaves one second, so after four seconds the match is over and
			// Back to Arena is offered.
			Play.Do("peer Bob create Arena" + match, "peer Bob set status_Bob PLAYING", "click Find a Room", "wait 5", "click Arena" + match + " [JOIN]", "wait 1", "click emptyCheckbox");
			string screen = Play.Do("peer Bob chat GO_MSG_" + match) + Play.Do("wait 0.1");
			Assert.Contains("[Bob] chat from " + Me + ": READY2PLAY_" + Me + "\n", screen);
			Assert.EndsWith("---- HHLevel1MP\n#1 Label: Waiting for other players... \n", screen);
			Play.Do("peer Bob chat TIMEOWNERRESP_119", "wait 4", "click Back to Arena", "peer Bob leave");
		}
	}

	[Fact]
	public void TheGameSendsItsPositionAndShowsBobMovingFiringJumpingReloadingDyingAndLeaving() {
		Match();
		Watcher eve = new Watcher();
		Play.Do("wait 0.5");
		eve.Pump();
		// Half a second after Eve subscribes, at least one position update from the player has
		// reached her.
		Assert.Contains(Me, eve.senders);

		// Two moves by Bob make his avatar, tagged RemotePlayer, with his name on the TextMesh of
		// child 3. A second later its z lies between 3 and 6.
		Play.Do("peer Bob move 1 1 2", "peer Bob move 1 1 6");
		Assert.Equal("Bob", Bob.transform.GetChild(3).GetComponent<TextMesh>().text);
		Assert.Equal("RemotePlayer", Bob.tag);
		Play.Do("wait 1");
		Assert.InRange(Bob.transform.position.z, 3f, 6f);

		Play.Do("peer Bob chat JUMP_Bob", "peer Bob chat RELOAD_Bob");
		// His grenade flies from his camera and blows up on the silo ahead of him.
		Assert.Contains("Grenade(Clone) [Grenade]", Play.Do("peer Bob chat FIRE_Bob", "look"));
		// A second later his grenade is gone.
		Assert.DoesNotContain("Grenade(Clone)", Play.Do("wait 1", "look"));
		Animator animator = Bob.GetComponent<Animator>();
		Assert.True(animator.GetBool("jump") && animator.GetBool("grenadereload"));
		// I_DIE sets the die flag, and 5.5 s later the avatar is gone. Further moves bring it
		// back, and leave removes it at once.
		Play.Do("peer Bob chat I_DIE");
		Assert.True(animator.GetBool("die"));
		Play.Do("wait 5.5");
		Assert.Null(Bob);

		Play.Do("peer Bob move 3 1 3", "peer Bob move 3 1 3");
		Assert.NotNull(Bob);
		Play.Do("peer Bob leave");
		Assert.Null(Bob);
	}

	[Fact]
	public void AHeldJumpSendsOneJumpMessage() {
		Match(1);
		// Holding Jump across three command batches must send JUMP_ only once.
		string sent = Play.Do("hold Jump") + Play.Do("wait 0.2") + Play.Do("release Jump");
		Assert.Single(Regex.Matches(sent, "chat from " + Me + ": JUMP_"));
	}

	[Fact]
	public void ThePlayersScoreGoesToTheRoomWithoutTakingBackBobsNewerOne() {
		Match();
		Play.Do("peer Bob set score_Bob 100");
		// The score update is started here as a coroutine, so the peer's change can land while it
		// runs.
		AppwarpInit.getInstance().StartCoroutine(AppwarpInit.getInstance().updateMyMPScore(50));
		// Bob's new score comes after the game has read the room and before it writes its own.
		Play.Do("wait 0.04", "peer Bob set score_Bob 150", "wait 0.5");
		// The room must keep Bob's 150 and hold the player's 50 under "score_" plus his name.
		Dictionary<string, object> room = new Watcher().Room().getProperties();
		Assert.Equal(150, Convert.ToInt32(room["score_Bob"]));
		Assert.Equal(50, Convert.ToInt32(room["score_" + Me]));
	}

	[Fact]
	public void AGoHeardInARoomLeftStartsNoMatchInTheNext() {
		Arena();
		// GO_MSG_1 arrives in Arena1 but the player cancels. In Arena2, ticking ready must leave
		// him in the Game Lobby instead of starting a match.
		Play.Do("peer Bob create Arena1", "click Find a Room", "wait 5", "click Arena1 [JOIN]", "wait 1", "peer Bob chat GO_MSG_1", "click Cancel");
		Play.Do("peer Bob create Arena2", "click Find a Room", "wait 5", "click Arena2 [JOIN]", "wait 1");
		Assert.Contains("Label: Game Lobby\n", Play.Do("click emptyCheckbox", "wait 0.1"));
	}

	[Fact]
	public void BotsSpawnInTheMatch() {
		Match();
		Play.Do("wait 3");
		// Three seconds into the match, the bots table is not empty.
		Assert.NotEmpty(GameData.getInstance().activeBotsHT);
	}

	[Fact]
	public void AGrenadeThatHitsBobSendsHimTheHitAndHisHitLowersTheHealth() {
		Match();
		Play.Do("peer Bob move 0 1 5", "peer Bob move 0 1 5");
		// With Bob five units ahead, the grenade sends REMOTEHIT_ with the damage, Bob as target
		// and the player as thrower, and scores 20.
		Assert.Matches("REMOTEHIT_\\d+:Bob:" + Me + "\n", Play.Do(Touches.Fire, "wait 1"));
		Assert.Equal(20, Play.Player.score);

		// Bob's hit of 30 takes health from 100 to 70, which the HUD shows as healthStatus6.
		Assert.Contains("Texture: healthStatus6\n", Play.Do("peer Bob chat REMOTEHIT_30:" + Me + ":Bob", "wait 0.1"));
		Assert.Equal(70, Play.Player.health);
	}

	static Target Silo(int id) {
		// Like the single-player lookup, but in the match's own targets table.
		return (Target)MPPlayStateScene.targets[id];
	}

	[Fact]
	public void ASilosDamageIsSharedThroughTheRoomAndItFallsForBoth() {
		Match();
		Watcher eve = new Watcher();
		for (int hit = 1; hit <= 5; hit++) {
			// Five hits fell silo 1, and the room property targetDamage1 reads 100 for other
			// clients.
			Play.Do(Touches.Fire, "wait 1");
		}
		Assert.True(Silo(1).destroyed);
		Assert.Equal(100f, Convert.ToSingle(eve.Room().getProperties()["targetDamage1"]));

		// On Bob's TARGET_HIT_, silo 2 takes its damage from the room: 40 leaves it standing, 100
		// fells it, and silo 3 stays up.
		Play.Do("peer Bob set targetDamage2 40", "peer Bob chat TARGET_HIT_Bob", "wait 0.5");
		Assert.Equal(40f, Silo(2).localDamage);
		Play.Do("peer Bob set targetDamage2 100", "peer Bob chat TARGET_HIT_Bob", "wait 0.5");
		Assert.True(Silo(2).destroyed);
		Assert.False(Silo(3).destroyed);
	}

	[Fact]
	public void FourSilosDownEndTheMatchWithTheScoresAndBackToArenaLeavesTheRoom() {
		Match();
		Play.Do("peer Bob set score_Bob 150");
		for (int id = 1; id <= 3; id++) {
			// Three silos set to 100 in the room leave the match running. The fourth ends it with
			// each name and score, and Bob's 150 is marked WINS!.
			Play.Do("peer Bob set targetDamage" + id + " 100");
		}
		Play.Do("peer Bob chat TARGET_HIT_Bob", "wait 0.5");
		Assert.True(Silo(1).destroyed && Silo(2).destroyed && Silo(3).destroyed);
		Assert.False(Silo(4).destroyed);

		string end = Play.Do("peer Bob set targetDamage4 100", "peer Bob chat TARGET_HIT_Bob", "wait 0.5");
		Assert.Contains("Label: Game Over !\n", end);
		Assert.Matches("Label: " + Me + "\n#\\d+ Label: 0\n", end);
		Assert.Matches("Label: Bob\n#\\d+ Label: 150\n#\\d+ Label:  WINS!\n", end);

		// Back to Arena returns to the room search with the player gone from the room.
		Assert.Contains("Button: Find a Room\n", Play.Do("click Back to Arena"));
		Assert.DoesNotContain(Me, new Watcher().Users());
	}

	[Fact]
	public void TheClockAtZeroEndsTheMatchAndMainMenuLeavesTheRoom() {
		Match();
		// TIMEOWNERRESP_117 leaves three seconds on the clock, so a four-second wait ends the
		// match.
		Play.Do("peer Bob chat TIMEOWNERRESP_117");
		Assert.Contains("Label: Game Over !\n", Play.Do("wait 4"));
		Assert.Contains("Button: New Game\n", Play.Do("click Main Menu"));
		Assert.DoesNotContain(Me, new Watcher().Users());
	}

	[Fact]
	public void AtZeroHealthTheRespawnCountsDownThenRespawnLevelOrBackToMenu() {
		Match();
		// A hit of 100 empties health and starts a respawn countdown from 9.
		Assert.Contains("Label: Waiting for respawn...9\n", Play.Do("peer Bob chat REMOTEHIT_100:" + Me + ":Bob", "wait 0.1"));
		// After the countdown, Respawn Level restores full health and the crosshair.
		string hud = Play.Do("wait 10", "click Respawn Level", "wait 1.5");
		Assert.Contains("Texture: healthStatus9\n", hud);
		Assert.Contains("Texture: crossHair\n", hud);

		// Back to Menu leaves the room with only Bob in it.
		Play.Do("peer Bob chat REMOTEHIT_100:" + Me + ":Bob", "wait 10");
		Assert.Contains("Button: New Game\n", Play.Do("click Back to Menu"));
		Assert.Equal(new[] { "Bob" }, new Watcher().Users());
	}

	[Fact]
	public void EscapeYesInTheMatchLeavesTheRoomForTheMenu() {
		Match();
		// Escape and Yes in the match go to the menu and take the player out of the room.
		Assert.Contains("Label: Go Back to Main Menu? : \n", Play.Do("key Escape"));
		Assert.Contains("Button: New Game\n", Play.Do("click Yes"));
		Assert.DoesNotContain(Me, new Watcher().Users());
	}

	[Fact]
	public void AKickoutForThePlayerSendsHimToTheLobbyScreens() {
		Match();
		// KICKOUT_ with the player's name sends him to the room search and out of the room.
		Assert.Contains("Label: Find or Create a Room\n", Play.Do("peer Bob chat KICKOUT_" + Me, "wait 0.1"));
		Assert.DoesNotContain(Me, new Watcher().Users());
	}

	[Fact]
	public void ADroppedConnectionIsRecoveredAndTheMatchGoesOn() {
		Match();
		// After a drop, recovery attempt 0 succeeds within six seconds, the connection state reads
		// 1, and Bob's moves still show.
		Play.Do("drop", "wait 6");
		Assert.Contains("Recovering Connection with session ID - attempt N. : 0\n", Log);
		Assert.Contains("Connection succesfully recovered!\n", Log);
		Assert.Equal(1, WarpClient.GetInstance().GetConnectionState());
		Play.Do("peer Bob move 3 1 3", "peer Bob move 3 1 3");
		Assert.NotNull(Bob);
	}

	// The rules

	[Fact]
	public void CommandsBetweenTheGamesNeverShowInTheTranscript() {
		Play.Menu();
		MPSetupState.chatMsg = string.Empty;
		string[] commands = { "GO_MSG_1", "I_WIN", "I_LOSE", "I_DIE", "FIRE_X", "JUMP_X", "RELOAD_X", "TARGET_HIT_X", "START_PLAY_X",
			"ROOMMSTR_X", "READY2PLAY_X", "END_PLAY_X", "RESPAWN_X", "TIMEOWNERREQ_", "TIMEOWNERRESP_1.5", "KICKOUT_9", "ASKRANDINT_",
			"RANDINT_X:1", "REMOTEHIT_20:X:Y", "UPDATE_SCORE", "UPDATE_HEALTH", "X: hi" };
		foreach (string command in commands) {
			// Every message is handed in as if from the player's own name. Game commands, even
			// those carrying payloads, stay out of the chat, and only the plain "X: hi" is added,
			// followed by a newline.
			AppwarpInit.getInstance().onMsg(AppwarpInit.username, command);
		}
		Assert.Equal("X: hi\n", MPSetupState.chatMsg);
	}

	[Fact]
	public void TheHighestScoreWinsAndOnlyScoresCount() {
		Play.Menu();
		// Only score_ keys count as scores, so targetDamage1 is left out of the table of A, B and
		// C. B and C tie at 80, and the winner must be B.
		MPPlayStateScene.currentRoomProperties = new Dictionary<string, object> { { "score_A", 50 }, { "score_B", 80 }, { "score_C", 80 }, { "targetDamage1", 100 } };
		AppwarpInit.getInstance().updateCurrentRoomScoreRecords();
		Assert.Equal("B", MPPlayStateScene.winnerPlayerName);
		Assert.Equal(80, MPPlayStateScene.maxScore);
		Assert.Equal(new[] { "A", "B", "C" }, MPPlayStateScene.currentRoomScores.Keys.OrderBy(k => k));
	}

	[Fact]
	public void ARemoteHitCountsOnlyWhenWellFormedAndForThePlayer() {
		Play.Menu();
		string me = AppwarpInit.username;
		// Only REMOTEHIT_25, with a number and three colon-separated parts aimed at the player,
		// counts, taking health from 100 to 75. A non-number, a missing colon, another target or a
		// missing sender changes nothing.
		foreach (string hit in new[] { "REMOTEHIT_x:" + me + ":B", "REMOTEHIT_30" + me, "REMOTEHIT_30:Other:B", "REMOTEHIT_25:" + me + ":B", "REMOTEHIT_5:" + me }) {
			AppwarpInit.getInstance().onMsg("B", hit);
		}
		Assert.Equal(75, Play.Player.health);
	}

	[Fact]
	public void JoinsOfAFullRoomAreRetriedFourTimes() {
		Arena();
		WarpClient cy = WarpClient.NewClient();
		cy.Connect("Cy");
		// Cy creates room Full with space for one user and joins it as room 1, so the player's
		// join fails. Over 20 s the game tries again four times, numbered 0 to 3.
		cy.CreateRoom("Full", "Cy", 1, new Dictionary<string, object>(), 600);
		cy.JoinRoom("1");
		Play.Do("click Find a Room", "wait 5", "click Full [JOIN]", "wait 20");
		Assert.Equal(4, Regex.Matches(Log, "RetryJoinRoom - attempt").Count);
		Assert.Contains("RetryJoinRoom - attempt N. : 3\n", Log);
	}

	[Fact]
	public void AConnectionPastRecoveryIsReconnectedUpToFifteenAttempts() {
		Arena();
		// With no recovery allowed, recovery attempt 0 fails and the game turns to reconnecting.
		// Over 70 s that logs fourteen reconnect lines, the last numbered 14.
		WarpClient.setRecoveryAllowance(0);
		Play.Do("drop", "peer " + Me + " chat taken", "wait 70");
		Assert.Contains("Recovering Connection with session ID - attempt N. : 0\n", Log);
		Assert.Equal(14, Regex.Matches(Log, "Reconnecting - attempt").Count);
		Assert.Contains("Reconnecting - attempt N. : 14\n", Log);
	}
}
