using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Donation through the store; a paid donation marks the user as purchased (no more ads) and saves
/// the user record. Closing runs the callback, if any.
/// </summary>
public class DialogDonate : Dialog
{
    private const string PRODUCT_ID = "donate";

    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _closeButton;

    private Action _callback;

    private void Awake()
    {
        _buyButton.onClick.AddListener(OnBuyClick);
        _closeButton.onClick.AddListener(OnCloseClick);
    }

    public void Show(Action callback)
    {
        _callback = callback;
        ShowDialog();
    }

    private void OnBuyClick()
    {
        Store.Purchase(PRODUCT_ID, success =>
        {
            if (success)
            {
                Data.Instance.Purchased = true;
                FBDatabase.Instance.UpdateUser();
                Dialogs.ShowMessage("Thank you", "Your donation was received. No more ads!", 0, null);
                OnCloseClick();
            }
            else
            {
                Dialogs.ShowMessage("Donate", "The purchase was not completed.", 0, null);
            }
        });
    }

    private void OnCloseClick()
    {
        _callback?.Invoke();
        CloseDialog();
    }
}
