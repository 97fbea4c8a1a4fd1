/*
 * Four speed levels, ordered from Low (0) to VeryFast (3).
 */
using UnityEngine;

public enum Speed
{
    Low, Normal, Fast, VeryFast
}
