/*
 * Slides a Character's transform toward a world target and plays its move animation. A caller sets
 * Target and the row/col bookkeeping, then calls Move, which picks a facing and enters the Moving
 * stage. Update steps toward the target each frame. Once close, it switches to Finish and fires
 * the move-finished listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class WalkThrough : MonoBehaviour {
	public class OnMoveFinished : UnityEvent { }

	/// <summary>
	/// None and Finish both leave Update idle, and only Move enters Moving.
	/// </summary>
	enum Stage { None, Moving, Finish }

	private Character _character;
	private Vector3 _target;
	private Stage _stage;

	[SerializeField]
	private float _speed = 1.0f;

	private int _startRow;
	private int _startCol;
	private int _targetRow;
	private int _targetCol;

	private OnMoveFinished _moveFinished = new OnMoveFinished();

	private void Awake() {
		_character = GetComponent<Character>();
	}

	private void Update() {
		if (_stage == Stage.Moving) {
			float distance = Vector3.Distance(_target, transform.position);
			// Being within 0.05 units counts as arrival, and the position is not snapped onto the
			// target. Switching to Finish before invoking means the listeners fire once per Move.
			if (distance > 0.05f) {
				transform.position = GameUtils.LinearLerp(transform.position, _target, _speed * Time.deltaTime);
			} else {
				  _stage = Stage.Finish;
				_moveFinished.Invoke();
			}
		}
	}

	public Vector3 Target {
		set { _target = value; }
	}

	public int StartRow {
		get { return _startRow; }
		set { _startRow = value; }
	}

	public int StartCol {
		get { return _startCol; }
		set { _startCol = value; }
	}

	public int TargetRow {
		get { return _targetRow; }
		set { _targetRow = value; }
	}

	public int TargetCol {
		get { return _targetCol; }
		set { _targetCol = value; }
	}

	public void SetMoveFinishedListener(UnityAction listener) {
		_moveFinished.AddListener(listener);
	}

	/// <summary>
	/// Stops a move in progress without firing the listeners.
	/// </summary>
	public void Reset() {
		_stage = Stage.None;
	}

	public void Move() {
		// Equal x and y offsets pick vertical, and a zero offset keeps Left.
		Direction direction = Direction.Left;
		Vector3 diff = _target - transform.position;
		if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y)) {
			if (diff.x > 0) {
				direction = Direction.Right;
			} else if (diff.x < 0) {
				direction = Direction.Left;
			}
		} else {
			if (diff.y > 0) {
				direction = Direction.Up;
			} else if (diff.y < 0) {
				direction = Direction.Down;
			}
		}

		_character.Animator.SetFloat("Speed", 1);
		_character.Animator.SetInteger("Direction", (int)direction);
		_character.Animator.SetTrigger("Move");

		_stage = Stage.Moving;
	}
}
