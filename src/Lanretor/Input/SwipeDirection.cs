/*
 * Bit flags, so directions combine with |; Cardinal is the four straight directions, without
 * diagonals.
 */
using System;

namespace Lanretor.Input
{
	[Flags]
	public enum SwipeDirection
	{
		None = 0,
		Right = 1 << 0,
		Left = 1 << 1,
		Up = 1 << 2,
		Down = 1 << 3,
		UpRight = 1 << 4,
		UpLeft = 1 << 5,
		DownRight = 1 << 6,
		DownLeft = 1 << 7,
		Cardinal = Up | Down | Left | Right
	}
}
