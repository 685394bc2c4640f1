/*
 * Runs the game headless from text commands: StandIn.Start is given the two scene builders, one
 * frame is stepped, and each line of standard input then goes to Run until "quit" or the end of
 * input. Commands act on active objects found by path, and one that throws has its message printed
 * while the loop goes on. On leaving, every object gets OnApplicationQuit and PlayerPrefs are
 * saved.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads scene 0 and reads commands from standard input, one a line.
/// </summary>
public static class Program
{
	const float FrameLength = 0.02f;

	public static void Main()
	{
		StandIn.Start(("Menu", Scenes.BuildMenu), ("Game", Scenes.BuildGame));
		StandIn.Frame(FrameLength);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Echoing piped input keeps each command next to its own output in a transcript.
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			if (line.Trim() == "quit") break;
			try { Run(line); }
			catch (Exception e) { Console.WriteLine(e.Message); }
		}
		StandIn.Broadcast("OnApplicationQuit");
		PlayerPrefs.Save();
	}

	/// <summary>Carries out one command, or lists the commands for one it does not know.</summary>
	static void Run(string line)
	{
		string[] words = line.Trim().Split(' ');
		switch (words[0])
		{
			case "wait":
				Stopwatch clock = Stopwatch.StartNew();
				// The seconds become whole frames of 0.02 s, so "wait 0.5" steps 25 frames.
				int frames = (int)Math.Round(float.Parse(words[1]) / FrameLength);
				for (int i = 1; i <= frames; i++)
				{
					StandIn.Frame(FrameLength);
					// Frame i is due i × 20 ms after the start, so frame 10 is due at 200 ms and
					// sleeps 50 ms if 150 ms have passed; a late frame does not sleep, which lets
					// a slow run catch up.
					int ahead = (int)(i * FrameLength * 1000 - clock.ElapsedMilliseconds);
					if (ahead > 0) Thread.Sleep(ahead);
				}
				return;
			case "click":
				Click(Find(words[1]), words[2], words.Length > 3 ? words[3] : null);
				return;
			case "type":
				// Every word after the path is joined back with single spaces, so runs of spaces
				// come back as typed.
				Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
				return;
			case "mouse":
				StandIn.Send(Find(words[1]), "OnMouseDown");
				StandIn.Send(Find(words[1]), "OnMouseUp");
				return;
			case "pause":
			case "resume":
				StandIn.Broadcast("OnApplicationPause", words[0] == "pause");
				return;
			case "show":
				Console.Write(Show());
				return;
		}
		Console.WriteLine("commands: wait S, click PATH METHOD [ARG], type PATH TEXT, mouse PATH, pause, resume, show, quit");
	}

	static GameObject Find(string path)
	{
		return GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);
	}

	/// <summary>What a button's listener does: calls the public method on the object's script that has it.</summary>
	static void Click(GameObject target, string method, string arg)
	{
		foreach (Component c in target.GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
			if (m == null) continue;
			// A method with no parameters gets an empty array, and one with a single parameter
			// gets the converted argument.
			object[] args = new object[m.GetParameters().Length];
			if (args.Length == 1)
			{
				Type type = m.GetParameters()[0].ParameterType;
				// A Component parameter takes ARG as the path of an object and uses its first
				// component of that type; any other type is converted from the text, as "3" to an
				// int.
				args[0] = typeof(Component).IsAssignableFrom(type)
					? Find(arg).GetComponents<Component>().First(type.IsInstanceOfType)
					: Convert.ChangeType(arg, type);
			}
			m.Invoke(c, args);
			// Only the first component that has the method is called.
			return;
		}
		throw new ArgumentException("no script on " + target.name + " has " + method);
	}

	/// <summary>What is shown: each visible text, and in the Game scene the board (row 7 first).</summary>
	public static string Show()
	{
		Scene scene = SceneManager.GetActiveScene();
		string shown = "scene " + scene.buildIndex + " " + scene.name + "\n";
		foreach (GameObject root in StandIn.Roots())
			shown += ShowTexts(root.transform, root.name);
		GameObject board = GameObject.Find("Board");
		if (scene.buildIndex == 1 && board)
			for (int row = 7; row >= 0; row--)
			{
				shown += row + " ";
				for (int col = 0; col < 8; col++)
				{
					// Tiles are named 1 to 64 by row × 8 + col + 1, so row 7, column 0 is "57"; a
					// square without a Tile prints as a space.
					Tile tile = board.transform.Find((row * 8 + col + 1).ToString()).GetComponent<Tile>();
					Robot robot = tile ? tile.robot : null;
					shown += !tile ? ' ' : !robot ? '.' : robot.red ? (robot.isCrowned ? 'R' : 'r') : (robot.isCrowned ? 'B' : 'b');
				}
				shown += "\n";
			}
		return shown;
	}

	static string ShowTexts(Transform t, string path)
	{
		// A hidden or zero-scaled object is skipped together with all its children.
		if (!t.gameObject.activeInHierarchy || t.localScale.x == 0 || t.localScale.y == 0) return "";
		string shown = "";
		// The first of Text, TextMesh and InputField that is present gives the text.
		string text = t.GetComponent<Text>()?.text ?? t.GetComponent<TextMesh>()?.text ?? t.GetComponent<InputField>()?.text;
		if (t.GetComponent<Text>() || t.GetComponent<TextMesh>() || t.GetComponent<InputField>())
			shown += path + ": " + text + "\n";
		for (int i = 0; i < t.childCount; i++)
			shown += ShowTexts(t.GetChild(i), path + "/" + t.GetChild(i).name);
		return shown;
	}
}
