/*
 * A guide popup whose close button runs the caller's callback and then destroys the dialog. The
 * lock overrides disable that button and draw countdown progress on it.
 */
using System;
using UnityEngine;

using BRIVETO.Sound;

public class DialogGuide : Dialog {
    [SerializeField]
    private TMProButton _btnClose;

    private Action _callback;

    public void Show(Action callback) {
        gameObject.SetActive(true);
        _callback = callback;
    }

    public override void OnLockButtons() {
        _btnClose.interactable = false;
    }

    public override void OnUnlockButtons() {
        _btnClose.interactable = true;
    }

    /// <summary>
    /// The fill is countdown/maxValue, so 1.5 of 3 gives 0.5. A maxValue of 0 or less sets 0
    /// instead of dividing.
    /// </summary>
    public override void OnLockCountdown(float countdown, float maxValue) {
        if (maxValue > 0) {
            _btnClose.fillAmount = countdown / maxValue;
        }
        else {
            _btnClose.fillAmount = 0;
        }
    }

    /// <summary>
    /// Show must have set _callback first.
    /// </summary>
    public void OnClick() {
        _callback();
        Destroy(gameObject);
    }
}
