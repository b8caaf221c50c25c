/*
 * Drives a chicken NPC's attack: each frame Act aims at the player, steers toward it, feeds the
 * movement direction to the animator and fires, while Reason requests SawPlayer or LostPlayer on
 * the NPC's NPCChickenController based on distance and a line-of-sight raycast.
 */
using UnityEngine;

public class AttackState : FSMState
{
	public AttackState(Transform[] wp, Transform pNPCTransform)
	 { 
		waypoints = wp;
		stateID = FSMStateID.Attacking;
		curRotSpeed = 10.0f;
		curSpeed = 0f;
		FindNextPoint(); 
		gameDataRef = GameData.getInstance();
		npcTransform = pNPCTransform;
		// The constructor expects a child object named GallinaBot under the NPC, whose Animator
		// receives the movement parameters set in Act.
		fPGallina = getChildGameObject (npcTransform.gameObject, "GallinaBot");
		animator = fPGallina.GetComponent<Animator> ();
	}
	
	public override void Reason(Transform player, Transform npc)
	{
		RaycastHit hit;
		float distance = Vector3.Distance (npc.transform.position, player.transform.position);
		float KchickenRadiusForMove = 4f;
		
		// Between 4 units and RadiusBot, with a ray of up to 25 units hitting playerLayer, the NPC
		// turns toward destPos (stored by Act) and requests SawPlayer; closer than 4 units, no
		// transition is requested.
		if (distance >= KchickenRadiusForMove && distance < gameDataRef.gameRule.RadiusBot && Physics.Raycast(npc.transform.position, player.transform.position - npc.transform.position, out hit, 25f, playerLayer)) {
			Vector3 adjustedPos = destPos - npc.transform.position;
			Quaternion rotation = Quaternion.LookRotation (new Vector3 (adjustedPos.x, 0, adjustedPos.z));
			npc.transform.rotation = Quaternion.Slerp (npc.transform.rotation, rotation, Time.deltaTime * curRotSpeed);

			npc.transform.Translate (Vector3.forward * Time.deltaTime * curSpeed);

			npc.GetComponent<NPCChickenController>().SetTransition(Transition.SawPlayer);


		} else if (distance >= gameDataRef.gameRule.RadiusBot) {
			npc.GetComponent<NPCChickenController>().SetTransition(Transition.LostPlayer);

		}
	}
	
	public override void Act(Transform player, Transform npc)
	{
		destPos = player.position;
		
		if (npc.transform.position != previous) {
			// Each value is that axis's share of the unit movement direction, divided by frame
			// time: moving (3,4,0) in 0.02 s gives 0.6 / 0.02 = 30 for x and 40 for y.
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
		} else {
			Debug.Log ("animator == null!!");
		}
		
		// Rotate to face the player.
		Vector3 adjustedPos = destPos - npc.transform.position;
		Quaternion rotation = Quaternion.LookRotation(new Vector3(adjustedPos.x, 0, adjustedPos.z));
		npc.transform.rotation = Quaternion.Slerp(npc.transform.rotation, rotation, Time.deltaTime * curRotSpeed);
		
		// Go Forward
		npc.transform.Translate((destPos - npc.transform.position) * Time.deltaTime * curSpeed);
		// Attack
		npc.GetComponent<NPCChickenController>().ShootBullet();
	}
}
