using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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

	/// <summary>
	/// What a run printed from each "show" to the next.
	/// </summary>
	public static string[] Shows(string output)
	{
		return output.Split("> show\n").Skip(1).ToArray();
	}

	public static Hashtable SaveFile(string dir)
	{
		return File.ReadAllText(Path.Combine(dir, "save.json")).hashtableFromJson();
	}

	/// <summary>
	/// A string's text as the game shows it to a puppy named Rex.
	/// </summary>
	public static string Line(string id)
	{
		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets/Resources/xml/strings_en.xml"));
		return Regex.Match(xml, "<" + id + ">([^<]*)</").Groups[1].Value.Replace("&apos;", "'").Replace("%PuppyName%", "Rex");
	}

	/// <summary>
	/// Plays a page from a save where every page before it is completed and the puppy is Rex, after
	/// the title's own commands.
	/// </summary>
	public static string PlayPage(int chapter, int page, string script, string dir = null, float wait = 3f, string title = "")
	{
		dir = dir ?? NewDataDir();
		IEnumerable<string> chapters = Enumerable.Range(0, chapter + 1).Select(c => "{\"pagesCompleted\":["
			+ string.Join(",", Enumerable.Range(0, 6).Select(i => c < chapter || i < page ? "true" : "false")) + "]}");
		File.WriteAllText(Path.Combine(dir, "save.json"), "{\"puppyName\":\"Rex\",\"chapters\":[" + string.Join(",", chapters) + "]}");
		return Play("wait 3\n" + title + "click TitlePanel/playButton\nwait 2\nclick chapter" + (chapter + 1) + "\nwait 1\nclick page" + (page + 1)
			+ "\nwait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n" + script, dir);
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
