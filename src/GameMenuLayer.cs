/*
 * In-game HUD that shows either the score or the snake graphic, plus the battle clock, and routes
 * undo, reset, options, world map and quit to the Game given through SetGame. A coroutine started
 * in Start checks once a second which help button to show in Classic mode, using help charges and
 * a video countdown stored in Data. The help and video handlers spend those and switch Game to
 * auto replay at fast speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GameMenuLayer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _txtScore;
    [SerializeField] private Transform _score;
    [SerializeField] private Transform _snake;
    [SerializeField] private Button _btnWorldMap;
    [SerializeField] private Button _btnHelp;
    [SerializeField] private Button _btnVideo;
    [SerializeField] private TextMeshProUGUI _txtHelpCount;
    [SerializeField] private TextMeshProUGUI _txtTime;

    private GameCanvas _gameCanvas;
    private Game _game;
    private Data _data;

    private void Awake()
    {
        // GameCanvas.Awake must already have run, or the world map click has no canvas.
        _gameCanvas = GameCanvas.Instance;
    }

    private void Start()
    {
        _data = Data.Instance;
        
        // The coroutine reads _game on its first step, which runs right here, so SetGame must be
        // called before this object's Start.
        StartCoroutine(RefreshHelp());
    }

    void Update()
    {
    }

    public void SetGame(Game game)
    {
        _game = game;
    }

    public void SetScore(int score)
    {
        _txtScore.text = string.Empty + score;
    }

    public void SetBattleTime(float time)
    {
        // E.g. 125.7 seconds gives min 2 and sec 5, shown as 02:05; fractions are truncated, not
        // rounded.
        int min = (int) (time / 60);
        int sec = (int) (time - min * 60);
        _txtTime.text = min.ToString("00") + ":" + sec.ToString("00");
    }

    public void ShowBattleTime(bool isShow)
    {
        _txtTime.gameObject.SetActive(isShow);
    }

    public void OnUndoMoveClick()
    {
        if (_game != null)
        {
            _game.UndoMove();
        }
    }

    public void OnResetMazeClick()
    {
        if (_game != null)
        {
            _game.ResetMaze();
        }
    }

    public void OnOptionsClick()
    {
        Dialogs.ShowOptions();
    }

    public void OnWorldMapClick()
    {
        _gameCanvas.AdventureLayer.Show();
    }

    /// <summary>
    /// Spends one help charge, then replays the maze automatically at fast speed (not saved as the
    /// player's speed); with no charge left (the button still shows until the next refresh)
    /// nothing happens.
    /// </summary>
    public void OnHelpClick()
    {
        int helpCount = _data.HelpCount;
        if (helpCount <= 0)
        {
            return;
        }
        helpCount--;
        _data.HelpCount = helpCount;

        // OnVideoClick runs these same three calls, in the same order, after a rewarded video.
        _game.SetAuto();
        _game.ResetMaze();
        _game.SetSpeed(Speed.Fast, false);
        
    }

    public void OnVideoClick()
    {
        // The countdown is read before the ad, and the callback writes back that value minus one;
        // with none left nothing happens.
        int videoCount = _data.Video_Countdown;
        if (videoCount <= 0)
        {
            return;
        }
        
        Admob.Instance.ShowVideo(() =>
        {
            // The time is stored with ToBinary so RefreshHelp can read it back with FromBinary and
            // measure the wait since this video.
            long timestamp = DateTime.Now.ToBinary();
            _data.Video_Countdown = videoCount - 1;
            _data.Video_Timestamp = timestamp;
            
            _game.SetAuto();
            _game.ResetMaze();
            _game.SetSpeed(Speed.Fast, false);
        });
    }

    public void ShowScore(bool isShow)
    {
        _txtScore.gameObject.SetActive(isShow);
        _score.gameObject.SetActive(isShow);
        // The snake is the inverse of the score, so exactly one of them is visible.
        _snake.gameObject.SetActive(!isShow);
    }

    public void SetWorldMapEnable(bool enable)
    {
        _btnWorldMap.interactable = enable;
    }

    public void OnQuitToMainClick()
    {
        Dialogs.ShowConfirm("Quit to Main",
            "Are you sure you want to return the main menu? Your progress will automatically be saved.",
            2, yes =>
            {
                if (yes)
                {
                    // This passes true; the Classic reset in the options dialog quits with false.
                    _game.QuitToMain(true);
                }
            });
    }

    private void SetHelpCount(int helpCount)
    {
        // A count of zero shows blank text instead of 0.
        if (helpCount == 0)
        {
            _txtHelpCount.text = string.Empty;
        }
        else
        {
            _txtHelpCount.text = helpCount.ToString();
        }
    }

    IEnumerator RefreshHelp()
    {
        // Both buttons are hidden at the start of each pass, so neither shows outside Classic
        // mode; in Classic, help takes priority over video.
        while (gameObject.activeSelf)
        {
            _btnHelp.gameObject.SetActive(false);
            _btnVideo.gameObject.SetActive(false);
            if (_game.GameMode == GameMode.Classic)
            {
                if (_data.HelpCount > 0)
                {
                    _btnHelp.gameObject.SetActive(true);
                    SetHelpCount(_data.HelpCount);
                }
                else
                {
                    if (_data.Video_Countdown > 0)
                    {
                        _btnVideo.gameObject.SetActive(true);
                    }
                    else
                    {
                        // With no videos left, the countdown refills to the configured value only
                        // once more than HELP_VIDEO_INTERVAL seconds have passed since the last
                        // watched video; until then both buttons stay hidden.
                        long timestamp = _data.Video_Timestamp;
                        double requestVideoInterval =
                            (DateTime.Now - DateTime.FromBinary(timestamp)).TotalSeconds;
                        
                        if (requestVideoInterval > Configs.HELP_VIDEO_INTERVAL)
                        {
                            _data.Video_Countdown = Configs.HELP_VIDEO_COUNTDOWN;
                            _btnVideo.gameObject.SetActive(true);
                        }
                    }
                }
            }
            // The check repeats once per second, so a change such as a spent help charge shows up
            // within a second.
            yield return new WaitForSeconds(1f);
        }
    }
}
