// The start's other players (part of the start, not of the game): `peer NAME ...` commands drive AppWarp clients on
// the stand-in server, each a user connected on first use; `drop` drops the game's own connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;

public static class Peers {
	/// <summary>
	/// Keyed by the NAME a `peer NAME ...` line gives; an entry is made on that name's first use
	/// and kept until Reset, so later lines with the same name reuse one connected client.
	/// </summary>
	static Dictionary<string, Peer> peers = new Dictionary<string, Peer>();
	/// <summary>
	/// Shared by every peer's Print: Handle and Pump set it before any client Update, so callbacks
	/// fired during that Update print into the current command's output.
	/// </summary>
	static TextWriter output;

	// True when the line was a `peer ...` or `drop` command, which it carries out.
	public static bool Handle(string line, TextWriter output) {
		Peers.output = output;
		// Splits into at most four words, keeping the rest whole as the argument: "peer bob chat
		// hi there" gives peer, bob, chat and "hi there".
		string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		// `drop` counts only when alone on the line; it drops the game's own client from
		// GetInstance, not a peer's.
		if (words.Length == 1 && words[0] == "drop") {
			WarpClient.GetInstance().DropConnection();
			return true;
		}
		if (words.Length == 0 || words[0] != "peer")
			return false;
		// A line with too few words fails at words[1] or words[2] and prints the usage instead.
		// The peer is made before words[2] is read, so "peer bob" alone still connects bob.
		try {
			Peer p;
			if (!peers.TryGetValue(words[1], out p))
				peers[words[1]] = p = new Peer(words[1]);
			p.Do(words[2], words.Length > 3 ? words[3] : "");
			// Runs this peer's client once right after its command, as Pump does for every peer
			// each frame.
			p.client.Update();
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) {
			output.WriteLine("usage: peer NAME create ROOMNAME | join ROOM | chat TEXT | tell USER TEXT | set KEY VALUE | move X Y Z | leave");
		}
		// True even after the usage line, so GameHost does not report an unknown command and still
		// runs its frames.
		return true;
	}

	// Runs each peer's client, printing what the peers receive.
	public static void Pump(TextWriter output) {
		Peers.output = output;
		foreach (Peer p in peers.Values)
			p.client.Update();
	}

	/// <summary>
	/// Disconnects every peer and forgets them all, so a new Start begins with none.
	/// </summary>
	public static void Reset() {
		foreach (Peer p in peers.Values)
			p.client.Disconnect();
		peers.Clear();
	}

	class Peer : ConnectionRequestListener, ZoneRequestListener, RoomRequestListener, NotifyListener {
		/// <summary>
		/// Each peer has its own client from NewClient, apart from the game's GetInstance client.
		/// </summary>
		public WarpClient client = WarpClient.NewClient();
		/// <summary>
		/// room stays null while the peer is in no room.
		/// </summary>
		string name, room, wanted; // the room joined; the room asked for by join

		public Peer(string name) {
			this.name = name;
			client.AddConnectionRequestListener(this);
			client.AddZoneRequestListener(this);
			client.AddRoomRequestListener(this);
			client.AddNotificationListener(this);
			// Connects only after all four listeners are added, so onConnectDone reaches this
			// peer.
			client.Connect(name);
		}

		void Print(string text) {
			Peers.output.WriteLine("[" + name + "] " + text);
		}

