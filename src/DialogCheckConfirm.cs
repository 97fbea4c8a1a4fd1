using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notice with a check box (e.g. "do not show again") and OK; the callback gets the box's state.
/// </summary>
public class DialogCheckConfirm : Dialog
{
    private const string OK = "OK";

    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _contentText;
    [SerializeField] private Toggle _checkToggle;
    [SerializeField] private TextMeshProUGUI _checkText;
    [SerializeField] private Button _okButton;
    [SerializeField] private TextMeshProUGUI _okText;

    private Action<bool> _callback;

    public string Title
    {
        set { _titleText.text = value; }
    }

    public string Text
    {
        set { _contentText.text = value; }
    }

    public string CheckLabel
    {
        set { _checkText.text = value; }
    }

    private void Awake()
    {
        _okButton.onClick.AddListener(OnOkClick);
    }

    public void SetCallback(Action<bool> callback)
    {
        _callback = callback;
    }

    public override void OnLockButtons()
    {
        _okButton.interactable = false;
    }

    public override void OnLockCountdown(float countdown, float maxValue)
    {
        _okText.text = CountdownLabel(OK, countdown);
    }

    public override void OnUnlockButtons()
    {
        _okButton.interactable = true;
        _okText.text = OK;
    }

    private void OnOkClick()
    {
        _callback?.Invoke(_checkToggle.isOn);
        CloseDialog();
    }
}
