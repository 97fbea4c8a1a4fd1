/*
 * Marks what a map cell holds, as a set of combinable flags.
 */
using UnityEngine;
using System;

/// <summary>
/// Each value is one bit, so WallTop | Key gives 1 + 128 = 129.
/// </summary>
[Flags]
public enum ItemType
{
    WallTop = (1 << 0),
    WallRight = (1 << 1),
    StairNorth = (1 << 2),
    StairEast = (1 << 3),
    StairSouth = (1 << 4),
    StairWest = (1 << 5),
    Trap = (1 << 6),
    Key = (1 << 7),
    GateTop = (1 << 8),
    BitFence = (1 << 9)
}