		public void Do(string command, string args) {
			string[] words = args.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			switch (command) {
				case "create":
					// The starting properties of the game's own rooms, which its match reads.
					Dictionary<string, object> properties = new Dictionary<string, object>();
					for (int i = 1; i <= 4; i++)
						properties["targetDamage" + i] = 0;
					// The whole argument is the room name and this peer the owner, with at most 6
					// users.
					client.CreateRoom(args, name, 6, properties, 600);
					break;
				case "join":
					// Remembered for onGetMatchedRoomsDone, which enters the first listed room
					// whose id or name equals it.
					wanted = args;
					client.GetRoomsInRange(0, int.MaxValue);
					break;
				case "chat":
					client.SendChat(args);
					break;
				case "tell":
					// words[1] is everything after the user name; a missing text throws
					// IndexOutOfRangeException and prints the usage.
					client.sendPrivateChat(words[0], words[1]);
					break;
				case "set":
					int n;
					double d;
					object value = words[1];
					// The value is typed by what parses first: "3" is sent as int 3, "2.5" as
					// double 2.5, "red" as the string.
					if (int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						value = n;
					else if (double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
						value = d;
					client.UpdateRoomProperties(room, new Dictionary<string, object> { { words[0], value } }, null);
					break;
				case "move":
					// Laid out as AppwarpPlayer lays out its own: position, rotation, speed, camera position and
					// rotation (16 floats), then the name's UTF-16 characters.
					string[] xyz = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					// A missing coordinate or one that is not a number leads to the usage line.
					float x = float.Parse(xyz[0], CultureInfo.InvariantCulture), y = float.Parse(xyz[1], CultureInfo.InvariantCulture), z = float.Parse(xyz[2], CultureInfo.InvariantCulture);
					// The camera position repeats x, y and z; every other float but the last is
					// zero.
					float[] pack = { x, y, z, 0, 0, 0, 0, 0, 0, x, y, z, 0, 0, 0, 1 };
					// 16 floats take 64 bytes, then two bytes per character of the name: "bob"
					// gives a 70-byte buffer.
					byte[] buffer = new byte[64 + name.Length * 2];
					Buffer.BlockCopy(pack, 0, buffer, 0, 64);
					Buffer.BlockCopy(name.ToCharArray(), 0, buffer, 64, name.Length * 2);
					client.SendUDPUpdatePeers(buffer);
					break;
				case "leave":
					Leave();
					break;
				default:
					throw new FormatException();
			}
		}

		/// <summary>
		/// Does nothing outside a room; otherwise leaves and unsubscribes, then clears room.
		/// </summary>
		void Leave() {
			if (room == null)
				return;
			client.LeaveRoom(room);
			client.UnsubscribeRoom(room);
			room = null;
		}

		/// <summary>
		/// Leaves the current room first, so a peer is in at most one room at a time.
		/// </summary>
		void Enter(string id) {
			Leave();
			room = id;
			client.JoinRoom(id);
			client.SubscribeRoom(id);
		}

		public void onConnectDone(ConnectEvent eventObj) {
			if (eventObj.getResult() != WarpResponseResultCode.SUCCESS)
				Print("cannot connect (result " + eventObj.getResult() + ")");
		}

		public void onCreateRoomDone(RoomEvent eventObj) {
			RoomData data = eventObj.getData();
			// A missing room counts as the failure, whatever the result code.
			if (data == null) {
				Print("cannot create a room (result " + eventObj.getResult() + ")");
				return;
			}
			Print("created room " + data.getName() + ", id " + data.getId());
			Enter(data.getId());
		}

		/// <summary>
		/// The room list can be missing, which prints "no room" as an unmatched list does.
		/// </summary>
		public void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj) {
			if (eventObj.getRoomsData() != null)
				foreach (RoomData data in eventObj.getRoomsData())
					if (data.getId() == wanted || data.getName() == wanted) {
						Enter(data.getId());
						return;
					}
			Print("no room " + wanted);
		}

		public void onJoinRoomDone(RoomEvent eventObj) {
			if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
				Print("joined room " + eventObj.getData().getName() + ", id " + eventObj.getData().getId());
			else
				Print("cannot join (result " + eventObj.getResult() + ")");
		}

		public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj) {
			if (eventObj.getResult() != WarpResponseResultCode.SUCCESS)
				Print("cannot set (result " + eventObj.getResult() + ")");
		}

		public void onChatReceived(ChatEvent eventObj) {
			Print("chat from " + eventObj.getSender() + ": " + eventObj.getMessage());
		}

		public void onPrivateChatReceived(string sender, string message) {
			Print("private chat from " + sender + ": " + message);
		}

		/// <summary>
		/// The other callbacks print nothing.
		/// </summary>
		public void onDisconnectDone(ConnectEvent eventObj) {}
		public void onInitUDPDone(byte res) {}
		public void onDeleteRoomDone(RoomEvent eventObj) {}
		public void onLeaveRoomDone(RoomEvent eventObj) {}
		public void onSubscribeRoomDone(RoomEvent eventObj) {}
		public void onUnSubscribeRoomDone(RoomEvent eventObj) {}
		public void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj) {}
		public void onUserJoinedRoom(RoomData eventObj, string username) {}
		public void onUserLeftRoom(RoomData eventObj, string username) {}
		public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties) {}
		public void onUpdatePeersReceived(UpdateEvent eventObj) {}
	}
}
