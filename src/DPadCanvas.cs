/*
 * On-screen direction pad that persists across scene loads. Its button handlers forward to
 * Game.Instance input calls, and Show/Hide toggle the controller object.
 */
using UnityEngine;

public class DPadCanvas : MonoBehaviour {
	/// <summary>
	/// Static, so only the first DPadCanvas ever woken survives. Any later copy destroys itself in
	/// Awake.
	/// </summary>
	private static bool _initialize = false;

	[SerializeField]
	private Transform _controller;

	private void Awake() {
		if (!_initialize) {
			_initialize = true;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	public void OnUp() {
		Game.Instance.InputUp();
	}

	public void OnDown() {
		Game.Instance.InputDown();
	}

	public void OnLeft() {
		Game.Instance.InputLeft();
	}

	public void OnRight() {
		Game.Instance.InputRight();
	}

	public void OnCenter() {
		Game.Instance.InputStand();
	}

	public void Show() {
		_controller.gameObject.SetActive(true);
	}

	public void Hide() {
		_controller.gameObject.SetActive(false);
	}
}
