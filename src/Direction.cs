/*
 * Four movement directions plus Stand; Up is 0, the default value.
 */
using UnityEngine;

public enum Direction
{
    Up,
    Right,
    Down,
    Left,
    Stand
}
