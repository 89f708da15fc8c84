using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the start as a player does (the built play program with a command script), or boots the game
/// once in this process for the rule tests.
/// </summary>
public static class Harness
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// Runs play with the script (one command a line) and returns everything it printed.
	/// </summary>
	public static string Play(string script, string dataDir = null, IDictionary<string, string> env = null)
	{
		string scriptPath = Path.Combine(Path.GetTempPath(), "game-script-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllText(scriptPath, script);
		ProcessStartInfo info = new ProcessStartInfo("dotnet")
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Play.dll"));
		info.ArgumentList.Add(scriptPath);
		info.Environment["GAME_DATA_DIR"] = dataDir ?? NewDataDir();
		if (env != null)
		{
			foreach (KeyValuePair<string, string> pair in env)
			{
				info.Environment[pair.Key] = pair.Value;
			}
		}
		using (Process process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			File.Delete(scriptPath);
			return output + error.Result;
		}
	}
}

/// <summary>
/// One game booted in this process, showing the title, shared by the rule tests.
/// </summary>
public class GameFixture
{
	public GameFixture()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Harness.NewDataDir());
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		Program.Boot();
		Player.Wait(5f);
	}
}

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
