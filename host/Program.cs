using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. Sets up the boot scene, runs frames at the fixed
/// step, and turns each line typed on standard input into one key press (a KeyCode name, e.g.
/// Return, Escape, LeftArrow, Space); "quit" or the end of input ends it, as does Application.Quit.
/// </summary>
public static class Program
{
	const int FramesBetweenKeys = 25;

	public static void Main()
	{
		Engine.SceneLoading = (index, name) => Console.WriteLine("[scene] " + index + " " + name);
		BootScene.Setup();

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				lines.Add(line.Trim());
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		int wait = 0;
		bool blocked = true;
		while (!Engine.QuitRequested)
		{
			if (wait > 0)
			{
				wait--;
			}
			else if (lines.TryTake(out string line))
			{
				if (line == "quit")
				{
					break;
				}
				if (Enum.TryParse(line, true, out KeyCode key))
				{
					Engine.Press(key);
				}
				else if (line.Length > 0)
				{
					Console.WriteLine("[host] not a key: " + line);
				}
				wait = FramesBetweenKeys;
			}
			else if (lines.IsCompleted)
			{
				break;
			}
			Engine.Step();
			if (blocked != CustomInput.blockInputs)
			{
				blocked = CustomInput.blockInputs;
				Console.WriteLine(blocked ? "[host] input blocked" : "[host] input unblocked: type a key name a line, quit to end");
			}
			Thread.Sleep((int)(Engine.FixedStep * 1000));
		}
		Console.WriteLine("[host] stopped");
	}
}
