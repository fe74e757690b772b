using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Table;
using UnityEngine;

// Runs the built player as a child process on a script, with GAME_DATA_DIR set, and gives back what it printed;
// and the helpers the test files share (dumps, prepared saves, the in-process set-up).
public static class PlayerRun
{
	// from the start to the main screen: the loading bar, the start page, the channel sign-in
	public const string Login = "frames 60\nclick LoadingUI/btn_start\nframes 40\n";

	/// <summary>
	/// The prefs key under which the guest's user record is kept as a JSON string.
	/// </summary>
	const string SaveKey = "wreckitkaiju_data_keyguest";

	public static string NewDataDir()
	{
		// A new folder per run, so tests running side by side never share a save.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string script, string dataDir = null)
	{
		dataDir = dataDir ?? NewDataDir();
		string scriptFile = Path.Combine(dataDir, "script.txt");
		File.WriteAllText(scriptFile, script);
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" \"" + scriptFile + "\"")
		{
			WorkingDirectory = dataDir,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		// The player reads and writes its data in this folder.
		info.Environment["GAME_DATA_DIR"] = dataDir;
		using (Process p = Process.Start(info))
		{
			// Stderr is read in the background while stdout is read here. Reading both in turn
			// could stall once the unread pipe fills.
			var error = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			if (!p.WaitForExit(120000))
				p.Kill();
			// Stderr comes after all of stdout, not interleaved.
			return output + error.Result;
		}
	}

	// what each "ui" printed, up to the next command (d[0]: all before the first)
	public static string[] Dumps(string output)
	{
		// With no ui at all, IndexOf gives -1 and Math.Max leaves d[0] empty.
		var dumps = new List<string> { output.Substring(0, Math.Max(0, output.IndexOf("> ui\n"))) };
		// Each command is echoed as "> command" at the start of a line. Dropping "ui\n" leaves the
		// dump and whatever follows it up to the next command.
		foreach (string part in output.Split("\n> "))
			if (part.StartsWith("ui\n"))
				dumps.Add(part.Substring(3));
		return dumps.ToArray();
	}

	// the guest's save in a data folder: the prefs, the user record and its components
	public static (JObject prefs, JObject user, JObject extra) ReadSave(string dir)
	{
		// The user record is a JSON string inside the prefs, and Extra is a JSON string inside
		// that; both are written back as strings in reverse order.
		JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"))), user = JObject.Parse((string)prefs["string"][SaveKey]);
		return (prefs, user, JObject.Parse((string)user["Extra"]));
	}

	// the save the first sign-in leaves, changed as later play changes it, with the version mark (loading it resets
	// nothing) and the control mode; gives its data folder
	public static string Saved(Action<JObject, JObject> change, int control = 2)
	{
		string dir = NewDataDir();
		// Changes are only made on a first sign-in that logged no exception or error.
		Xunit.Assert.DoesNotMatch("\\[(exception|error)\\]", Run(Login, dir));
		var (prefs, user, extra) = ReadSave(dir);
		change(user, extra);
		user["Extra"] = extra.ToString(Formatting.None);
		prefs["string"][SaveKey] = user.ToString(Formatting.None);
		prefs["int"]["VERSION_1_0_8"] = 1;
		prefs["int"]["wreckitkaiju_control"] = control;
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToString());
		return dir;
	}

	// for the tests that call the game's classes in-process: a fresh data folder and engine; gives the folder
	public static string InProcess()
	{
		string dir = NewDataDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		EngineLoop.Reset();
		return dir;
	}

	// the tables, loaded as the game loads them at start
	public static void LoadTables()
	{
		for (var load = DataCache.Init(); load.MoveNext();) { }
	}
}
