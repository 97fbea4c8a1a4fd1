using System;

namespace BRIVETO.Action
{
    /// <summary>
    /// Runs a function on Init, handing it two callbacks: progressing(p) sets the done part to p of
    /// Value, and finishResult(ok) ends the action with success (all done) or failure.
    /// </summary>
    [Serializable]
    public class ActionFunction : ActionTask
    {
        private System.Action<System.Action<float>, System.Action<bool>> _func;
        private ActionStatus _result = ActionStatus.Running;

        public ActionFunction(int value, System.Action<System.Action<float>, System.Action<bool>> func) : base(value, "ActionFunction")
        {
            _func = func;
        }

        protected override void OnInit()
        {
            _func(Progressing, FinishResult);
        }

        /// <summary>
        /// The result is returned from the next update, since Init resets the status to Running.
        /// </summary>
        protected override ActionStatus OnUpdate()
        {
            return _result;
        }

        private void Progressing(float percent)
        {
            _valueDone = percent * _value;
        }

        private void FinishResult(bool ok)
        {
            if (ok)
            {
                _valueDone = _value;
            }
            _result = ok ? ActionStatus.Succeed : ActionStatus.Failured;
        }
    }
}
