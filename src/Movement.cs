/*
 * Moves a character one board cell at a time. AddAction starts a move at once when idle or queues
 * it. NextAction picks the target cell, plays the sound and drives the animator. Update eases the
 * transform toward the target, then updates Row and Col, triggers items in the arrived cell and
 * pulls the next queued move. FinishMove runs when no move remains or the board refuses the
 * direction, and fires the finished event only if the AI's FinishStep returns true.
 */
using System.Collections.Generic;
using BRIVETO.Sound;
using UnityEngine;
using UnityEngine.Events;

public class Movement : MonoBehaviour
{
    
    #region VARIABLES

    public class OnMoveFinished : UnityEvent { }

    [SerializeField]
    private AudioAsset _moveSFX;

    private Board _board;
    private Character _character;
    private ActionMove _currentAction;

    private float _currentSpeed;
    /// <summary>
    /// Seconds still to wait before moving; NextAction sets it to 0.05 when the direction differs
    /// from the previous move, otherwise to 0.
    /// </summary>
    private float _delayMove;

    private Direction _lastDirection;
    private OnMoveFinished _moveFinished = new OnMoveFinished();

    [SerializeField]
    private float _speed = 1;

    /// <summary>
    /// Fraction of _speed added to the current speed each frame, so with 0.1 full speed is reached
    /// after ten frames regardless of frame time.
    /// </summary>
    [SerializeField]
    private float _speedAccelPerent = .1f; 

    private Vector3 _direction = Vector3.zero;
    private Vector3 _target = Vector3.zero;

    /// <summary>
    /// Pending moves after the current one; only AddAction fills it, always with ActionMove, so the
    /// cast in Update yields a move.
    /// </summary>
    private List<BaseAction> _actions = new List<BaseAction>();

    #endregion

    #region ENGINE

    void Awake()
    {
        _character = GetComponent<Character>();
    }

    void Start()
    {
        _board = Game.Instance.Board;
    }

    void Update()
    {
        if(_currentAction != null)
        {
            if(_delayMove > 0)
            {
                _delayMove -= Time.deltaTime;
                return;
            }

            // Checked every frame from the origin cell, since Row and Col change only on arrival;
            // a refusal ends the move where the transform stands, and queued actions remain in the
            // list.
            bool canMove = _board.CanMove(_character.Row, _character.Col, _currentAction.Direction);

            if(!canMove)
            {
                FinishMove();
                return;
            }

            // Within 0.05 units the move counts as done and the position snaps to the cell center.
            float dist = Vector3.Distance(_target, transform.position);

            if (dist > .05f)
            {
                if (_currentSpeed < _speed)
                {
                    _currentSpeed += _speed * _speedAccelPerent;
                    if(_currentSpeed > _speed)
                    {
                        _currentSpeed = _speed;
                    }
                }
                transform.position = GameUtils.LinearLerp(transform.position, _target, 
                                                          _currentSpeed * Time.deltaTime);
            }
            else
            {
                transform.position = _target;

                // Row and Col are updated before FinishAction and NextAction, because both read
                // them: the first to find the arrived cell, the second to compute the next target
                // from it.
                _character.Row = _currentAction.TargetRow;
                _character.Col = _currentAction.TargetCol;

                FinishAction();

                if (_actions.Count > 0)
                {   
                    ActionMove move = _actions[0] as ActionMove;
                    // Assigned before NextAction, which writes the target row and column into
                    // _currentAction rather than into its argument.
                    _currentAction = move;
                    NextAction(move);
                    _actions.RemoveAt(0);
                }
                else
                {
                    FinishMove();
                }
            }
        }
    }
    #endregion

    #region PROPERTIES

    public float Speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public bool HasAction
    {
        get { return _currentAction != null; }
    }

    #endregion

    #region METHODS

    public void SetMoveFinishedListener(UnityAction listener)
    {
        _moveFinished.AddListener(listener);
    }

    public void FinishMove()
    {   
        _currentAction = null;
        _currentSpeed = 0;
        
        // FinishStep decides whether the turn ends here; while it returns false the character is
        // not idled and listeners are not notified.
        if (_character.CharacterAI.FinishStep())
        {
            _character.Idle();
            _moveFinished.Invoke();
        }
    }

    private void FinishAction()
    {
        int row = _character.Row;
        int col = _character.Col;

        Cell cell = _board.GetCell(row, col);

        if(cell != null)
        {
            cell.TriggerItems(_character);
        }
    }

    private void NextAction(ActionMove action)
    {
        SoundManager.SFX_Play(_moveSFX);

        Vector2 coords = GetCoords(action.Direction);
        _currentAction.TargetRow = (int)coords.y;
        _currentAction.TargetCol = (int)coords.x;

        _target = _board.GetCellCenter(_currentAction.TargetRow, _currentAction.TargetCol);
        _character.Animator.SetFloat("Speed", 1);
        _character.Animator.SetInteger("Direction", action.Trigger);
        _character.Animator.SetTrigger("Move");

        if(_lastDirection != action.Direction)
        {
            _delayMove = 0.05f;
        }
        else
        {
            _delayMove = 0;
        }

        _lastDirection = action.Direction;
    }

    public void AddAction(ActionMove action)
    {   
        if(_currentAction == null)
        {
            _currentAction = action;
            NextAction(_currentAction);
        }
        else
        {
            _actions.Add(action);
        }
    }

    private Vector2 GetCoords(Direction direction)
    {
        int col = 0;
        int row = 0;

        // Up raises the row and Down lowers it; an unmatched direction yields (0, 0).
        if (direction == Direction.Left)
        {
            col = _character.Col - 1;
            row = _character.Row;
        }
        else if (direction == Direction.Right)
        {
            col = _character.Col + 1;
            row = _character.Row;
        }
        else if (direction == Direction.Up)
        {
            col = _character.Col;
            row = _character.Row + 1;
        }
        else if (direction == Direction.Down)
        {
            col = _character.Col;
            row = _character.Row - 1;
        }

        return new Vector2(col, row);
    }

    private Vector3 GetPosition(Direction direction)
    {
        Vector3 pos = Vector3.zero;

        int row = 0;
        int col = 0;

        if(direction == Direction.Left)
        {
            col = _character.Col - 1;
            row = _character.Row;
        }
        else if(direction == Direction.Right)
        {
            col = _character.Col + 1;
            row = _character.Row;
        }
        else if(direction == Direction.Up)
        {
            col = _character.Col;
            row = _character.Row - 1;
        }
        else if(direction == Direction.Down)
        {
            col = _character.Col;
            row = _character.Row + 1;
        }

        pos = _board.GetCellCenter(row, col);

        return pos;
    }

    #endregion
}
