/*
 * Plays the Game scene through the World helpers. Each test restarts on fresh PlayerPrefs with
 * World.Start, reaches the board through the menu, then presses tiles by (column, row) and steps
 * frames so the robots finish moving. The assertions then read the board text, piece counts and
 * the Name text, which holds the name of the player whose turn it is. Mode 1 is two players, and
 * mode 0 puts the computer on blue.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The Game scene and the rules it rests on, played through Tile presses as the example's
/// scene 1 joins them. Squares are (column, row); red starts on rows 0-2.
/// </summary>
public class GameTests
{
	[Fact]
	public void StartPressedStoresTheNamesAndLoadsTheGameAfterTheFade()
	{
		World.Start();
		Menu menu = World.Find<Menu>("Menu");
		// Mode 1 is the mode in which World.StartGame also fills Player2Input.
		menu.OptionPressed(1);
		World.Find<UnityEngine.UI.InputField>("Player1Input").text = "Ann";
		// An empty second name is stored as "Player 2", as the last assertion shows.
		World.Find<UnityEngine.UI.InputField>("Player2Input").text = "";
		menu.StartPressed();
		// World.Run rounds seconds/0.02 to frames, so this is 100 frames with scene 0 still
		// active, and the next 10 frames load scene 1.
		World.Run(2);
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		World.Run(0.2f);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("Ann", PlayerPrefs.GetString("Player1Name"));
		Assert.Equal("Player 2", PlayerPrefs.GetString("Player2Name"));
	}

	[Fact]
	public void TheGameOpensWithTwelveRobotsEachAndUnlocksAfterTheIntro()
	{
		World.Start();
		World.StartGame(1);
		Assert.Equal(12, World.Count('r'));
		Assert.Equal(12, World.Count('b'));
		Assert.True(World.Active("MenuButton"));
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);
		Assert.Equal(new Vector3(3.5f, 8, -2.5f), Camera.main.transform.position);
		// A plain diagonal step moves red's man and passes the turn, so Name switches to Bob.
		World.Play(2, 2, 3, 3);
		Assert.Null(World.Tile(2, 2).robot);
		Assert.True(World.Tile(3, 3).robot.red);
		Assert.Equal("Bob", World.Find<TextMesh>("Name").text);
	}

	[Fact]
	public void AWrongSquareIsRefusedAndAPlainMoveIsRefusedWhileAJumpIsForced()
	{
		World.Start();
		World.StartGame(1);
		World.Play(2, 2, 3, 3);
		// (7,3) is not a diagonal step from (5,5), so it is refused and the blue robot stays put.
		World.Play(5, 5, 7, 3);
		Assert.False(World.Tile(5, 5).robot.red);
		// The refused move leaves (5,5) selected, so this one press moves it to (4,4), as row 5
		// and row 4 of the board below show.
		World.Press(4, 4);
		World.Run(6);

		// Red's man on (3,3) can now jump (4,4) to the empty (5,5). So both this plain move and
		// the next one are refused, and the board still shows (0,2) and (3,3) occupied.
		World.Play(0, 2, 1, 3);
		World.Play(3, 3, 2, 4);
		Assert.Equal(new[] { "7  b b b b", "6 b b b b ", "5  b b . b", "4 . . b . ", "3  . r . .", "2 r . r r " }, World.Board()[..6]);

		World.Play(3, 3, 5, 5);
		Assert.Equal(11, World.Count('b'));
		Assert.True(World.Tile(5, 5).robot.red);
		Assert.Equal("Bob", World.Find<TextMesh>("Name").text);
	}

	[Fact]
	public void AMultiJumpContinuesWithTheSameRobotAndCrowningEndsTheTurn()
	{
		World.Start();
		World.StartGame(1);
		// Clearing blue's corner gives red's later double jump a free landing square on the far
		// row.
		World.Remove(7, 7);
		World.Play(2, 2, 3, 3);
		World.Play(5, 5, 4, 4);
		World.Play(3, 3, 5, 5);
		// After taking (4,4), the robot on (5,5) can still jump (6,6), so the turn stays with Ann.
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);
		// Pressing another square mid-jump leaves the jumping robot on (5,5).
		World.Play(2, 6, 3, 5);
		Assert.True(World.Tile(5, 5).robot.red);

		World.Play(5, 5, 7, 7, 8);
		Assert.True(World.Tile(7, 7).robot.isCrowned);
		// 12 minus the removed (7,7), minus the two captured at (4,4) and (6,6), leaves 9. The
		// turn then passes even though the crowned robot has moved.
		Assert.Equal(9, World.Count('b'));
		Assert.Equal("Bob", World.Find<TextMesh>("Name").text);
	}

	[Fact]
	public void TakingTheLastRobotWinsTheGame()
	{
		World.Start();
		Game game = World.StartGame(1);
		// Leaves blue one robot, so red's single jump below takes the last one.
		World.Keep((5, 5), (2, 2), (0, 0));
		World.Play(2, 2, 3, 3);
		World.Play(5, 5, 4, 4);
		World.Play(3, 3, 5, 5);
		Assert.True(game.star.activeSelf);
		Assert.Equal("Ann won the game", World.Text("MessageText"));
	}

	[Fact]
	public void TheComputerAnswersEachRedMoveAndCaptures()
	{
		World.Start();
		World.StartGame(0);
		// Rows 7 to 4 hold blue's side. Once red has moved they must differ, which proves the
		// computer answered.
		string[] blueSide = World.Board()[..4];
		World.Play(2, 2, 3, 3);
		Assert.Equal(12, World.Count('b'));
		Assert.NotEqual(blueSide, World.Board()[..4]);

		// Red steps next to blue's side, and the computer's reply costs red a robot; the turn then
		// returns to Ann.
		World.Play(3, 3, 4, 4, 10);
		Assert.Equal(11, World.Count('r'));
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);
		Assert.Empty(StandIn.errors);
	}

	[Fact]
	public void TheComputerGoesOnJumpingWithTheSameRobot()
	{
		// Blue's man at (2,6) takes the crowned robot at (3,5) and then the man at (5,3), which blue's
		// man at (6,4) could take too.
		World.Start();
		World.StartGame(0);
		World.Relocate(2, 2, 3, 5).isCrowned = true;
		World.Relocate(4, 2, 5, 3);
		World.Relocate(7, 5, 6, 4);
		World.Keep((0, 0), (3, 5), (5, 3), (2, 6), (6, 4));
		World.Play(0, 0, 1, 1, 20);
		// Blue's (2,6) jumped to (4,4) and then to (6,2), so (6,4) is unmoved and only (1,1)
		// remains red.
		Assert.Equal(new[] { "7  . . . .", "6 . . . . ", "5  . . . .", "4 . . . b ", "3  . . . .", "2 . . . b ", "1  r . . .", "0 . . . . " }, World.Board());
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);
	}

	[Fact]
	public void WhenTheSearchGivesNoMoveTheComputerMovesARobotThatMay()
	{
		// An unknown difficulty searches no plies. Two blue robots can take red's man at (5,5), and the
		// first blue robot scanned, at (1,5), cannot.
		World.Start(() => PlayerPrefs.SetString("difficulty", "hard"));
		World.StartGame(0);
		World.Relocate(2, 2, 4, 4);
		World.Keep((0, 0), (4, 4), (1, 5), (4, 6), (6, 6));
		World.Play(4, 4, 5, 5, 10);
		// Blue's (4,6) took (5,5) and landed on (6,4), while (6,6) stayed where it was.
		Assert.Equal(new[] { "7  . . . .", "6 . . . b ", "5  b . . .", "4 . . . b ", "3  . . . .", "2 . . . . ", "1  . . . .", "0 r . . . " }, World.Board());
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);

		// The first blue robot scanned, at (0,4), is blocked.
		World.Start(() => PlayerPrefs.SetString("difficulty", "hard"));
		World.StartGame(0);
		World.Relocate(0, 2, 1, 3);
		World.Relocate(1, 5, 0, 4);
		World.Keep((2, 2), (1, 3), (6, 0), (0, 4), (5, 7));
		// Blue's (0,4) can neither step nor jump past (1,3) and (2,2), so row 7 emptying shows
		// that the robot on (5,7) moved instead.
		World.Play(6, 0, 7, 1, 10);
		Assert.Equal("7  . . . .", World.Board()[0]);
		Assert.Equal("Ann", World.Find<TextMesh>("Name").text);
		Assert.Empty(StandIn.errors);
	}

	[Fact]
	public void TheMenuButtonsGoBackToTheMenuWhereTheAdIsShown()
	{
		World.Start();
		Game game = World.StartGame(1);
		StringWriter output = new StringWriter();
		System.Console.SetOut(output);
		game.MenuButtonClick();
		World.Run(2.2f);
		System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.Contains("interstitial", output.ToString());

		World.StartGame(1);
		// The game is started again from the menu this scene change reached. The network manager's
		// button returns to scene 0 within 20 frames.
		World.Find<MyNetworkManager>("NetworkManager").MenuButtonPressed();
		World.Run(0.4f);
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.True(World.Active("OnePlayerButton"));
	}
}
