/*
 * Controls a darkness overlay whose view can follow a target transform. OpenFull plays a tween and
 * stores a callback that OnDarkOpened later invokes before hiding the overlay. OpenHole only shows
 * the view and calls back at once.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FullDark : MonoBehaviour
{
	[SerializeField] private DOTweenAnimation _tweenAnimation;
	[SerializeField] private Transform _view;
	private Transform _target;
	private Action _openCallback;
	/// <summary>
	/// Keeps the view on the attached target each frame, but only while the view is active.
	/// </summary>
	private void Update()
	{
	
		if (_target != null && _view.gameObject.activeSelf)
		{
			SetHolePosition(_target.position);
		}
	}

	public void ResetDark()
	{
		_view.transform.localScale = Vector3.one;
		gameObject.SetActive(true);
	}
	
	public void SetHolePosition(Vector3 position)
	{
		GameUtils.SetPositionIgnoreZ(_view, position);
	}
	
	public void Attach(Transform target)
	{
		_target = target;
	}

	/// <summary>
	/// The old tween is rewound and killed first, so a new tween is built only when the animation
	/// is valid.
	/// </summary>
	public void OpenFull(Action openCallback)
	{
		_openCallback = openCallback;
		_view.gameObject.SetActive(true);
		_view.GetComponent<Animator>().enabled = false;
		_view.GetComponent<SpriteRenderer>().enabled = false;
		_tweenAnimation.tween.Rewind(true);
		_tweenAnimation.tween.Kill(false);
		if (_tweenAnimation.isValid)
		{
			_tweenAnimation.CreateTween();
			_tweenAnimation.tween.Play();
		}
	}

	/// <summary>
	/// The callback runs immediately and is not stored, so a later OnDarkOpened will not invoke it.
	/// </summary>
	public void OpenHole(Action openCallback)
	{
		_view.gameObject.SetActive(true);
		openCallback?.Invoke();
	}
	/// <summary>
	/// Invokes the callback stored by OpenFull and then hides the whole overlay; ResetDark shows it
	/// again.
	/// </summary>
	public void OnDarkOpened()
	{
		_openCallback?.Invoke();
		gameObject.SetActive(false);
	}
}
