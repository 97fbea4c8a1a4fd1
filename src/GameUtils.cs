/*
 * Static helpers for the game. They build a seconds-based time stamp and readable duration text,
 * restart DOTween animations found under a GameObject, and move transforms in x and y while
 * keeping z or changing only z. LinearLerp steps a fixed distance toward a target. The methods
 * share no state and can be called in any order.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class GameUtils
{
    public GameUtils()
    {
    }

    /// <summary>
    /// Whole seconds from DateTime.Now ticks, in local time and not Unix time.
    /// </summary>
    public static long TimeStamp()
    {
        return DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
    }

    public static void PlayDOTween(GameObject go)
    {
        // GetComponentsInChildren includes the GameObject itself as well as its active children.
        DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
        if (anims != null)
        {
            for (int i = 0, iMax = anims.Length; i < iMax; i++)
            {
                DOTweenAnimation anim = anims[i];
                // The old tween is rewound to its start state and killed before a new one is
                // built, so replaying restarts from the beginning instead of resuming. An
                // animation that is not valid stays killed and is not played again.
                anim.tween.Rewind();
                anim.tween.Kill();
                if (anim.isValid)
                {
                    anim.CreateTween();
                    anim.tween.Play();
                }
            }
        }
    }

    /// <summary>
    /// Works like the overload above, but only restarts animations whose id equals the given
    /// string.
    /// </summary>
    public static void PlayDOTween(GameObject go, string id)
    {
        DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
        if (anims != null)
        {
            for (int i = 0, iMax = anims.Length; i < iMax; i++)
            {
                DOTweenAnimation anim = anims[i];
                if (anim.id == id)
                {
                    anim.tween.Rewind();
                    anim.tween.Kill();
                    if (anim.isValid)
                    {
                        anim.CreateTween();
                        anim.tween.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies only x and y, so the transform's current z is kept.
    /// </summary>
    public static void SetPositionIgnoreZ(Transform transform, Vector3 position)
    {
        Vector3 pos = transform.position;
        pos.x = position.x;
        pos.y = position.y;
        transform.position = pos;
    }

    public static void SetZ(Transform trans, float z)
    {
        Vector3 pos = trans.position;
        pos.z = z;
        trans.position = pos;
    }

    /// <summary>
    /// The percent argument is a distance in world units, not a fraction. For example, with
    /// a=(0,0,0) and b=(10,0,0), a percent of 3 gives (3,0,0), while a percent of 12 overshoots
    /// (144 &gt; 100) and returns b.
    /// </summary>
    public static Vector3 LinearLerp(Vector3 a, Vector3 b, float percent)
    {
        Vector3 direction = b - a;
        Vector3 c = a + direction.normalized * percent;
        Vector3 offset2 = c - a;
        if (direction.sqrMagnitude >= offset2.sqrMagnitude)
        {
            return c;
        }
        return b;
    }

    /// <summary>
    /// The two largest units, e.g. 3725 gives "1 hour 2 minutes " and 65 gives "1 minute 5 seconds".
    /// </summary>
    public static string FormatTime(float time)
    {
        return FormatTime(time, 2);
    }

    /// <summary>
    /// Walks through the units from largest to smallest and emits a unit only when time is at least
    /// that long. Count stops the output after segment units, and the units need not be adjacent.
    /// For example, 86405 with segment 2 gives "1 day 5 seconds". Seconds are added whenever
    /// segments remain, so an input of 0 gives "0 seconds".
    /// </summary>
    public static string FormatTime(float time, int segment)
    {
        string timeText = string.Empty;
        int minute = 60;
        int hour = 60 * minute;
        int day = 24 * hour;

        int count = 0;
        if (time >= day && count < segment)
        {
            int unit = (int)(time / day);
            timeText += unit + ((unit == 1) ? " day " : " days ");
            time -= unit * day;
            count++;
        }

        if (time >= hour && count < segment)
        {
            int unit = (int)(time / hour);
            timeText += unit + ((unit == 1) ? " hour " : " hours ");
            time -= unit * hour;
            count++;
        }

        if (time >= minute && count < segment)
        {
            int unit = (int)(time / minute);
            timeText += unit + ((unit == 1) ? " minute " : " minutes ");
            time -= unit * minute;
            count++;
        }

        if (count < segment)
        {
            // The fractional part of the seconds is dropped by the int cast.
            int unit = (int)time;
            timeText += unit + ((unit == 1) ? " second" : " seconds");
        }
        return timeText;
    }
}
