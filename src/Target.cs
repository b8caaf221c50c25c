/*
 * A destructible target that registers itself under targetId in the single- or multiplayer scene's
 * targets table. Each bullet or grenade hit adds 20 damage, so five hits reach 100; that breaks
 * the target through destroySilo, awards score and makes later collisions return at once. In
 * multiplayer, only projectiles whose Grenade component carries the local player's name count.
 * Each such hit also starts a coroutine that adds the damage to this target's shared room property
 * and notifies the other players.
 */
using UnityEngine;
using System.Collections;
using RenmeNo.GameStateMachine;
using com.shephertz.app42.gaming.multiplayer.client;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;

public class Target : MonoBehaviour
{
	[HideInInspector]
	public float localDamage = 0f;
	
	public int targetId = 0;
	
	public GameObject brokenAlter;
	
	public GameObject brokenSmokeParticle;
	
	private AudioSource destroyAS;
	
	public AudioClip destroySound;

	private GameData gameData;

	public bool destroyed;

	private float singleDamage = 20f;

	private void Awake() 
	{
		destroyAS = this.gameObject.AddComponent<AudioSource>();			
		destroyAS.clip = destroySound;
		destroyAS.loop = false;
		destroyAS.playOnAwake = false;
		destroyAS.volume = 1.2f;

		gameData = GameData.getInstance();
	}	

	private void Start () 
	{
		if (gameData.isMultiPlayer) {
			MPPlayStateScene.targets.Add (targetId, this);
		} else 
		{
			PlayStateScene.targets.Add(targetId, this);
		}

	}
	
	private void Update () {
		
	}
	
	private void OnCollisionEnter(Collision collision) 
	{
		if(destroyed)
			return;
		
		if(collision.gameObject.tag == "Bullet" || collision.gameObject.tag == "Grenade") {	
			if(localDamage < 100f)
			{
				if(gameData.isMultiPlayer)
				{
					if(collision.gameObject.GetComponent<Grenade>().playerName != null && 
						collision.gameObject.GetComponent<Grenade>().playerName.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME)))
						localDamage+=singleDamage;
				}
				else
					localDamage+=singleDamage;
			}
				
			// The check above stops damage at 100 after five 20-point hits; destroySilo sets
			// destroyed, which makes the early return skip every later collision.
			if(localDamage>=100f){
				destroySilo();
				
				if(gameData.isMultiPlayer && collision.gameObject.GetComponent<Grenade>().playerName != null && collision.gameObject.GetComponent<Grenade>().playerName.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME)))
				{
					// Score is 100 plus the whole seconds left in the match; e.g. matchTime 300
					// with 120.7 s elapsed gives 100 + 180 = 280, which is then saved and sent to
					// the other players.
					gameData.getCurrentPlayerCharacter().score+=100 + (MPPlayStateScene.matchTime - (int)MPPlayStateScene.gameElapsedTime);
					
					StartCoroutine(AppwarpInit.getInstance().updateMyMPScore(gameData.getCurrentPlayerCharacter().score));
					                                              
					AppwarpInit.getInstance().sendUpdateScoreMsgToOtherPlayers();
				}
				else
					gameData.getCurrentPlayerCharacter().score+=100;
			}
		
			//need to sync up with other players
			if(gameData.isMultiPlayer && collision.gameObject.GetComponent<Grenade>().playerName != null && collision.gameObject.GetComponent<Grenade>().playerName.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME)))
			{
				if(MPPlayStateScene.targets[targetId] != null)
				{
					MPPlayStateScene.targets[targetId] = this;
					
						
					try
					{	
						StartCoroutine(updateRemoteTargetsStatus(targetId, singleDamage));
					}
					catch(System.Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			else
			{
				if(PlayStateScene.targets[targetId] != null)
				{
					PlayStateScene.targets[targetId] = this;
				}
			}
		}
	}
	
	public IEnumerator updateRemoteTargetsStatus(int targetId, float damageDelta)
	{ 
		Debug.Log ("updateRemoteTargetsStatus");
		// After the clear, the cached room properties hold no keys, so the loop below keeps
		// waiting in 0.1 s steps until they are refilled after the GetLiveRoomInfo request,
		// instead of reading old values.
		if(MPPlayStateScene.currentRoomProperties != null)
		{
			MPPlayStateScene.currentRoomProperties.Clear();
		}
		
		WarpClient.GetInstance().GetLiveRoomInfo(PlayerPrefs.GetString("RoomId"));
		
		
		while(MPPlayStateScene.currentRoomProperties == null ||
			MPPlayStateScene.currentRoomProperties.Keys.Count == 0)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// The room property is named targetDamage plus the id, e.g. targetDamage3; a stored 40
		// with a delta of 20 becomes 60.
		float currentDamage = System.Convert.ToSingle(MPPlayStateScene.currentRoomProperties["targetDamage" + targetId]);
		currentDamage += damageDelta;
		
		MPPlayStateScene.currentRoomProperties["targetDamage" + targetId] = currentDamage;
		
		// Only this target's damage is sent, so other players' newer values stay.
		WarpClient.GetInstance().UpdateRoomProperties(PlayerPrefs.GetString("RoomId"), new Dictionary<string, object> { { "targetDamage" + targetId, currentDamage } }, null);
		
		MPPlayStateScene.sendTargetHitMsgToOtherPlayers(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME));
		
		MPPlayStateScene.lastHitter = true;
		
		AppwarpInit.getInstance().checkMatchEnd();
	}
	//----------------for target destroyed client event listener get called-------------------
	public void destroySilo()
	{

		// Only the renderer is hidden, so the object and its collider stay in place; the broken
		// model is spawned at scale 4 and the smoke 4 units higher, turned -90 degrees about z.
		this.gameObject.renderer.enabled = false;

		GameObject newAlterInstance = (GameObject)Instantiate(brokenAlter, transform.position, transform.rotation);
			
		newAlterInstance.transform.localScale = new Vector3(4,4,4);
		
		GameObject newParticleInstance = (GameObject)Instantiate(brokenSmokeParticle, new Vector3(transform.position.x, transform.position.y+4f, transform.position.z), transform.rotation);
			
		newParticleInstance.transform.Rotate(0,0,-90);
		if(GameData.enableSound) 
			destroyAS.Play();
		
		destroyed = true;
	}
}
