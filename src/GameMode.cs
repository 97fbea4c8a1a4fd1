/*
 * Lists the three game modes; Classic, value 0, is the default.
 */
using UnityEngine;

public enum GameMode
{
    Classic,
    Adventure,
    BuildMap
}
