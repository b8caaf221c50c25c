// Stand-in for the AppWarp client (not the real AppWarp SDK): each request is carried out at once on the
// in-process stand-in server (Server.cs); the answers and notifications wait in the client's queue and reach
// its registered listeners at its second Update() after (a round trip). Stand-in only: NewClient, DropConnection,
// ResetServer.
using System;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;

namespace com.shephertz.app42.gaming.multiplayer.client {
	public static class WarpResponseResultCode {
		public const byte SUCCESS = 0;
		public const byte RESOURCE_NOT_FOUND = 1;
		public const byte RESOURCE_MOVED = 2;
		public const byte BAD_REQUEST = 3;
		public const byte CONNECTION_ERROR = 4;
		public const byte SUCCESS_RECOVERED = 5;
		public const byte CONNECTION_ERROR_RECOVERABLE = 6;
	}

	public class WarpClient {
		static WarpClient instance;
		static int recoveryAllowance;
		internal string name;
		internal int state; // 0 not connected, 1 connected, 2 dropped and recoverable
		int session;
		long droppedAt;
		Room room; // the room joined
		int updates; // Update() calls so far
		Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();
		List<KeyValuePair<Type, object>> listeners = new List<KeyValuePair<Type, object>>();

		WarpClient() {
			Server.clients.Add(this);
		}

		public static WarpClient GetInstance() {
			if (instance == null)
				instance = new WarpClient();
			return instance;
		}

		// Stand-in only: another player's client on the same server.
		public static WarpClient NewClient() {
			return new WarpClient();
		}

		// Stand-in only: forgets all rooms, users and clients; GetInstance() gives a new client.
		public static void ResetServer() {
			foreach (WarpClient c in Server.clients)
				c.state = 0;
			Server.clients.Clear();
			Server.rooms.Clear();
			Server.sessions = Server.roomIds = 0;
			instance = null;
		}

		// The stand-in server needs no keys.
		public static void initialize(string apiKey, string secretKey) {
		}

		public static void setRecoveryAllowance(int seconds) {
			recoveryAllowance = seconds;
		}

		public void AddConnectionRequestListener(ConnectionRequestListener l) { Add(typeof(ConnectionRequestListener), l); }
		public void AddChatRequestListener(ChatRequestListener l) { Add(typeof(ChatRequestListener), l); }
		public void AddLobbyRequestListener(LobbyRequestListener l) { Add(typeof(LobbyRequestListener), l); }
		public void AddNotificationListener(NotifyListener l) { Add(typeof(NotifyListener), l); }
		public void AddRoomRequestListener(RoomRequestListener l) { Add(typeof(RoomRequestListener), l); }
		public void AddUpdateRequestListener(UpdateRequestListener l) { Add(typeof(UpdateRequestListener), l); }
		public void AddZoneRequestListener(ZoneRequestListener l) { Add(typeof(ZoneRequestListener), l); }

		void Add(Type kind, object l) {
			listeners.Add(new KeyValuePair<Type, object>(kind, l));
		}

		// Queues a call for the listeners registered as T.
		internal void Tell<T>(Action<T> call) {
			queue.Enqueue(new KeyValuePair<int, Action>(updates, () => {
				foreach (KeyValuePair<Type, object> l in listeners.ToArray())
					if (l.Key == typeof(T))
						call((T)l.Value);
			}));
		}

		// Delivers what was queued before the previous call, as a network answers no sooner; a listener's exception
		// leaves the rest for the next Update.
		public void Update() {
			updates++;
			while (queue.Count > 0 && queue.Peek().Key < updates - 1)
				queue.Dequeue().Value();
		}

		// A dropped connection is forgotten once the recovery allowance has passed.
		public int GetConnectionState() {
			if (state == 2 && Environment.TickCount64 - droppedAt >= recoveryAllowance * 1000L) {
				state = 0;
				Forget();
			}
			return state;
		}

		public int GetSessionId() {
			return session;
		}

		public void Connect(string user) {
			byte res = WarpResponseResultCode.SUCCESS;
			if (string.IsNullOrEmpty(user) || Conn() == WarpResponseResultCode.SUCCESS || Server.clients.Exists(c => c != this && c.state != 0 && c.name == user))
				res = WarpResponseResultCode.BAD_REQUEST;
			else {
				Forget();
				name = user;
				session = ++Server.sessions;
				state = 1;
			}
			Tell<ConnectionRequestListener>(l => l.onConnectDone(new ConnectEvent(res)));
		}

