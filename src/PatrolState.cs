/*
 * Moves the bot along A* paths from one waypoint to the next while it patrols, and signals
 * SawPlayer when the player is close and a ray toward the player hits the player layer. Reason
 * asks the Seeker for a path and, in some cases, drops the current one. OnPathComplete accepts the
 * path and resets the index. Act feeds the animator the direction of motion and steps along the
 * path's corners. While a path is being computed, path is null and Act does not move the bot.
 */
using UnityEngine;

using Pathfinding;

using System;

// 
// Patrol class is the class handling all the events that occure to the NPC in 
// Patrol state
//
public class PatrolState : FSMState
{
	private int
		curPathIndex;
	public Vector3 targetPosition;

	bool
		initialPathCalculationLaunched = false;
	bool
		followingWayPointsCalculationLaunched = false;

	private Seeker
		seeker;
	private CharacterController
		controller;
	public Path
		path;

	public float
		nextWaypointDistance = 3.0f;
	
	public AudioSource
		patrolVoiceAS;
	public AudioClip
		patrolVoice;

	public PatrolState(Transform[] wp, Transform pNPCTransform)
	{
		waypoints = wp;
		stateID = FSMStateID.Patrolling;
		
		curRotSpeed = 2.0f;
		curSpeed = 1.5f;
		elapsedTime = 0.0f;
		// pathElapsedTime is set here but is not read in this class.
		pathElapsedTime = 30f;
		npcTransform = pNPCTransform;
		
		seeker = npcTransform.GetComponent<Seeker>();
		controller = npcTransform.GetComponent<CharacterController>();

		fPGallina = getChildGameObject(npcTransform.gameObject, "GallinaBot");

		gameDataRef = GameData.getInstance(); 

		animator = fPGallina.GetComponent<Animator> ();
	}

	public void Start()
	{

	}

	public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
	{
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts) 
		{
			if(t.gameObject.name == withName)
				return t.gameObject;
		}
		return null;
	}

	/// <summary>
	/// A path that comes back with an error is dropped and a path to a newly drawn waypoint is
	/// asked for; the index resets only when a new path is accepted.
	/// </summary>
	public void OnPathComplete(Path p)
	{
		if(!p.error)
		{
			curPathIndex = 0;
			path = p;
		}
		else
		{
			FindNextPoint();
			seeker.StartPath(npcTransform.position, destPos, OnPathComplete);
		}
	}

	//Check the collision with the enemy and other STUFFS
	public override void Reason(Transform player, Transform npc)
	{
		RaycastHit hit;
		Vector3 direction = player.position - npc.position;
		Debug.DrawLine(npc.position, player.position, Color.magenta);
		
		// The ray reaches 5 past RadiusBot so that it can still hit the player's collider when the
		// player is right at the edge of the radius.
		if(Vector3.Distance(npc.position, player.position) <= gameDataRef.gameRule.RadiusBot)
		{
			if (Physics.Raycast(npc.position, direction, out hit, gameDataRef.gameRule.RadiusBot + 5f, playerLayer))
			{
				Debug.DrawLine(npc.position, player.position, Color.blue);
				npc.GetComponent<NPCChickenController>().SetTransition(Transition.SawPlayer);
			}
		}
		
		

		
		// destPos stays at zero until the first FindNextPoint, which makes this the one-time
		// request for the first path.
		if(destPos == Vector3.zero && !initialPathCalculationLaunched)
		{
			FindNextPoint();
			initialPathCalculationLaunched = true;
			
			seeker.StartPath(npc.position, destPos, OnPathComplete);
		}

		if(path == null)
		{
			//We have no path to move after yet
			return;
		}
		
		// Reason runs before Act, so when the index has moved past the last corner the path is
		// dropped here and Act never reads outside vectorPath.
		if(curPathIndex >= path.vectorPath.Count)
		{
			FindNextPoint();
			path = null;
			seeker.StartPath(npc.position, destPos, OnPathComplete);
			return;
		}
		
		if(Vector3.Distance (npc.position, destPos) <= 3.0f)
		{
			FindNextPoint();
			path = null;
			seeker.StartPath(npc.position, destPos, OnPathComplete);
			return;
		}
	}

	public void OnDisable()
	{
		seeker.pathCallback -= OnPathComplete;
	}
	
	
	//Update each frame
	public override void Act(Transform player, Transform npc)
	{
		if(npc.position != previous) {
			// The difference is divided by its length and then by deltaTime, so the value depends
			// only on direction and frame time. For example, moving purely along x with a
			// deltaTime of 0.02 gives speedX = 1 / 0.02 = 50.
			speedX = (npc.position.x - previous.x)/(npc.position - previous).magnitude / Time.deltaTime;
			speedY = (npc.position.y - previous.y)/(npc.position - previous).magnitude / Time.deltaTime;
			if(float.IsNaN(speedX))
			{
				speedX = 0;
			}
			if(float.IsNaN(speedY))
			{
				speedY = 0;
			}
		}
		else
		{
			speedX = 0;
			speedY = 0;
		}
		previous = npc.position;
		if(animator != null)
		{
			animator.SetFloat("speed x", speedX);
			animator.SetFloat("speed y", speedY);
			animator.SetBool("move", true);
		}
		
		if(path == null)
		{
			//We have no path to move after yet
			return;
		}
		
		// MoveToTarget scales the whole remaining offset, so the bot slows as it nears a corner.
		// For example, 6 away at curSpeed 1.5 it moves at 9 units per second.
		MoveToTarget(npc, path.vectorPath[curPathIndex]);
		
		// A corner counts as reached within nextWaypointDistance, 3 by default, and the next
		// corner is used from the next step on.
		if (Vector3.Distance (npc.position, path.vectorPath[curPathIndex])<nextWaypointDistance)
		{
			curPathIndex++;
			return;
		}
	}
	
	private void MoveToTarget (Transform npc, Vector3 targetPos)
	{
		Vector3 intentDesti = targetPos - npc.position;
		Quaternion rot = Quaternion.LookRotation (intentDesti);
		npc.rotation = Quaternion.Slerp (npc.rotation, rot, Time.deltaTime * curRotSpeed);
		npc.Translate (intentDesti * Time.deltaTime * curSpeed, Space.World);
	}

	private void GoStraightToDest(Transform npc)
	{
		Vector3 intentDesti = destPos - npc.position;
		Quaternion rot = Quaternion.LookRotation (intentDesti);
		npc.rotation = Quaternion.Slerp (npc.rotation, rot, Time.deltaTime * curRotSpeed);
		// Unlike MoveToTarget, this moves along the bot's current forward at a constant curSpeed,
		// whatever the distance.
		npc.Translate (npc.forward * Time.deltaTime * curSpeed, Space.World);
	}
}
