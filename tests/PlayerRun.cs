using System;
using System.Diagnostics;
using System.IO;

// Runs the built player as a child process on a script, with GAME_DATA_DIR set, and gives back what it printed.
public static class PlayerRun
{
	// from the start to the main screen: the loading bar, the start page, the channel sign-in
	public const string Login = "frames 60\nclick LoadingUI/btn_start\nframes 40\n";

	public static string NewDataDir()
	{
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
		info.Environment["GAME_DATA_DIR"] = dataDir;
		using (Process p = Process.Start(info))
		{
			var error = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			if (!p.WaitForExit(120000))
				p.Kill();
			return output + error.Result;
		}
	}
}
