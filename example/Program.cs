// The example: it does Unity's part for the game and no more. It loads the Intro scene, runs the frames in real time
// (about 30 a second) and reads console commands, one a line, as the screen, mouse and keyboard (see README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
			lines.Enqueue("quit");
		}) { IsBackground = true }.Start();
		Player.sceneBuilder = Scenes.Build;
		Player.Reset("Intro");
		Stopwatch clock = Stopwatch.StartNew();
		float waitUntil = 0;
		while (!Player.quitting)
		{
			Player.Step((float)clock.Elapsed.TotalSeconds - UnityEngine.Time.time);
			if (Player.Idle && UnityEngine.Time.time >= waitUntil && lines.TryDequeue(out string command))
			{
				if (command.StartsWith("wait ")) waitUntil = UnityEngine.Time.time + float.Parse(command.Substring(5), CultureInfo.InvariantCulture);
				else Console.Write(Player.Command(command));
			}
			Thread.Sleep(33);
		}
	}
}
