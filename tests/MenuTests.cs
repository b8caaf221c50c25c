/*
 * Walks the splash screen and main menu with scripted clicks, typing, a slider and keys, checking
 * the returned screen text, the intro music source, the saved preferences and the engine's quit
 * flag. Each test begins from a fresh start or menu. The options tests check which settings last
 * through Back/Save, through a restart with the captured preferences, or through Escape.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SplashPlaysTheIntroMusicThenTheMenuShowsNameRecordsAndButtons() {
		string splash = Play.Start();
		Assert.Contains("Texture: disclaimer", splash);
		Assert.True(GameData.getInstance().introMusicAS.isPlaying);

		string menu = Play.Do("click Play");
		// Leaving the splash with Play stops the intro music.
		Assert.False(GameData.getInstance().introMusicAS.isPlaying);
		Assert.Contains("Label: Player : " + PlayerPrefs.GetString("PlayerName") + "\n", menu);
		Assert.Contains("Label: Normal : 0 (<none>)", menu);
		Assert.Contains("Label: Advanced : 0 (<none>)", menu);
		Assert.Contains("Label: Monster : 0 (<none>)", menu);
		foreach (string button in new[] { "New Game", "Online Arena", "Options", "Credits", "Quit" }) {
			Assert.Contains("Button: " + button + "\n", menu);
		}
		// Continue Game appears only once a saved level exists. Setting GamePlayLevel to 3 makes
		// it show on the next redraw.
		Assert.DoesNotContain("Continue Game", menu);

		PlayerPrefs.SetInt("GamePlayLevel", 3);
		Assert.Contains("Button: Continue Game", Play.Do("wait 0.1"));
	}

	[Fact]
	public void ACommandWithAValueMissingOrMistypedSaysWhatItExpectsAndTheRunGoesOn() {
		Play.Start();
		string[] typos = { "wait x", "key Foo", "slide", "axis Vertical", "touch 1 Began" };
		foreach (string typo in typos) {
			// Every malformed command answers with a usage line that starts with its own name, and
			// the menu is still reachable afterwards.
			Assert.StartsWith("usage: " + typo.Split(' ')[0] + " ", GameHost.Do(typo));
		}
		Assert.Contains("Button: New Game\n", Play.Do("click Play"));
	}

	[Theory]
	[InlineData("Al", "Alx")]
	[InlineData("", "xxx")]
	[InlineData("Abcdefghijklmnopqrst", "Abcdefghijklmn")]
	public void OptionsPadTheNameToThreeAndCutItToFourteen(string typed, string kept) {
		Play.Menu();
		Play.Do("click Options", "type " + typed, "click Back/Save");
		Assert.Equal(kept, PlayerPrefs.GetString("PlayerName"));
	}

	[Fact]
	public void BackSaveKeepsEveryOptionAcrossARestart() {
		Play.Menu();
		// Clicking Sound On and Music On switches both off, as the toggles show after the restart.
		Play.Do("click Options", "type Rosalind", "click Monster", "slide 0.9", "click Sound On", "click Music On", "click Back/Save");
		string prefs = Play.prefs;
		Play.Do("quit");

		string menu = Play.Menu(prefs);
		Assert.Contains("Label: Player : Rosalind", menu);
		string options = Play.Do("click Options");
		Assert.Contains("Toggle [x]: Monster", options);
		Assert.Contains("Toggle [ ]: Sound Off", options);
		Assert.Contains("Toggle [ ]: Music Off", options);
		Assert.Equal(0.9f, GameData.getInstance().touchSensitivity, 3);
	}

	[Fact]
	public void EscapeKeepsAllButTheTouchSensitivity() {
		Play.Menu();
		// Escape keeps the typed name, difficulty 2 and sound off, but it drops the slider's 0.2,
		// so the stored sensitivity stays 0.5.
		Play.Do("click Options", "type Bob", "click Advanced", "slide 0.2", "click Sound On", "key Escape");
		Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));
		Assert.Equal(2, PlayerPrefs.GetInt("GameDiffLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("enableSound"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("TouchSensitivity"));
		Assert.Contains("Button: New Game", GameHost.Screen());
	}

	[Fact]
	public void CreditsAndBack() {
		Play.Menu();
		string credits = Play.Do("click Credits");
		Assert.Contains("Label: Credits", credits);
		Assert.DoesNotContain("New Game", credits);
		Assert.Contains("Button: New Game", Play.Do("click Back"));
	}

	[Fact]
	public void QuitAsksNoReturnsYesEnds() {
		Play.Menu();
		Assert.Contains("Do yuo really want to quit?", Play.Do("click Quit"));
		Assert.Contains("Button: New Game", Play.Do("click No"));
		Play.Do("click Quit", "click Yes");
		// Yes on the quit prompt sets the engine's quit flag.
		Assert.True(Engine.quit);
	}
}
