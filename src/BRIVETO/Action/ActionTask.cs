/*
 * Holds the state of one serializable step: a status, a lifecycle stage, and a target value with
 * progress toward it. A caller calls Init once, then Update each tick, then Finish or Failure once
 * Update reports Succeed or Failured. Subclasses plug in through the protected On* hooks, each of
 * which its public method calls at a fixed point.
 */
using System;
using UnityEngine;

namespace BRIVETO.Action
{
    [Serializable]
    public class ActionTask
    {
        [SerializeField]
        protected ActionStatus _status;
        [SerializeField]
        protected ActionStage _stage;
        [SerializeField]
        protected string _name;

        [SerializeField]
        protected float _value;
        [SerializeField]
        protected float _valueDone;

        public ActionStage Stage { get { return _stage; } }
        public ActionStatus Status { get { return _status; } }

        public float Value { get { return _value; } }
        public float ValueDone { get { return _valueDone; } }
        /// <summary>
        /// This is float division, so a _value of 0 gives NaN or infinity rather than throwing;
        /// with the default _value of 1 it equals ValueDone.
        /// </summary>
        public float PercentDone { get { return (_valueDone / _value); } }

        public ActionTask() 
        {
            _stage = ActionStage.Init;
            _status = ActionStatus.Running;
            _value = 1;

            // Uses the runtime type, so a subclass calling this constructor gets its own class
            // name, unlike the int constructor, which stores "ActionTask".
            _name = GetType().Name;
        }

        public ActionTask(string name)
        {
            _stage = ActionStage.Init;
            _status = ActionStatus.Running;
            _name = name;

            _value = 1;
        }

        public ActionTask(int value)
        {
            _stage = ActionStage.Init;
            _status = ActionStatus.Running;

            _name = "ActionTask";
            _value = value;
        }

        public ActionTask(int value, string name)
        {
            _stage = ActionStage.Init;
            _status = ActionStatus.Running;

            _name = name;
            _value = value;
        }

        public void Init()
        {
            // OnInit runs before the reset, so any status or stage it sets is overwritten with
            // Running and Proccess.
            OnInit();
            _status = ActionStatus.Running;
            _stage = ActionStage.Proccess;
        }

        public ActionStatus Update()
        {
            // Progress is recalculated after the hook, so a _valueDone set inside OnUpdate is kept
            // by the base OnCalcValueDone; the returned status is the hook's, not _status.
            var status = OnUpdate();
            CalcValueDone();
            return status;
        }

        public void Finish()
        {
            // State is set before OnFinish, so the hook already sees Succeed and Finish.
            _status = ActionStatus.Succeed;
            _stage = ActionStage.Finish;
            OnFinish();
        }

        public void Failure()
        {
            _status = ActionStatus.Failured;
            _stage = ActionStage.Finish;
            OnFailure();
        }      

        public float CalcValue()
        {
            _value = OnCalcValue();
            return _value;
        }

        public float CalcValueDone()
        {
            _valueDone = OnCalcValueDone();
            return _valueDone;
        }

        protected virtual void OnInit() { }

        protected virtual ActionStatus OnUpdate()
        {
            return ActionStatus.Running;
        }

        protected virtual void OnFinish() { }

        protected virtual void OnFailure() { }

        protected virtual float OnCalcValue()
        {
            return _value;
        }

        /// <summary>
        /// The base returns the stored value unchanged, so ValueDone stays 0 unless a subclass
        /// sets it or overrides this.
        /// </summary>
        protected virtual float OnCalcValueDone()
        {
            return _valueDone;
        }
    }
}
