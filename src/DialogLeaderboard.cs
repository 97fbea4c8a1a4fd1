/*
 * Show adds one row, copied from the row prefab, under the content transform for each leader, then
 * opens the dialog. The close button closes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row per leader, in the order given.
/// </summary>
public class DialogLeaderboard : Dialog
{
    [SerializeField] private Transform _content;
    [SerializeField] private GameObject _rowRef;
    [SerializeField] private Button _closeButton;

    private void Awake()
    {
        _closeButton.onClick.AddListener(CloseDialog);
    }

    public void Show(List<Leader> leaders)
    {
        foreach (var leader in leaders)
        {
            // false keeps the prefab's local layout under the content.
            var row = Instantiate(_rowRef, _content, false).GetComponent<LeaderItemUI>();
            row.SetData(leader);
        }
        ShowDialog();
    }
}
