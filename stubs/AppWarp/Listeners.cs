// Stand-in for the AppWarp client's listener interfaces (not the real AppWarp SDK): the callbacks the stand-in server makes.
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener {
	public interface ConnectionRequestListener {
		void onConnectDone(ConnectEvent eventObj);
		void onDisconnectDone(ConnectEvent eventObj);
		void onInitUDPDone(byte res);
	}

	public interface LobbyRequestListener {
		void onJoinLobbyDone(LobbyEvent eventObj);
	}

	public interface ZoneRequestListener {
		void onCreateRoomDone(RoomEvent eventObj);
		void onDeleteRoomDone(RoomEvent eventObj);
		void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj);
	}

	public interface RoomRequestListener {
		void onJoinRoomDone(RoomEvent eventObj);
		void onLeaveRoomDone(RoomEvent eventObj);
		void onSubscribeRoomDone(RoomEvent eventObj);
		void onUnSubscribeRoomDone(RoomEvent eventObj);
		void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj);
		void onUpdatePropertyDone(LiveRoomInfoEvent eventObj);
	}

	public interface ChatRequestListener {
		void onSendChatDone(byte result);
		void onSendPrivateChatDone(byte result);
	}

	public interface UpdateRequestListener {
		void onSendUpdateDone(byte result);
	}

	/// <summary>
	/// Declares only six callbacks, where AppWarp's NotifyListener also has others such as
	/// onRoomCreated and onMoveCompleted.
	/// </summary>
	public interface NotifyListener {
		void onUserJoinedRoom(RoomData eventObj, string username);
		void onUserLeftRoom(RoomData eventObj, string username);
		void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties);
		void onChatReceived(ChatEvent eventObj);
		void onPrivateChatReceived(string sender, string message);
		void onUpdatePeersReceived(UpdateEvent eventObj);
	}
}
