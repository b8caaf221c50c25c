/*
 * Drives the single-player levels with scripted touch, axis, key and click commands, then checks
 * the returned screen text and the live player, camera, silo and saved-preference state. Count
 * tallies matching screen lines and Clones tallies spawned copies. Silo casts an entry of the
 * level's static targets table. Win sets every target's damage to 100 before letting a tenth of a
 * second pass. Several tests chain levels, menus and restarts, so each later step relies on
 * preference values written by the earlier ones.
 */
using System.Collections;
using System.Linq;
using RenmeNo.GameStateMachine;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Matches only lines that end with a colon, a space and the whole value, so "silosStatus5"
	/// does not match a line ending in "silosStatus50"; lines are split on '\n' alone.
	/// </summary>
	static int Count(string screen, string line) {
		return screen.Split('\n').Count(l => l.EndsWith(": " + line));
	}

	/// <summary>
	/// Silo ids are keys of the shared PlayStateScene.targets table, and the tests below reach
	/// level one's first silo with id 1.
	/// </summary>
	static Target Silo(int id) {
		return (Target)PlayStateScene.targets[id];
	}

	[Theory]
	[InlineData(1, "2:30")]
	[InlineData(3, "1:30")]
	public void NewGameLoadsLevelOneWithItsRuleAndAFullHud(int difficulty, string clock) {
		// Difficulty changes only the starting clock here: 1 gives 2:30 and 3 gives 1:30. Both
		// runs need the full health texture, a zero score label, four silo icons, six ammo icons
		// and the spawn point (0, 1, 0).
		string hud = Play.NewGame(difficulty);
		Assert.StartsWith("---- HHLevel1\n", hud);
		Assert.Contains("Texture: healthStatus9\n", hud);
		Assert.Contains("#4 Label: 0\n", hud);
		Assert.Contains("Label: " + clock + "\n", hud);
		Assert.Equal(4, Count(hud, "silosStatus5"));
		Assert.Equal(6, Count(hud, "ammoIcon"));
		Assert.Equal(new Vector3(0, 1, 0), Play.Player.transform.position);
	}

	[Fact]
	public void TouchMovesTurnsJumpsTwiceAndFiresOnceASecond() {
		Play.NewGame();
		Transform player = Play.Player.transform;
		// A touch at x 200 dragged 100 pixels up and held for half a second must carry the player
		// from z 0 past z 2.
		Play.Do("touch 1 Began 200 200", "touch 1 Moved 200 300 0 100", "wait 0.5", "touch 1 Ended 200 300");
		Assert.True(player.position.z > 2f);

		// A touch at x 900 dragged 50 pixels sideways turns him instead. eulerAngles reports the
		// yaw between 0 and 360, and it must land between 10 and 180 degrees.
		Play.Do("touch 2 Began 900 400", "touch 2 Moved 950 400 50 0", "touch 2 Stationary 950 400", "wait 0.2");
		float yaw = player.rotation.eulerAngles.y;
		Assert.InRange(yaw, 10f, 180f);
		// The finger held still turns him no further.
		Play.Do("touch 2 Stationary 950 400", "wait 0.5", "touch 2 Ended 950 400");
		Assert.Equal(yaw, player.rotation.eulerAngles.y, 1);

		// Two jumps 0.2 s apart stack: the first lifts him above y 2 and the second at least one
		// unit higher. Three seconds later he is back at the spawn height of 1, to one decimal.
		Play.Do(Touches.Jump, "wait 0.2");
		float first = player.position.y;
		Assert.True(first > 2f);
		Play.Do(Touches.Jump, "wait 0.2");
		Assert.True(player.position.y > first + 1f);
		Play.Do("wait 3");
		Assert.Equal(1f, player.position.y, 1);

		// Tilted down about 17 degrees, as at a near bot, the grenade flies on past the thrower's own body.
		Play.Do("touch 2 Began 900 400", "touch 2 Moved 900 400 0 -19", "touch 2 Ended 900 400");
		// Unity reports a downward pitch as a positive localEulerAngles.x, so a tilt near 17
		// degrees falls inside 10 to 30.
		Assert.InRange(GameObject.Find("Main Camera").transform.localEulerAngles.x, 10f, 30f);
		// The first fire uses one of six ammo icons and spawns one grenade. A second fire 0.06 s
		// later leaves five icons, and one a further second on leaves four, so shots are at least
		// a second apart.
		Assert.Equal(5, Count(Play.Do(Touches.Fire, "wait 0.06"), "ammoIcon"));
		Assert.Equal(1, Clones("Grenade"));
		Assert.Equal(5, Count(Play.Do(Touches.Fire), "ammoIcon"));
		Assert.Equal(4, Count(Play.Do("wait 1", Touches.Fire), "ammoIcon"));
		Play.Do("wait 1");
		// Once the grenades have landed, health must still be 100.
		Assert.Equal(100, Play.Player.health);
	}

	[Fact]
	public void KeyboardAndMouseDriveTheMotorWhenInputIFIsOne() {
		Play.NewGame(1, 1);
		Transform player = Play.Player.transform;
		Play.Do("axis Vertical 1", "wait 0.5", "axis Vertical 0");
		Assert.True(player.position.z > 1.5f);
		Play.Do("axis Mouse X 1", "axis Mouse X 0");
		Assert.InRange(player.rotation.eulerAngles.y, 10f, 40f);
		Play.Do("axis Mouse Y 1", "axis Mouse Y 0");
		// One step of Mouse Y tilts the camera up by 15 degrees, which localEulerAngles reads as
		// 345 rather than -15.
		Assert.Equal(345f, GameObject.Find("Main Camera").transform.localEulerAngles.x, 1);
		Play.Do("hold Jump", "wait 0.2", "release Jump");
		Assert.True(player.position.y > 1.5f);
		// Holding Fire1 for 1.5 s gets two shots, one at once and one a second later, taking ammo
		// from six to four.
		Play.Do("wait 2", "hold Fire1", "wait 1.5", "release Fire1", "wait 1");
		Assert.Equal(4, Play.Player.ammo);
		Assert.Equal(100, Play.Player.health);
	}

	static int Clones(string name) {
		// Instantiate adds "(Clone)" to a copy's name, so this counts active spawned copies and
		// skips a scene object with the bare name.
		return ((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).Count(g => g.name == name + "(Clone)");
	}

	[Fact]
	public void FiveHitsFellASiloAndLaterHitsChangeNothing() {
		Play.NewGame();
		string hud = string.Empty;
		for (int hit = 1; hit <= 5; hit++) {
			// Each fire followed by a second's wait adds 20 to silo 1's damage: 20, 40, 60, 80,
			// then 100 after the fifth hit.
			hud = Play.Do(Touches.Fire, "wait 1");
			Assert.Equal(hit * 20f, Silo(1).localDamage);
		}
		// At 100 damage the silo falls: the score reaches 100, its HUD icon turns to silosStatus0,
		// and one rubble copy and one smoke copy appear.
		Assert.True(Silo(1).destroyed);
		Assert.Equal(100, Play.Player.score);
		Assert.Contains("Texture: silosStatus0", hud);
		Assert.Equal(1, Clones("Rubble"));
		Assert.Equal(1, Clones("Smoke"));

		// A sixth hit on the fallen silo leaves its damage at 100 and the score unchanged.
		Play.Do(Touches.Fire, "wait 1");
		Assert.Equal(100f, Silo(1).localDamage);
		Assert.Equal(100, Play.Player.score);
	}

	[Fact]
	public void AGrenadeOnTheMapBorderBlastsNothing() {
		Play.NewGame();
		// Fired from z 46, the shot leaves neither a grenade nor an explosion a second later. The
		// same shot from the origin leaves one explosion.
		Play.Player.transform.position = new Vector3(0, 1, 46);
		Play.Do(Touches.Fire, "wait 1");
		Assert.Equal(0, Clones("Grenade"));
		Assert.Equal(0, Clones("Explosion"));
		Play.Player.transform.position = new Vector3(0, 1, 0);
		Play.Do(Touches.Fire, "wait 1");
		Assert.Equal(1, Clones("Explosion"));
	}

	[Fact]
	public void WithNoAmmoNothingFliesAndTheRechargerAndHealerRefill() {
		Play.NewGame();
		Play.Player.ammo = 0;
		Play.Player.health = 60;
		// With ammo at zero, a fire spawns no grenade.
		Play.Do(Touches.Fire, "wait 0.1");
		Assert.Equal(0, Clones("Grenade"));

		// Moving up and to the right (70, 70) for a second refills ammo to six and leaves health
		// at 60. The player is then put back at the origin, so the mirrored move (-70, 70) starts
		// from the same point and brings health to 100.
		Play.Do("touch 1 Began 200 200", "touch 1 Moved 270 270 70 70", "wait 1", "touch 1 Ended 270 270");
		Assert.Equal(6, Play.Player.ammo);
		Assert.Equal(60, Play.Player.health);

		Play.Player.transform.position = new Vector3(0, 1, 0);
		Play.Do("touch 1 Began 200 200", "touch 1 Moved 130 270 -70 70", "wait 1", "touch 1 Ended 130 270");
		Assert.Equal(100, Play.Player.health);
	}

	static string Win() {
		foreach (Target target in PlayStateScene.targets.Values) {
			// Setting localDamage directly skips the grenades. The 0.1 s wait comes before the
			// screen text is returned, and the callers expect the won screen in it.
			target.localDamage = 100f;
		}
		return Play.Do("wait 0.1");
	}

	[Fact]
	public void AllSilosDownAddsTheTimeBonusKeepsABeatenRecordAndOffersTheNextLevel() {
		Play.NewGame(2);
		PlayerPrefs.SetInt("PlayerScoreRecordLevel2", 1000);
		Play.Player.score = 40;
		// Reads the HUD line numbered #6 after half a second. Substring(10) skips the ten
		// characters of "#6 Label: ", and the rest splits into minutes and seconds, so "1:59"
		// gives 119.
		string[] clock = Play.Do("wait 0.5").Split('\n').First(l => l.StartsWith("#6")).Substring(10).Split(':');
		int secondsLeft = int.Parse(clock[0]) * 60 + int.Parse(clock[1]);

		string won = Win();
		Assert.Contains("You WON the First level!! | Total Score : " + Play.Player.score, won);
		// The bonus is two points per second left, with one second of slack for the tick between
		// reading the clock and winning. For example, 119 seconds and a starting score of 40 give
		// a total between 276 and 278.
		Assert.InRange(Play.Player.score, 40 + (secondsLeft - 1) * 2, 40 + secondsLeft * 2);
		// The stored record of 1000 beats the new score, so it stays. Winning saves the next
		// level, 2, and the total score for Continue Game.
		Assert.Equal(1000, PlayerPrefs.GetInt("PlayerScoreRecordLevel2"));
		Assert.Equal(2, PlayerPrefs.GetInt("GamePlayLevel"));
		Assert.Equal(Play.Player.score, PlayerPrefs.GetInt("GamePlayScore"));

		string level2 = Play.Do("click Next Level", "wait 1");
		Assert.StartsWith("---- HHLevel2\n", level2);
		Assert.Contains("Label: 2:00\n", level2);
		// A record of 10 is beaten, so the score and the player's name replace it.
		PlayerPrefs.SetInt("PlayerScoreRecordLevel2", 10);
		Win();
		Assert.Equal(Play.Player.score, PlayerPrefs.GetInt("PlayerScoreRecordLevel2"));
		Assert.Equal(PlayerPrefs.GetString("PlayerName"), PlayerPrefs.GetString("PlayerScoreRecordLevel2Name"));

		Play.Do("click Go to Menu");
		Play.Player.score = 7;
		// Continue Game loads the saved level 3 and replaces the score of 7 with the saved one.
		string level3 = Play.Do("click Continue Game", "wait 1");
		Assert.StartsWith("---- HHLevel3\n", level3);
		Assert.Equal(PlayerPrefs.GetInt("GamePlayScore"), Play.Player.score);

		// Escape and Yes lead back to the menu, and New Game starts again at level one with a
		// score of zero.
		Play.Do("key Escape", "click Yes");
		Assert.StartsWith("---- HHLevel1\n", Play.Do("click New Game", "wait 1"));
		Assert.Equal(0, Play.Player.score);
	}

	[Fact]
	public void ContinueGameAfterARestartResumesTheSavedLevelWithTheSavedScore() {
		Play.NewGame();
		Win();
		int saved = PlayerPrefs.GetInt("GamePlayScore");
		// The preferences are captured before quitting and handed to the new menu, so Continue
		// Game still reaches level 2 after a restart.
		string prefs = Play.prefs;
		Play.Do("quit");
		Play.Menu(prefs);
		Assert.StartsWith("---- HHLevel2\n", Play.Do("click Continue Game", "wait 1"));
		Assert.Equal(saved, Play.Player.score);
	}

	[Theory]
	[InlineData(1, "First")]
	[InlineData(2, "Second")]
	[InlineData(3, "Third")]
	[InlineData(4, "Fourth")]
	public void EachWonScreenNamesItsLevelAndLeadsToTheNext(int level, string name) {
		Play.Menu();
		Play.Continue(level);
		// Levels 1 to 4 each name their ordinal on the won screen and save level + 1, which Next
		// Level then loads.
		Assert.Contains("You WON the " + name + " level!!", Win());
		Assert.Equal(level + 1, PlayerPrefs.GetInt("GamePlayLevel"));
		Assert.StartsWith("---- HHLevel" + (level + 1) + "\n", Play.Do("click Next Level", "wait 1"));
	}

	[Fact]
	public void TheLastLevelOffersMoreDifficultyThenTheMainMenu() {
		Play.Menu();
		Play.Continue(5);
		string won = Win();
		Assert.Contains("You WON the LAST level!!", won);
		// After level 5, More Difficult! raises GameDiffLevel to 2 and restarts at level one with
		// a 2:00 clock.
		Assert.Contains("Label: 2:00\n", Play.Do("click More Difficult!", "wait 1"));
		Assert.Equal(2, PlayerPrefs.GetInt("GameDiffLevel"));
		Assert.StartsWith("---- HHLevel1\n", GameHost.Screen());

		Play.Do("key Escape", "click Yes");
		Play.Continue(5);
		Win();
		// The same won screen also leads to the main menu.
		Assert.Contains("Button: New Game", Play.Do("click Main Menu"));
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	public void TimeOutLosesAndRestartReloadsTheSameLevelWithAFullClock(int level) {
		Play.Menu();
		Play.Continue(level);
		// Raised health keeps the player alive, so only the clock ends the level during the 150 s
		// wait.
		Play.Player.health = 1000;
		string lost = Play.Do("wait 150");
		Assert.Contains("Texture: lostStateSplash", lost);
		string again = Play.Do("click Restart Level", "wait 1");
		Assert.StartsWith("---- HHLevel" + level + "\n", again);
		// Level 5 restarts at 2:00 and the other levels at 2:30.
		Assert.Contains("Label: " + (level == 5 ? "2:00" : "2:30") + "\n", again);
		// Zero health ends the restarted level, and its screen offers Go to Menu.
		Play.Player.health = 0;
		Assert.Contains("Button: New Game", Play.Do("wait 0.1", "click Go to Menu"));
	}

	[Fact]
	public void EscapeAsksAndNoResumesWithTheCursorHiddenInPlayAndShownOnTheWonScreen() {
		Play.NewGame();
		// Escape asks the back-to-menu question. No hides the cursor again during play but leaves
		// it shown on the won screen, and Yes goes to the main menu.
		string asked = Play.Do("key Escape");
		Assert.Contains("Label: Go Back to Main Menu? : ", asked);
		Play.Do("click No");
		Assert.False(Screen.showCursor);
		Assert.DoesNotContain("Go Back", Play.Do("wait 0.1"));
		Win();
		Play.Do("key Escape", "click No");
		Assert.True(Screen.showCursor);
		Play.Do("key Escape");
		Assert.Contains("Button: New Game", Play.Do("click Yes"));
	}
}
