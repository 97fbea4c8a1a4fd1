/*
 * OK runs OnOk and then closes. OnOk invokes the callback by default, and DialogCheckConfirm
 * overrides it to pass on its check box state instead. While Dialog's countdown runs, OK is
 * disabled and labelled with the seconds left.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title, a text and an OK button that runs the callback (may be null) and closes.
/// </summary>
public class DialogMessage : Dialog
{
    private const string OK = "OK";

    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _contentText;
    [SerializeField] private Button _okButton;
    [SerializeField] private TextMeshProUGUI _okText;

    private Action _callback;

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
        _okButton.onClick.AddListener(OnOkClick);
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    public override void OnLockButtons()
    {
        _okButton.interactable = false;
    }

    public override void OnLockCountdown(float countdown, float maxValue)
    {
        // The seconds are rounded up, e.g. 2.3 left shows "OK (3)".
        _okText.text = CountdownLabel(OK, countdown);
    }

    public override void OnUnlockButtons()
    {
        _okButton.interactable = true;
        _okText.text = OK;
    }

    private void OnOkClick()
    {
        OnOk();
        CloseDialog();
    }

    protected virtual void OnOk()
    {
        _callback?.Invoke();
    }
}
