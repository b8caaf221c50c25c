/*
 * Dead state with no transitions: Act sinks the NPC at 0.1 units per second while a downward ray
 * hits at positive distance, then stops for good.
 */
using UnityEngine;

public class DeadState : FSMState
{
	bool done;
	
	public DeadState()
	{
		stateID = FSMStateID.Dead;
	}
	
	public override void Reason(Transform player, Transform npc)
	{
		// Just for net pick action, no transit
	}

	public override void Act(Transform player, Transform npc)
	{
		// Go down
		if (!done) {
			RaycastHit hit;
			if (Physics.Raycast(npc.position, Vector3.down, out hit) && hit.distance > 0.0f) {
				npc.Translate((Vector3.down * Time.deltaTime * 0.1f), Space.World);
			} else {
				done = true;
			}
		}
	}
}
