/*
 * Exercises the saved data directly without stepping frames: Records.save folds one round into the
 * stored best five and statistics, PlayerPrefs2 keeps its values in an XML file that is read again
 * after Game.restart, a file from the native side replaces that data, and only the board switches
 * are written back for the native side. Language keeps its choice in the same store.
 */
using System;
using System.IO;
using Xunit;
using PlayerPrefs = PlayerPrefs2;

// the records, the save file and the language that the jobs rest on
public class SavedDataTests {
	static readonly string[] bestP = {Records.BestP1, Records.BestP2, Records.BestP3, Records.BestP4, Records.BestP5};

	[Fact]
	public void scoreEntersTheBestFiveAtItsPlaceAndPushesTheRestDown () {
		Game.fresh();
		Records.loadGameRecord();
		new Records { score = 250000 }.save();
		// A new score takes its place by rank and the lowest drops off: 250000 enters third and
		// pushes the rest down one place, 2000000 enters first, and 10 changes nothing.
		Assert.Equal(new[] {1000000, 500000, 250000, 250000, 100000}, Array.ConvertAll(bestP, PlayerPrefs.GetInt));
		new Records { score = 2000000 }.save();
		new Records { score = 10 }.save();
		Assert.Equal(new[] {2000000, 1000000, 500000, 250000, 250000}, Array.ConvertAll(bestP, PlayerPrefs.GetInt));
		Assert.Equal(2000000, PlayerPrefs.GetInt(Records.BestScoreP));
	}

	[Fact]
	public void statisticsAddUpAndTheLongestTimesAreKept () {
		Game.fresh();
		Records.loadGameRecord();
		// Counts add up (circles 2+1=3, light-offs 3+1=4, transforms 1+1+2=4) and total colour
		// time adds to 12+5=17, while the first-crash time and the longest colour and evade times
		// keep the larger value: 4, 12 and 9.
		new Records { crashCircle = 2, lightOff = 3, transformTS = 1, transformPH = 1, firstCrashTime = 4f, timeColor = 12f, timeEvade = 3f }.save();
		new Records { crashCircle = 1, lightOff = 1, transformSuper = 2, firstCrashTime = 2f, timeColor = 5f, timeEvade = 9f }.save();
		Assert.Equal(3, PlayerPrefs.GetInt(Records.CrashedCircle));
		Assert.Equal(4, PlayerPrefs.GetInt(Records.LightOff));
		Assert.Equal(4, PlayerPrefs.GetInt(Records.TotalNumTransformed));
		Assert.Equal(2, PlayerPrefs.GetInt(Records.TransformSuper));
		Assert.Equal(4f, PlayerPrefs.GetFloat(Records.CrashedNone));
		Assert.Equal(12f, PlayerPrefs.GetFloat(Records.LongestTimeInColor));
		Assert.Equal(9f, PlayerPrefs.GetFloat(Records.LongestTimeInEvade));
		Assert.Equal(17f, PlayerPrefs.GetFloat(Records.TotalTimeInColor));
	}

	[Fact]
	public void valuesAreKeptAcrossAReload () {
		Game.fresh();
		PlayerPrefs.SetInt("count", 3);
		PlayerPrefs.SetFloat("time", 1.5f);
		PlayerPrefs.SetString("name", "hex");
		PlayerPrefs.SetString("gone", "x");
		// A deleted key is gone after the reload too: HasKey is false and GetInt falls back to 0.
		PlayerPrefs.DeleteKey("gone");
		Game.restart();
		Assert.Equal(3, PlayerPrefs.GetInt("count"));
		Assert.Equal(1.5f, PlayerPrefs.GetFloat("time"));
		Assert.Equal("hex", PlayerPrefs.GetString("name"));
		Assert.False(PlayerPrefs.HasKey("gone"));
		Assert.Equal(0, PlayerPrefs.GetInt("gone"));
	}

	[Fact]
	public void aFileLeftByTheNativeSideReplacesTheDataAndIsDeleted () {
		Game.fresh();
		PlayerPrefs.SetInt("mine", 1);
		string atoU = Path.Combine(Game.data, "saveDataAtoU.xml");
		// The next read takes that file whole, so the earlier "mine" is lost; the file is deleted
		// and its contents move into saveData.xml.
		File.WriteAllText(atoU, "<data><theirs>2</theirs></data>");
		Assert.Equal(2, PlayerPrefs.GetInt("theirs"));
		Assert.False(PlayerPrefs.HasKey("mine"));
		Assert.False(File.Exists(atoU));
		Assert.Contains("<theirs>2</theirs>", Game.saved());
	}

	[Fact]
	public void onlyTheBoardSwitchesAreWrittenForTheNativeSide () {
		Game.fresh();
		string utoA = Path.Combine(Game.data, "saveDataUtoA.xml");
		// The file is removed first, so its absence after setting Sound shows that only the two
		// board switches write it.
		File.Delete(utoA);
		PlayerPrefs.SetInt(Records.Sound, 0);
		Assert.False(File.Exists(utoA));
		PlayerPrefs.SetInt(Records.LeaderboardOn, 1);
		Assert.Contains("<leaderboard_on>1</leaderboard_on>", Game.saved("saveDataUtoA.xml"));
		PlayerPrefs.SetInt(Records.AchievementOn, 1);
		Assert.Contains("<achievement_on>1</achievement_on>", Game.saved("saveDataUtoA.xml"));
	}

	[Fact]
	public void aChosenLanguageIsKeptAndAnUnknownCodeChangesNothing () {
		Game.fresh();
		Assert.Equal(Language.LANG_EN, Language.currentLanguage());
		Language.changeLanguage(Language.LANG_TC);
		// An unknown code leaves Traditional Chinese in place, stored as key 7, and it survives
		// the restart.
		Language.changeLanguage("xx");
		Assert.Equal(Language.LANG_TC, Language.currentLanguage());
		Game.restart();
		Assert.Equal(Language.LANG_TC, Language.currentLanguage());
		Assert.Equal(7, PlayerPrefs.GetInt(Language.KEY_LANGUAGE));
	}
}
