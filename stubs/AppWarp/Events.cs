// Stand-in for the AppWarp client's event objects (not the real AppWarp SDK): what the stand-in server hands to the listeners.
using System.Collections.Generic;

namespace com.shephertz.app42.gaming.multiplayer.client.events {
	public class ResultEvent {
		byte result;
		public ResultEvent(byte result = 0) { this.result = result; }
		public byte getResult() { return result; }
	}

	public class ConnectEvent : ResultEvent {
		public ConnectEvent(byte result) : base(result) {}
	}

	public class LobbyEvent : ResultEvent {
		public LobbyEvent(byte result) : base(result) {}
	}

	public class LiveUserInfoEvent : ResultEvent {
	}

	public class RoomEvent : ResultEvent {
		RoomData data;
		public RoomEvent(byte result, RoomData data) : base(result) { this.data = data; }
		public RoomData getData() { return data; }
	}

	public class LiveRoomInfoEvent : ResultEvent {
		string[] users;
		Dictionary<string, object> properties;
		public LiveRoomInfoEvent(byte result, string[] users, Dictionary<string, object> properties) : base(result) {
			this.users = users;
			this.properties = properties;
		}
		public string[] getJoinedUsers() { return users; }
		public Dictionary<string, object> getProperties() { return properties; }
	}

	public class MatchedRoomsEvent : ResultEvent {
		RoomData[] rooms;
		public MatchedRoomsEvent(byte result, RoomData[] rooms) : base(result) { this.rooms = rooms; }
		public RoomData[] getRoomsData() { return rooms; }
	}

	public class AllRoomsEvent : ResultEvent {
		/// <summary>
		/// Always null in this stub, unlike AppWarp, where it gives the ids of the rooms.
		/// </summary>
		public string[] getRoomIds() { return null; }
	}

	public class AllUsersEvent : ResultEvent {
		/// <summary>
		/// Always null here, unlike AppWarp, which gives the user names.
		/// </summary>
		public string[] getUserNames() { return null; }
	}

	public class RoomData {
		string id, name, owner;
		int maxUsers;
		public RoomData(string id, string name, string owner, int maxUsers) {
			this.id = id;
			this.name = name;
			this.owner = owner;
			this.maxUsers = maxUsers;
		}
		public string getId() { return id; }
		public string getName() { return name; }
		public string getRoomOwner() { return owner; }
		public int getMaxUsers() { return maxUsers; }
	}

	public class LobbyData {
	}

	public class ChatEvent {
		string sender, message;
		public ChatEvent(string sender, string message) {
			this.sender = sender;
			this.message = message;
		}
		public string getSender() { return sender; }
		public string getMessage() { return message; }
	}

	public class UpdateEvent {
		byte[] update;
		public UpdateEvent(byte[] update) { this.update = update; }
		public byte[] getUpdate() { return update; }
	}

	public class MoveEvent {
		/// <summary>
		/// Always null here, unlike AppWarp, which names the user who made the move.
		/// </summary>
		public string getSender() { return null; }
	}
}
