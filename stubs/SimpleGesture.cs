// Replacement for the SimpleGesture touch library: each frame turns a pointer press and release
// from UnityEngine.Input into a flick along the longer axis, or a tap when the move is short.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SimpleGesture
{
    const float FlickDistance = 30f;

    static readonly List<Action> _up = new List<Action>(), _down = new List<Action>(),
        _left = new List<Action>(), _right = new List<Action>(), _tap = new List<Action>();
    static SimpleGestureTicker _ticker;
    static Vector3 _pressPos;
    static bool _pressed;

    public static void On4AxisFlickSwipeUp(Action callback) { Add(_up, callback); }
    public static void On4AxisFlickSwipeDown(Action callback) { Add(_down, callback); }
    public static void On4AxisFlickSwipeLeft(Action callback) { Add(_left, callback); }
    public static void On4AxisFlickSwipeRight(Action callback) { Add(_right, callback); }
    public static void OnTap(Action callback) { Add(_tap, callback); }

    static void Add(List<Action> list, Action callback)
    {
        list.RemoveAll(IsDead);
        list.Add(callback);
        if (_ticker == null)
        {
            var go = new GameObject("SimpleGesture");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _ticker = go.AddComponent<SimpleGestureTicker>();
            _pressed = false;
        }
    }

    /// <summary>A callback whose target object was destroyed (e.g. the Game of an old scene).</summary>
    static bool IsDead(Action a) { return a.Target is UnityEngine.Object o && o == null; }

    internal static void Tick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _pressed = true;
            _pressPos = Input.mousePosition;
        }
        if (!_pressed || !Input.GetMouseButtonUp(0)) return;
        _pressed = false;
        Vector3 move = Input.mousePosition - _pressPos;
        float dx = Mathf.Abs(move.x), dy = Mathf.Abs(move.y);
        if (Mathf.Max(dx, dy) < FlickDistance) Raise(_tap);
        else if (dx >= dy) Raise(move.x > 0 ? _right : _left);
        else Raise(move.y > 0 ? _up : _down);
    }

    static void Raise(List<Action> list)
    {
        list.RemoveAll(IsDead);
        foreach (Action a in list.ToArray()) a();
    }
}

/// <summary>Hidden object kept across scenes that feeds SimpleGesture each frame.</summary>
internal class SimpleGestureTicker : MonoBehaviour
{
    void Update() { SimpleGesture.Tick(); }
}
