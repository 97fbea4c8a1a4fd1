/*
 * Forwards two finish callbacks to UnityEvents that listeners subscribe to; both events are
 * created inline, so Invoke has a non-null target.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogAnim : MonoBehaviour
{
	public UnityEvent onAnimShow = new UnityEvent();
	public UnityEvent onAnimClose = new UnityEvent();

	public void OnAnimShowFinish()
	{
		onAnimShow.Invoke();
	}

	public void OnAnimCloseFinish()
	{
		onAnimClose.Invoke();
	}
}
