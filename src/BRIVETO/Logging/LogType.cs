using UnityEngine;

namespace BRIVETO.Logging
{
    /// <summary>
    /// This class is info of each type that used in sending log message
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Value zero, so default(LogType) is All rather than Info.
        /// </summary>
        All,
        Info,
        Warning,
        Error,
    }
}
