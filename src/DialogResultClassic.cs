/*
 * Result panel for the end of a Classic level. Show writes the accumulated Classic time, the base
 * and bonus points, the rank name and the next-rank value, swaps in a fresh explorer animation,
 * and shows Next or Claim depending on treasure. Next clears the game and loads the next Classic
 * level, with an interstitial ad on every second press counted across both result dialogs unless a
 * purchase was made. Claim opens the find-treasure dialog, whose callback loads the next level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogResultClassic : Dialog
{
    [SerializeField] private Button _btnNext;
    [SerializeField] private Button _btnClaim;

    [SerializeField] private TextMeshProUGUI _txtTime;
    [SerializeField] private TextMeshProUGUI _txtBasePoint;
    [SerializeField] private TextMeshProUGUI _txtBonusPoint;
    [SerializeField] private TextMeshProUGUI _txtRank;
    [SerializeField] private TMProUGUIText _txtNextRange;

    [SerializeField] private Transform _explorer;

    [SerializeField] private GameObject _explorerUIRef;

    public void OnNextClick()
    {
        bool showAd = false;
        // This is the same counter and cycle as the Adventure result: press counts 2, 4, 6, 8 and
        // 10 show an ad, and 10 wraps to 0.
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
        
        // In both branches the level loads before this dialog closes; with an ad, that happens
        // only once the ad's callback runs.
        if (showAd)
        {
            Admob.Instance.ShowInterstital(() =>
            {
                Game.Instance.Clear();
                Game.Instance.LoadClassicLevel();
                CloseDialog();
            });
        }
        else
        {
            Game.Instance.Clear();
            Game.Instance.LoadClassicLevel();
            CloseDialog();
        }
        
    }

    public void OnClaimTreasureClick()
    {
        Sprite treasure = Game.Instance.Treasure;
        // Classic always passes false for the max flag, and level loading waits in the callback
        // until the treasure dialog finishes.
        Dialogs.ShowFindTreasure(treasure, GameMode.Classic, false, () =>
        {
            Game.Instance.Clear();
            Game.Instance.LoadClassicLevel();
        });
        CloseDialog();
    }

    public void Show(int basePoint, int bonusPoint, bool foundTreasure, string rankName, int nextRank)
    {
        var data = Data.Instance;
        // This shows the running Classic total time, not the time for this level.
        _txtTime.text = "Time: " + GameUtils.FormatTime(data.Classic_TotalTime);
        _txtBasePoint.text = "Base Points: +" + basePoint;
        _txtBonusPoint.text = "Bonus Points: +" + bonusPoint;
        _txtRank.text = rankName;
        _txtNextRange.text = string.Empty + nextRank;

        for (int i = 0; i < _explorer.childCount; i++)
        {
            Destroy(_explorer.GetChild(i).gameObject);
        }

        var obj = Instantiate(_explorerUIRef, _explorer, false);
        var animator = obj.GetComponent<Animator>();
        animator.SetTrigger("ReadMap");
        
        _btnNext.gameObject.SetActive(!foundTreasure);
        _btnClaim.gameObject.SetActive(foundTreasure);
        ShowDialog();
    }
}
