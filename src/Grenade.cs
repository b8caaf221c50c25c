/*
 * Reacts to a thrown grenade's first collision by spawning an explosion model, damaging players
 * near the grenade, and then destroying the grenade. Awake caches the local player character,
 * which is used for both damage to the local player and score credit. Damage to the local player
 * is applied and sent at once. In multiplayer, a hit on a remote player is sent only by the
 * instance whose stored name matches the grenade's playerName.
 */
using UnityEngine;
using RenmeNo.GameStateMachine;

public class Grenade : MonoBehaviour {

	public Transform explosionPrefab;
	[HideInInspector]public int playerId;
	public string playerName;
	private PlayerCharacter playerCharacter; 

	// bomb details
	float radius = 4.0f;
	float power = 30.0f;

	void Awake() {
		playerCharacter = GameData.getInstance().getCurrentPlayerCharacter();
	}

	void OnCollisionEnter (Collision collision) {  
		// Only the first contact is used: the explosion model goes at that point, with its up axis
		// turned to the surface normal.
		ContactPoint contact = collision.contacts[0];  
		Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);  
		Vector3 pos = contact.point;  

		// A MapBorder hit skips the explosion and damage, but the grenade is still destroyed at
		// the end.
		if (collision.gameObject.tag != "MapBorder") {
			// when this thing hits something, spawn bomb model
			Instantiate(explosionPrefab, pos, rot);	
			
			// blast the hits targets
			Vector3 explosionPos = transform.position;
			// The blast is centred on the grenade's transform rather than the contact point, and
			// gathers every collider touching a sphere of radius 4.
			Collider[] colliders = Physics.OverlapSphere (explosionPos, radius);
			foreach (Collider hit in colliders) {
				if (hit && hit.rigidbody)  {
					// A Player-tagged hit counts only when the grenade's playerId is not the local
					// player's id.
					if ((hit.rigidbody.gameObject.tag == "Player") &&  (playerId != playerCharacter.getPlayerId ()) ) {
						{
							Vector3 distVector = transform.position - playerCharacter.gameObject.transform.position;
							// The distance is truncated before doubling, so a player 3.7 units
							// away loses PLAYERHIT_FULLDAMAGE_DELTA minus 6.
							playerCharacter.health -= GameData.PLAYERHIT_FULLDAMAGE_DELTA - (int)(distVector.magnitude)*2;
							AppwarpInit.getInstance().updateMyMPHealth(playerCharacter.health);
							AppwarpInit.getInstance().sendUpdateHealthMsgToOtherPlayers();
							
						}
					}
					else
						if (GameData.getInstance().isMultiPlayer)
							if ((hit.rigidbody.gameObject.tag == "RemotePlayer") &&
							   !hit.rigidbody.gameObject.name.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME))	&&
						     	playerName != null && playerName.Equals(PlayerPrefs.GetString(SetupState.PLAYERNAME_PREFS_VARNAME))
						     )
							{	
							string hitPlayerName = hit.rigidbody.gameObject.name;
							Vector3 distVector = transform.position - hit.gameObject.transform.position;
							// The falloff here is three per whole unit: at 2.5 units, 2 × 3 = 6 is
							// taken off REMOTEHIT_FULLDAMAGE_DELTA.
							AppwarpInit.getInstance().sendRemotePlayerHitMsgToOtherPlayers(GameData.REMOTEHIT_FULLDAMAGE_DELTA - (int)(distVector.magnitude)*3, 
							                                                               hitPlayerName ,
							                                                               playerName);
							// The thrower gains REMOTEHIT_SCORE_DELTA for each remote player
							// caught in the blast.
							AppwarpPlayer.getInstance().getCurrentPlayerCharacter().score += GameData.REMOTEHIT_SCORE_DELTA;
							AppwarpInit.getInstance().StartCoroutine(AppwarpInit.getInstance().updateMyMPScore(AppwarpPlayer.getInstance().getCurrentPlayerCharacter().score));
							AppwarpInit.getInstance().sendUpdateScoreMsgToOtherPlayers();
							
						}
				}
			}
		}
		
		// get rid of this bomb object after bomb explodes
		Destroy(gameObject);
	}

	void Update() {
	
	}
}
