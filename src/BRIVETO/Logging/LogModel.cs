/*
 * Plain data records for one log entry: ids, frame counters, timestamp, color, severity type
 * defaulting to Info, tag and message text, plus the call stack as a list of frames.
 */
using System.Collections.Generic;

namespace BRIVETO.Logging
{
	public class LogFrame
	{
		public int      _line;
		public string   _reflectedTypeFullname = string.Empty;
		public string   _reflectedTypeName     = string.Empty;
		public string   _file     = string.Empty;
		public string   _function = string.Empty;
	}

	public class LogModel
	{
		public long         _id;
		public int          _frameTime;
		public int          _frameBattle;
		public long         _timestamp;
		public LogColor     _color;
		public LogType      _type = LogType.Info;
		public string       _tag;
		public string       _log;
		/// <summary>
		/// Starts as an empty list, never null, so frames can be appended directly.
		/// </summary>
		public List<LogFrame> _stackFrames = new List<LogFrame>();
	}
}
