/*
 * Runs one maze level at a time as a turn machine. Update switches on _turn: player input moves
 * the explorer, then every living monster takes a move, then stair items on the explorer's cell
 * are checked before control returns to the explorer. LoadClassicLevel or LoadAdventureLevel reads
 * a map from a chapter asset and spawns the characters, then a chain of walk-in, darkness-opening
 * and monster-rising callbacks ends in StartGame, which sets the Explorer turn and starts the
 * timer. Movement-finished callbacks drive the rest: a stop on a stair scores the level, and a
 * monster move that leaves the explorer dead ends in Lose. Each accepted action first snapshots
 * every character for UndoMove, and _resultSteps can replay a stored solution when auto mode is
 * set.
 */
using Sirenix.OdinInspector;
using BRIVETO.Logging;
using BRIVETO.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene component reached through Instance; it spawns the explorer, monsters, back walls and dark
/// overlay for each level and destroys them in Clear.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs; Awake sets it to the Game that woke last.
    /// </summary>
    public static Game Instance => _instance;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private MainMenuLayer _mainMenuLayer = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private GameMenuLayer _gameMenuLayer = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private AdventureLayer _adventureLayer = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private SpriteRenderer _floor = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private Arrow _arrow = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private Board _board = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private Transform _startExplorer = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private PyramidLevel _pyramidLevel = default;

    [TabGroup("Game", "Ref")]
    [SerializeField]
    private DPadCanvas _dpadCanvas = default;

    [TabGroup("Game", "Prefab")]
    [SerializeField]
    private GameObject _explorerRef = default;

    [TabGroup("Game", "Prefab")]
    [SerializeField]
    private GameObject _mummyRef = default;

    [TabGroup("Game", "Prefab")]
    [SerializeField]
    private GameObject _scorpionRef = default;

    [TabGroup("Game", "Prefab")]
    [SerializeField]
    private GameObject _fullDarkRef = default;

    [TabGroup("Game", "Prefab")]
    [SerializeField]
    private GameObject _backWallRef = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private RankAssets _rankAssets = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private ChaptersAsset _classicsAsset = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private ChaptersAsset _adventureAsset = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private AudioAsset _finishLevelSFX = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private Sprite _floor6 = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private Sprite _floor8 = default;

    [TabGroup("Game", "Asset")]
    [SerializeField]
    private Sprite _floor10 = default;

    [ShowInInspector, ReadOnly]
    private int _helpCount = 0;

    /// <summary>
    /// Progress copies loaded from Data by UpdateData. FinishLevelClassic advances and saves the
    /// classic pair, and FinishLevelAdventure advances the adventure stage.
    /// </summary>
    [SerializeField, ReadOnly]
    private int _classicChapter = 1;
    [SerializeField, ReadOnly]
    private int _classicStage = 1;
    [SerializeField, ReadOnly]
    private int _adventureChapter = 1;
    [SerializeField, ReadOnly]
    private int _adventureStage = 1;
    /// <summary>
    /// The state Update switches on. A normal round goes Explorer, ShowArrow, ExplorerMoving,
    /// Mummy, MummyMoving, CheckStair and back to Explorer. WalkThrough covers the level intro, and
    /// Lose and None end play.
    /// </summary>
    [SerializeField, ReadOnly]
    private Turn _turn;

    private FBDatabase _fbDatabase;

    private Data      _data;
    private GameMode  _gameMode;
    private FullDark  _fullDark;
    private Character _explorer;
    private Movement  _expMovement;
    private WalkThrough _expWalkThrough;

    /// <summary>
    /// Holds mummies and scorpions alike. LoadMummy appends them in map order, and the GetOrCreate
    /// methods treat an index as a slot in this list.
    /// </summary>
    private List<Character>  _mummies    = new List<Character>();
    private List<BackWall>   _backWalls  = new List<BackWall>();
    /// <summary>
    /// Undo stack with one RecordStep per accepted explorer action, pushed before anything moves.
    /// </summary>
    private List<RecordStep> _recordSteps = new List<RecordStep>();
    /// <summary>
    /// Solution directions for auto replay, refilled from the board on each load and consumed from
    /// the front.
    /// </summary>
    private List<Direction>  _resultSteps = new List<Direction>();

    /// <summary>
    /// Real time of the last accepted directional move; a move within 0.05 s of it is refused.
    /// </summary>
    private float _tick   = 0f;
    /// <summary>
    /// Seconds the current level has run. It counts only while _run is true and is reset in
    /// StartGame.
    /// </summary>
    private float _battleTime = 0f;
    private float _speed  = Define.SPEED_NORMAL;
    /// <summary>
    /// True only from StartGame until a win, loss, reset or quit; the Input methods and ShowDPad
    /// require it.
    /// </summary>
    private bool  _run    = false;
    private bool  _auto   = false;

    private Sprite           _treasure;
    private UnityEvent       _onLose = new UnityEvent();
    private UnityEvent       _onQuitToMain = new UnityEvent();

    /// <summary>
    /// Set only for adventure chapter 4 and cleared in Clear. It makes the overlay open a hole that
    /// follows the explorer instead of lifting fully.
    /// </summary>
    private bool             _darkness;

    /// <summary>
    /// Vsync is turned off so the 30 fps target takes effect. Swipes and taps call the Input
    /// methods directly, and those apply their own turn checks.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;

        SimpleGesture.On4AxisFlickSwipeUp(CallbackSwipeUp);
        SimpleGesture.On4AxisFlickSwipeDown(CallbackSwipeDown);
        SimpleGesture.On4AxisFlickSwipeLeft(CallbackSwipeLeft);
        SimpleGesture.On4AxisFlickSwipeRight(CallbackSwipeRight);
        SimpleGesture.OnTap(CallbackTap);
    }

    /// <summary>
    /// Reads Data and FBDatabase here rather than in Awake, then hands this Game, the board and the
    /// game menu to each menu layer.
    /// </summary>
    private void Start()
    {
        _data = Data.Instance;
        _fbDatabase = FBDatabase.Instance;

        _mainMenuLayer.SetGame(this);
        _mainMenuLayer.SetGameMenu(_gameMenuLayer);
        _mainMenuLayer.SetBoard(_board);
        _gameMenuLayer.SetGame(this);
        _adventureLayer.SetGame(this);
        _adventureLayer.SetBoard(_board);
        _adventureLayer.SetGameMenu(_gameMenuLayer);

        UpdateData();

        _gameMenuLayer.SetScore(Data.Instance.Classic_TotalPoint);
        _gameMenuLayer.ShowBattleTime(_run);

        Dialogs.Default.SetAnyShowedListener(OnAnyDialogShowed);
        Dialogs.Default.SetAllHidedListener(OnAllDialogHided);

        // The saved choice only activates or deactivates the canvas; the pad stays hidden until
        // StartGame, because ShowDPad also needs _run.
        var useDPad = _data.Get_DPad();
        if (useDPad)
        {
            ActiveDPad();
        }
        else
        {
            DeactiveDPad();
        }
        HideDPad();

        // SetSpeed's default save writes the same value back.
        var speed = _data.Read_Speed();
        SetSpeed(speed);
    }

    private void Update()
    {
        if (_run)
        {
            // The timer advances with scaled frame time, so pauses through timeScale also stop it.
            _battleTime += Time.deltaTime;
            _gameMenuLayer.SetBattleTime(_battleTime);
        }

        switch (_turn)
        {
            // Reached only after every monster has stopped. A stair item on the explorer's cell
            // pushes him one cell that way, and that move ends in OnExplorerMoveFinished like any
            // other, so the monsters move again unless IsOnStair holds there.
            case Turn.CheckStair:
                {
                    var cell = _board.GetCell(_explorer.Row, _explorer.Col);
                    if (cell.HasItem(ItemType.StairEast))
                    {
                        _explorer.MoveRight();
                        _turn = Turn.ExplorerMoving;
                    }
                    else if (cell.HasItem(ItemType.StairWest))
                    {
                        _explorer.MoveLeft();
                        _turn = Turn.ExplorerMoving;
                    }
                    else if (cell.HasItem(ItemType.StairNorth))
                    {
                        _explorer.MoveUp();
                        _turn = Turn.ExplorerMoving;
                    }
                    else if (cell.HasItem(ItemType.StairSouth))
                    {
                        _explorer.MoveDown();
                        _turn = Turn.ExplorerMoving;
                    }
                    else
                    {
                        _turn = Turn.Explorer;
                    }
                    break;
                }
            case Turn.Explorer:
                {
                    // Auto replay issues one queued step each time the turn comes back to the
                    // explorer, and none while a dialog is open. The Input methods then take it
                    // through the usual checks.
                    if (_auto && _resultSteps.Count > 0 && !Dialogs.Default.HasAnyDialog)
                    {
                        var dir = _resultSteps[0];
                        _resultSteps.RemoveAt(0);

                        if (dir == Direction.Left)
                            InputLeft();
                        else if (dir == Direction.Right)
                            InputRight();
                        else if (dir == Direction.Up)
                            InputUp();
                        else if (dir == Direction.Down)
                            InputDown();
                        else if (dir == Direction.Stand)
                            InputStand();
                    }

                    // Keyboard play works in every mode but BuildMap. If several keys go down in
                    // one frame, only the first in this order acts.
                    if (_gameMode != GameMode.BuildMap)
                    {
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                            InputLeft();
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                            InputRight();
                        else if (Input.GetKeyDown(KeyCode.UpArrow))
                            InputUp();
                        else if (Input.GetKeyDown(KeyCode.DownArrow))
                            InputDown();
                        else if (Input.GetKeyDown(KeyCode.RightShift))
                            InputStand();
                    }
                    break;
                }
            case Turn.Mummy:
                {
                    // Switching to MummyMoving first makes this branch run once per round. Each
                    // living entry's CharacterAI is cast to MummyAI and sent toward the explorer,
                    // and dead ones are skipped.
                    _turn = Turn.MummyMoving;
                    for (int i = 0, iMax = _mummies.Count; i < iMax; i++)
                    {
                        var mummy = _mummies[i];
                        if (mummy.Alive)
                        {
                            ((MummyAI)mummy.CharacterAI).BeginMove(_explorer);
                        }
                    }
                    break;
                }
        }
    }

    public GameMode GameMode
    {
        get { return _gameMode; }
        set { _gameMode = value; }
    }

    public Turn Turn
    {
        get { return _turn; }
    }

    public Character Explorer
    {
        get { return _explorer; }
    }

    public List<Character> Mummies
    {
        get { return _mummies; }
    }

    /// <summary>
    /// The setter replaces the list, and LoadLevel clears and refills whichever list is held at
    /// that time.
    /// </summary>
    public List<Direction> ResultSteps
    {
        get { return _resultSteps; }
        set { _resultSteps = value; }
    }

    public Board Board
    {
        get { return _board; }
    }

    public Sprite Treasure
    {
        get { return _treasure; }
    }

    /// <summary>
    /// Accepts a move only while running, on the explorer's turn, with no dialog open, when the
    /// board allows it and 0.05 s have passed since the last move. The column must stay below Cols
    /// - 2, so with Cols 8 the explorer steps right from column 5 to 6 but not from 6; the outer
    /// columns are never entered.
    /// </summary>
    public void InputRight()
    {
        var canMove = _board.CanMove(_explorer.Row, _explorer.Col, Direction.Right);
        var times = Time.realtimeSinceStartup - _tick;

        if (_run && _turn == Turn.Explorer && !Dialogs.Default.HasAnyDialog && canMove)
        {
            if (_explorer.Col < (_board.Cols - 2) && times > 0.05f)
            {
                // Snapshot before the move, so UndoMove returns to this position.
                RecordingStep();
                _tick = Time.realtimeSinceStartup;
                // ShowArrow blocks further input until the arrow animation ends and starts the
                // real move.
                _turn = Turn.ShowArrow;
                //Prevent some buggy case
                _arrow.ShowRight(_explorer.transform, () =>
                {
                    _explorer.MoveRight();
                    _turn = Turn.ExplorerMoving;
                });
            }
        }
    }

    /// <summary>
    /// Mirror of InputRight: the column must stay above 1, so column 1 is the lowest reachable.
    /// </summary>
    public void InputLeft()
    {
        var canMove = _board.CanMove(_explorer.Row, _explorer.Col, Direction.Left);
        var times = Time.realtimeSinceStartup - _tick;

        if (_run && _turn == Turn.Explorer && !Dialogs.Default.HasAnyDialog && canMove)
        {
            if (_explorer.Col > 1 && times > 0.05f)
            {
                RecordingStep();
                _tick = Time.realtimeSinceStartup;
                _turn = Turn.ShowArrow;
                //Prevent some buggy case
                _arrow.ShowLeft(_explorer.transform, () =>
                {
                    _explorer.MoveLeft();
                    _turn = Turn.ExplorerMoving;
                });
            }
        }
    }

    /// <summary>
    /// As InputRight on rows: the row must stay below Rows - 2, so with Rows 10 the highest row
    /// reached is 8.
    /// </summary>
    public void InputUp()
    {
        var canMove = _board.CanMove(_explorer.Row, _explorer.Col, Direction.Up);
        var times = Time.realtimeSinceStartup - _tick;

        if (_run && _turn == Turn.Explorer && !Dialogs.Default.HasAnyDialog && canMove)
        {
            if (_explorer.Row < (_board.Rows - 2) && times > 0.05f)
            {
                RecordingStep();
                _tick = Time.realtimeSinceStartup;
                _turn = Turn.ShowArrow;
                //Prevent some buggy case
                _arrow.ShowUp(_explorer.transform, () =>
                {
                    _explorer.MoveUp();
                    _turn = Turn.ExplorerMoving;
                });
            }
        }
    }

    /// <summary>
    /// As InputLeft on rows: the row must stay above 1.
    /// </summary>
    public void InputDown()
    {
        var canMove = _board.CanMove(_explorer.Row, _explorer.Col, Direction.Down);
        var times = Time.realtimeSinceStartup - _tick;

        if (_run && _turn == Turn.Explorer && !Dialogs.Default.HasAnyDialog && canMove)
        {
            if (_explorer.Row > 1 && times > 0.05f)
            {
                RecordingStep();
                _tick = Time.realtimeSinceStartup;
                _turn = Turn.ShowArrow;
                //Prevent some buggy case
                _arrow.ShowDown(_explorer.transform, () =>
                {
                    _explorer.MoveDown();
                    _turn = Turn.ExplorerMoving;
                });
            }
        }
    }

    public void InputStand()
    {
        // Standing skips the border, wall and 0.05 s checks. It records an undo step like a move
        // and hands the turn straight to the mummies.
        if (_run && _turn == Turn.Explorer && !Dialogs.Default.HasAnyDialog)
        {
            RecordingStep();
            _turn = Turn.ShowArrow;
            // The callback goes straight to the monsters' turn and skips OnExplorerMoveFinished,
            // so standing never runs the IsOnStair finish check.
            _arrow.ShowStand(_explorer.transform, () =>
            {
                _turn = Turn.Mummy;
            });
        }
    }

    /// <summary>
    /// Each swipe callback maps one to one onto an Input method.
    /// </summary>
    public void CallbackSwipeUp()
    {
        InputUp();
    }

    public void CallbackSwipeLeft()
    {
        InputLeft();
    }

    public void CallbackSwipeDown()
    {
        InputDown();
    }

    public void CallbackSwipeRight()
    {
        InputRight();
    }

    private float lastTimeTap;

    /// <summary>
    /// A tap stands only if it comes within 0.2 s of the previous tap. The time updates on every
    /// tap, so each further quick tap calls InputStand again, and InputStand's turn check decides.
    /// </summary>
    public void CallbackTap()
    {
        var now = Time.realtimeSinceStartup;
        if ((now - lastTimeTap) < 0.2f)
        {
            InputStand();
        }
        lastTimeTap = now;
    }

    /// <summary>
    /// Listeners accumulate: adding the same listener twice runs it twice on each loss.
    /// </summary>
    public void SetLoseListener(UnityAction listener)
    {
        _onLose.AddListener(listener);
    }

    public void SetQuitToMainListener(UnityAction listener)
    {
        _onQuitToMain.AddListener(listener);
    }

    public Vector3 GetPosition(int row, int col)
    {
        return _board.GetCellCenter(row, col);
    }

    /// <summary>
    /// Sets the logical row and column and moves the transform to the cell center, z included, then
    /// returns that position.
    /// </summary>
    public Vector3 SetCharacterPosition(Character character, int row, int col)
    {
        var pos = _board.GetCellCenter(row, col);

        character.Row = row;
        character.Col = col;
        character.transform.position = pos;

        return pos;
    }

    /// <summary>
    /// Moves the start marker and records the start cell in the board.
    /// </summary>
    public void SetStartAnchor(int row, int col)
    {
        var pos = _board.GetCellCenter(row, col);

        _startExplorer.transform.position = pos;
        _board.SetStartExplorer(row, col);
    }

    /// <summary>
    /// Any value other than Low, Fast and VeryFast gives SPEED_NORMAL. The new speed goes to the
    /// explorer and every monster at once, and save false restores the stored speed without writing
    /// it.
    /// </summary>
    public void SetSpeed(Speed speed, bool save = true)
    {
        if (save)
        {
            _data.Save_Speed(speed);
        }

        _speed = Define.SPEED_NORMAL;
        switch (speed)
        {
            case Speed.Low: _speed = Define.SPEED_LOW; break;
            case Speed.Fast: _speed = Define.SPEED_FAST; break;
            case Speed.VeryFast: _speed = Define.SPEED_VERY_FAST; break;
        }

        if (_explorer != null)
        {
            _explorer.GetComponent<Movement>().Speed = _speed;
        }

        for (int i = 0; i < _mummies.Count; i++)
        {
            _mummies[i].GetComponent<Movement>().Speed = _speed;
        }
    }

    /// <summary>
    /// Returns the saved speed, which can differ from the speed in use after SetSpeed was called
    /// with save false.
    /// </summary>
    public Speed GetSpeed()
    {
        return _data.Read_Speed();
    }

    /// <summary>
    /// Auto stays on until the explorer stops on a stair or QuitToMain runs. While it is on,
    /// StartGame skips the D-pad and map tips, and Update feeds _resultSteps.
    /// </summary>
    public void SetAuto()
    {
        _auto = true;
    }

    /// <summary>
    /// ShowDPad and HideDPad check activeSelf, so a deactivated canvas ignores both.
    /// </summary>
    public void ActiveDPad()
    {
        _dpadCanvas.gameObject.SetActive(true);
    }

    public void DeactiveDPad()
    {
        _dpadCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies saved progress and help count into the fields and refreshes the score shown.
    /// </summary>
    public void UpdateData()
    {
        _classicChapter = _data.Classic_Chapter;
        _classicStage = _data.Classic_Stage;
        _adventureChapter = _data.Adventure_Selected;
        _adventureStage = _data.Adventure_Stage;
        _helpCount = _data.HelpCount;

        _gameMenuLayer.SetScore(_data.Classic_TotalPoint);
    }

    /// <summary>
    /// Destroys the explorer, every monster and the dark overlay, empties the monster, back wall
    /// and undo lists, and turns darkness off for the next level.
    /// </summary>
    public void Clear()
    {
        if (_explorer != null)
        {
            GameObject.Destroy(_explorer.gameObject);
        }

        for (int i = 0; i < _mummies.Count; i++)
        {
            var mummy = _mummies[i];
            GameObject.Destroy(mummy.gameObject);
        }
        _mummies.Clear();
        _backWalls.Clear();
        _recordSteps.Clear();

        if (_fullDark != null)
        {
            GameObject.Destroy(_fullDark.gameObject);
        }
        _darkness = false;
    }

    public Sprite GetAdventureTreasure(int adventureId)
    {
        return _adventureAsset.GetChapter(adventureId).Treasure;
    }

    /// <summary>
    /// Chapter 9 or beyond means every classic chapter is done: a message shows and then the main
    /// menu is requested, with no board loaded.
    /// </summary>
    public void LoadClassicLevel()
    {
        if (_classicChapter >= 9) //Finish the game
        {
            Dialogs.ShowMessage("Congratulation", "All of maze was explored.", 5, () =>
            {
                _onQuitToMain.Invoke();
            });
            return;
        }

        _board.Clear();

        // A new overlay is made for each level; the previous one is destroyed when it lifts or in
        // Clear.
        var darkGo = GameObject.Instantiate(_fullDarkRef);
        _fullDark = darkGo.GetComponent<FullDark>();

        var chapter = _classicsAsset.GetChapter(_classicChapter);
        var map = chapter.GetMap(_classicStage);
        _treasure = chapter.Treasure;

        LoadLevel(_classicChapter, _classicStage, map, _treasure);
        // Runs after LoadLevel, which has already given the overlay the explorer's target cell as
        // its hole position.
        _fullDark.ResetDark();
    }

    public void LoadAdventureLevel()
    {
        // Same flow as LoadClassicLevel, without a last-chapter check.
        _board.Clear();

        var darkGo = GameObject.Instantiate(_fullDarkRef);
        _fullDark = darkGo.GetComponent<FullDark>();

        var chapter = _adventureAsset.GetChapter(_adventureChapter);
        var map = chapter.GetMap(_adventureStage);
        _treasure = chapter.Treasure;

        LoadLevel(_adventureChapter, _adventureStage, map, _treasure);
        _fullDark.ResetDark();

        // Only adventure chapter 4 plays in darkness; Clear lights the next level again.
        if (_adventureChapter == 4)
        {
            _darkness = true;
        }
    }

    public void UndoMove()
    {
        // Nothing is undone while a move is under way.
        if (_turn != Turn.Explorer && _turn != Turn.Lose)
        {
            return;
        }

        // Each RecordStep holds the explorer and every monster as they stood before the last
        // action. For each one, items on its current cell are undone for it first, then it goes
        // back to the recorded cell with its recorded alive state and facing.
        if (_recordSteps.Count > 0)
        {
            var lastStep = _recordSteps[_recordSteps.Count - 1];
            _recordSteps.RemoveAt(_recordSteps.Count - 1);

            var steps = lastStep.GetSteps();
            foreach (var step in steps)
            {
                var curCell = _board.GetCell(step._character.Row, step._character.Col);
                curCell.UndoTriggerItems(step._character);

                SetCharacterPosition(step._character, step._row, step._col);
                step._character.ResetStep(step._alive, step._direction);
            }
        }

        // After a loss, undoing the move that killed the explorer resumes play.
        if (_turn == Turn.Lose && _explorer.Alive)
        {
            _run = true;
            _gameMenuLayer.ShowBattleTime(_run);
            ShowDPad();
        }

        // The turn becomes Explorer even when nothing was undone. After a loss with an empty
        // stack, _run stays false, so moves are still refused.
        _turn = Turn.Explorer;
    }

    /// <summary>
    /// Stops the timer and clears before reloading, so loading starts from empty lists. Modes other
    /// than Adventure and Classic load nothing.
    /// </summary>
    public void ResetMaze()
    {
        _run = false;
        _gameMenuLayer.ShowBattleTime(_run);
        Clear();
        HideDPad();

        if (_gameMode == GameMode.Adventure)
        {
            LoadAdventureLevel();
        }
        else if (_gameMode == GameMode.Classic)
        {
            LoadClassicLevel();
        }
    }

    /// <summary>
    /// Only creates and scales the explorer if missing; unlike LoadExplorer it hooks no move
    /// listeners and no walk-in.
    /// </summary>
    public Character GetOrCreate_Explorer()
    {
        if (_explorer != null)
            return _explorer;

        var expGo = GameObject.Instantiate(_explorerRef);
        _explorer = expGo.GetComponent<Character>();
        _explorer.SetScale(_board.CellScale);
        return _explorer;
    }

    /// <summary>
    /// Makes the slot at index hold a mummy. An entry of another kind there is destroyed and
    /// replaced, and an index past the end appends, so with two entries index 5 lands at position
    /// 2. A negative index returns null and creates nothing.
    /// </summary>
    public Character GetOrCreate_Mummy(int index, bool isRed)
    {
        Character mummy = null;

        // 揃わない時は削除して作り直す
        if (index >= 0 && index < _mummies.Count)
        {
            mummy = _mummies[index];
            if (!(mummy is Mummy))
            {
                _mummies.RemoveAt(index);
                GameObject.Destroy(mummy.gameObject);
                mummy = null;
            }
        }

        // 作る
        if (index >= 0 && mummy == null)
        {
            var mummyGo = GameObject.Instantiate(_mummyRef);
            mummy = mummyGo.GetComponent<Character>();
            mummy.SetScale(_board.CellScale);
            mummy.Movement.SetMoveFinishedListener(OnMummyMoveFinished);
            mummy.Movement.Speed = _speed;
            _mummies.Insert(System.Math.Min(index, _mummies.Count), mummy);
        }

        if (mummy != null)
        {
            // Existing or new, the graphic is swapped only when its color differs from isRed.
            var mummyAI = ((Mummy)mummy);

            if (isRed && !mummyAI.IsRed)
            {
                mummyAI.CreateGraphicRed();
            }
            else if (!isRed && mummyAI.IsRed)
            {
                mummyAI.CreateGraphicWhite();
            }
        }

        return mummy;
    }

    /// <summary>
    /// Same as GetOrCreate_Mummy for scorpions. Both share _mummies, so a slot holds either kind
    /// and asking for the other kind rebuilds it.
    /// </summary>
    public Character GetOrCreate_Scorpion(int index, bool isRed)
    {
        Character scorpion = null;

        // 揃わない時は削除して作り直す
        if (index >= 0 && index < _mummies.Count)
        {
            scorpion = _mummies[index];
            if (!(scorpion is Scorpion))
            {
                _mummies.RemoveAt(index);
                GameObject.Destroy(scorpion.gameObject);
                scorpion = null;
            }
        }

        // 作る
        if (index >= 0 && scorpion == null)
        {
            var scorpionGo = GameObject.Instantiate(_scorpionRef);
            scorpion = scorpionGo.GetComponent<Character>();
            scorpion.SetScale(_board.CellScale);
            scorpion.Movement.SetMoveFinishedListener(OnMummyMoveFinished);
            scorpion.Movement.Speed = _speed;
            _mummies.Insert(System.Math.Min(index, _mummies.Count), scorpion);
        }

        if (scorpion != null)
        {
            var scorpionAI = ((Scorpion)scorpion);

            if (isRed && !scorpionAI.IsRed)
            {
                scorpionAI.CreateGraphicRed();
            }
            else if (!isRed && scorpionAI.IsRed)
            {
                scorpionAI.CreateGraphicWhite();
            }
        }

        return scorpion;
    }

    /// <summary>
    /// Stops the timer and requests the main menu.
    /// </summary>
    public void QuitToMain(bool forceStopGame = false)
    {
        _run = false;
        _gameMenuLayer.ShowBattleTime(_run);
        // A replay ends with its level, and the player's own speed comes back.
        _auto = false;
        SetSpeed(_data.Read_Speed(), false);
        _onQuitToMain.Invoke();
    }

    /// <summary>
    /// Loss listeners run one second after this call, from a coroutine on this component.
    /// </summary>
    public void Lose()
    {
        StartCoroutine(Lose(1f));
    }

    private IEnumerator Lose(float delay)
    {
        yield return new WaitForSeconds(delay);
        _onLose.Invoke();
    }

    /// <summary>
    /// The guide appears 1.5 s after the last monster rises. Dismissing it calls Guide_Hide and
    /// only then StartGame.
    /// </summary>
    private IEnumerator ShowGuide()
    {
        yield return new WaitForSeconds(1.5f);
        Dialogs.ShowGuide(() => {
            Data.Guide_Hide();
            StartGame();
        });
    }

    /// <summary>
    /// Loads the map into the board, then reads every placement back from it; coordinates use x for
    /// column and y for row.
    /// </summary>
    private void LoadLevel(int chapterId, int stageId, TextAsset mapAsset, Sprite treasure)
    {
        _board.LoadMap(mapAsset);
        _pyramidLevel.SetLevel(chapterId, stageId);
        _pyramidLevel.SetTreasure(treasure);
        _pyramidLevel.SetGameMode(_gameMode);

        // The explorer is placed at the start and walks to his first cell.
        var startCoords = _board.StartExplorerCoords;
        var explorerCoords = _board.InitExplorerCoords;
        var mummiesCoords = _board.InitMummyCoords;
        var resultDirs = _board.ResultDirs;
        var rows = _board.Rows;
        var cellScale = _board.CellScale;

        _resultSteps.Clear();
        _resultSteps.AddRange(resultDirs);


        // load
        LoadExplorer(explorerCoords, startCoords, cellScale);
        LoadMummy(mummiesCoords, cellScale);

        // The row count picks the floor sprite. Any count other than 8, 10 or 12 keeps the current
        // sprite.
        if (rows == 8)
            _floor.sprite = _floor6;
        else if (rows == 10)
            _floor.sprite = _floor8;
        else if (rows == 12)
            _floor.sprite = _floor10;

        _arrow.transform.localScale = new Vector3(cellScale, cellScale, 1);
        // Input stays blocked in WalkThrough until the walk-in and monster rising end in
        // StartGame.
        _turn = Turn.WalkThrough;
        StartCoroutine(BeginMove());
    }

    /// <summary>
    /// Waits three times the deltaTime of the frame the coroutine starts on, then starts the
    /// explorer's walk-in.
    /// </summary>
    private IEnumerator BeginMove()
    {
        yield return new WaitForSeconds(Time.deltaTime * 3f);
        _expWalkThrough.Move();
    }

    /// <summary>
    /// The explorer is put on the start cell, and WalkThrough carries him to his first board cell;
    /// Movement stays disabled until that walk ends. Both positions use z -7, and the overlay hole
    /// is set on the target.
    /// </summary>
    private Character LoadExplorer(Vector2Int explorerCoords, Vector2Int startCoords, float cellScale)
    {
        var explorerRow = explorerCoords.y;
        var explorerCol = explorerCoords.x;
        var startRow = startCoords.y;
        var startCol = startCoords.x;

        var expGo = GameObject.Instantiate(_explorerRef);
        _explorer = expGo.GetComponent<Character>();
        _expWalkThrough = _explorer.GetComponent<WalkThrough>();
        _expMovement = _explorer.GetComponent<Movement>();

        _explorer.Movement.SetMoveFinishedListener(OnExplorerMoveFinished);
        _expWalkThrough.SetMoveFinishedListener(OnExplorerWalkThroughFinish);

        var target = GetPosition(explorerRow, explorerCol);
        var position = SetCharacterPosition(_explorer, startRow, startCol);

        _startExplorer.transform.position = position;
        target.z = -7;
        _expWalkThrough.Target = target;
        _expWalkThrough.StartRow = startCoords.y;
        _expWalkThrough.StartCol = startCoords.x;
        _expWalkThrough.TargetRow = explorerRow;
        _expWalkThrough.TargetCol = explorerCol;

        _expWalkThrough.enabled = true;
        _expMovement.enabled = false;
        _expMovement.Speed = _speed;

        GameUtils.SetZ(_explorer.transform, -7f);
        _explorer.SetScale(cellScale);

        if (_fullDark != null)
        {
            _fullDark.SetHolePosition(target);
        }

        return _explorer;
    }

    /// <summary>
    /// Map type codes: 0 and 1 make a mummy, any other value makes a scorpion, and 1 or 3 makes it
    /// red. For example, type 3 gives a red scorpion and type 2 a white one.
    /// </summary>
    private List<Character> LoadMummy(List<Vector3Int> mummiesCoords, float cellScale)
    {
        for (int i = 0, iMax = mummiesCoords.Count; i < iMax; i++)
        {
            var coords = mummiesCoords[i];
            var row = coords.y;
            var col = coords.x;
            var type = coords.z;

            var isRed = (type == 1 || type == 3);

            var monResRef = (type == 0 || type == 1) ? _mummyRef : _scorpionRef;
            var monGO = GameObject.Instantiate(monResRef);
            var backGO = GameObject.Instantiate(_backWallRef);
            var mummy = monGO.GetComponent<Character>();

            var backWall = backGO.GetComponent<BackWall>();

            if (mummy is Mummy)
            {
                ((Mummy)mummy).IsRed = isRed;
            }
            else
            {
                ((Scorpion)mummy).IsRed = isRed;
            }

            mummy.SetScale(cellScale);

            mummy.Movement.SetMoveFinishedListener(OnMummyMoveFinished);
            mummy.Movement.Speed = _speed;

            // The monster stays hidden while its back wall stands in for it; OnDarkOpened shows it
            // when that wall's rise ends.
            monGO.SetActive(false);

            backWall.Target = monGO;
            backWall.SetMummy(type);
            backWall.SetScale(_board.CellScale);

            _mummies.Add(mummy);
            _backWalls.Add(backWall);

            var position = SetCharacterPosition(mummy, row, col);

            // The back wall takes the monster's x and y but keeps its own z.
            GameUtils.SetPositionIgnoreZ(backWall.transform, position);
        }

        return _mummies;
    }

    /// <summary>
    /// Stores every character's current cell in one new undo entry. It runs before the arrow shows,
    /// so the positions are the ones before the move.
    /// </summary>
    private void RecordingStep()
    {
        var recordStep = new RecordStep();
        _recordSteps.Add(recordStep);
        recordStep.Add(_explorer, _explorer.Row, _explorer.Col);

        for (int i = 0, iMax = _mummies.Count; i < iMax; i++)
        {
            var mummy = _mummies[i];
            recordStep.Add(mummy, mummy.Row, mummy.Col);
        }
    }

    /// <summary>
    /// Hands the explorer from WalkThrough to Movement on the target cell and puts him back at z 0.
    /// Without darkness the overlay lifts fully and is destroyed; with darkness only a hole opens,
    /// and the overlay then follows the explorer.
    /// </summary>
    private void OnExplorerWalkThroughFinish()
    {
        _expWalkThrough.enabled = false;
        _explorer.Movement.enabled = true;
        _explorer.Row = _expWalkThrough.TargetRow;
        _explorer.Col = _expWalkThrough.TargetCol;
        _explorer.Idle();

        GameUtils.SetZ(_explorer.transform, 0f);

        for (int i = 0; i < _backWalls.Count; i++)
        {
            var backWall = _backWalls[i];
            backWall.ResetBackWall();
        }

        if (!_darkness)
        {
            _fullDark.OpenFull(() => {
                OnDarkOpened();
                GameObject.Destroy(_fullDark.gameObject);
            });
        }
        else
        {
            _fullDark.OpenHole(OnDarkOpened);
            _fullDark.Attach(_explorer.transform);
        }
    }

    /// <summary>
    /// rising counts the back walls still animating. Each callback captures its own wall and
    /// monster, so three walls start three rises, and only the one that brings rising to 0 goes on.
    /// </summary>
    private void OnDarkOpened()
    {
        var rising = _backWalls.Count;
        for (int i = 0; i < _backWalls.Count; i++)
        {
            var backWall = _backWalls[i];
            var mummy = backWall.Target;

            // StartGame or ShowGuide runs once, when the last monster has risen.
            backWall.MummyAppear(() =>
            {
                mummy.SetActive(true);

                GameObject.Destroy(backWall.gameObject);
                if (--rising > 0)
                {
                    return;
                }

                if (Data.Guide_CanShow())
                {
                    StartCoroutine(ShowGuide());
                }
                else
                {
                    StartGame();
                }
            });
        }
    }

    /// <summary>
    /// Starts a clean timer and gives the explorer the turn.
    /// </summary>
    private void StartGame()
    {
        _turn = Turn.Explorer;
        _run = true;
        _battleTime = 0f;

        if (!_auto)
        {
            ShowDPad();
            CheckMapInfo();
        }

        _gameMenuLayer.ShowBattleTime(_run);
        _gameMenuLayer.SetBattleTime(_battleTime);
    }

    /// <summary>
    /// A stop on a stair ends the level, and any other stop gives the monsters their turn. A finish
    /// stops the timer, hides the pad and plays the sound, then scoring waits 0.5 s in the mode's
    /// coroutine.
    /// </summary>
    private void OnExplorerMoveFinished()
    {
        Log.LogI(LogColor.DarkCyan, LogTag.Test, "MoveFinish, Row: " + _explorer.Row + ", Col: " + _explorer.Col);

        if (_board.IsOnStair(_explorer.Row, _explorer.Col))
        {
            _run = false;
            _gameMenuLayer.ShowBattleTime(_run);
            HideDPad();

            SoundManager.SFX_Play(_finishLevelSFX);
            if (_auto == false)
            {
                if (_gameMode == GameMode.Adventure)
                {
                    StartCoroutine(FinishLevelAdventure(0.5f));
                }
                else if (_gameMode == GameMode.Classic)
                {
                    StartCoroutine(FinishLevelClassic(0.5f));
                }

            }
            else
            {
                // After an auto replay the score is not recorded and the player's own speed comes
                // back. The maze is reset so the player must solve it themselves.
                SetSpeed(_data.Read_Speed(), false);
                Dialogs.ShowMessage("Mummy", "Let try by yourself!", 2, () =>
                {
                    ResetMaze();
                });
            }

            // Cleared in both branches, so a replay covers a single level.
            _auto = false;
        }
        else
        {
            _turn = Turn.Mummy;
        }
    }

    /// <summary>
    /// Waits for end of frame so every monster that finishes this frame has reported, then goes on
    /// only if none still has an action. Each monster's finish starts one of these checks, and only
    /// a check that finds every monster idle changes the turn.
    /// </summary>
    private IEnumerator CheckStair()
    {
        yield return new WaitForEndOfFrame();
        //Check has any mummy moving
        bool anyMummyHasAction = false;
        for (int i = 0; i < _mummies.Count; i++)
        {
            anyMummyHasAction |= _mummies[i].Movement.HasAction;
        }

        if (!anyMummyHasAction)
        {
            _turn = Turn.CheckStair;
        }
    }

    /// <summary>
    /// Called once for each monster's finished move. A dead explorer starts Lose only on the first
    /// such call, because _turn is Lose afterwards.
    /// </summary>
    private void OnMummyMoveFinished()
    {
        if (_explorer.Alive)
        {
            StartCoroutine(CheckStair());
        }
        else
        {
            if (_turn != Turn.Lose)
            {
                Lose();
            }

            _run = false;
            _turn = Turn.Lose;
            _gameMenuLayer.ShowBattleTime(_run);
            HideDPad();
        }
    }

    /// <summary>
    /// Dialogs hide the pad while open and bring it back when all are closed.
    /// </summary>
    private void OnAnyDialogShowed()
    {
        HideDPad();
    }

    private void OnAllDialogHided()
    {
        ShowDPad();
    }

    /// <summary>
    /// Shows the pad only while running with an active canvas, so dialogs closing between levels
    /// leave it hidden.
    /// </summary>
    private void ShowDPad()
    {
        if (_run && _dpadCanvas.gameObject.activeSelf)
        {
            _dpadCanvas.Show();
        }
    }

    private void HideDPad()
    {
        if (_dpadCanvas.gameObject.activeSelf)
        {
            _dpadCanvas.Hide();
        }
    }

    /// <summary>
    /// Each tip shows when it has not been dismissed and the board has that item or a red mummy;
    /// ticking the box hides it for later levels. All three can open in one call.
    /// </summary>
    private void CheckMapInfo()
    {
        var canShowKeyInfo = Data.ItemInfo_CanShow(ItemType.Key);
        var canShowTrapInfo = Data.ItemInfo_CanShow(ItemType.Trap);
        var canShowRedMummyInfo = Data.RedMummyInfo_CanShow();

        if (canShowKeyInfo && _board.HasItem(ItemType.Key))
        {
            Dialogs.ShowCheckConfirm("BEWARE!", "You can open the GATE by stepping on " +
                    "the KEY stone. Note that the mummy canalso step on it, and that " +
                    "stepping twice closes the Gate!", "Do not show this screen " +
                    "again", 4, (result) => {
                        if (result)
                        {
                            Data.ItemInfo_Hide(ItemType.Key);
                        }
                    });
        }

        if (canShowTrapInfo && _board.HasItem(ItemType.Trap))
        {
            Dialogs.ShowCheckConfirm("BEWARE!", "Watchout the TRAPS on the floor of the" +
                    " maze. The mummy can walk over them, but you'll be killed! Steer " +
                    "clear.", "Do not show this screen again", 4, (result) => {
                        if (result)
                        {
                            Data.ItemInfo_Hide(ItemType.Trap);
                        }
                    });
        }

        if (canShowRedMummyInfo && _board.HasRedMummy())
        {
            Dialogs.ShowCheckConfirm("BEWARE!", "The RED MUMMY moves differently than the " +
                    "normal one. It will try to get to you by moving vertically first, then " +
                    "horizontally. Careful!", "Do not show this screen again", 4, (result) => {
                        if (result)
                        {
                            Data.RedMummyInfo_Hide();
                        }
                    });
        }
    }

    private IEnumerator FinishLevelClassic(float delay)
    {
        yield return new WaitForSeconds(delay);

        var data = Data.Instance;

        var basePoint = data.Classic_CalcBasePoint(_classicChapter, _classicStage);
        var bonusPoint = data.Classic_CalcBonusPoint(_classicChapter, _classicStage, _battleTime);
        var curPoint = basePoint + bonusPoint;

        var curRankName = string.Empty;
        var nextRank = 0;
        var totalPoint = 0;
        var foundTreasure = false;

        data.Classic_AddTime(_battleTime);
        data.Classic_AddPoint(curPoint);
        totalPoint = data.Classic_TotalPoint;

        // Fifteen stages per chapter: finishing stage 15 makes 16, which rolls over to stage 1 of
        // the next chapter and counts as finding the treasure.
        _classicStage++;

        if (_classicStage > 15)
        {
            _classicStage = 1;
            foundTreasure = true;
            _classicChapter++;
        }

        _gameMenuLayer.SetScore(totalPoint);
        // The rank uses the new total, after this level's points are added.
        _rankAssets.GetRankByPoint(totalPoint, ref curRankName, ref nextRank);

        Dialogs.ShowResultClassic(basePoint, bonusPoint, foundTreasure, curRankName, nextRank);

        data.Classic_Stage = _classicStage;
        data.Classic_Chapter = _classicChapter;

        _fbDatabase.UpdateUser();
        _fbDatabase.UpdateLeaderBoard();

        // None stops Update from acting until a new level loads.
        _turn = Turn.None;
        _explorer.gameObject.SetActive(false);
    }

    private IEnumerator FinishLevelAdventure(float delay)
    {
        yield return new WaitForSeconds(delay);

        var data = Data.Instance;

        // Finishing stage 15 gives 16 and so the treasure. The stored score is the stage after the
        // one just finished.
        _adventureStage++;
        var foundTreasure = _adventureStage > 15;

        data.Adventure_AddTime(_battleTime);
        Dialogs.ShowResultAdventure(_battleTime, foundTreasure);
        // A replay of a finished chapter keeps its higher saved stage, and with it the treasure.
        int savedStage;
        if (!data.Adventure_Scores.TryGetValue(_adventureChapter, out savedStage) || _adventureStage > savedStage)
        {
            data.SetAdventure_Score(_adventureChapter, _adventureStage);
        }
        FBDatabase.Instance.UpdateUser();
        _explorer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Backing field for Instance.
    /// </summary>
    private static Game _instance = null;
}