		/// <summary>
		/// No UDP channel is opened here: the answer only reports whether the client is connected
		/// (SUCCESS or CONNECTION_ERROR), and later UDP sends do not depend on this call having
		/// been made.
		/// </summary>
		public void initUDP() {
			byte res = Conn();
			Tell<ConnectionRequestListener>(l => l.onInitUDPDone(res));
		}

		public void Disconnect() {
			Forget();
			state = 0;
			Tell<ConnectionRequestListener>(l => l.onDisconnectDone(new ConnectEvent(WarpResponseResultCode.SUCCESS)));
		}

		// Stand-in only: the connection drops; the client hears of it and may recover within the allowance.
		public void DropConnection() {
			if (state != 1)
				return;
			state = 2;
			droppedAt = Environment.TickCount64;
			Tell<ConnectionRequestListener>(l => l.onConnectDone(new ConnectEvent(WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE)));
		}

		public void RecoverConnection() {
			RecoverConnectionWithSessioId(session, name);
		}

		public void RecoverConnectionWithSessioId(int sessionId, string user) {
			bool ok = GetConnectionState() == 2 && sessionId == session && user == name;
			if (ok)
				state = 1;
			Tell<ConnectionRequestListener>(l => l.onConnectDone(new ConnectEvent(ok ? WarpResponseResultCode.SUCCESS_RECOVERED : WarpResponseResultCode.CONNECTION_ERROR)));
		}

		public void JoinLobby() {
			byte res = Conn();
			Tell<LobbyRequestListener>(l => l.onJoinLobbyDone(new LobbyEvent(res)));
		}

		public void CreateRoom(string roomName, string owner, int maxUsers, Dictionary<string, object> properties, int time) {
			RoomData data = null;
			if (Conn() == WarpResponseResultCode.SUCCESS) {
				data = new RoomData((++Server.roomIds).ToString(), roomName, owner, maxUsers);
				Server.rooms.Add(new Room { data = data, properties = new Dictionary<string, object>(properties) });
			}
			Tell<ZoneRequestListener>(l => l.onCreateRoomDone(new RoomEvent(data == null ? WarpResponseResultCode.CONNECTION_ERROR : WarpResponseResultCode.SUCCESS, data)));
		}

