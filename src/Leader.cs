/*
 * Holds one leaderboard row: user id, score and name, plus an Order rank and a Self flag that
 * callers set. Newtonsoft maps the private fields to short JSON keys through JsonProperty. ToDict
 * and the dictionary constructor use the database form, which keys the id as "uid".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class Leader
{
    #region Private

    [JsonProperty("id")]
	private string _userId = string.Empty;

	[JsonProperty("scr")]
	private int _score = 0;

	[JsonProperty("nam")]
	private string _name = string.Empty;

    private int _order = 0;
	private bool _self = false;
    #endregion

    public Leader()
	{
	    _userId = string.Empty;
		_score = 0;
		_name = string.Empty;
	}

	// 把從DB來的 dictionary 轉換成自己的class
	public Leader(Dictionary<string, object> values)
	{
		// Missing keys throw. Convert.ToInt32 accepts the score as any numeric type the database
		// returns.
		_userId = (string)values["uid"];
		_score = Convert.ToInt32(values["scr"]);
		_name = (string)values["nam"];
	}

	public Leader(string userId, string name, int score)
	{
		_userId = userId;
		_score = score;
		_name = name;
	}

	public int Order // Temporary value. must set
	{
		get { return _order; }
		set { _order = value; }
	}

	public string UserId
	{
		get { return _userId; }
		set { _userId = value; }
	}

	public int Score
	{
		get { return _score; }
		set { _score = value; }
	}

	public bool Self
	{
		get { return _self; }
		set { _self = value; }
	}

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public Dictionary<string, object> ToDict()
	{
		return new Dictionary<string, object>()
		{
			{ "uid", _userId },
			{ "scr", Score },
			{ "nam", _name },
		};
	}

	public static int GetScore(Dictionary<string, object> dict)
	{
		// A null row counts as a score of 0.
		if(dict == null)
		{
			return 0;
		}
		return Convert.ToInt32(dict["scr"]);
	}
}
