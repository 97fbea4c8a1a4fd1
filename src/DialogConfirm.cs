/*
 * Yes and No both go through OnAnswer, so the callback gets true or false and the dialog then
 * closes. While Dialog's countdown runs, both buttons are disabled and their labels carry the
 * seconds left.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A question with Yes and No; the callback gets the answer, then the dialog closes.
/// </summary>
public class DialogConfirm : Dialog
{
    private const string YES = "YES";
    private const string NO = "NO";

    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _contentText;
    [SerializeField] private Button _yesButton;
    [SerializeField] private TextMeshProUGUI _yesText;
    [SerializeField] private Button _noButton;
    [SerializeField] private TextMeshProUGUI _noText;

    private Action<bool> _callback;

    public string Title
    {
        set { _titleText.text = value; }
    }

    public string Text
    {
        set { _contentText.text = value; }
    }

    private void Awake()
    {
        _yesButton.onClick.AddListener(() => OnAnswer(true));
        _noButton.onClick.AddListener(() => OnAnswer(false));
    }

    public void SetCallback(Action<bool> callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// Dialog calls this at Start when Counting is above zero, and again from CloseDialog while a
    /// close animation plays.
    /// </summary>
    public override void OnLockButtons()
    {
        _yesButton.interactable = false;
        _noButton.interactable = false;
    }

    public override void OnLockCountdown(float countdown, float maxValue)
    {
        _yesText.text = CountdownLabel(YES, countdown);
        _noText.text = CountdownLabel(NO, countdown);
    }

    /// <summary>
    /// Puts back the plain labels that OnLockCountdown replaced, e.g. "YES (1)" becomes "YES".
    /// </summary>
    public override void OnUnlockButtons()
    {
        _yesButton.interactable = true;
        _noButton.interactable = true;
        _yesText.text = YES;
        _noText.text = NO;
    }

    private void OnAnswer(bool yes)
    {
        // A null callback is skipped, but the dialog still closes.
        _callback?.Invoke(yes);
        CloseDialog();
    }
}
