using UnityEngine;

public class Block : MonoBehaviour
{
	Animator _animator;

	bool fall = false;
	Vector3 _target;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	private void Update()
	{
		if (fall)
		{
			Vector3 distv = _target - transform.position;
			// Moves toward the target at one unit per second, never past it, and breaks once within
			// 0.01 units.
			if (distv.magnitude > 0.01f)
			{
				transform.position += distv.normalized * Mathf.Min(Time.deltaTime, distv.magnitude);
			}
			else
			{
				fall = false;
				Break();
			}
		}
	}

	public void Fall(Vector3 target)
	{
		_target = target;
		fall = true;
	}

	public void Break()
	{
		_animator.SetTrigger("Break");
	}
}
