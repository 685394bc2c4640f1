/*
 * Drives scene 0 through Menu's handlers and checks what they show and what they store in
 * PlayerPrefs. This covers the defaults after a fresh start, the fields each mode shows, the
 * difficulty arrows, the forced-jumps tick, the rate button and the language choice, which has to
 * carry into the Game scene too. A field counts as shown only while GameObject.Find finds it by
 * path.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu, through Menu as the example's scene 0 joins it.
/// </summary>
public class MenuTests
{
	[Fact]
	public void TheMenuOpensWithDefaultsNamedLanguagesAndRobots()
	{
		World.Start();
		Assert.Equal("medium", PlayerPrefs.GetString("difficulty"));
		Assert.Equal(1, PlayerPrefs.GetInt("ForcedJumps"));
		// A fresh start already counts as 1, so each start adds one to RateCount.
		Assert.Equal(1, PlayerPrefs.GetInt("RateCount"));
		// Each language entry shows its own name in that language.
		Assert.Equal("español", World.Text("Spanish/name"));
		Assert.Equal("Player 1", World.Find<Menu>("Menu").player1Input.GetComponent<InputField>().text);
		Assert.True(World.Active("OnePlayerButton"));
		Assert.False(World.Active("RateButton"));

		Transform mover = GameObject.Find("MenuRobot2").transform;
		// Steps 20 ms frames, at most 300 of them (6 s), until the robot is within 0.01 of its
		// target.
		for (int i = 0; i < 300 && Vector3.Distance(mover.position, new Vector3(4, 0, 3)) > 0.01f; i++) World.Run(0.02f);
		Assert.True(Vector3.Distance(mover.position, new Vector3(4, 0, 3)) < 0.01f);
		World.Run(6);
		Assert.StartsWith("Idle", World.Find<Animator>("MenuRobot1").state);
		Assert.Empty(StandIn.errors);
	}

	[Fact]
	public void EachModeShowsItsFieldsAndBackReturns()
	{
		World.Start();
		Menu menu = World.Find<Menu>("Menu");
		menu.OptionPressed(1);
		// Two players show the second name and forced jumps but no difficulty.
		Assert.True(World.Active("Player2Input") && World.Active("ForcedJumpsLabel") && !World.Active("DifficultyLabel"));
		menu.BackPressed();
		menu.OptionPressed(2);
		// The online mode shows only the player's name, labelled "Name".
		Assert.Equal("Name", World.Text("Player1Label"));
		Assert.False(World.Active("Player2Input") || World.Active("ForcedJumpsLabel") || World.Active("DifficultyLabel"));
		menu.BackPressed();
		menu.OptionPressed(0);
		Assert.True(World.Active("DifficultyLabel") && !World.Active("Player2Input"));
		menu.BackPressed();
		Assert.True(World.Active("OnePlayerButton") && !World.Active("StartButton") && !World.Active("Player1Input"));
		// Back clears the chosen mode, storing -1.
		Assert.Equal(-1, PlayerPrefs.GetInt("GameMode"));
	}

	[Fact]
	public void TheArrowsStepTheDifficultyAndHideAtTheEnds()
	{
		World.Start();
		Menu menu = World.Find<Menu>("Menu");
		menu.OptionPressed(0);
		// From the default of medium, one step left reaches easy. The left arrow hides there, and
		// another press keeps easy.
		menu.LeftArrowClicked();
		Assert.Equal("Easy", World.Text("DifficultyValueLabel"));
		Assert.False(World.Active("LeftArrow"));
		menu.LeftArrowClicked();
		Assert.Equal("easy", PlayerPrefs.GetString("difficulty"));
		menu.RightArrowClicked();
		// Two steps right go from easy through medium to difficult. The label is capitalised while
		// the stored value is lower-case.
		menu.RightArrowClicked();
		Assert.Equal("Difficult", World.Text("DifficultyValueLabel"));
		Assert.Equal("difficult", PlayerPrefs.GetString("difficulty"));
		Assert.True(World.Active("LeftArrow") && !World.Active("RightArrow"));
	}

	[Fact]
	public void ForcedJumpsToggleTheTickAndTheSetting()
	{
		World.Start();
		Menu menu = World.Find<Menu>("Menu");
		menu.OptionPressed(1);
		// ForcedJumps starts at 1, so this sprite is the ticked one.
		Sprite ticked = World.Find<Image>("ForcedJumpsImage").sprite;
		menu.ForcedJumpsPressed();
		Assert.Equal(0, PlayerPrefs.GetInt("ForcedJumps"));
		Assert.NotEqual(ticked, World.Find<Image>("ForcedJumpsImage").sprite);
		menu.ForcedJumpsPressed();
		Assert.Equal(1, PlayerPrefs.GetInt("ForcedJumps"));
		Assert.Equal(ticked, World.Find<Image>("ForcedJumpsImage").sprite);
	}

	[Fact]
	public void TheRateButtonShowsFromTheTenthStartUntilPressed()
	{
		// The start adds one, so a preset of 8 gives 9 (hidden) and a preset of 9 gives 10
		// (shown).
		World.Start(() => PlayerPrefs.SetInt("RateCount", 8));
		Assert.False(World.Active("RateButton"));
		World.Start(() => PlayerPrefs.SetInt("RateCount", 9));
		Assert.True(World.Active("RateButton"));

		StringWriter output = new StringWriter();
		System.Console.SetOut(output);
		World.Find<Menu>("Menu").RateButtonPressed();
		System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		// Rating writes a store link to the console and hides the button.
		Assert.Contains("market://details?id=", output.ToString());
		Assert.False(World.Active("RateButton"));

		// Even with the count past ten, the button stays hidden after the round trip through the
		// game, because the earlier press is remembered.
		PlayerPrefs.SetInt("RateCount", 20);
		World.Find<Menu>("Menu").OptionPressed(1);
		World.Find<Menu>("Menu").StartPressed();
		World.Run(3);
		World.Find<Game>("Game").MenuButtonClick();
		World.Run(3);
		Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		Assert.False(World.Active("RateButton"));
	}
}

/// <summary>
/// Switches the language in the menu and checks that labels, fonts, the stored code and the Game
/// scene's texts follow it.
/// </summary>
public class LanguageTests
{
	[Fact]
	public void AChosenLanguageShowsEveryTextItsFontAndIsRemembered()
	{
		World.Start();
		Menu menu = World.Find<Menu>("Menu");
		menu.LanguageButtonPressed();
		// A press and release on the Spanish entry chooses it.
		menu.LanguageDown(World.Find<Text>("Spanish/name"));
		menu.LanguageUp(World.Find<Text>("Spanish/name"));
		menu.OptionPressed(0);
		Assert.Equal(new[] { "Jugador 1", "Empezar", "Dificultad", "Media", "Saltos obligatorios" },
			new[] { "Player1Label", "StartButton/Text", "DifficultyLabel", "DifficultyValueLabel", "ForcedJumpsLabel" }.Select(World.Text));
		Assert.Equal("es", PlayerPrefs.GetString("language"));

		menu.LanguageUp(World.Find<Text>("Thai/name"));
		Assert.Equal("ระดับความยาก", World.Text("DifficultyLabel"));
		// Thai also swaps the label's font, not only its text.
		Assert.Equal("thai", World.Find<Text>("DifficultyLabel").font.name);

		// A language stored before start carries into the Game scene. The leave message puts the
		// player's name before the Arabic phrase.
		World.Start(() => PlayerPrefs.SetString("language", "ar"));
		Game game = World.StartGame(0);
		Assert.Equal("القائمة", World.Text("MenuButton"));
		game.LeaveGame();
		Assert.Equal("Ann غادر اللعبة", World.Text("MessageText"));
	}
}
