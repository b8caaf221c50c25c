using System.Collections.Generic;
using UnityEngine;

public enum Transition {
	None,
	SawPlayer,
	ReachPlayer,
	LostPlayer,
	NoHealth
}

public enum FSMStateID {
	None,
	Patrolling,
	Chasing,
	Attacking,
	Dead
}

/// <summary>
/// A state of the bot's machine: its own map from transitions to the states they lead to, and the
/// fields its subclasses move the bot with.
/// </summary>
public abstract class FSMState {
	private Dictionary<Transition, FSMStateID> map = new Dictionary<Transition, FSMStateID>();
	protected FSMStateID stateID;
	public FSMStateID ID { get { return stateID; } }

	protected Transform[] waypoints;
	protected Vector3 destPos;
	protected float curRotSpeed;
	protected float curSpeed;
	protected float elapsedTime;
	protected float pathElapsedTime;
	protected GameData gameDataRef;
	protected Transform npcTransform;
	protected GameObject fPGallina;
	protected Animator animator;
	protected Vector3 previous;
	protected float speedX;
	protected float speedY;
	protected bool bShouldAvoid;

	// The player object is on layer 8, so a sight ray with this mask reaches only his collider.
	protected int playerLayer = 1 << 8;

	public void AddTransition(Transition transition, FSMStateID id) {
		map[transition] = id;
	}

	/// <summary>
	/// None when the transition is not mapped from this state.
	/// </summary>
	public FSMStateID GetOutputState(Transition transition) {
		FSMStateID id;
		return map.TryGetValue(transition, out id) ? id : FSMStateID.None;
	}

	public abstract void Reason(Transform player, Transform npc);

	public abstract void Act(Transform player, Transform npc);

	protected void FindNextPoint() {
		destPos = waypoints[Random.Range(0, waypoints.Length)].position;
	}

	public static GameObject getChildGameObject(GameObject fromGameObject, string withName) {
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts) {
			if (t.gameObject.name == withName)
				return t.gameObject;
		}
		return null;
	}

	/// <summary>
	/// A ray of 3 units ahead of the npc that meets something other than the player starts a
	/// dodge, and turns the direction away along the hit's normal.
	/// </summary>
	protected void AvoidObstacles(ref Vector3 direction, ref bool shouldAvoid) {
		RaycastHit hit;
		if (Physics.Raycast(npcTransform.position, npcTransform.forward, out hit, 3f, ~playerLayer)) {
			shouldAvoid = true;
			direction += hit.normal * 2f;
		}
	}
}
