/*
 * Base component for a grid character: it keeps row, column, alive state and facing, and queues
 * move actions on the sibling Movement component. Subclasses build the visual in CreateGraphic and
 * supply fight and union behaviour through the virtual hooks. Alive, ResetStep and Die toggle the
 * graphic, so they need it to exist first.
 */
using BRIVETO.Logging;
using UnityEngine;

public class Character : MonoBehaviour
{
	protected Animator _animator;
	protected Movement _movement;
	protected CharacterAI _characterAI;
	protected GameObject _graphic;
	private int _row;
	private int _col;
	private bool _alive;
	private Direction _direction = Direction.Down;
	private float _scale = 1f;
	public CharacterAI CharacterAI => _characterAI;
	public Movement Movement => _movement;
	public Animator Animator => _animator;

	/// <summary>
	/// Setting this also shows or hides the graphic, unlike writing _alive directly in Awake.
	/// </summary>
	public bool Alive
	{
		get => _alive;
		set
		{
			_alive = value;
			_graphic.SetActive(_alive);
		}
	}

	public int Row
	{
		get => _row;
		set => _row = value;
	}

	public int Col
	{
		get => _col;
		set => _col = value;
	}

	public Direction Direction => _direction;

	private void Awake()
	{
		_movement = GetComponent<Movement>();
		_characterAI = GetComponent<CharacterAI>();
		_alive = true;
	}

	private void Start()
	{
		CreateGraphic();
	}
	/// <summary>
	/// The scale is stored even before the graphic exists, and OnGraphicCreated applies it later,
	/// so either call order gives the same result.
	/// </summary>
	public void SetScale(float scale)
	{
		_scale = scale;
		if (_graphic != null)
		{
			_graphic.transform.localScale = new Vector3(_scale, _scale, 1.0f);
		}
	}

	public virtual void CreateGraphic()
	{
	}

	/// <summary>
	/// Restores visibility and pushes the facing to the animator, then triggers Idle.
	/// </summary>
	public void ResetStep(bool alive, Direction direction)
	{
		_alive = alive;
		_graphic.SetActive(_alive);
		_animator.SetInteger("Direction", (int) direction);
		_animator.SetTrigger("Idle");
	}

	public void Idle()
	{
		_animator.SetFloat("Speed", 0);
	}

	public void Die()
	{
		_graphic.SetActive(false);
		_alive = false;
	}

	/// <summary>
	/// Queues the step and records the new facing immediately, before Movement has executed the
	/// action.
	/// </summary>
	public void MoveLeft()
	{
		_movement.AddAction(new MoveLeft());
		Log.LogI(LogColor.DarkCyan, LogTag.Test, "Move Left");
		_direction = Direction.Left;
	}

	public void MoveRight()
	{
		_movement.AddAction(new MoveRight());
		Log.LogI(LogColor.DarkCyan, LogTag.Test, "Move Right");
		_direction = Direction.Right;
	}

	public void MoveUp()
	{
		_movement.AddAction(new MoveUp());
		Log.LogI(LogColor.DarkCyan, LogTag.Test, "Move Up");
		_direction = Direction.Up;
	}

	public void MoveDown()
	{
		_movement.AddAction(new MoveDown());
		Log.LogI(LogColor.DarkCyan, LogTag.Test, "Move Down");
		_direction = Direction.Down;
	}

	public void Fight()
	{
		OnFight();
	}

	public void Union()
	{
		OnUnion();
	}
	
	public virtual void OnFight()
	{
	}

	public virtual void OnUnion()
	{
	}

	public virtual void OnGraphicCreated()
	{
		if (_graphic != null)
		{
			_graphic.transform.localScale = new Vector3(_scale, _scale, 1.0f);
		}
	}
}
