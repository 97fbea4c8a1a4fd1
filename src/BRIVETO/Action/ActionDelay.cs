using UnityEngine;

namespace BRIVETO.Action
{
    public class ActionDelay : ActionTask
    {
        private float _delayTime;

        private float _tick;

        public ActionDelay(float delayTime) : base("ActionDelay")
        {
            _delayTime = delayTime;
        }

        public ActionDelay(int value, float delayTime) : base(value, "ActionDelay")
        {
            _delayTime = delayTime;
        }

        public ActionDelay(string name, int value, float delayTime) : base(value, name)
        {
            _delayTime = delayTime;
        }

        /// <summary>
        /// Adds frame time each update and finishes, all done, only once the total strictly exceeds
        /// _delayTime, so frames with zero deltaTime never finish it.
        /// </summary>
        protected override ActionStatus OnUpdate()
        {
            _tick += Time.deltaTime;
            if (_tick > _delayTime)
            {
                _valueDone = _value;
                Finish();
            }
            return _status;
        }
    }
}
