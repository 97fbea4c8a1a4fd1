/*
 * Lists the colour choices for log messages; Default comes first, so it is zero.
 */
using UnityEngine;

namespace BRIVETO.Logging
{
    public enum LogColor
    {
        Default,
        DarkYellow,
        DarkOrange,
        DarkRed,
        Black,
        DarkCyan,
        Red,
        DarkGreen,
    }
}
