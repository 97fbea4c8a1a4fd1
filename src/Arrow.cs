/*
 * Places an arrow at a target's x and y and plays it pointing in one direction, or standing,
 * through the animator's Direction integer and Show trigger. Each Show call stores a callback that
 * OnHided later runs once and then drops. A second Show before OnHided replaces the callback still
 * waiting.
 */
using System;
using UnityEngine;

public class Arrow : MonoBehaviour
{
	private Animator _animator;
	private Action _onHided;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The Direction integer is set before the Show trigger, so the animator already has the new
	/// direction when the trigger is read.
	/// </summary>
	public void ShowLeft(Transform target, Action onHided)
	{
		GameUtils.SetPositionIgnoreZ(transform, target.position);
		_animator.SetInteger("Direction", (int)Direction.Left);
		_animator.SetTrigger("Show");
		_onHided = onHided;
	}
	public void ShowRight(Transform target, Action onHided)
	{
		GameUtils.SetPositionIgnoreZ(transform, target.position);
		_animator.SetInteger("Direction", (int)Direction.Right);
		_animator.SetTrigger("Show");
		_onHided = onHided;
	}
	public void ShowUp(Transform target, Action onHided)
	{
		GameUtils.SetPositionIgnoreZ(transform, target.position);
		_animator.SetInteger("Direction", (int)Direction.Up);
		_animator.SetTrigger("Show");
		_onHided = onHided;
	}
	public void ShowDown(Transform target, Action onHided)
	{
		GameUtils.SetPositionIgnoreZ(transform, target.position);
		_animator.SetInteger("Direction", (int)Direction.Down);
		_animator.SetTrigger("Show");
		_onHided = onHided;
	}
	public void ShowStand(Transform target, Action onHided)
	{
		GameUtils.SetPositionIgnoreZ(transform, target.position);
		// The animator takes -1 for standing.
		_animator.SetInteger("Direction", -1);
		_animator.SetTrigger("Show");
		_onHided = onHided;
	}

	/// <summary>
	/// Clearing the callback after it runs means a repeated call does nothing until the next Show.
	/// </summary>
	public void OnHided()
	{
		if (_onHided != null)
		{
			_onHided();
			_onHided = null;
		}
	}
}
