using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The adventure world map: a button per chapter (button i is chapter i + 1) and the treasure of
/// each chapter already finished.
/// </summary>
public class AdventureLayer : MonoBehaviour
{
    [SerializeField] private Button[] _chapterButtons;
    [SerializeField] private Image[] _treasures;

    private Game _game;
    private Board _board;
    private GameMenuLayer _gameMenu;

    private void Awake()
    {
        for (int i = 0; i < _chapterButtons.Length; i++)
        {
            int chapter = i + 1;
            _chapterButtons[i].onClick.AddListener(() => OnChapterClick(chapter));
        }
    }

    public void SetGame(Game game)
    {
        _game = game;
    }

    public void SetBoard(Board board)
    {
        _board = board;
    }

    public void SetGameMenu(GameMenuLayer gameMenu)
    {
        _gameMenu = gameMenu;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // A finished chapter has its saved stage past 15.
        var scores = Data.Instance.Adventure_Scores;
        for (int i = 0; i < _treasures.Length; i++)
        {
            int stage;
            scores.TryGetValue(i + 1, out stage);
            _treasures[i].sprite = _game.GetAdventureTreasure(i + 1);
            _treasures[i].gameObject.SetActive(stage > 15);
        }
    }

    private void OnChapterClick(int chapter)
    {
        var data = Data.Instance;
        // A chapter goes on at its saved stage; a new or finished one starts at stage 1.
        int stage;
        if (!data.Adventure_Scores.TryGetValue(chapter, out stage) || stage > 15)
        {
            stage = 1;
        }
        data.Adventure_Selected = chapter;
        data.Adventure_Stage = stage;

        _game.UpdateData();
        _game.GameMode = GameMode.Adventure;
        _board.gameObject.SetActive(true);
        _gameMenu.gameObject.SetActive(true);
        _game.Clear();
        _game.LoadAdventureLevel();
        gameObject.SetActive(false);
    }
}
