/*
 * Drives the whole game the way a person would: each test builds a command string for Game.run and
 * Game.more, then checks the text that comes back. That text holds the sound lines ("play",
 * "stop", "oneshot"), level loads ("scene N Name"), the style names of the buttons drawn
 * ("buttons: …"), the textures on screen, and the digits that Game.glyphs reads from the last
 * frame. Most tests begin with Game.toMainMenu or Game.fresh, so each starts from empty saved
 * data, and they read the XML files through Game.saved. Tests run one at a time and share the
 * static engine and save folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PlayerPrefs2;

// one test a job of the game, run from the player as a person would
public class JobTests {
	/// <summary>
	/// The buttons hold the style names in the order drawn; EndsWith checks that this menu is the
	/// last thing the run printed.
	/// </summary>
	const string mainMenu = "buttons: play option score_UI moregame help";
	const string pauseMenu = "buttons: sound_on home replay play";

	[Fact]
	public void splashFadesTheLogoThenLoadsTheMainMenu () {
		// At 5.5 seconds only the white background and the logo are on screen and no level has
		// loaded; 1.5 seconds more brings in scene 1.
		string splash = Game.run("wait 5.5; screen");
		Assert.Contains("screen: Textures/white, Textures/HOTPOT-GAMES", splash);
		Assert.DoesNotContain("scene 1", splash);
		Assert.Contains("scene 1 MainMenu", Game.more("wait 1.5"));
	}

	[Fact]
	public void firstStartAsksTheLanguageThenLaterStartsPassItOver () {
		Game.fresh();
		// On a first start the language screen appears; choosing Korean stores key 6. Game.restart
		// then drops the cached file and language, so the second run must read Korean back from
		// disk and skips the language screen.
		string first = Game.run("wait 1; tap language_ko; wait 4; screen; tap; wait 3", "MainMenu");
		Assert.Contains("language_ko", first);
		Assert.Contains("screen: Textures/Text/ko/logo_part1", first);
		Assert.EndsWith(mainMenu + "\n", first);
		Assert.Contains("<language_key>6</language_key>", Game.saved());

		Game.restart();
		Assert.Contains("screen: Textures/Text/ko/logo_part1", Game.run("wait 4; screen", "MainMenu"));
	}

	[Fact]
	public void mainMenuShapesDriftInExplodeAndGo () {
		Assert.Contains("play Sounds/BGM/Technology Jam 2", Game.toMainMenu());
		// A menu shape with a disabled collider is one that is exploding; a Unity object tests
		// false once destroyed, so the check after 2.5 seconds shows it has gone.
		GameObject exploding = Engine.all().Find(o => o.name.StartsWith("coner") && !o.collider.enabled);
		Assert.True(exploding);
		Game.more("wait 2.5");
		Assert.False(exploding);
		Vector2 field = Tools.monitorSize();
		// Surviving shapes stay within the field plus 45 on every side: with a field 100 wide, x
		// must lie in −95…95.
		foreach (GameObject shape in Engine.all().FindAll(o => o.name.StartsWith("coner") && o.collider.enabled)) {
			Assert.InRange(shape.transform.position.x, -field.x / 2 - 45, field.x / 2 + 45);
			Assert.InRange(shape.transform.position.z, -field.y / 2 - 45, field.y / 2 + 45);
		}
	}

	[Fact]
	public void optionsSwitchSoundAndLanguage () {
		Game.toMainMenu();
		// Each button is named after the current state: tapping sound_on turns sound off, which
		// stops the music and saves 0, and sound_off restores both.
		Assert.Contains("stop", Game.more("tap option; wait 3; tap sound_on; wait 1"));
		Assert.Contains("<sound>0</sound>", Game.saved());
		Assert.Contains("play Sounds/BGM/Technology Jam 2", Game.more("tap sound_off; wait 1"));
		Assert.Contains("<sound>1</sound>", Game.saved());
		string language = Game.more("tap language; wait 3; tap language_fr; wait 3");
		Assert.EndsWith("buttons: home sound_on language\n", language);
		Assert.Equal(Language.LANG_FR, Language.currentLanguage());
		Assert.EndsWith(mainMenu + "\n", Game.more("tap home; wait 3"));
	}

	[Fact]
	public void recordsShowTheBestFiveTheStatisticsAndTurnOnTheNativeBoards () {
		Game.toMainMenu();
		new Records { score = 300000 }.save();
		Game.more("tap score_UI; wait 3; tap local; wait 3");
		// Glyphs are listed in the order drawn, which runs from the last character back, so
		// 300,000 shows as "000,003".
		Assert.Contains("000,003", Game.glyphs());
		// 25 × 3600 = 90000 seconds is 25:00:00, which read in drawing order contains ":00:52".
		PlayerPrefs.SetFloat(Records.TotalTimeInGame, 25 * 3600);
		Assert.Contains("buttons: score_UI right", Game.more("tap score_UI; wait 3; tap record; wait 3"));
		Assert.Contains(":00:52", Game.glyphs());
		// Two taps on right reach the last statistics page, where only left remains.
		Assert.EndsWith("buttons: score_UI left\n", Game.more("tap right; wait 3; tap right; wait 3"));
		// The global and achievement buttons switch the native boards on, which is written to the
		// file for the native side.
		Game.more("tap score_UI; wait 3; tap global; tap achievement");
		Assert.Contains("<leaderboard_on>1</leaderboard_on>", Game.saved("saveDataUtoA.xml"));
		Assert.Contains("<achievement_on>1</achievement_on>", Game.saved("saveDataUtoA.xml"));
	}

	[Fact]
	public void moreGamesOpensTheStudioPage () {
		Game.toMainMenu();
		Assert.Contains("url http://studio.example/category/games", Game.more("tap moregame"));
	}

	[Fact]
	public void helpShowsThePatternTutorial () {
		Game.toMainMenu();
		Assert.EndsWith("buttons: gameModeP home\n", Game.more("tap help; wait 3"));
		Assert.Contains("Textures/Tutorial/0/en/1", Game.more("tap gameModeP; wait 3; screen"));
		Assert.EndsWith("buttons: gameModeP home\n", Game.more("tap skip; wait 3"));
		Assert.EndsWith(mainMenu + "\n", Game.more("tap home; wait 3"));
	}

	[Fact]
	public void playShowsTheTutorialTheFirstTimeOnly () {
		Game.toMainMenu();
		// The first play shows the mode choice and then a tutorial whose only button is skip;
		// skipping starts the round and clears FirstGame.
		Assert.EndsWith("buttons: skip\n", Game.more("tap play; wait 3; tap gameModeP; wait 3"));
		Assert.Contains("scene 2 GameP", Game.more("tap skip; wait 3"));
		Assert.Equal(0, PlayerPrefs.GetInt(Records.FirstGame));

		// No fresh here, so the language is already saved and the title is passed directly; this
		// time the mode choice goes straight to the round.
		Game.run("wait 4; tap; wait 3", "MainMenu");
		Assert.Contains("scene 2 GameP", Game.more("tap play; wait 3; tap gameModeP; wait 2"));
	}

	[Fact]
	public void patternRoundPlaysToTimeUpAndSavesTheRecords () {
		Game.toMainMenu();
		float played = PlayerPrefs.GetFloat(Records.TotalTimeInGame);
		// Seed 5 fixes the round; the waits add up to 5 + 30 + 30 + 60 + 200 = 325 seconds, hence
		// the total game time grows by 323 to 327.
		string round = Game.run("wait 5; tilt 0.3 -0.5 0; wait 30; tilt -0.5 0.5 0; wait 30; tilt 0.5 0.5 0; wait 60; tilt 0 -0.6 0; wait 200; screen", "GameP", "--seed", "5");
		// Split gives one more piece than there are matches, so this counts exactly two countdown
		// sounds.
		Assert.Equal(2, round.Split("oneshot Sounds/SFX/start/count").Length - 1);
		Assert.Contains("oneshot Sounds/SFX/explosion/explosion", round);
		Assert.Contains("play Sounds/SFX/invincible/invincible", round);
		Assert.Contains("play Sounds/BGM/Technology Jam 2_Fast", round);
		Assert.Contains("play Sounds/SFX/10 seconds left/10_sec_left_loop", round);
		Assert.Contains("oneshot Sounds/SFX/timeover/timeover\nbuttons: replay home", round);
		Assert.Contains("Textures/Text/en/new_1", round);
		Assert.True(PlayerPrefs.GetInt(Records.BestP1) > 1000000);
		Assert.Equal(PlayerPrefs.GetInt(Records.BestP1), PlayerPrefs.GetInt(Records.BestScoreP));
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInPattern), 180f, 260f);
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInGame) - played, 323f, 327f);
		// one invincible spell, on level 1: each hit adds 30,000 times 1.5, and so does the summary's bonus
		int hits = PlayerPrefs.GetInt(Records.InvincibleCrashed);
		Assert.True(hits > 0 && PlayerPrefs.GetInt(Records.TransformSuper) == 1);
		// For example, 2 hits give 90000, formatted "90,000", which in drawing order reads
		// "000,09".
		Assert.Contains(string.Concat(string.Format("{0:#,#,#;#,#;0}", 45000 * hits).Reverse()), Game.glyphs());
		Assert.Contains("scene 2 GameP", Game.more("tap replay; wait 2"));
	}

	[Fact]
	public void pauseStopsTheRoundWithItsOwnMenu () {
		Game.toMainMenu();
		Game.run("wait 5", "GameP");
		// "background" leaves the app, which opens the pause menu; as in the options, sound_on
		// turns sound off, and afterwards the same button reads sound_off.
		Assert.EndsWith(pauseMenu + "\n", Game.more("background; wait 1"));
		Assert.Contains("stop", Game.more("tap sound_on; wait 0.5"));
		Assert.Equal(0, PlayerPrefs.GetInt(Records.Sound));
		Assert.EndsWith("buttons: pause\n", Game.more("tap play; wait 0.1"));
		Assert.EndsWith("buttons: sound_off home replay play\n", Game.more("tap pause; wait 0.1"));
		Assert.Contains("scene 1 MainMenu", Game.more("tap home; wait 2"));
	}

	[Fact]
	public void colorRoundTakesThePlayersColourAndLastsFifteenSeconds () {
		Game.toMainMenu();
		float played = PlayerPrefs.GetFloat(Records.TotalTimeInGame);
		// Thirteen seconds in, the warning has not yet sounded; it comes within the next 2 seconds
		// and time runs out within 5 more, so 20 seconds of waiting count 18–22 in total game time
		// while the round itself counts 15–16.
		Assert.DoesNotContain("10 seconds left", Game.run("tilt 0.3 -0.5 0; wait 13", "GameC", "--seed", "3"));
		Color plane = GameObject.Find("Plane").renderer.material.color, user = Game.user().transform.Cast<Transform>().First(t => t.name == "core").renderer.material.color;
		// The plane takes the user's core colour but keeps its own alpha.
		Assert.Equal(new Color(user.r, user.g, user.b, plane.a), plane);
		Assert.Contains("10 seconds left", Game.more("wait 2"));
		Assert.Contains("timeover", Game.more("wait 5"));
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInColor), 15f, 16f);
		Assert.InRange(PlayerPrefs.GetFloat(Records.LongestTimeInColor), 15f, 16f);
		Assert.Equal(0f, PlayerPrefs.GetFloat(Records.TotalTimeInPattern));
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInGame) - played, 18f, 22f);
		Assert.Contains("scene 3 GameC", Game.more("tap replay; wait 2"));
		Assert.Contains("scene 1 MainMenu", Game.more("wait 5; tap pause; wait 0.5; tap home; wait 2"));
	}

	[Fact]
	public void escapeRoundReplaysAndGoesHome () {
		Game.toMainMenu();
		float played = PlayerPrefs.GetFloat(Records.TotalTimeInGame);
		Game.run("wait 5", "GameE", "--keyboard", "--seed", "3");
		// With --keyboard the RIGHT key must move the user toward positive x.
		float x = Game.user().transform.position.x;
		Game.more("key RIGHT; wait 0.5");
		Assert.True(Game.user().transform.position.x > x);
		Assert.Contains("scene 4 GameE", Game.more("tap pause; wait 0.5; tap replay; wait 2"));
		// After the replay the waits add up to 5 + 0.5 + 0.5 + 2 + 500 = 508 seconds, hence
		// 506–510 in total game time.
		Assert.Contains("timeover", Game.more("wait 500"));
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInEvade), 180f, 500f);
		Assert.Equal(0f, PlayerPrefs.GetFloat(Records.TotalTimeInPattern));
		Assert.InRange(PlayerPrefs.GetFloat(Records.TotalTimeInGame) - played, 506f, 510f);
		Assert.Contains("scene 1 MainMenu", Game.more("tap home; wait 2"));
	}

	[Fact]
	public void savedDataOutlastsARestartAndTakesInTheNativeSide () {
		Game.toMainMenu();
		Game.more("tap option; wait 3; tap sound_on; wait 1");
		Game.restart();
		Assert.Equal(0, PlayerPrefs.GetInt(Records.Sound));

		// A file left by the native side replaces the saved data at the next start and is then
		// deleted: sound comes back on and key 8 selects the sc texts.
		File.WriteAllText(Path.Combine(Game.data, "saveDataAtoU.xml"), "<data><sound>1</sound><language_key>8</language_key></data>");
		Game.restart();
		string start = Game.run("wait 4; screen", "MainMenu");
		Assert.False(File.Exists(Path.Combine(Game.data, "saveDataAtoU.xml")));
		Assert.Contains("play Sounds/BGM/Technology Jam 2", start);
		Assert.Contains("screen: Textures/Text/sc/logo_part1", start);
	}
}
