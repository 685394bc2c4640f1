/*
 * Integer constants coding empty, white, black and king checkers pieces.
 */
using UnityEngine;

public class Checkers {
	public const int WHITE = 1;
	public const int BLACK = 2;
	public const int WKING = 3;
	public const int BKING = 4;
	public const int EMPTY = 0;
}
