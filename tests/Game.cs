using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// runs the game from the player, with the saved data in a folder of its own
public static class Game {
	/// <summary>
	/// A new folder per run, so saved data of earlier runs never reaches these tests.
	/// </summary>
	public static readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	private static StringWriter output;

	/// <summary>
	/// Runs before any test code, so the variable is set before the first test touches saved data.
	/// </summary>
	[ModuleInitializer]
	internal static void setDataPath () {
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
	}

	// a first start: no saved data
	public static void fresh () {
		PlayerPrefs2.DeleteAll();
		restart();
	}

	// what a new process forgets: the loaded save file and the language read from it
	public static void restart () {
		typeof(PlayerPrefs2).GetField("xmlfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(Language).GetField("language", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// starts the player with these arguments and runs the commands ("; " between them)
	public static string run (string commands, params string[] args) {
		output = new StringWriter();
		Player.start(args, output);
		more(commands);
		return output.ToString();
	}

	// goes on in the scene that runs
	public static string more (string commands) {
		// Only the output of these commands is returned.
		int from = output.GetStringBuilder().Length;
		// Commands are split on a semicolon and a space; "a;b" stays one command.
		foreach (string line in commands.Split("; ")) {
			Player.command(line);
		}
		return output.ToString().Substring(from);
	}

	// from a first start through the language and the title to the main menu
	public static string toMainMenu () {
		fresh();
		return run("wait 1; tap language_en; wait 4; tap; wait 3", "MainMenu");
	}

	public static string saved (string file = "saveData.xml") {
		return File.ReadAllText(Path.Combine(data, file));
	}

	public static GameObject user () {
		return Engine.all().Find(o => o.name.StartsWith("coner") && o.collider.enabled && !o.collider.isTrigger);
	}

	// the characters that the last frame drew with Tools.numberTexture, in the order drawn
	public static string glyphs () {
		// A texture that is no cached digit reads as a space.
		return string.Concat(Engine.textures.ConvertAll(t => {
			foreach (char c in "0123456789.,:+-x") {
				if (t == Tools.numberTexture(c, Tools.textColor.blue) || t == Tools.numberTexture(c, Tools.textColor.red)) {
					return c.ToString();
				}
			}
			return " ";
		}));
	}
}
