// The AppWarp stand-in's in-process server (not the AppWarp cloud): one per process, holding the rooms and the
// clients that every WarpClient of the process talks to. In the command namespace, which the game's files import.
using System;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;

namespace com.shephertz.app42.gaming.multiplayer.client.command {
	internal class Room {
		public RoomData data;
		public Dictionary<string, object> properties;
		public List<WarpClient> users = new List<WarpClient>();
		public List<WarpClient> subscribers = new List<WarpClient>();

		// A notification for the room's subscribers that are connected.
		public void Notify(Action<NotifyListener> call) {
			foreach (WarpClient c in subscribers)
				if (c.state == 1)
					c.Tell(call);
		}
	}

	internal static class Server {
		public static List<Room> rooms = new List<Room>();
		public static List<WarpClient> clients = new List<WarpClient>();
		public static int sessions, roomIds;

		public static Room Find(string id) {
			return rooms.Find(r => r.data.getId() == id);
		}
	}
}
