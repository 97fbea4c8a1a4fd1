/*
 * Plays a wall-sliding tween that reveals one of four figures, shown through SetMummy. MummyAppear
 * plays the slide sound, stores a callback, turns on the animation object and rebuilds the tween.
 * OnMummyAppeared plays the howl, runs the callback and hides the wall. ResetBackWall shows the
 * wall again and moves the floor back to its saved position.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BackWall : MonoBehaviour
{
	[SerializeField]
	DOTweenAnimation _tweenAnimation;
	[SerializeField]
	GameObject _anim;
	[SerializeField]
	Transform _floor;
	[SerializeField]
	Transform _floorPos;

	[SerializeField]
	Transform _mummyWhite;
	[SerializeField]
	Transform _mummyRed;
	[SerializeField]
	Transform _scorpionWhite;
	[SerializeField]
	Transform _scorpionRed;

	[SerializeField]
	BRIVETO.Sound.AudioAsset _tombslide;
    [SerializeField]
    BRIVETO.Sound.AudioAsset _mummyhowl;

    GameObject _target;
	System.Action _mummyAppearedCallback;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Only x and y are scaled; z stays 1.
	/// </summary>
	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, 1);
	}

	/// <summary>
	/// Values 0 to 3 turn on exactly one figure; any other value hides all four.
	/// </summary>
	public void SetMummy(int val)
	{
		_mummyWhite.gameObject.SetActive(val == 0);
		_mummyRed.gameObject.SetActive(val == 1);
		_scorpionWhite.gameObject.SetActive(val == 2);
		_scorpionRed.gameObject.SetActive(val == 3);
	}

	public GameObject Target
	{
		get { return _target; }
		set { _target = value; }
	}

	public void ResetBackWall()
	{
		_anim.gameObject.SetActive(false);
		gameObject.SetActive(true);
		_floor.position = _floorPos.position;
	}

	public void MummyAppear(Action appearedCallback)
	{
        BRIVETO.Sound.SoundManager.SFX_Play(_tombslide);
        _mummyAppearedCallback = appearedCallback;
		_anim.SetActive(true);

        // The old tween is rewound and killed before a new one is built, so each call starts from
        // the beginning.
        _tweenAnimation.tween.Rewind();
        _tweenAnimation.tween.Kill();

        if (_tweenAnimation.isValid)
		{
			_tweenAnimation.CreateTween();
			_tweenAnimation.tween.Play();
		}
	}

	public void OnMummyAppeared()
	{
        BRIVETO.Sound.SoundManager.SFX_Play(_mummyhowl);
        if (_mummyAppearedCallback != null)
		{
			_mummyAppearedCallback();
		}
		// The callback runs before the wall is hidden.
		gameObject.SetActive(false);
	}
}
