/*
 * Names the phases a turn can be in; None is value 0.
 */
using UnityEngine;

public enum Turn
{
    None,
    WalkThrough,
    Explorer,
    ShowArrow,
    ExplorerMoving,
    Mummy,
    MummyMoving,
    CheckStair,
    MoveToChair,
    Lose
}
