using UnityEngine;

/// <summary>
/// One grid step. Each subclass fixes its direction and a trigger index, numbered 0 to 3 clockwise
/// from Up.
/// </summary>
public class ActionMove : BaseAction
{
    protected Direction _direction;
    protected int _trigger;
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
		_trigger = 0;
    }
}

public class MoveRight : ActionMove
{
    public MoveRight()
    {
        _direction = Direction.Right;
		_trigger = 1;
    }
}

public class MoveDown : ActionMove
{
    public MoveDown()
    {
        _direction = Direction.Down;
		_trigger = 2;
    }
}

public class MoveLeft : ActionMove
{
    public MoveLeft()
    {
        _direction = Direction.Left;
		_trigger = 3;
    }
}
