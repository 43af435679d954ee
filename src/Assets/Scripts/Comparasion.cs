/*
 * Enumerates comparison outcomes as integer codes, with Empty set to -1.
 */
using UnityEngine;

public enum Comparasion {
	Empty = -1,
	Circle = 0,
	Less = 1,
	LessOne = 2,
	Same = 3,
	More = 4,
	MoreOne = 5,
	ColorSame = 6,
	ColorDiff = 7
}
