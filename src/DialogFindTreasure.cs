/*
 * SetMode picks the message and then shows the dialog. The close button runs the callback, if any,
 * and closes the dialog.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The treasure found at the end of a chapter; closing runs the callback.
/// </summary>
public class DialogFindTreasure : Dialog
{
    [SerializeField] private Image _imgTreasure;
    [SerializeField] private TextMeshProUGUI _contentText;
    [SerializeField] private Button _closeButton;

    private Action _callback;

    private void Awake()
    {
        _closeButton.onClick.AddListener(OnCloseClick);
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    public void SetTreasure(Sprite treasure)
    {
        _imgTreasure.sprite = treasure;
    }

    /// <summary>
    /// finish marks the last adventure chapter.
    /// </summary>
    public void SetMode(GameMode mode, bool finish)
    {
        // finish is checked first, so the last chapter gets its own text whatever the mode.
        // Otherwise Adventure points back to the map, and any other mode points to the next
        // pyramid.
        if (finish)
        {
            _contentText.text = "You found the last treasure. Every pyramid was explored!";
        }
        else if (mode == GameMode.Adventure)
        {
            _contentText.text = "You found the treasure of this pyramid. Pick the next one on the map.";
        }
        else
        {
            _contentText.text = "You found the treasure of this pyramid. The next pyramid awaits.";
        }
        ShowDialog();
    }

    private void OnCloseClick()
    {
        // The callback runs before the close starts.
        _callback?.Invoke();
        CloseDialog();
    }
}
