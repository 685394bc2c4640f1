using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Move.
/// </summary>
public class Move
{
	/// <summary>
	/// Result codes. INCOMPLETEMOVE marks a capture after which the same piece may still have to
	/// jump again.
	/// </summary>
	private const int LEGALMOVE = 1;
	private const int ILLEGALMOVE = 2;
	private const int INCOMPLETEMOVE = 3;

	/// <summary>
	/// Determines whether the player to move has no moves left.
	/// </summary>
	/// <returns><c>true</c> if no moves are left, <c>false</c> otherwise.</returns>
	/// <param name="position">Position.</param>
	/// <param name="toMove">To move.</param>
	private static bool noMovesLeft(int[,]position, int toMove)
	{
		for(int i=0; i<8; i++)
		{
			for(int j=0; j<8; j++)
			{
				// True only when i+j is odd, so only the playable dark squares are scanned.
				if((i+j)/2f != ((i+j)/2))
				{
					if(toMove==Checkers.WHITE)
					{
						if(position[i,j] == Checkers.WHITE || position[i,j] == Checkers.WKING)
						{
							if(canWalk(position, i, j))
							{
								return false;
							}
							if(canCapture(position, i, j))
							{
								return false;
							}
						}
					}
					if(toMove==Checkers.BLACK)
					{
						if(position[i,j] == Checkers.BLACK || position[i,j] == Checkers.BKING)
						{
							if(canWalk(position, i, j))
							{
								return false;
							}
							if(canCapture(position, i, j))
							{
								return false;
							}
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Applies the move.
	/// </summary>
	/// <returns>The move result: legal, illegal or incomplete.</returns>
	/// <param name="position">Position.</param>
	/// <param name="start_i">Start_i.</param>
	/// <param name="start_j">Start_j.</param>
	/// <param name="end_i">End_i.</param>
	/// <param name="end_j">End_j.</param>
	private static int ApplyMove(int [,] position, int start_i, int start_j, int end_i, int end_j)
	{
		// The turn comes from the piece on the start square, so this never rejects moving the
		// wrong side's piece.
		int ret = IsMoveLegal(position, start_i, start_j, end_i, end_j, color(position[start_i, start_j]));
		if( ret != ILLEGALMOVE )
		{
			if( Mathf.Abs(end_i - start_i) == 1)
			{
				position[end_i, end_j] = position[start_i, start_j];
				position[start_i, start_j] = Checkers.EMPTY;
			}
			else
			{
				// A jump spans two squares, so the midpoint is the captured square. Example:
				// (2,1)->(4,3) clears (3,2).
				position[(start_i+end_i)/2, (start_j+end_j)/2] = Checkers.EMPTY;
				position[end_i, end_j] = position[start_i, start_j];
				position[start_i, start_j] = Checkers.EMPTY;
			}
			
			// Checked before crowning, so a man that is crowned on its landing square is tested
			// for further jumps as a man.
			if(ret == INCOMPLETEMOVE && !canCapture(position, end_i, end_j))
			{
				ret = LEGALMOVE;	//no further capture from the landing square
			}
			
			if( position[end_i, end_j] == Checkers.WHITE && end_j == 7) //piece is white and has reached the bottom row
			{
				position[end_i, end_j] = Checkers.WKING;
			}
			else if( position[end_i, end_j] == Checkers.BLACK && end_j == 0) 	//piece is black and has reached the top row
			{
				position[end_i, end_j] = Checkers.BKING;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Determines whether the move from start to end is legal for the given turn.
	/// </summary>
	/// <returns>The move result: legal, illegal or incomplete.</returns>
	/// <param name="position">Position.</param>
	/// <param name="start_i">Start_i.</param>
	/// <param name="start_j">Start_j.</param>
	/// <param name="end_i">End_i.</param>
	/// <param name="end_j">End_j.</param>
	/// <param name="turn">Turn.</param>
	private static int IsMoveLegal( int[,] position, int start_i, int start_j, int end_i, int end_j, int turn)
	{
		if( !inRange(start_i, start_j) || !inRange(end_i, end_j) )
		{
			return ILLEGALMOVE;
		}

		if( position[end_i, end_j] != Checkers.EMPTY)
		{
			return ILLEGALMOVE;
		}
		
		// Any walk is refused while the same side has some capture, which enforces the compulsory
		// capture.
		if( Mathf.Abs(start_i-end_i) == 1)	//simple walk move
		{
			switch(position[start_i,start_j])
			{
			case Checkers.WHITE:
			case Checkers.WKING:
				for(int i=0; i<8; i++)
				{
					for(int j=0; j<8; j++)
					{
						if(position[i,j] == Checkers.WHITE || position[i,j] == Checkers.WKING)
						{
							if(canCapture(position, i, j))
							{
								return ILLEGALMOVE;
							}
						}
					}
				}
				break;
			case Checkers.BLACK:
			case Checkers.BKING:
				for(int i=0; i<8; i++)
				{
					for(int j=0; j<8; j++)
					{
						if(position[i,j] == Checkers.BLACK || position[i,j] == Checkers.BKING)
						{
							if(canCapture(position, i, j))
							{
								return ILLEGALMOVE;
							}
						}
					}
				}
				break;
			}

			switch(position[start_i,start_j])
			{
			case Checkers.WHITE:
				if(end_j-start_j==1)
				{
					return LEGALMOVE;
				}
				break;
				
			case Checkers.BLACK:
				if(end_j-start_j==-1)
				{
					return LEGALMOVE;
				}
				break;
				
			case Checkers.WKING:
			case Checkers.BKING:
				if(Mathf.Abs(end_j-start_j)==1)
				{
					return LEGALMOVE;
				}
			break;
			}
			return ILLEGALMOVE;
		}
		else if( Mathf.Abs(start_i-end_i) == 2) 	//capture move
		{
			int middle_i = (start_i+end_i)/2;
			int middle_j = (start_j+end_j)/2;
			int middle_piece = position[middle_i, middle_j];
			
			if(turn == Checkers.WHITE)	//white
			{
				if( middle_piece != Checkers.BLACK && middle_piece != Checkers.BKING )	//not moving past an enemy piece
				{
					return ILLEGALMOVE;
				}
			}
			else
			{
				if( middle_piece != Checkers.WHITE && middle_piece != Checkers.WKING )	//not moving past an enemy piece
				{
					return ILLEGALMOVE;
				}
			}

			switch(position[start_i,start_j])
			{
			case Checkers.WHITE:
				if( (end_j-start_j)!=2 )
				{
					return ILLEGALMOVE;
				}
				break;
		
			case Checkers.BLACK:
				if( (end_j-start_j)!=-2 )
				{
					return ILLEGALMOVE;
				}
				break;
		
			case Checkers.WKING:
			case Checkers.BKING:
				if( Mathf.Abs(end_j-start_j)!=2 )
				{
					return ILLEGALMOVE;
				}
			break;
			}
			// A legal capture always reports INCOMPLETEMOVE; ApplyMove downgrades it once no
			// further jump exists.
			return INCOMPLETEMOVE; //a capture may be followed by further captures
		}
		else
		{
			return ILLEGALMOVE;
		}
	}
	
	/// <summary>
	/// Determines whether the simple walk from start to end is legal.
	/// </summary>
	/// <returns>The move result: legal or illegal.</returns>
	/// <param name="position">Position.</param>
	/// <param name="start_i">Start_i.</param>
	/// <param name="start_j">Start_j.</param>
	/// <param name="end_i">End_i.</param>
	/// <param name="end_j">End_j.</param>
	/// <param name="turn">Turn.</param>
	private static int IsWalkLegal( int[,] position, int start_i, int start_j, int end_i, int end_j, int turn)
	{
		if( !inRange(start_i, start_j) || !inRange(end_i, end_j) )
		{
			return ILLEGALMOVE;
		}

		if( position[end_i, end_j] != Checkers.EMPTY)
		{
			return ILLEGALMOVE;
		}
		
		if( Mathf.Abs(start_i-end_i) == 1)	//simple walk move
		{
			switch(position[start_i,start_j])
			{
			case Checkers.WHITE:
				if(end_j-start_j==1)
				{
					return LEGALMOVE;
				}
				break;
				
			case Checkers.BLACK:
				if(end_j-start_j==-1)
				{
					return LEGALMOVE;
				}
				break;
				
			case Checkers.WKING:
			case Checkers.BKING:
				if(Mathf.Abs(end_j-start_j)==1)
				{
					return LEGALMOVE;
				}
			break;
			}
			
			return ILLEGALMOVE;
		}
		else
		{
			return ILLEGALMOVE;
		}
	}
	
	/// <summary>
	/// Determines whether there are any capture moves for the player.
	/// </summary>
	/// <returns><c>true</c> if this instance can capture the specified position toMove; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="toMove">To move.</param>
	private static bool canCapture(int[,] position, int toMove)
	{
		for(int i=0; i<8; i++)
		{
			for(int j=0; j<8; j++)
			{
				if(color(position[i,j])==toMove)
				{
					if(canCapture(position, i, j))
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance can capture the specified position i j.
	/// </summary>
	/// <returns><c>true</c> if this instance can capture the specified position i j; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool canCapture(int [,] position, int i, int j)
	{
		switch( position[i,j] )
		{
		case Checkers.WHITE:
			if(i+2<8 && j+2<8)
			{
				if( (position[i+1,j+1] == Checkers.BLACK || position[i+1,j+1] == Checkers.BKING) && position[i+2,j+2] == Checkers.EMPTY)
				{
					return true;
				}
			}
			if(i-2>-1 && j+2<8)
			{
				if( (position[i-1,j+1] == Checkers.BLACK || position[i-1,j+1] == Checkers.BKING) && position[i-2,j+2] == Checkers.EMPTY)
				{
					return true;
				}
			}
		break;
			
		case Checkers.BLACK:
			if(i+2<8 && j-2>-1)
			{
				if( (position[i+1,j-1] == Checkers.WHITE || position[i+1,j-1] == Checkers.WKING) && position[i+2,j-2] == Checkers.EMPTY)
				{
					return true;
				}
			}
			if(i-2>-1 && j-2>-1)
			{
				if( (position[i-1,j-1] == Checkers.WHITE || position[i-1,j-1] == Checkers.WKING) && position[i-2,j-2] == Checkers.EMPTY)
				{
					return true;
				}
			}
			break;

		case Checkers.WKING:
			if(i+2<8)
			{
				if(j+2<8)
				{
					if( (position[i+1,j+1] == Checkers.BLACK || position[i+1,j+1] == Checkers.BKING) && position[i+2,j+2] == Checkers.EMPTY)
					{
						return true;
					}
				}
				if(j-2>-1)
				{
					if( (position[i+1,j-1] == Checkers.BLACK || position[i+1,j-1] == Checkers.BKING) && position[i+2,j-2] == Checkers.EMPTY)
					{
						return true;
					}
				}
			}
			if(i-2>-1)
			{
				if(j+2<8)
				{
					if( (position[i-1,j+1] == Checkers.BLACK || position[i-1,j+1] == Checkers.BKING) && position[i-2,j+2] == Checkers.EMPTY)
					{
						return true;
					}
				}
				if(j-2>-1)
				{
					if( (position[i-1,j-1] == Checkers.BLACK || position[i-1,j-1] == Checkers.BKING) && position[i-2,j-2] == Checkers.EMPTY)
					{
						return true;
					}
				}
			}
		break;
			
		case Checkers.BKING:
			if(i+2<8)
			{
				if(j+2<8)
				{
					if( (position[i+1,j+1] == Checkers.WHITE || position[i+1,j+1] == Checkers.WKING) && position[i+2,j+2] == Checkers.EMPTY)
					{
						return true;
					}
				}
				if(j-2>-1)
				{
					if( (position[i+1,j-1] == Checkers.WHITE || position[i+1,j-1] == Checkers.WKING) && position[i+2,j-2] == Checkers.EMPTY)
					{
						return true;
					}
				}
			}
			if(i-2>-1)
			{
				if(j+2<8)
				{
					if( (position[i-1,j+1] == Checkers.WHITE || position[i-1,j+1] == Checkers.WKING) && position[i-2,j+2] == Checkers.EMPTY)
					{
						return true;
					}
				}
				if(j-2>-1)
				{
					if( (position[i-1,j-1] == Checkers.WHITE || position[i-1,j-1] == Checkers.WKING) && position[i-2,j-2] == Checkers.EMPTY)
					{
						return true;
					}
				}
			}
		break;
		}
		return false;
	}
			
			
	/// <summary>
	/// Determines whether this instance can walk the specified position i j.
	/// </summary>
	/// <returns><c>true</c> if this instance can walk the specified position i j; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool canWalk(int [,] position, int i, int j)
	{
		switch( position[i,j] )
		{
		case Checkers.WHITE:
			if( isEmpty(position, i+1, j+1) || isEmpty(position, i-1, j+1) )
			{
				return true;
			}
		break;
			
		case Checkers.BLACK:
			if( isEmpty(position, i+1, j-1) || isEmpty(position, i-1, j-1) )
			{
				return true;
			}
		break;
			
		case Checkers.WKING:
		case Checkers.BKING:
			if( isEmpty(position, i+1, j+1) || isEmpty(position, i+1, j-1) ||
				isEmpty(position, i-1, j+1) || isEmpty(position, i-1, j-1) )
			{
				return true;
			}
		break;
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance is empty the specified position i j.
	/// </summary>
	/// <returns><c>true</c> if this instance is empty the specified position i j; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool isEmpty(int[,] position, int i, int j)
	{
		if(i>-1 && i<8 && j>-1 && j<8 && position[i, j] == Checkers.EMPTY)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is white the specified position i j.
	/// </summary>
	/// <returns><c>true</c> if this instance is white the specified position i j; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool isWhite(int[,] position, int i, int j)
	{
		if(i>-1 && i<8 && j>-1 && j<8 && color(position[i, j]) == Checkers.WHITE)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is black the specified position i j.
	/// </summary>
	/// <returns><c>true</c> if this instance is black the specified position i j; otherwise, <c>false</c>.</returns>
	/// <param name="position">Position.</param>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool isBlack(int[,] position, int i, int j)
	{
		if(i>-1 && i<8 && j>-1 && j<8 && (color(position[i, j]) == Checkers.BLACK))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Color the specified piece.
	/// </summary>
	/// <returns>1 for white, 2 for black, 0 for empty.</returns>
	/// <param name="piece">Piece.</param>
	public static int color( int piece )
	{
		switch( piece )
		{
		case Checkers.WHITE:
		case Checkers.WKING:
			return Checkers.WHITE;
			
		case Checkers.BLACK:
		case Checkers.BKING:
			return Checkers.BLACK;
			
		default:
			return Checkers.EMPTY;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is in range the specified i and j.
	/// </summary>
	/// <returns><c>true</c> if the index is within the range of the board; <c>false</c> otherwise.</returns>
	/// <param name="i">The index.</param>
	/// <param name="j">J.</param>
	private static bool inRange(int i, int j)
	{
		return i>-1 && i<8 && j>-1 && j<8;
	}

	/// <summary>
	/// Each entry is {start_i, start_j, dest_i, dest_j}. For a multi-jump the destinations are
	/// packed as decimal digits: the first landing square is in the units, the next one in the
	/// tens, and so on. Example: (5,2)-&gt;(3,4)-&gt;(1,6) gives {5,2,13,64}.
	/// </summary>
	public static List<int[]> generate_moves(int[,] board, int turn)
	{
		List<int[]> list = new List<int[]>();
		int result;
		
		for(int i=7;i>=0;i--)
		{
			for(int j=0; j<8; j++)
			{
				if(turn==color(board[i,j]))
				{
					// If this side has any capture anywhere, only captures are listed for every
					// piece.
					if(canCapture(board, turn))
					{
						// c and d take only -2 and +2: the four jump diagonals.
						for(int c=-2; c<=2; c+=4)
						{
							for(int d=-2; d<=2; d+=4)
							{
								result = Move.IsMoveLegal(board, i, j, i+c, j+d, turn);
								if(result == INCOMPLETEMOVE) //capture
								{
									int [] moves = new int[4];
									moves[0]=i;
									moves[1]=j;
									moves[2]=i+c;
									moves[3]=j+d;
									// Applied on a copy so that the board passed in is left
									// untouched.
									int [,]new_board = Engine.copy_board(board);
									result = Move.ApplyMove(new_board, i, j, i+c, j+d);
									if(result == INCOMPLETEMOVE) //see if it's a double capture
									{
										forceCaptures(new_board, turn, moves, list, 10);
									}
									else
									{
										list.Add(moves); //add the move to the itinerary
									}
								}
							}
						}
					}
					else
					{
						// The bounds c<=2 with step 2 give -1 and +1 only: the four neighbouring
						// diagonals.
						for(int c=-1; c<=2; c+=2)
						{
							for(int d=-1; d<=2; d+=2)
							{
								if(Move.inRange(i+c,j+d))
								{
									result = Move.IsWalkLegal(board, i, j, i+c, j+d, turn);
									if(result == LEGALMOVE) //walk
									{
										int [] moves = new int[4];
										moves[0]=i;
										moves[1]=j;
										moves[2]=i+c;
										moves[3]=j+d;
										list.Add(moves); //add the move to the itinerary
									}
								}
							}
						}
					}
				}
			}
		}
		return list;
	}
		
	/// <summary>
	/// Reads the packed destinations from the units digit upward, applying each hop from the
	/// previous landing square. Example: 13/64 applies (5,2)-&gt;(3,4), then (3,4)-&gt;(1,6). The
	/// board is modified in place.
	/// </summary>
	public static void move_board(int[,] board, int[] move)
	{
		int origin_i = move[0];
		int origin_j = move[1];

		for(int dest_i = move[2], dest_j = move[3]; dest_i > 0 || dest_j > 0; dest_i /= 10, dest_j /= 10)
		{
			ApplyMove(board, origin_i, origin_j, dest_i % 10, dest_j % 10);
			origin_i = dest_i % 10;
			origin_j = dest_j % 10;
		}
	}

	/// <summary>
	/// Extends the chain from its newest landing square; inc is the decimal place for the next hop
	/// (10, 100, ...). Each branch of a jump works on its own board copy, so every complete path
	/// becomes a separate entry.
	/// </summary>
	private static void forceCaptures(int[,] board, int turn, int[] move, List<int[]> moves_list, int inc)
	{
		int origin_i = move[2];
		int origin_j = move[3];
		// Strips the lower digits to get the highest, newest landing square. Example: 13 becomes
		// 1.
		while(origin_i > 7 || origin_j > 7)
		{
			origin_i /= 10;
			origin_j /= 10;
		}
		for(int c=-2; c<=2; c+=4)
		{
			for(int d=-2; d<=2; d+=4)
			{
				if(Move.inRange(origin_i+c,origin_j+d))
				{
					int [,]new_board = Engine.copy_board(board);
					int result = Move.ApplyMove(new_board, origin_i, origin_j, origin_i+c, origin_j+d);
					// The hop's result is LEGALMOVE when it is a capture that has no further jump
					// after it, so the chain ends here and is recorded.
					if(result == LEGALMOVE) //walk
					{
						int [] true_move = new int[] {	move[0],
														move[1],
														move[2] + ((origin_i+c) * inc),
														move[3] + ((origin_j+d) * inc) };
						moves_list.Add(true_move);
					}
					else if(result == INCOMPLETEMOVE) //capture
					{
						int [] true_move = new int[] {	move[0],
														move[1],
														move[2] + ((origin_i+c) * inc),
														move[3] + ((origin_j+d) * inc) };
						
						forceCaptures(new_board, turn, true_move, moves_list, inc * 10);
					}
				}
			}
		}
	}
	
}
