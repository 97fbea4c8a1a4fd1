/*
 * Drives ActionTask objects from one component that survives scene loads. Awake keeps the first
 * instance as Instance and destroys the game object of any later copy. AddAction queues a task.
 * Each frame, Update calls Init on a task still at its Init stage, then Update, then Finish or
 * Failure according to the returned status.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIVETO.Action
{
    /// <summary>
    /// Kept across scenes; updates each added action every frame until it finishes.
    /// </summary>
    public class ActionManager : MonoBehaviour
    {
        static ActionManager _instance = null;

        List<ActionTask> _actions = new List<ActionTask>();

        public static ActionManager Instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void AddAction(ActionTask action)
        {
            _actions.Add(action);
        }

        void Update()
        {
            // Counted before the loop, so actions added during it start next frame.
            for (int i = 0, max = _actions.Count; i < max; i++)
            {
                var action = _actions[i];
                if (action.Stage == ActionStage.Init)
                {
                    action.Init();
                }

                var status = action.Update();
                if (status == ActionStatus.Succeed)
                {
                    action.Finish();
                }
                else if (status == ActionStatus.Failured)
                {
                    action.Failure();
                }
            }
            // Removal waits until after the loop, so the indices used above stay valid. Only tasks
            // whose stage is Finish leave the list.
            _actions.RemoveAll(action => action.Stage == ActionStage.Finish);
        }
    }
}
