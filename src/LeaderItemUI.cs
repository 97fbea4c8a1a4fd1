/*
 * Fills one leaderboard row from a Leader with its order, name and score, and tags and tints the
 * row that belongs to the player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderItemUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _txtOrder;
    [SerializeField] private TextMeshProUGUI _txtName;
    [SerializeField] private TextMeshProUGUI _txtScore;

    private Image _imgBG;
    
    private Leader _leader;

    private void Awake()
    {
        _imgBG = GetComponent<Image>();
    }

    public void SetData(Leader leader)
    {
        _leader = leader;
        // Order -1 marks an entry appended outside the ranking and shows as "+"; e.g. order 7
        // shows "7".
        _txtOrder.text = leader.Order == -1 ? "+" : string.Empty + leader.Order;
        _txtName.text = leader.Name + (leader.Self ? "(You)" : string.Empty);
        _txtScore.text = string.Empty + leader.Score;
        _imgBG.color = leader.Self ? Color.red : Color.white;
    }
}
