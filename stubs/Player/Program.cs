// Stand-in for the Unity player: makes the scene (a main orthographic camera, MainLoop, QuickHandle), runs frames
// and takes typed commands, one a line, from a file or standard input, that stand for a person's taps and keys.
// A `scene` list stands for a test scene: each behaviour's empty public Text/InputField fields get an object of their
// own (as the editor had wired them), `type` reaches those inputs and `ui` also prints the scene's objects.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using FairyGUI;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static bool testScene;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line = NextCommand(input);
		string[] scene = { "MainLoop", "QuickHandle" };
		if (line != null && line.StartsWith("scene "))
		{
			Console.WriteLine("> " + line);
			scene = line.Substring(6).Split(',').Select(s => s.Trim()).ToArray();
			testScene = true;
			line = NextCommand(input);
		}
		MakeScene(scene);
		for (; line != null && !EngineLoop.QuitRequested; line = NextCommand(input))
		{
			Console.WriteLine("> " + line);
			Run(line);
		}
		// Unlike the Unity player, which runs until something quits it, the run ends here with
		// Application.Quit once the commands run out, unless the game has already asked to quit.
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
			var go = new GameObject(name);
			go.SetActive(false);
			Component behaviour = go.AddComponent(type);
			foreach (FieldInfo field in type.GetFields())
				if ((field.FieldType == typeof(Text) || field.FieldType == typeof(InputField)) && field.GetValue(behaviour) == null)
				{
					var child = new GameObject(field.Name);
					child.transform.SetParent(go.transform, false);
					field.SetValue(behaviour, child.AddComponent(field.FieldType));
				}
			go.SetActive(true);
		}
	}

	// the scene's objects as a tree: name, (inactive), the text of a Text or InputField
	static void DumpScene()
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null && t.gameObject.hideFlags == HideFlags.None)
				DumpObject(t, 0);
	}

	static void DumpObject(Transform t, int depth)
	{
		string text = t.GetComponent<Text>()?.text ?? t.GetComponent<InputField>()?.text;
		Console.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)")
			+ (text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\""));
		for (int i = 0; i < t.childCount; i++)
			DumpObject(t.GetChild(i), depth + 1);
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
					// Between steps it sleeps one frame's unscaled delta, so sleep keeps to the
					// wall clock as a player would; frames and wait step with no sleep of their
					// own.
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
				}
				break;
			case "click":
				UIDriver.Click(rest);
				break;
			case "type":
				string[] pathText = rest.Split(' ', 2);
				string text = pathText.Length > 1 ? pathText[1] : "";
				InputField field = testScene ? GameObject.Find(pathText[0])?.GetComponent<InputField>() : null;
				if (field == null)
					UIDriver.Type(pathText[0], text);
				else
				{
					field.text = text;
					field.onEndEdit.Invoke(text);
				}
				break;
			case "touch":
				string[] xy = rest.Split(' ');
				Input.Touch(float.Parse(xy[0]), float.Parse(xy[1]));
				EngineLoop.Step();
				break;
			case "key":
				if (Enum.TryParse(rest, out KeyCode key))
					Input.PressKey(key);
				else
					Console.WriteLine("key: the game reads no key " + rest);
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
				if (testScene)
					DumpScene();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		Console.Out.Flush();
	}
}
