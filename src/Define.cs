/*
 * Four speed values ordered from slowest to fastest, fixed once the type is initialized.
 */
using UnityEngine;

public class Define
{
	public static readonly float SPEED_LOW = 0.5f;
	public static readonly float SPEED_NORMAL = 1.5f;
	public static readonly float SPEED_FAST = 2.5f;
	public static readonly float SPEED_VERY_FAST = 6.5f;
}
