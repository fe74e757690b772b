// Stand-in for the Unity player: makes the scene (a main orthographic camera, MainLoop, QuickHandle), runs frames
// and takes typed commands, one a line, from a file or standard input, that stand for a person's taps and keys.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line = NextCommand(input);
		string[] scene = { "MainLoop", "QuickHandle" };
		if (line != null && line.StartsWith("scene "))
		{
			Console.WriteLine("> " + line);
			scene = line.Substring(6).Split(',').Select(s => s.Trim()).ToArray();
			line = NextCommand(input);
		}
		MakeScene(scene);
		for (; line != null && !EngineLoop.QuitRequested; line = NextCommand(input))
		{
			Console.WriteLine("> " + line);
			Run(line);
		}
		if (!EngineLoop.QuitRequested)
			Application.Quit();
		return 0;
	}

	static string NextCommand(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			int hash = line.IndexOf('#');
			line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
			if (line.Length > 0)
				return line;
		}
		return null;
	}

	static void MakeScene(string[] behaviours)
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		cam.AddComponent<AmplifyColorEffect>();
		foreach (string name in behaviours)
		{
			Type type = typeof(MainLoop).Assembly.GetType(name);
			if (type == null)
			{
				Console.WriteLine("scene: no behaviour " + name);
				continue;
			}
			new GameObject(name).AddComponent(type);
		}
	}

	static void Run(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "frames":
				for (int n = int.Parse(rest); n > 0 && !EngineLoop.QuitRequested; n--)
					EngineLoop.Step();
				break;
			case "wait":
				float end = Time.unscaledTime + float.Parse(rest);
				while (Time.unscaledTime < end && !EngineLoop.QuitRequested)
					EngineLoop.Step();
				break;
			case "sleep":
				var clock = Stopwatch.StartNew();
				double seconds = double.Parse(rest);
				while (clock.Elapsed.TotalSeconds < seconds && !EngineLoop.QuitRequested)
				{
					EngineLoop.Step();
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
				}
				break;
			case "click":
				UIDriver.Click(rest);
				break;
			case "type":
				string[] pathText = rest.Split(' ', 2);
				UIDriver.Type(pathText[0], pathText.Length > 1 ? pathText[1] : "");
				break;
			case "touch":
				string[] xy = rest.Split(' ');
				Input.Touch(float.Parse(xy[0]), float.Parse(xy[1]));
				EngineLoop.Step();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				EngineLoop.Step();
				break;
			case "pause":
				EngineLoop.SendPause(true);
				break;
			case "resume":
				EngineLoop.SendPause(false);
				break;
			case "ui":
				Console.Write(UIDriver.Dump());
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		Console.Out.Flush();
	}
}
