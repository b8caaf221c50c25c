/*
 * Streams the local player's motion to other room members. Each frame it measures velocity from
 * the position change. Every interval seconds it packs position, Euler rotation, velocity, the
 * main camera's pose and the player name into a byte array, which goes out through WarpClient only
 * while the static Listener.state is 1. Start must run before Update, because it fills username
 * and fPCamera.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.listener;

public class AppwarpPlayer : MonoBehaviour {
	
	public static string username = string.Empty;
	public bool useUDP = true;	
	public float interval = 0.1f;	
	float timer;
	 
	[HideInInspector]public GameObject fPCamera;
	 private static AppwarpPlayer instanceRef;
	 private PlayerCharacter playerCharacter;

	
	
	Vector3 previous;
	float speedX, speedY, speedZ;
	
 
	void Awake(){
		// The first instance to wake becomes the one getInstance returns; later instances are
		// never registered but are not destroyed either.
		if (instanceRef == null){
			instanceRef = this;
		}
	}
	
    void Start() 
	{
		username = PlayerPrefs.GetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME);
        if (!PlayerPrefs.HasKey(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME) || username == null)
        {
			// The fallback name is "Player" plus five digits taken from the sixth position onward
			// of the current tick count. It is saved back so later runs reuse it.
			username = "Player"+DateTime.UtcNow.Ticks.ToString().Substring(5,5);
			PlayerPrefs.SetString(RenmeNo.GameStateMachine.SetupState.PLAYERNAME_PREFS_VARNAME, username);
		}
		
		if (GetComponent("TouchController") != null) {GetComponent("TouchController").SendMessage ("setIsRemotePlayer", false);}
		if (GetComponent("FPSInputController") != null) {GetComponent("FPSInputController").SendMessage ("setIsRemotePlayer", false);}


        fPCamera = GameObject.Find("Main Camera");
		playerCharacter = GameData.getInstance().getCurrentPlayerCharacter();
	}
	
	public static AppwarpPlayer getInstance(){
		return instanceRef;
	}
	
	public PlayerCharacter getCurrentPlayerCharacter (){

        // When nothing is cached, this looks for a scene object named Player; if none is found it
        // logs and returns null.
        if(playerCharacter == null)
        {
            GameObject player = GameObject.Find("Player");

            if (player != null)
            {
                Transform playerTransform = player.transform;
                if (!playerTransform)
                {
                    Debug.LogError("Player doesn't exist.. Please add one with Tag named 'Player'");
                }
                playerCharacter = PlayerCharacter.getInstance();
            }
            else
            {
                Debug.Log("GameData::getCurrentPlayerCharacter() - Player object null!!!!");
            }
        }
		return playerCharacter;
	}
	
	
 ////////////////////////////////////////////////////////	
	void Update(){ // Warning: If something very slow is happening here your frame rate will drop!

		// Velocity is the displacement since the last frame divided by that frame's duration. On
		// the first frame previous is the zero vector, so the result is the whole position over
		// deltaTime.
		Vector3 speed = (transform.position - previous) / Time.deltaTime;
		
		previous = transform.position;
		
		
		
		timer -= Time.deltaTime;
		if (timer < 0){ 
			// Max data packet recomended size is 1200 bytes so the messages have to be smaller than that
			float[] pack = new float[16];
			
			//Local Object
			pack[0] = transform.position.x;
			pack[1] = transform.position.y;
			pack[2] = transform.position.z;
			pack[3] = transform.rotation.eulerAngles.x;
			pack[4] = transform.rotation.eulerAngles.y;
			pack[5] = transform.rotation.eulerAngles.z;
			pack[6] = speed.x;
			pack[7] = speed.y;
			pack[8] = speed.z;
			
			
			// FPS Character has a dedicated camero, that's why we always sync its position and rotation (optional)
			pack[9] = fPCamera.transform.position.x;
			pack[10] = fPCamera.transform.position.y;
			pack[11] = fPCamera.transform.position.z;
			pack[12] = fPCamera.transform.rotation.x;
			pack[13] = fPCamera.transform.rotation.y;
			pack[14] = fPCamera.transform.rotation.z;
			pack[15] = fPCamera.transform.rotation.w;
			
			
			// The packet holds 16 floats in 64 bytes, followed by the name's UTF-16 characters at
			// two bytes each. An 11-character name gives 64 + 22 = 86 bytes.
			int len = 64 + username.Length*2;
			byte[] buffer = new byte[len];
			
			Buffer.BlockCopy(pack, 0, buffer, 0, 64 );
		
			Buffer.BlockCopy(username.ToCharArray(), 0, buffer, 64, username.Length*2);
			
			sendBytes( buffer, useUDP);
			timer = interval;
		}
		try {
			// The client is pumped on every frame, not only on sending frames; exceptions are
			// logged so they do not escape Update.
			WarpClient.GetInstance().Update(); //needed by Unity to run the Coroutine for UDP
		 }catch(Exception ex)
        {
            Debug.Log("Exception : " + ex + " - " + ex.GetBaseException());
        }
	}
 
	 
	void OnGUI(){
		GUI.depth = 1;
		GUI.contentColor = Color.white;
		GUI.skin.label.fontSize = 20;
	}
	
	
    public void sendBytes( Byte[] msg, bool useUDP )
    {
        Debug.Log("AppwarpPlayer : sendBytes() - state : " + Listener.state);
        // Packets are dropped without notice unless Listener reports state 1; the flag chooses the
        // UDP or the regular update call.
        if (Listener.state == 1)
        {
            if (useUDP)
            {
                WarpClient.GetInstance().SendUDPUpdatePeers(msg);
            }
            else
            {
                WarpClient.GetInstance().SendUpdatePeers(msg);
            }
        }
    }

}
