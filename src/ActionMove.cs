/*
 * Grid-step actions: ActionMove stores a direction, a trigger index and a target cell. Each of the
 * four subclasses sets both the direction and the trigger in its constructor from the same
 * Direction value, so the trigger always equals that enum member cast to int.
 */
using UnityEngine;

/// <summary>
/// One grid step. Each subclass fixes its direction and the matching trigger index for the
/// Animator.
/// </summary>
public class ActionMove : BaseAction
{
    protected Direction _direction;
    protected int _trigger;
    /// <summary>
    /// TargetCol and TargetRow are public fields that callers must assign; none of the constructors
    /// set them, so they start at zero.
    /// </summary>
    public int TargetCol;
    public int TargetRow;

    public Direction Direction
    {
        get
        {
            return _direction;
        }
    }

    public int Trigger
    {
        get
        {
            return _trigger;
        }
    }
}

public class MoveUp : ActionMove
{
    public MoveUp()
    {
        _direction = Direction.Up;
		_trigger = (int)Direction.Up;
    }
}

public class MoveRight : ActionMove
{
    public MoveRight()
    {
        _direction = Direction.Right;
		_trigger = (int)Direction.Right;
    }
}

public class MoveDown : ActionMove
{
    public MoveDown()
    {
        _direction = Direction.Down;
		_trigger = (int)Direction.Down;
    }
}

public class MoveLeft : ActionMove
{
    public MoveLeft()
    {
        _direction = Direction.Left;
		_trigger = (int)Direction.Left;
    }
}
