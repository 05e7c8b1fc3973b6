using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in process as the example does: the scenes it builds, frames of 1/30 s and the console's commands.
/// Each test starts in a home folder of its own (preferences and saved games live there).
/// </summary>
public static class Play
{
	public static void NewHome()
	{
		string home = Path.Combine(Path.GetTempPath(), "chess-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		Environment.SetEnvironmentVariable("HOME", home);
	}

	/// <summary>A start of the program, up to the Game scene.</summary>
	public static void Start(Action<string> scenes = null)
	{
		Player.sceneBuilder = scenes ?? Scenes.Build;
		GUISettingss.isLoadedMatch = false; // static: a new start of the program has no loaded match
		Player.Reset("Intro");
		Until(() => Application.loadedLevelName != "Intro");
		Frames(2);
	}

	public static void Frames(int n, int sleepMs = 0)
	{
		for (int i = 0; i < n; i++)
		{
			Player.Step(1 / 30f);
			if (sleepMs > 0) Thread.Sleep(sleepMs);
		}
	}

	/// <summary>Runs frames until done, for at most the given seconds of game time.</summary>
	public static void Until(Func<bool> done, float seconds = 30, int sleepMs = 1)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++) Frames(1, sleepMs);
		Assert.True(done(), "not reached in " + seconds + " s; errors: " + string.Join("\n", Player.errors));
	}

	/// <summary>One console command, with frames until its acts have run.</summary>
	public static void Do(string command)
	{
		Player.Command(command);
		Until(() => Player.Idle);
		Frames(1);
	}

	public static string Look() => Player.Look();

	/// <summary>The number of the nth control shown whose line holds the text.</summary>
	public static int Index(string text, int n = 0) => int.Parse(Look().Split('\n').Where(l => l.Contains(text)).ElementAt(n).Trim().Split(':')[0]);

	public static string[] Pieces() => Look().Split('\n').Where(l => l.Contains("(Clone)") && l.Contains(" on ")).Select(l => l.Trim()).ToArray();

	/// <summary>The name of what stands on a square, such as "WhitePawn", or null.</summary>
	public static string On(string square) => Pieces().Where(l => l.EndsWith(" on " + square)).Select(l => l.Substring(0, l.IndexOf('('))).FirstOrDefault();
}
