/*
 * Chases the player: Reason requests ReachPlayer within 5 units when a line-of-sight ray hits
 * playerLayer, or LostPlayer beyond RadiusBot; Act either heads toward the player at VelBot or
 * runs a timed avoidance maneuver once AvoidObstacles sets bShouldAvoid.
 */
using UnityEngine;

public class ChaseState : FSMState
{
	/// <summary>
	/// Yaw of the current avoidance turn; zero means the turn has not yet been made in this
	/// maneuver.
	/// </summary>
	private float randRotEulerAngle;
	public ChaseState(Transform[] wp, Transform pNPCTransform)
	 { 
		waypoints = wp;
		stateID = FSMStateID.Chasing;
		elapsedTime = 0.0f; 
		curRotSpeed = 1.0f;
		curSpeed = 2.0f;
		FindNextPoint(); 
		gameDataRef = GameData.getInstance();
		npcTransform = pNPCTransform;
		fPGallina = getChildGameObject (npcTransform.gameObject, "GallinaBot");
		animator = fPGallina.GetComponent<Animator> ();
	}
	
	public override void Reason(Transform player, Transform npc)
	{
		destPos = player.position;

		RaycastHit hit;

		float distance = Vector3.Distance (npc.transform.position, destPos);


		if (distance <= 5f && Physics.Raycast (npc.transform.position, player.transform.position - npc.transform.position, out hit, 150f, playerLayer)) {
			npc.GetComponent<NPCChickenController>().SetTransition(Transition.ReachPlayer);
		} else if (distance >= gameDataRef.gameRule.RadiusBot) {
			npc.GetComponent<NPCChickenController>().SetTransition(Transition.LostPlayer);
		} 
	}
	
	public override void Act(Transform player, Transform npc)
	{
		Vector3 vel = (destPos - npc.transform.position);
		vel.Normalize();
		
		if (npc.transform.position != previous) {
			speedX = (npc.transform.position.x - previous.x) / (npc.transform.position - previous).magnitude / Time.deltaTime;
			speedY = (npc.transform.position.y - previous.y) / (npc.transform.position - previous).magnitude / Time.deltaTime;
			
			if (float.IsNaN (speedX))
				speedX = 0;
			if (float.IsNaN (speedY))
				speedY = 0;
		} else {
			speedX = 0;
			speedY = 0;		
		}
		
		previous = npc.transform.position;
		
		if (animator != null) {
			animator.SetFloat ("speed x", speedX);
			animator.SetFloat ("speed y", speedY);
			animator.SetBool ("move", true);
		}
		
		// Obstacle checks are skipped while a maneuver runs, so the maneuver plays through to its
		// reset.
		if (bShouldAvoid == false)
			AvoidObstacles (ref vel, ref bShouldAvoid);
		
		if (bShouldAvoid) {
			// Maneuver timeline on elapsedTime: back off at half VelBot until 1.5 s, turn once by
			// 30 to 65 degrees up to 2 s, drive forward at VelBot until 3.2 s, then clear the flag
			// and the timer.
			elapsedTime += Time.deltaTime;
			if (elapsedTime < 1.5f) {
				npc.transform.Translate (Vector3.back * Time.deltaTime * 0.5f * (float)gameDataRef.gameRule.VelBot);
			} else if (elapsedTime >= 1.5f && elapsedTime <= 2f) {
				if (randRotEulerAngle == 0)
				{
					randRotEulerAngle = Random.Range(30f, 65f);
					npc.transform.Rotate(0, randRotEulerAngle, 0, Space.World);
				}
			} else if (elapsedTime > 2f && elapsedTime <= 3.2f) {
				// Resetting the angle lets the next maneuver pick and apply a new turn.
				randRotEulerAngle = 0;
				npc.transform.Translate (Vector3.forward * Time.deltaTime * (float)gameDataRef.gameRule.VelBot);
			} else {
				elapsedTime = 0.0f;
				bShouldAvoid = false;
			}
		} else {
			// Normal chase: turn gradually toward the player on the horizontal plane at
			// curRotSpeed and move along the NPC's forward axis.
			destPos = player.position;
			Vector3 adjustedPos = destPos - npc.transform.position;
			Quaternion rotation = Quaternion.LookRotation (new Vector3 (adjustedPos.x, 0, adjustedPos.z));
			npc.transform.rotation = Quaternion.Slerp (npc.transform.rotation, rotation, Time.deltaTime * curRotSpeed);
			npc.transform.Translate (Vector3.forward * Time.deltaTime * (float)gameDataRef.gameRule.VelBot);
		}
	}
}
