using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

// The start: the Unity player's part. It registers the scenes' builders, builds "Start", then runs the frame loop in
// real time and takes typed commands: click NAME, press NAME, release NAME, back (the device's back key), type TEXT (on
// the open keyboard), export (the editor's export of the map), wait SECONDS, show, quit (end of input quits too).
public static class Program
{
	/// <summary>
	/// Fixed step handed to Engine.Step on every pass; the sleep below keeps game time from running
	/// ahead of the wall clock.
	/// </summary>
	const float Frame = 1f / 30f;

	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("Start");
		Thread input = new Thread(ReadInput) { IsBackground = true };
		input.Start();
		Stopwatch clock = Stopwatch.StartNew();
		while (!Engine.quitRequested)
		{
			string command;
			lock (commands)
				command = commands.Count > 0 && waitUntil <= Time.time ? commands.Dequeue() : null;
			if (command != null)
				Run(command);
			Engine.Step(Frame);
			// How many milliseconds game time is ahead of real time; e.g. 1.0 s of game time after
			// 800 ms elapsed sleeps 200 ms. When behind, frames run back to back with no sleep.
			int ahead = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				Thread.Sleep(ahead);
		}
	}

	static Queue<string> commands = new Queue<string>();
	static float waitUntil;

	static void ReadInput()
	{
		string line;
		while ((line = System.Console.ReadLine()) != null)
			lock (commands)
				commands.Enqueue(line.Trim());
		// End of input queues quit, so a piped script ends the player after its last command.
		lock (commands)
			commands.Enqueue("quit");
	}

	static void Run(string command)
	{
		// Split at the first space only, so type keeps the spaces inside its text.
		string[] parts = command.Split(new[] { ' ' }, 2);
		string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "click":
				System.Console.WriteLine("> click " + argument + (View.Click(argument) ? string.Empty : ": no such object to click"));
				break;
			case "wait":
				// Invariant culture, so "0.5" means half a second on any system locale. A later
				// wait replaces the deadline rather than adding to it.
				if (float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
					waitUntil = Time.time + seconds;
				else
					System.Console.WriteLine("> " + command + ": not a number of seconds");
				break;
			case "press":
			case "release":
				System.Console.WriteLine("> " + command + (View.Press(argument, parts[0] == "press") ? string.Empty : ": no such object to " + parts[0]));
				break;
			case "back":
				Engine.PressKey(KeyCode.Escape);
				break;
			case "type":
				System.Console.WriteLine("> " + command + (TouchScreenKeyboard.Type(argument) ? string.Empty : ": no keyboard is open"));
				break;
			case "export":
				System.Console.WriteLine("> export: levels.txt, gates.txt and chests.txt written to " + EditorExport.Run());
				break;
			case "show":
				System.Console.WriteLine(View.Show());
				break;
			case "quit":
				Engine.quitRequested = true;
				break;
			// Blank lines are skipped without printing the help text.
			case "":
				break;
			default:
				System.Console.WriteLine("> commands: click NAME, press NAME, release NAME, back, type TEXT, export, wait SECONDS, show, quit");
				break;
		}
	}
}
