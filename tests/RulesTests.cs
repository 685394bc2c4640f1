using System.Collections.Generic;
using Xunit;

/// <summary>
/// The rules the computer player rests on, through Move and Engine. Boards are [column, row].
/// </summary>
public class RulesTests
{
	static int[,] Board(params (int col, int row, int piece)[] pieces)
	{
		int[,] board = new int[8, 8];
		foreach (var p in pieces) board[p.col, p.row] = p.piece;
		return board;
	}

	[Fact]
	public void ACaptureIsForcedOverAPlainMove()
	{
		int[,] board = Board((2, 2, Checkers.WHITE), (3, 3, Checkers.BLACK), (6, 0, Checkers.WHITE));
		List<int[]> moves = Move.generate_moves(board, Checkers.WHITE);
		Assert.Equal(new[] { new[] { 2, 2, 4, 4 } }, moves);
	}

	[Fact]
	public void ADoubleJumpIsPackedAndAppliesBothHops()
	{
		int[,] board = Board((5, 2, Checkers.WHITE), (4, 3, Checkers.BLACK), (2, 5, Checkers.BLACK));
		List<int[]> moves = Move.generate_moves(board, Checkers.WHITE);
		Assert.Equal(new[] { new[] { 5, 2, 13, 64 } }, moves);

		Move.move_board(board, moves[0]);
		Assert.Equal(Board((1, 6, Checkers.WHITE)), board);
	}

	[Fact]
	public void AManReachingTheFarRowIsCrowned()
	{
		int[,] red = Board((3, 6, Checkers.WHITE));
		Move.move_board(red, new[] { 3, 6, 4, 7 });
		Assert.Equal(Checkers.WKING, red[4, 7]);

		int[,] blue = Board((3, 1, Checkers.BLACK));
		Move.move_board(blue, new[] { 3, 1, 2, 0 });
		Assert.Equal(Checkers.BKING, blue[2, 0]);
	}

	[Fact]
	public void MiniMaxTakesTheCaptureWorthMore()
	{
		// Blue can take a red man at (3,3) or a crowned red piece at (5,3).
		int[,] board = Board((4, 4, Checkers.BLACK), (3, 3, Checkers.WHITE), (5, 3, Checkers.WKING), (0, 0, Checkers.WHITE));
		int[] result = new int[4];
		Engine.MiniMax(board, 0, 1, result, Checkers.BLACK, new int[1]);
		Assert.Equal(new[] { 4, 4, 6, 2 }, result);
	}

	[Fact]
	public void MiniMaxSeesFurtherAtHigherDepth()
	{
		// Blue's man at (4,4) either steps to (3,3), where red's man at (2,2) takes it, or to (5,3),
		// where nothing reaches it. Depth 1 sees no difference and takes the first; depth 3 sees the
		// loss.
		int[,] board = Board((4, 4, Checkers.BLACK), (2, 2, Checkers.WHITE), (0, 0, Checkers.WHITE));
		int[] shallow = new int[4], deep = new int[4];
		Engine.MiniMax(board, 0, 1, shallow, Checkers.BLACK, new int[1]);
		Engine.MiniMax(board, 0, 3, deep, Checkers.BLACK, new int[1]);
		Assert.Equal(new[] { 4, 4, 3, 3 }, shallow);
		Assert.NotEqual(new[] { 4, 4, 3, 3 }, deep);
	}

	[Fact]
	public void MiniMaxFillsResultOnlyWhenItSearchesAndCountsPositions()
	{
		int[,] board = Board((4, 4, Checkers.BLACK), (0, 0, Checkers.WHITE));
		int[] result = { 9, 9, 9, 9 };
		int[] counter = new int[1];
		Engine.MiniMax(board, 0, 0, result, Checkers.BLACK, counter);
		Assert.Equal(new[] { 9, 9, 9, 9 }, result);
		Assert.Equal(1, counter[0]);

		counter[0] = 0;
		Engine.MiniMax(board, 0, 1, result, Checkers.BLACK, counter);
		Assert.Equal(4, result[0]);
		Assert.Equal(3, counter[0]);
	}
}
