/*
 * Plays seeded games through Play (a new game or the menu, then "wait" and "click" commands, whose
 * HUD text some tests read) and checks the chicken bots' behaviour: where they spawn and respawn,
 * how they patrol, chase and throw, the damage and score of grenades, their state table and their
 * grenade arc. Random.InitState comes before each game so that the picks it makes repeat. Tests
 * move bots, waypoints and the player by hand, then step time in small waits and read positions,
 * FSM states, animator flags and GameData's table of active bots.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

public class BotTests
{
	/// <summary>
	/// Dead bots stay in the scene while they sink, so they are filtered out here; the array keeps
	/// the order in which the objects were made, which is what bots[0] and bots[1] rely on.
	/// </summary>
	static NPCChickenController[] Bots() {
		return ((NPCChickenController[])Object.FindObjectsOfType(typeof(NPCChickenController))).Where(b => b.CurrentStateID != FSMStateID.Dead).ToArray();
	}

	// A seeded new game with the first bot put at a place and heading (its pitch as its patrol leaves it), the other far off.
	static NPCChickenController Bot(Vector3 at, float heading) {
		Random.InitState(1);
		Play.NewGame();
		NPCChickenController[] bots = Bots();
		// The second bot goes to a far corner so that only the first one deals with the player.
		bots[1].transform.position = new Vector3(-45, 0.2f, 45);
		bots[0].transform.position = at;
		// Only the yaw is set: the pitch already on the bot is kept and the roll is zeroed.
		bots[0].transform.rotation = Quaternion.Euler(bots[0].transform.rotation.eulerAngles.x, heading, 0);
		return bots[0];
	}

	// The player's grenade, thrown at a bot put 4 units ahead of him.
	static void Hit(NPCChickenController bot) {
		bot.transform.position = new Vector3(0, 0.2f, 4);
		// Fires once and lets a second pass so that the grenade lands.
		Play.Do(Touches.Fire, "wait 1");
	}

	// Whether a bot's body (1 wide) at p overlaps a silo (3 wide).
	static bool InSilo(Vector3 p) {
		// A silo is 3 wide and a body 1 wide, so they overlap when their centres are closer than
		// 1.5 + 0.5 = 2 on both x and z; a bot at x = 1.9 beside a silo at x = 0 counts, and one
		// at x = 2 does not.
		return GameObject.FindGameObjectsWithTag("Target").Any(s => Mathf.Abs(s.transform.position.x - p.x) < 2 && Mathf.Abs(s.transform.position.z - p.z) < 2);
	}

	static string Guid(NPCChickenController bot) {
		return bot.GetComponent<UnityReferenceHelper>().GetGUID();
	}

	[Fact]
	public void ALevelStartsWithTheRulesBotsAtTheSpawnPointsEachWithItsOwnGuidAndReplacesADeadOne() {
		Random.InitState(1);
		Play.Menu();
		Play.Do("click New Game");
		NPCChickenController[] bots = Bots();
		// Rounding takes out small offsets, so the two bots must stand near z = -40 and z = 40.
		Assert.Equal(new[] { -40f, 40f }, bots.Select(b => (float)System.Math.Round(b.transform.position.z)).OrderBy(z => z));
		Assert.NotEqual(Guid(bots[0]), Guid(bots[1]));

		// With health 1, a single grenade kills.
		bots[0].health = 1;
		Play.Do("wait 1");
		Hit(bots[0]);
		Assert.Equal(FSMStateID.Dead, bots[0].CurrentStateID);
		Play.Do("wait 1.5");
		// Within 1.5 s exactly one living bot other than bots[1] must exist, the replacement, and
		// its GUID must differ from both earlier ones.
		NPCChickenController fresh = Bots().Single(b => b != bots[1]);
		Assert.DoesNotContain(Guid(fresh), new[] { Guid(bots[0]), Guid(bots[1]) });
		Play.Do("wait 5");
		// Five seconds later there are still only two, so a replacement does not raise the count.
		Assert.Equal(2, Bots().Length);
	}

	[Fact]
	public void AtMonsterEveryBotLeavesTheSpawnPointItSharesWithOthers() {
		Random.InitState(1);
		Play.NewGame(3);
		// High health keeps the player alive through the 9 s wait.
		Play.Player.health = 1000;
		Play.Do("wait 9");
		Vector3[] spawns = GameObject.FindGameObjectsWithTag("BotSpawnPoint").Select(s => s.transform.position).ToArray();
		Assert.Equal(7, Bots().Length);
		Assert.All(Bots(), b => Assert.All(spawns, s => Assert.True(new Vector2(b.transform.position.x - s.x, b.transform.position.z - s.z).magnitude > 1)));
	}

	[Fact]
	public void ABotPatrolsAlongFoundPathsRoundTheSilosFromWaypointToWaypoint() {
		Random.InitState(1);
		Play.NewGame();
		Play.Player.transform.position = new Vector3(45, 1, -45);
		GameObject[] points = GameObject.FindGameObjectsWithTag("WandarPoint");
		for (int i = 0; i < points.Length; i++) {
			// Waypoints alternate between z = 25 and z = -25 on x = 0, so every patrol crosses the
			// middle, where InSilo is checked on each step.
			points[i].transform.position = new Vector3(0, 1, i % 2 == 0 ? 25 : -25);
		}
		NPCChickenController bot = Bots()[0];
		PatrolState patrol = (PatrolState)bot.CurrentState;
		// At the end of its first path it takes a waypoint from the moved ones.
		bot.transform.position = patrol.path.vectorPath.Last();
		List<float> ends = new List<float>();
		float north = 0, south = 0;
		// 2000 steps of 0.02 s give 40 s of patrol.
		for (int step = 0; step < 2000; step++) {
			Play.Do("wait 0.02");
			Vector3 p = bot.transform.position;
			Assert.False(InSilo(p), "in a silo at " + p);
			north = Mathf.Max(north, p.z);
			south = Mathf.Min(south, p.z);
			// A path end is recorded only when it differs from the last recorded one, so the list
			// shows each change of destination once.
			if (patrol.path != null && (ends.Count == 0 || ends.Last() != patrol.path.vectorPath.Last().z)) {
				ends.Add(patrol.path.vectorPath.Last().z);
			}
		}
		Assert.Equal(FSMStateID.Patrolling, bot.CurrentStateID);
		// Every destination must be one of the moved waypoints, and there must be more than three
		// of them.
		Assert.True(ends.Count > 3 && ends.All(z => Mathf.Abs(z) == 25));
		Assert.True(north > 21 && south < -21);
	}

	[Fact]
	public void APatrolWhosePathFailsAsksForAnother() {
		Random.InitState(1);
		Play.NewGame();
		Play.Player.transform.position = new Vector3(45, 1, -45);
		GameObject[] points = GameObject.FindGameObjectsWithTag("WandarPoint");
		NPCChickenController bot = Bots()[0];
		PatrolState patrol = (PatrolState)bot.CurrentState;
		// Inside a silo, where no path leads.
		foreach (GameObject point in points) {
			point.transform.position = new Vector3(0, 1, 10);
		}
		bot.transform.position = patrol.path.vectorPath.Last();
		Play.Do("wait 0.5");
		// Half a second later no path is held, since the path to a waypoint inside a silo fails.
		Assert.Null(patrol.path);
		foreach (GameObject point in points) {
			point.transform.position = new Vector3(0, 1, 25);
		}
		Play.Do("wait 0.5");
		// Moving the waypoints out again must be enough for a new path to be held, without any
		// other prompt.
		Assert.NotNull(patrol.path);
	}

	[Fact]
	public void ABotChasesAtTheRulesSpeedDodgingASiloThenAttacksEveryTwoSecondsAndLosesHim() {
		// The bot starts 13 units along z, 0.3 off the centre line and turned by 180 degrees.
		NPCChickenController bot = Bot(new Vector3(0.3f, 0.2f, 13), 180);
		Play.Player.health = 1000;
		Animator animator = bot.gameObject.GetComponentInChildren<Animator>();
		Vector3 last = bot.transform.position;
		float speed = 0, backed = 0;
		List<int> throws = new List<int>();
		for (int step = 0; throws.Count < 7; step++) {
			Play.Do("wait 0.02");
			Vector3 p = bot.transform.position, d = p - last, toPlayer = Play.Player.transform.position - p;
			Assert.False(InSilo(p), "in a silo at " + p);
			if (bot.CurrentStateID == FSMStateID.Chasing) {
				// Ground speed for one step is the x,z distance over deltaTime; the highest value
				// seen while chasing must round to 2 at two decimals.
				speed = Mathf.Max(speed, new Vector2(d.x, d.z).magnitude / Time.deltaTime);
				// How far the bot moves past its starting z while chasing; more than 1 shows that
				// it went round rather than straight on.
				backed = Mathf.Max(backed, p.z - 13);
			}
			last = p;
			if (animator.GetBool("fire")) {
				throws.Add(step);
				// At each throw the player is within 5 units on the ground and within 5 degrees of
				// the bot's facing.
				Assert.InRange(new Vector2(toPlayer.x, toPlayer.z).magnitude, 0, 5);
				Assert.InRange(Vector3.Angle(bot.transform.forward, new Vector3(toPlayer.x, 0, toPlayer.z)), 0, 5);
				// lobbed at the arc's speed of 20
				Assert.InRange(((Grenade[])Object.FindObjectsOfType(typeof(Grenade))).Max(g => g.rigidbody.velocity.magnitude), 19, 21);
			}
			// The reload comes with the sixth throw, not before.
			Assert.Equal(throws.Count == 6 && throws.Last() == step, animator.GetBool("grenadereload"));
		}
		Assert.Equal(2, speed, 2);
		Assert.True(backed > 1, "no dodge");
		for (int i = 1; i < throws.Count; i++) {
			// 100 to 102 steps of 0.02 s put the throws 2.00 to 2.04 s apart.
			Assert.InRange(throws[i] - throws[i - 1], 100, 102);
		}

		// With the player 30 units back, the bot is patrolling again within 0.1 s.
		Play.Player.transform.position = new Vector3(0, 1, -30);
		Play.Do("wait 0.1");
		Assert.Equal(FSMStateID.Patrolling, bot.CurrentStateID);
	}

	[Fact]
	public void ABotsGrenadeHurtsThePlayerStepsTheHudDownAndAtZeroTheLevelIsLost() {
		// Puts the bot 3.5 units along z, facing along +z.
		Bot(new Vector3(0, 0.2f, 3.5f), 0);
		string hud = Play.Do("wait 1.5");
		// 5 for the hit and the full 20 of a blast at his side, once for each of his two colliders
		Assert.Equal(55, Play.Player.health);
		Assert.Contains("Texture: healthStatus5\n", hud);
		// The hit that takes the last 5 is the one that kills.
		Play.Player.health = 5;
		string lost = Play.Do("wait 6");
		// The die voice is still playing and the lost screen offers both buttons.
		Assert.True(Play.Player.dieVoiceAS.isPlaying);
		Assert.Contains("Texture: lostStateSplash", lost);
		Assert.Contains("Button: Restart Level", lost);
		Assert.Contains("Button: Go to Menu", lost);
	}

	[Fact]
	public void ThreePlayerGrenadesKillABotThatSinksStopsAndLeavesTheCountForANewOne() {
		NPCChickenController bot = Bot(new Vector3(0, 0.2f, 4), 180);
		for (int hit = 1; hit <= 3; hit++) {
			Hit(bot);
			// Each hit takes 34: health goes 66, 32, then -2, and the score rises by 10 each time.
			Assert.Equal(100 - 34 * hit, bot.health);
			Assert.Equal(10 * hit, Play.Player.score);
		}
		Assert.Equal(FSMStateID.Dead, bot.CurrentStateID);
		// A dead bot is removed from GameData's table of active bots at once.
		Assert.False(GameData.getInstance().activeBotsHT.ContainsValue(bot.gameObject));
		Vector3 dead = bot.transform.position;
		Play.Do("wait 3");
		// After 3 s the body has sunk at least 0.1 without going below -0.01, and x and z have not
		// moved.
		Assert.InRange(bot.transform.position.y, -0.01f, dead.y - 0.1f);
		Assert.Equal(new Vector2(dead.x, dead.z), new Vector2(bot.transform.position.x, bot.transform.position.z));
		Assert.Equal(2, Bots().Length);
	}

	[Fact]
	public void TheControllersTableLeadsEachTransitionOnlyWhereItIsMapped() {
		Play.NewGame();
		NPCChickenController bot = Bots()[0];
		// A transition that is not mapped leaves the state as it is: LostPlayer while patrolling,
		// SawPlayer while chasing, and SawPlayer once dead.
		Transition[] steps = { Transition.LostPlayer, Transition.SawPlayer, Transition.SawPlayer, Transition.ReachPlayer, Transition.SawPlayer,
			Transition.ReachPlayer, Transition.LostPlayer, Transition.NoHealth, Transition.SawPlayer };
		FSMStateID[] states = { FSMStateID.Patrolling, FSMStateID.Chasing, FSMStateID.Chasing, FSMStateID.Attacking, FSMStateID.Chasing,
			FSMStateID.Attacking, FSMStateID.Patrolling, FSMStateID.Dead, FSMStateID.Dead };
		for (int i = 0; i < steps.Length; i++) {
			bot.SetTransition(steps[i]);
			Assert.Equal(states[i], bot.CurrentStateID);
		}
	}

	[Fact]
	public void TheArcsRiserLandsAGrenadeOfThatSpeedOnItsTarget() {
		Play.NewGame();
		NPCChickenController bot = Bots()[0];
		Assert.Equal(1.245f, bot.calculateBallsiticArcNormalizedRiser(Vector3.zero, new Vector3(6, 0, 8), 20), 3);
		Vector3 target = new Vector3(12, 2, 0);
		// Builds a velocity of length 20 from a horizontal part of 12 and the riser as its y part;
		// t is the time taken to cover x = 12.
		Vector3 v = new Vector3(12, bot.calculateBallsiticArcNormalizedRiser(Vector3.zero, target, 20), 0).normalized * 20;
		float t = target.x / v.x;
		// The height at time t under gravity must equal the target's 2, so the grenade lands on
		// the target.
		Assert.Equal(target.y, v.y * t + Physics.gravity.y * t * t / 2, 3);
	}

	[Fact]
	public void DeadBotsComeBackOneEveryThreeSecondsUpToTheRulesNumber() {
		Play.NewGame(3);
		Play.Player.health = 1000;
		GameData.getInstance().activeBotsHT.Clear();
		// With the table cleared, none comes back within 1.9 s, one by 2.1 s, still one at 4.9 s
		// and a second by 5.2 s, so the first returns after about 2 s and then one every 3 s.
		Play.Do("wait 1.9");
		Assert.Empty(GameData.getInstance().activeBotsHT);
		Play.Do("wait 0.2");
		Assert.Single(GameData.getInstance().activeBotsHT);
		Play.Do("wait 2.8");
		Assert.Single(GameData.getInstance().activeBotsHT);
		Play.Do("wait 0.3");
		Assert.Equal(2, GameData.getInstance().activeBotsHT.Count);
		Play.Do("wait 20");
		// Twenty seconds later the table holds 7, the number for level 3, and no more.
		Assert.Equal(7, GameData.getInstance().activeBotsHT.Count);
	}
}
