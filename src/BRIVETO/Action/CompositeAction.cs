using System;
using System.Collections.Generic;

namespace BRIVETO.Action
{
    /// <summary>
    /// An action made of children: its Value and ValueDone are the sums of theirs. Subclasses decide
    /// how the children run.
    /// </summary>
    [Serializable]
    public class CompositeAction : ActionTask
    {
        protected List<ActionTask> _children = new List<ActionTask>();

        public CompositeAction() : base()
        {}

        public CompositeAction(string name) : base(name)
        {}

        public CompositeAction AddChild(ActionTask child)
        {
            _children.Add(child);
            CalcValue();
            return this;
        }

        protected override float OnCalcValue()
        {
            float value = 0;
            foreach (var child in _children)
            {
                value += child.Value;
            }
            return value;
        }

        protected override float OnCalcValueDone()
        {
            float valueDone = 0;
            foreach (var child in _children)
            {
                valueDone += child.ValueDone;
            }
            return valueDone;
        }
    }
}
