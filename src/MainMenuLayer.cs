/*
 * Drives one four-slot text menu that is reused for two item sets: the main menu, and the in-game
 * menu that also appears on losing. Awake builds both item lists and wraps each one in a
 * MenuAction with its show and hide callbacks. ShowMainMenu or ShowLoseMenu makes a set current
 * and runs its show callback, which writes the item names into the shared labels and plays the
 * DOTween animations. A click looks up the item in the current set, runs its optional condition,
 * hides the menu, and then either runs the action at once or, for waiting items, leaves it for
 * OnHided. Game items do nothing until SetGame supplies a game, since they check _game for null.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuLayer : MonoBehaviour
{
    /// <summary>
    /// Tween ids passed to GameUtils.PlayDOTween to choose which animation plays on each object.
    /// </summary>
    private const string ID_SHOW = "Show";
    private const string ID_HIDE = "Hide";

    /// <summary>
    /// Start positions that each animated object is reset to before its show tween plays.
    /// </summary>
    [SerializeField] private Transform _bgFrom = default;
    [SerializeField] private Transform _logoFrom = default;
    [SerializeField] private Transform _menuFrom = default;

    [SerializeField] private GameObject _bgObj = default;
    [SerializeField] private GameObject _logoObj = default;
    [SerializeField] private GameObject _menuObj = default;

    /// <summary>
    /// Labels shared by both menus; slot n shows item n of whichever set is current.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _menu0 = default;
    [SerializeField] private TextMeshProUGUI _menu1 = default;
    [SerializeField] private TextMeshProUGUI _menu2 = default;
    [SerializeField] private TextMeshProUGUI _menu3 = default;

    private GameCanvas _gameCanvas = default;
    private Game _game = default;
    private Board _board = default;
    private GameMenuLayer _gameMenu = default;

    private MenuAction _mainMenuAction = default;
    private MenuAction _gameMenuAction = default;
    /// <summary>
    /// _current is the set the click handlers index into, and _selected is the last clicked item,
    /// which OnHided reads again. _canProcMenuItem is reset to true on each click and may be
    /// cleared by an item's condition.
    /// </summary>
    private MenuAction _current = default;
    private MenuItemAction _selected = default;
    private bool _canProcMenuItem = true;

    private void Awake()
    {
        // The show callbacks and click handlers index items 0 to 3 directly, so each set needs at
        // least four items. The last argument is the waiting flag, which defers the action until
        // OnHided.
        MenuItemAction[] mainMenuItemActions = new MenuItemAction[]
        {
            new MenuItemAction("CLASSIC MODE", OnMain_Classic, null, false),
            new MenuItemAction("ADVENTURE", OnMain_Adventure, OnMain_Adventure_Condition, false),
            new MenuItemAction("TUTORIAL", Test, null, false),
            new MenuItemAction("QUIT", OnMain_Quit, null, false),
        };

        MenuItemAction[] gameMenuItemActions = new MenuItemAction[]
        {
            new MenuItemAction("TRY AGAIN", OnGame_TryAgain, null, false),
            new MenuItemAction("UNDO MOVE", OnGame_UndoMove, null, false),
            new MenuItemAction("ABADON HOPE", Test, null, false),
            new MenuItemAction("SAVE & QUIT", OnGame_QuitLevel, null, true),
        };

        _mainMenuAction = new MenuAction(mainMenuItemActions, OnMainMenu_Show, OnMainMenu_Hide);
        _gameMenuAction = new MenuAction(gameMenuItemActions, OnGameMenu_Show, OnGameMenu_Hide);
        _gameCanvas = GameCanvas.Instance;
    }

    private void Start()
    {
        ShowMainMenu();
    }

    /// <summary>
    /// Registers the lose and quit-to-main callbacks so the game can bring the menus back.
    /// </summary>
    public void SetGame(Game game)
    {
        _game = game;
        _game.SetLoseListener(OnLose);
        _game.SetQuitToMainListener(OnQuitToMain);
    }

    public void SetGameMenu(GameMenuLayer gameMenu)
    {
        _gameMenu = gameMenu;
    }

    public void SetBoard(Board board)
    {
        _board = board;
    }

    private void OnMainMenu_Show()
    {
        _menu0.text = _mainMenuAction.MenuItemActions[0].Name;
        _menu1.text = _mainMenuAction.MenuItemActions[1].Name;
        _menu2.text = _mainMenuAction.MenuItemActions[2].Name;
        _menu3.text = _mainMenuAction.MenuItemActions[3].Name;

        // Resetting to the start positions makes the show tweens replay from the same place after
        // a hide has moved the objects.
        _bgObj.transform.position = _bgFrom.position;
        _logoObj.transform.position = _logoFrom.position;
        _menuObj.transform.position = _menuFrom.position;

        GameUtils.PlayDOTween(_bgObj, ID_SHOW);
        GameUtils.PlayDOTween(_menuObj, ID_SHOW);
        GameUtils.PlayDOTween(_logoObj, ID_SHOW);
    }

    private void OnMainMenu_Hide()
    {
        GameUtils.PlayDOTween(_bgObj, ID_HIDE);
        GameUtils.PlayDOTween(_menuObj, ID_HIDE);
        GameUtils.PlayDOTween(_logoObj, ID_HIDE);
    }

    private void OnGameMenu_Show()
    {
        _menu0.text = _gameMenuAction.MenuItemActions[0].Name;
        _menu1.text = _gameMenuAction.MenuItemActions[1].Name;
        _menu2.text = _gameMenuAction.MenuItemActions[2].Name;
        _menu3.text = _gameMenuAction.MenuItemActions[3].Name;

        // Only the menu object animates here; the background and logo stay as they are.
        _menuObj.transform.position = _menuFrom.position;

        GameUtils.PlayDOTween(_menuObj, ID_SHOW);
    }

    private void OnGameMenu_Hide()
    {
        GameUtils.PlayDOTween(_menuObj, ID_HIDE);
    }

    private void OnMain_Classic()
    {
        _gameCanvas.GameMenu.ShowScore(true);
        _gameCanvas.GameMenu.SetWorldMapEnable(false);
        _gameCanvas.ShowGameMenuLayer();

        // With no game set, the game menu layer is still shown but no level loads.
        if (_game != null)
        {
            _board.gameObject.SetActive(true);
            _game.Clear();
            _game.GameMode = GameMode.Classic;
            _game.LoadClassicLevel();
        }
    }
    
    private void OnMain_Adventure_Condition() 
    {
        // Reports through the shared flag instead of a return value. ProcClick sets the flag to
        // true, this method clears it unless Classic_Chapter is at least 3 or an adventure score
        // exists, and ProcClick then skips both the hide and the action.
        _canProcMenuItem = Data.Instance.Classic_Chapter >= 3;
        _canProcMenuItem |= Data.Instance.HasAdventureScore();
        
        if (!_canProcMenuItem)
        {
            Dialogs.ShowMessage("Mummy", "Adventure will unlock after Classic Pyramid 2 was finished", 2, null);
        }
    }

    private void OnMain_Adventure()
    {
        _gameCanvas.ShowAdventureLayer();
    }

    private void OnMain_Quit()
    {
        // Both coroutines start together, so the quit layer shows 0.4 s after the click and the
        // app quits at 1.6 s, which is 1.2 s later.
        StartCoroutine(DelayShowQuitLayer());
        StartCoroutine(DelayQuit());
    }

    private void OnGame_TryAgain()
    {
        if (_game != null)
        {
            _game.ResetMaze();
        }
    }

    private void OnGame_UndoMove()
    {
        if (_game != null)
        {
            _game.UndoMove();
        }
    }

    private void OnGame_QuitLevel()
    {
        ShowMainMenu();
    }

    private void Test()
    {
    }

    private IEnumerator DelayShowQuitLayer()
    {
        yield return new WaitForSeconds(0.4f);
        _gameCanvas.ShowQuitLayer();
    }

    private IEnumerator DelayQuit()
    {
        yield return new WaitForSeconds(1.6f);
        Application.Quit();
    }

    private void ProcClick(MenuItemAction item, MenuAction menu)
    {
        // Reset before each click so a condition that failed on an earlier click does not block
        // this one.
        _canProcMenuItem = true;

        if (item.Condition != null)
        {
            item.Condition();
        }
        
        if (_canProcMenuItem)
        {
            // A non-waiting item runs right after the hide starts, while the tween plays. A
            // waiting item runs later, from OnHided.
            if (!item.Waiting)
            {
                menu.HideAction();
                item.Action();
            }
            else
            {
                menu.HideAction();
            }
        }
    }

    /// <summary>
    /// Each slot handler reads from _current, so ShowMainMenu or ShowLoseMenu must have run first;
    /// Start calls ShowMainMenu.
    /// </summary>
    public void OnMenu_0_Click()
    {
        _selected = _current.MenuItemActions[0];
        ProcClick(_selected, _current);
    }

    public void OnMenu_1_Click()
    {
        _selected = _current.MenuItemActions[1];
        ProcClick(_selected, _current);
    }

    public void OnMenu_2_Click()
    {
        _selected = _current.MenuItemActions[2];
        ProcClick(_selected, _current);
    }

    public void OnMenu_3_Click()
    {
        _selected = _current.MenuItemActions[3];
        ProcClick(_selected, _current);
    }

    public void ShowMainMenu()
    {
        _current = _mainMenuAction;
        _mainMenuAction.ShowAction();
    }
    
    public void ShowLoseMenu()
    {
        _current = _gameMenuAction;
        _gameMenuAction.ShowAction();
    }

    public void OnShowed()
    {
    }

    /// <summary>
    /// Runs the deferred action of the last clicked item. This needs _selected, so a click must
    /// have come first.
    /// </summary>
    public void OnHided()
    {
        if (_selected.Waiting)
        {
            _selected.Action();
        }
    }

    /// <summary>
    /// Set as the game's lose listener in SetGame.
    /// </summary>
    private void OnLose()
    {
        ShowLoseMenu();
    }

    private void OnQuitToMain()
    {
        ShowMainMenu();
    }
}
