/*
 * Runs two processes of Example.dll that share one match folder but have separate PlayerPrefs
 * files, and drives them by writing commands to their standard input. Each Copy gathers its
 * process's output on an event thread, and Expect consumes that output up to each text it finds,
 * so every later Expect matches only newer output. Last, a match folder that does not exist makes
 * the in-process game report no connection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Two started copies of the game (the example, as the README starts it) playing online through
/// one match folder, each with its own PlayerPrefs file.
/// </summary>
public class OnlineTests
{
	class Copy : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();

		public Copy(string name, string matches)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
			{ RedirectStandardInput = true, RedirectStandardOutput = true };
			start.Environment["PLAYER_PREFS"] = Path.Combine(matches, name + ".prefs");
			start.Environment["MATCH_DIR"] = matches;
			process = Process.Start(start);
			// The handler runs on another thread, which is why output is locked both here and in
			// Expect.
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
		}

		public void Type(params string[] lines)
		{
			foreach (string line in lines) process.StandardInput.WriteLine(line);
		}

		/// <summary>Waits at most 30 s for the text to be shown after the last check.</summary>
		public void Expect(string text)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < 30)
			{
				lock (output)
				{
					int at = output.ToString().IndexOf(text);
					if (at >= 0)
					{
						// Dropping everything up to the match means repeated texts such as "Name:
						// Bob" must be shown again.
						output.Remove(0, at + text.Length);
						return;
					}
				}
				Thread.Sleep(50);
			}
			lock (output) Assert.Fail("not shown: " + text + "\n" + output);
		}

		public void Dispose()
		{
			// Killing the processes keeps a failed test from leaving copies running.
			if (!process.HasExited) process.Kill();
		}
	}

	[Fact]
	public void TwoCopiesFindEachOtherPlayAndSeeTheOtherLeave()
	{
		string matches = Directory.CreateTempSubdirectory("checkers-matches").FullName;
		using Copy ann = new Copy("ann", matches), bob = new Copy("bob", matches);
		ann.Type("click Menu OptionPressed 2", "type Player1Input Ann", "click Menu StartPressed", "wait 1", "show");
		ann.Expect("Waiting for another player");
		bob.Type("click Menu OptionPressed 2", "type Player1Input Bob", "click Menu StartPressed", "wait 1", "show");
		bob.Expect("Connected");

		ann.Type("wait 14", "show");
		bob.Type("wait 14", "show");
		ann.Expect("Name: Ann");
		bob.Expect("Name: Ann");

		// Tiles are named row*8+col+1, so 19 is (2,2) and 28 is (3,3).
		ann.Type("mouse Board/19", "mouse Board/28", "wait 5", "show");
		bob.Type("wait 5", "show");
		ann.Expect("Name: Bob");
		bob.Expect("Name: Bob");
		bob.Expect("3  . r . .");

		// 42 is (1,5) and 33 is (0,4), which is why Ann's board shows b in row 4, column 0.
		bob.Type("mouse Board/42", "mouse Board/33", "wait 5");
		ann.Type("wait 5", "show");
		ann.Expect("4 b . . . ");

		ann.Type("quit");
		bob.Type("wait 1", "show");
		bob.Expect("Ann left the game");

		// The subfolder is never created. The variable is cleared afterwards so later tests start
		// without it.
		Environment.SetEnvironmentVariable("MATCH_DIR", Path.Combine(matches, "missing"));
		World.Start();
		World.Find<Menu>("Menu").OptionPressed(2);
		World.Find<Menu>("Menu").StartPressed();
		World.Run(0.1f);
		Environment.SetEnvironmentVariable("MATCH_DIR", null);
		Assert.Equal("No internet connection", World.Text("NoConnection"));
	}
}
