using UnityEngine;

namespace BRIVETO.Logging
{
    /// <summary>
    /// Writes tagged messages through Debug.Log; the colour is kept in the model only, as a plain
    /// log has none.
    /// </summary>
    public static class Log
    {
        public static void LogI(LogColor color, LogTag tag, string text)
        {
            var model = new LogModel { _color = color, _type = LogType.Info, _tag = tag.ToString(), _log = text };
            Debug.Log("[" + model._type + "][" + model._tag + "] " + model._log);
        }
    }
}