		public void DeleteRoom(string id) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS) {
				Server.rooms.Remove(r);
				foreach (WarpClient c in r.users)
					c.room = null;
			}
			Tell<ZoneRequestListener>(l => l.onDeleteRoomDone(new RoomEvent(res, r == null ? null : r.data)));
		}

		public void GetRoomsInRange(int minUsers, int maxUsers) {
			byte res = Conn();
			RoomData[] found = null;
			if (res == WarpResponseResultCode.SUCCESS)
				found = Server.rooms.FindAll(r => r.users.Count >= minUsers && r.users.Count <= maxUsers).ConvertAll(r => r.data).ToArray();
			Tell<ZoneRequestListener>(l => l.onGetMatchedRoomsDone(new MatchedRoomsEvent(res, found)));
		}

		public void JoinRoom(string id) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS && room != r) {
				if (r.users.Count >= r.data.getMaxUsers())
					res = WarpResponseResultCode.BAD_REQUEST;
				else {
					if (room != null)
						Leave();
					r.users.Add(this);
					room = r;
					string user = name;
					r.Notify(l => l.onUserJoinedRoom(r.data, user));
				}
			}
			Tell<RoomRequestListener>(l => l.onJoinRoomDone(new RoomEvent(res, r == null ? null : r.data)));
		}

		public void LeaveRoom(string id) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS) {
				if (room == r)
					Leave();
				else
					res = WarpResponseResultCode.BAD_REQUEST;
			}
			Tell<RoomRequestListener>(l => l.onLeaveRoomDone(new RoomEvent(res, r == null ? null : r.data)));
		}

		public void SubscribeRoom(string id) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS && !r.subscribers.Contains(this))
				r.subscribers.Add(this);
			Tell<RoomRequestListener>(l => l.onSubscribeRoomDone(new RoomEvent(res, r == null ? null : r.data)));
		}

		public void UnsubscribeRoom(string id) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS && !r.subscribers.Remove(this))
				res = WarpResponseResultCode.BAD_REQUEST;
			Tell<RoomRequestListener>(l => l.onUnSubscribeRoomDone(new RoomEvent(res, r == null ? null : r.data)));
		}

		public void GetLiveRoomInfo(string id) {
			Room r;
			LiveRoomInfoEvent e = Info(On(id, out r), r);
			Tell<RoomRequestListener>(l => l.onGetLiveRoomInfoDone(e));
		}

		// Merges the properties into the room's, then removes the keys named; the subscribers hear of the change.
		public void UpdateRoomProperties(string id, Dictionary<string, object> properties, List<string> removeKeys) {
			Room r;
			byte res = On(id, out r);
			if (res == WarpResponseResultCode.SUCCESS) {
				Dictionary<string, object> changed = new Dictionary<string, object>(properties);
				foreach (KeyValuePair<string, object> p in changed)
					r.properties[p.Key] = p.Value;
				if (removeKeys != null)
					foreach (string key in removeKeys)
						r.properties.Remove(key);
				string user = name;
				r.Notify(l => l.onUserChangeRoomProperty(r.data, user, changed));
			}
			LiveRoomInfoEvent e = Info(res, r);
			Tell<RoomRequestListener>(l => l.onUpdatePropertyDone(e));
		}

		public void SendChat(string message) {
			byte res = InRoom();
			if (res == WarpResponseResultCode.SUCCESS) {
				ChatEvent e = new ChatEvent(name, message);
				room.Notify(l => l.onChatReceived(e));
			}
			Tell<ChatRequestListener>(l => l.onSendChatDone(res));
		}

		public void sendPrivateChat(string user, string message) {
			byte res = Conn();
			WarpClient to = Server.clients.Find(c => c.state == 1 && c.name == user);
			if (res == WarpResponseResultCode.SUCCESS && to == null)
				res = WarpResponseResultCode.RESOURCE_NOT_FOUND;
			if (res == WarpResponseResultCode.SUCCESS) {
				string sender = name;
				to.Tell<NotifyListener>(l => l.onPrivateChatReceived(sender, message));
			}
			Tell<ChatRequestListener>(l => l.onSendPrivateChatDone(res));
		}

		// Goes to every subscriber of the sender's room, the sender too when it subscribed.
		public void SendUpdatePeers(byte[] update) {
			byte res = InRoom();
			if (res == WarpResponseResultCode.SUCCESS) {
				UpdateEvent e = new UpdateEvent(update);
				room.Notify(l => l.onUpdatePeersReceived(e));
			}
			Tell<UpdateRequestListener>(l => l.onSendUpdateDone(res));
		}

		/// <summary>
		/// The real client sends this over UDP, where an update may be lost or come out of order;
		/// in this stub it takes the same path as SendUpdatePeers, so every connected subscriber
		/// gets it and it is answered through onSendUpdateDone rather than any separate UDP answer.
		/// </summary>
		public void SendUDPUpdatePeers(byte[] update) {
			SendUpdatePeers(update);
		}

		// CONNECTION_ERROR unless connected; expires the dropped connections of every client first.
		byte Conn() {
			foreach (WarpClient c in Server.clients)
				c.GetConnectionState();
			return state == 1 ? WarpResponseResultCode.SUCCESS : WarpResponseResultCode.CONNECTION_ERROR;
		}

		byte On(string id, out Room r) {
			r = Server.Find(id);
			byte res = Conn();
			return res == WarpResponseResultCode.SUCCESS && r == null ? WarpResponseResultCode.RESOURCE_NOT_FOUND : res;
		}

		byte InRoom() {
			byte res = Conn();
			return res == WarpResponseResultCode.SUCCESS && room == null ? WarpResponseResultCode.BAD_REQUEST : res;
		}

		// The joined users and a copy of the properties, as they are now.
		static LiveRoomInfoEvent Info(byte res, Room r) {
			if (res != WarpResponseResultCode.SUCCESS)
				return new LiveRoomInfoEvent(res, null, null);
			return new LiveRoomInfoEvent(res, r.users.ConvertAll(c => c.name).ToArray(), new Dictionary<string, object>(r.properties));
		}

		void Leave() {
			Room r = room;
			string user = name;
			r.users.Remove(this);
			room = null;
			r.Notify(l => l.onUserLeftRoom(r.data, user));
		}

		// Out of every room and subscription.
		void Forget() {
			if (room != null)
				Leave();
			foreach (Room r in Server.rooms)
				r.subscribers.Remove(this);
		}
	}
}
