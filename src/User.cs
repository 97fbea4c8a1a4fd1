/*
 * Stores a player's progress and totals, and converts them to and from JSON with Newtonsoft under
 * short keys. The AdvScores dictionary is not serialized directly: ToJson flattens it into
 * AdvScoreSt as "key:value" pairs, and Deserialize parses that string back. AdvScoreSt therefore
 * only carries data during these two calls. The id is kept out of the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class User
{
	#region Fields for Database

	// 進度存取
	[JsonProperty("cCh")]
	public int						ClsChapter = 1;				// 章
	[JsonProperty("cSt")]
	public int						ClsStage = 1;				// 關卡

	// 累積
	[JsonProperty("pur")]						// 購買成功
	public bool						Purchased = false;
	[JsonProperty("_time")]						// 上一次更新的 timestamp
	public long						Timestamp = 0;
	[JsonProperty("cPo")]						// 累積經度
	public int						ClsTotalPoint = 0;
	[JsonProperty("cTi")]						// 累積時間
	public float					ClsTotalTime = 0f;
	[JsonProperty("aTi")]						// 累積 Action 時間
	public float					AdvTotalTime = 0.0f;

	// Action 過關成績
	[JsonIgnore]
	public Dictionary<int, int>		AdvScores = new Dictionary<int, int>();
	[JsonProperty("aSc")]				// Action 過關成績, Property 永遠都放在 Fields 下面
	public string					AdvScoreSt = string.Empty;
	#endregion

	#region Private

	[JsonIgnore]
	private string					_id = string.Empty;
	[JsonProperty("nam")]
	public string					Name = string.Empty;
	#endregion

	// constructor
	public User()
	{
	}

	public User(string userId)
    {
        _id = userId;
    }

    public User(User other)
    {
        CopyFrom(other);
    }

	/// <summary>
	/// Copies the name, progress, totals and scores, but not Purchased, Timestamp or the id. Scores
	/// are copied entry by entry into this object's own dictionary.
	/// </summary>
	public void CopyFrom(User other)
	{
		// Info
		Name = other.Name;

		// Adventure
		ClsChapter = other.ClsChapter;
		ClsStage = other.ClsStage;

		// 累積
		ClsTotalPoint = other.ClsTotalPoint;
		ClsTotalTime = other.ClsTotalTime;
		AdvTotalTime = other.AdvTotalTime;

		// Dict
		AdvScores.Clear();
		foreach(var pair in other.AdvScores)
		{
			AdvScores.Add(pair.Key, pair.Value);
		}
	}

	[JsonIgnore]
	public string Id { get { return _id; } }

	public string ToJson()
	{
		// 先存 AdvScores
		string objs = string.Empty;
		foreach (var data in AdvScores)
		{
			int key = data.Key;
			int val = data.Value;
			// Example: {3: 120, 5: 80} builds "3:120,5:80,", and the trailing comma is cut below.
			objs += key + ":" + val + ",";
		}
		if (objs.EndsWith(","))
			objs = objs.Substring(0, objs.Length - 1);

		AdvScoreSt = objs;

		// 進行 Json
		string json = JsonConvert.SerializeObject(this, Formatting.None);
		// Cleared after serializing, so the in-memory record keeps only the dictionary.
		AdvScoreSt = string.Empty;
		return json;
	}

	public static string Serialize(User user)
	{
		return user.ToJson();
	}

	public static User Deserialize(string json)
	{
		// The result has an empty Id, since the id is never written to the JSON.
		User user = JsonConvert.DeserializeObject<User>(json);

		{ // AdvScore
			// Entries are split on commas, then on colons. Pieces shorter than three characters,
			// such as empty ones, are skipped; a repeated key throws from Add, and a non-numeric
			// part throws from Convert.
			user.AdvScores.Clear();
			if (user.AdvScoreSt.Length > 0)
			{
				var objs = user.AdvScoreSt.Split(',');
				for (int i = 0; i < objs.Length; ++i)
				{
					string obj = objs[i].Trim();
					if (obj.Length < 3)
						continue;

					var kv = obj.Split(':');
					int key = System.Convert.ToInt32(kv[0]);
					int val = System.Convert.ToInt32(kv[1]);
					user.AdvScores.Add(key, val);
				}
			}
		}

		return user;
	}
}
