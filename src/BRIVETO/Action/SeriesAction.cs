/*
 * Runs child tasks one after another within each update, initialising, updating, and then
 * finishing or failing each one, and reports Running while any child is still running. With
 * _failBreak set, it stops at a child whose predecessor failed or is below full progress and
 * reports Failured; otherwise it reports Succeed, including for an empty list.
 */
using System;

namespace BRIVETO.Action
{
    [Serializable]
    public class SeriesAction : CompositeAction
    {
        protected bool _failBreak; 

        public SeriesAction() : base() 
        {}

        public SeriesAction(string name) : base(name)
        {}

        public SeriesAction(bool failBreak) : base()
        {
            _failBreak = failBreak;
        }

        public SeriesAction(string name, bool failBreak) : base(name)
        {
            _failBreak = failBreak;
        }

        protected override ActionStatus OnUpdate()
        {

            var childCount = _children.Count;
            var containProccess = false;
            for (var i = 0; i < childCount; i++)
            {

                var child = _children[i];

                if (child.Stage == ActionStage.Finish)
                {
                    continue;
                }
                // Example: a child whose OnUpdate returns Succeed without setting _valueDone keeps
                // ValueDone 0 against Value 1, so PercentDone is 0 and the next child is blocked
                // even though nothing failed.
                if (_failBreak && i >= 1)
                {
                    var prev = _children[i - 1];
                    if (prev.Status == ActionStatus.Failured || prev.PercentDone < 1)
                    {
                        containProccess = true;
                        break;
                    }
                }


                if (child.Stage == ActionStage.Init)
                {
                    child.Init();
                }

                ActionStatus childStatus = child.Update();

                if (childStatus == ActionStatus.Succeed)
                {
                    child.Finish();
                }
                else if (childStatus == ActionStatus.Failured)
                {
                    child.Failure();
                }
                else
                {
                    // Returning here leaves later children untouched until this one stops running.
                    return ActionStatus.Running;
                }

            }
            if (_failBreak && containProccess)
            {
                return ActionStatus.Failured;
            }
            else
            {
                return ActionStatus.Succeed;
            }

        }
    }

}
