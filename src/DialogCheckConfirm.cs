using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with a check box (e.g. "do not show again"); OK gives the callback the box's state.
/// </summary>
public class DialogCheckConfirm : DialogMessage
{
    [SerializeField] private Toggle _checkToggle;
    [SerializeField] private TextMeshProUGUI _checkText;

    private Action<bool> _callback;

    public string CheckLabel
    {
        set { _checkText.text = value; }
    }

    public void SetCallback(Action<bool> callback)
    {
        _callback = callback;
    }

    protected override void OnOk()
    {
        _callback?.Invoke(_checkToggle.isOn);
    }
}
