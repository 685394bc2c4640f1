using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does (its scene builders, scene 0 first) on a fresh PlayerPrefs,
/// and steps frames directly.
/// </summary>
static class World
{
	static World()
	{
		Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Path.GetTempPath(), "checkers-tests-" + Environment.ProcessId));
	}

	public static void Start(Action setUp = null)
	{
		StandIn.Reset();
		PlayerPrefs.DeleteAll();
		SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
		setUp?.Invoke();
		StandIn.Start(("Menu", Scenes.BuildMenu), ("Game", Scenes.BuildGame));
		Run(0.02f);
	}

	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / 0.02f); i++) StandIn.Frame(0.02f);
	}

	public static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

	public static string Text(string path) { return Find<UnityEngine.UI.Text>(path).text; }

	public static bool Active(string path) { return GameObject.Find(path) != null; }

	/// <summary>From the menu to the Game scene with the board unlocked.</summary>
	public static Game StartGame(int mode, string player1 = "Ann", string player2 = "Bob")
	{
		Menu menu = Find<Menu>("Menu");
		menu.OptionPressed(mode);
		Find<UnityEngine.UI.InputField>("Player1Input").text = player1;
		if (mode == 1) Find<UnityEngine.UI.InputField>("Player2Input").text = player2;
		menu.StartPressed();
		Run(2.2f);
		Run(8.2f);
		Assert.Empty(StandIn.errors);
		return Find<Game>("Game");
	}

	public static Tile Tile(int col, int row) { return Find<Tile>("Board/" + (row * 8 + col + 1)); }

	public static void Press(int col, int row)
	{
		GameObject tile = GameObject.Find("Board/" + (row * 8 + col + 1));
		StandIn.Send(tile, "OnMouseDown");
		StandIn.Send(tile, "OnMouseUp");
	}

	/// <summary>Presses from, then to, and lets the robots finish.</summary>
	public static void Play(int fromCol, int fromRow, int toCol, int toRow, float seconds = 6)
	{
		Press(fromCol, fromRow);
		Press(toCol, toRow);
		Run(seconds);
	}

	/// <summary>The board as the example shows it, row 7 first.</summary>
	public static string[] Board() { return Program.Show().Split('\n').Where(l => l.Length == 10 && char.IsDigit(l[0])).ToArray(); }

	public static int Count(char piece) { return Board().Sum(row => row.Count(c => c == piece)); }

	/// <summary>Leaves only the robots on the given squares.</summary>
	public static void Keep(params (int col, int row)[] squares)
	{
		for (int row = 0; row < 8; row++)
			for (int col = row % 2; col < 8; col += 2)
				if (Tile(col, row).robot && !System.Array.Exists(squares, s => s == (col, row))) Remove(col, row);
	}

	/// <summary>Puts a robot on another square.</summary>
	public static Robot Relocate(int fromCol, int fromRow, int toCol, int toRow)
	{
		Robot robot = Tile(fromCol, fromRow).robot;
		Tile(fromCol, fromRow).robot = null;
		Tile(toCol, toRow).robot = robot;
		robot.currentTile = Tile(toCol, toRow);
		robot.transform.position = Tile(toCol, toRow).transform.position;
		return robot;
	}

	/// <summary>Takes a robot off the board, as a capture would.</summary>
	public static void Remove(int col, int row)
	{
		UnityEngine.Object.Destroy(Tile(col, row).robot.gameObject);
		Tile(col, row).robot = null;
	}
}
