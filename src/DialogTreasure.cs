/*
 * Shows the given treasure sprite in a dialog that closes when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTreasure : Dialog
{
    [SerializeField] private Image _imgTreasure;

    public void Show(Sprite treasure)
    {
        _imgTreasure.sprite = treasure;
        ShowDialog();
    }
    
    public void OnCloseClick()
    {
        CloseDialog();
    }
}
