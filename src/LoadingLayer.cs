/*
 * Loading screen: Start queues a chain of tasks with ActionManager, and Update copies the chain's
 * PercentDone into the progress bar. The chain runs fake progress steps around Play Games sign-in
 * and the account checks, then enables Play. Each task gets a progress reporter and a finish
 * callback, and the chain moves on only after finish is called. Music starts with the loading
 * track after a short delay and switches to the theme after five seconds. A test button fetches
 * the leaderboard and shows it with the player's own entry marked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIVETO.Action;
using BRIVETO.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingLayer : MonoBehaviour
{
    [SerializeField] private Button _btnPlay;
    [SerializeField] private Image _progress;
    [SerializeField] private AudioAsset _loadingBGM;
    [SerializeField] private AudioAsset _themeBGM;

    private PlayerManager _playerManager;
    private Data _data;
    
    private ActionTask _actionTask;
    private const float LOAD_TIME = 1.7f;

    private float _tick;
    private bool _playTheme;

    private void Start()
    {
        _playerManager = PlayerManager.Instance;
        _data = Data.Instance;
        // Play stays disabled until FinishLoadingTask runs at the end of the chain.
        _btnPlay.interactable = false;
        
        StartCoroutine(PlayBGM());
        
        _actionTask = new SeriesAction()
            .AddChild(new ActionFunction(3, SmoothLoadingTask))
            .AddChild(new ActionFunction(1, LoginTask))
            .AddChild(new ActionFunction(3, SmoothLoadingTask))
            .AddChild(new ActionFunction(1, CheckAccountTask))
            .AddChild(new ActionFunction(1, SmoothLoadingTask))
            .AddChild(new ActionFunction(1, FinishLoadingTask));
        ActionManager.Instance.AddAction(_actionTask);
    }

    private void Update()
    {
        _tick += Time.deltaTime;

        // _playTheme makes this fire only once; the switch depends on elapsed time and does not
        // wait for loading to finish.
        if (!_playTheme && _tick > 5)
        {
            SoundManager.BGM_Play(_themeBGM);
            _playTheme = true;
        }

        _progress.fillAmount = _actionTask.PercentDone;
    }

    private void SmoothLoadingTask(Action<float> progressing, Action<bool> finishResult)
    {
        StartCoroutine(SmoothLoading(progressing, finishResult));
    }

    IEnumerator SmoothLoading(Action<float> progressing, Action<bool> finishResult)
    {
        // Reports 0, 0.1, up to 0.9 at 0.05 s intervals, about half a second in all, then
        // finishes; 1.0 is never reported before finish.
        for (int i = 0; i < 10; i++)
        {
            progressing.Invoke(i * 0.1f);
            yield return new WaitForSeconds(0.05f);
        }

        finishResult.Invoke(true);
    }

    private void LoginTask(Action<float> progressing, Action<bool> finishResult)
    {
        PlayGameServices.Instance.SignIn(account =>
        {
            _playerManager.SetAccount(account);
            // The task finishes even if sign-in returned no account, and it reports no progress
            // along the way.
            finishResult.Invoke(true);
        });
    }

    private void CheckAccountTask(Action<float> progressing, Action<bool> finishResult)
    {
        _playerManager.CheckLinkAccount(success =>
        {
            // The link check's success flag is ignored; progress reaches 0.5 after the link check
            // and 1 after the new-user check.
            progressing.Invoke(0.5f);
            _playerManager.CheckNewUser(() =>
            {
                progressing.Invoke(1);
                finishResult.Invoke(true);
            });
        });
    }
    
    private void FinishLoadingTask(Action<float> progressing, Action<bool> finishResult)
    {
        _btnPlay.interactable = true;
        GameUtils.PlayDOTween(_btnPlay.gameObject);
        finishResult.Invoke(true);
    }

    public void OnPlayClick()
    {
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }
    
    
    [SerializeField] private Transform _parent;
    [SerializeField] private GameObject _loeaderBoardTemp;

    public void OnTestLeaderClick()
    {
        FBDatabase.Instance.GetLeaderBoard(leaderboard =>
        {
            var user = Data.Instance.User;
            string userId = user.Id;
            string name = user.Name;
            int point = user.ClsTotalPoint;

            Leader self = null;
            // The first entry with the player's id is marked as self; if none matches, a local
            // entry built from the stored user data is appended with order -1, which the row UI
            // shows as "+".
            foreach (var leader in leaderboard)
            {
                if (leader.UserId == userId)
                {
                    self = leader;
                    leader.Self = true;
                    break;
                }
            }
            if (self == null)
            {
                self = new Leader(userId, name, point);
                self.Order = -1;
                self.Self = true;
                leaderboard.Add(self);
            }
            var dialog = Instantiate(_loeaderBoardTemp, _parent, false).GetComponent<DialogLeaderboard>();
            dialog.Show(leaderboard);
        });
    }

    IEnumerator PlayBGM()
    {
        yield return new WaitForSeconds(0.05f);
        SoundManager.BGM_Play(_loadingBGM);
    }
}
