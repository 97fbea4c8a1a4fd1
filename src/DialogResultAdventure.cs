/*
 * Result panel for the end of an adventure level. Show writes the level and total times, swaps in
 * a fresh explorer animation, picks buttons by whether treasure was found, then opens the dialog.
 * Next loads another adventure level, with an interstitial ad on every second press unless a
 * purchase was made. Return reopens the adventure layer, and Claim hands the treasure to the
 * find-treasure dialog, which goes back to the adventure layer when it finishes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogResultAdventure : Dialog
{
    [SerializeField] private TextMeshProUGUI _txtTime;
    [SerializeField] private TextMeshProUGUI _txtTotalTime;
    [SerializeField] private Transform _explorer;
    [SerializeField] private Button _btnNext;
    [SerializeField] private Button _btnReturn;
    [SerializeField] private Button _btnClaim;

    [SerializeField] private GameObject _explorerUIRef;

    
    public void Show(float time, bool foundTreasure)
    {
        var data = Data.Instance;
        
        _txtTime.text = "Time: " + GameUtils.FormatTime(time);
        _txtTotalTime.text = "Total Time: " + GameUtils.FormatTime(data.Adventure_TotalTime, 10);
        
        
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and every old explorer is removed, leaving only the new instance.
        for (int i = 0; i < _explorer.childCount; i++)
        {
            Destroy(_explorer.GetChild(i).gameObject);
        }

        var obj = Instantiate(_explorerUIRef, _explorer, false);
        var animator = obj.GetComponent<Animator>();
        animator.SetTrigger("ReadMap");
        
        // When treasure was found only Claim shows; otherwise Next and Return show.
        _btnNext.gameObject.SetActive(!foundTreasure);
        _btnReturn.gameObject.SetActive(!foundTreasure);
        _btnClaim.gameObject.SetActive(foundTreasure);
        ShowDialog();
    }
    
    public void OnNextClick()
    {
        bool showAd = false;
        // The counter lives in Data and is shared with the Classic result dialog; e.g. stored 3
        // becomes 4 and shows an ad, while 9 becomes 10, shows an ad and is stored as 0.
        int showResultCount = Data.Instance.ShowResultCount;
        showResultCount++;
        if (showResultCount % 2 == 0)
        {
            showAd = true;
        }
        if (showResultCount == 10)
        {
            showResultCount = 0;
        }
        Data.Instance.ShowResultCount = showResultCount;

        if (Data.Instance.Purchased)
        {
            showAd = false;
        }
        
        if (showAd)
        {
            Admob.Instance.ShowInterstital(() =>
            {
                Game.Instance.Clear();
                Game.Instance.LoadAdventureLevel();
                CloseDialog();
            });
        }
        else
        {
            Game.Instance.Clear();
            Game.Instance.LoadAdventureLevel();
            CloseDialog();
        }
    }

    public void OnReturnClick()
    {
        CloseDialog();
        GameCanvas.Instance.AdventureLayer.Show();
    }

    public void OnClaimClick()
    {
        Sprite treasure = Game.Instance.Treasure;
        int level = Data.Instance.Adventure_Selected;
        // Levels 15 and above count as max, e.g. 15 gives true and 14 gives false.
        bool isMax = level >= 15;
        Dialogs.ShowFindTreasure(treasure, GameMode.Adventure, isMax,() =>
        {
            GameCanvas.Instance.ShowAdventureLayer();
        });
        CloseDialog();
    }
}
