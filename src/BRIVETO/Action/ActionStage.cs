/*
 * Two int-backed enums give an action's stage and its outcome.
 */
using UnityEngine;

namespace BRIVETO.Action
{
    public enum ActionStage : int
    {
        Init                    = 0,
        Proccess                = 1,
        Finish                  = 2,
    }

    public enum ActionStatus : int
    {
        /// <summary>
        /// Zero, so an unassigned ActionStatus defaults to Running.
        /// </summary>
        Running                 = 0,
        Succeed                 = 1,
        Failured                = 2,
    }

}
