using System.Collections.Generic;

/// <summary>
/// The computer player: a minimax search over Move's rules. Boards use the Checkers codes and are
/// indexed [column, row], as in Move.
/// </summary>
public class Engine
{
	/// <summary>
	/// A man is worth 3, a crowned piece 5.
	/// </summary>
	private const int MAN = 3;
	private const int KING = 5;
	private const int LOSS = 10000;

	public static int[,] copy_board(int[,] board)
	{
		return (int[,])board.Clone();
	}

	/// <summary>
	/// Searches maxDepth plies ahead, turns alternating 1 and 2, and returns the score of the board
	/// for the side to move (turn). A side with no moves has lost. At depth 0 the best move is written
	/// into result as Move packs it; with maxDepth 0 result is left as it is. counter[0] counts the
	/// positions looked at.
	/// </summary>
	public static int MiniMax(int[,] board, int depth, int maxDepth, int[] result, int turn, int[] counter)
	{
		counter[0]++;
		if(depth >= maxDepth)
		{
			return evaluate(board, turn);
		}

		List<int[]> moves = Move.generate_moves(board, turn);
		if(moves.Count == 0)
		{
			// Losing later is better than losing now.
			return -LOSS + depth;
		}

		int best = int.MinValue;
		foreach(int[] move in moves)
		{
			int[,] new_board = copy_board(board);
			Move.move_board(new_board, move);
			int score = -MiniMax(new_board, depth + 1, maxDepth, result, turn == Checkers.WHITE ? Checkers.BLACK : Checkers.WHITE, counter);
			if(score > best)
			{
				best = score;
				if(depth == 0)
				{
					System.Array.Copy(move, result, 4);
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Material of the side to move less that of the other side.
	/// </summary>
	private static int evaluate(int[,] board, int turn)
	{
		int score = 0;
		for(int i=0; i<8; i++)
		{
			for(int j=0; j<8; j++)
			{
				int piece = board[i, j];
				if(piece == Checkers.EMPTY)
				{
					continue;
				}
				int value = (piece == Checkers.WKING || piece == Checkers.BKING) ? KING : MAN;
				score += Move.color(piece) == turn ? value : -value;
			}
		}
		return score;
	}
}
