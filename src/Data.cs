/*
 * Keeps the player's progress and settings in PlayerPrefs behind a singleton that survives scene
 * loads. Start builds the in-memory User from a stored or newly generated id and fills it from the
 * stored JSON record. Load then reads the side values and may migrate progress kept under older
 * per-field keys. Progress properties change only the in-memory User until SaveUser writes it out.
 * Help and video properties write through at once, and the hide/show flags are static PlayerPrefs
 * reads and writes.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class Data : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake, and later copies destroy themselves in Awake. _user stays
    /// null until Start runs.
    /// </summary>
    private static Data _instance = null;
	[ShowInInspector, ReadOnly]
    private User _user;

    [ShowInInspector, ReadOnly]
    private int _advSelected = 1;
	[ShowInInspector, ReadOnly]
	private int _advSelectedStage = 1;
	/// <summary>
	/// Held in memory only. Neither Save nor Load touches it, so it restarts at zero each launch.
	/// </summary>
	private int _showResultCount = 0;

    private const string KEY_USER_ID = "key_user_id"; 
    private const string KEY_SAVE_TIME = "key_save_time";
    private const string KEY_USER = "key_user";

	private const string KEY_ADV_CHAPTER_SELECTED = "key_adv_chapter_selected";

	private const string KEY_HIDE_ITEM_INFO_KEY = "key_hide_item_info_key";
	private const string KEY_HIDE_ITEM_INFO_TRAP = "key_hide_item_info_trap";
	private const string KEY_HIDE_INFO_RED_MUMMY = "key_hide_info_red_mummy";

	private const string KEY_BGM_VOLUME = "key_bgm_volume";
	private const string KEY_SFX_VOLUME = "key_sfx_volume";
	private const string KEY_SPEED = "key_speed";
	private const string KEY_DPAD = "key_dpad";
	private const string KEY_GUIDE_SHOW = "key_guide_show";

	private const string KEY_HELP_COUNT = "key_help_count";
	private const string KEY_VIDEO_TIMESTAMP = "key_video_timestamp";
	private const string KEY_VIDEO_COUNTDOWN = "key_video_countdown";

	private const string KEY_CLIENT_VERSION = "key_client_version";

	private int _helpCount = 0;

	private long _videoTimestamp = 0;
	private int _videoCountdown = 0;

    public static Data Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Returns true when the server copy is as new as or newer than the local save time, so equal
    /// stamps count as new. With no local save the stored time defaults to 0, and any non-negative
    /// server timestamp wins. The stored string must parse as a long, or Convert throws.
    /// </summary>
    public bool IsNewServerUserData(long serverTimestamp) {
        string saveTimeStr = PlayerPrefs.GetString(KEY_SAVE_TIME, "0");
        long saveTime = System.Convert.ToInt64(saveTimeStr);
        return serverTimestamp >= saveTime;
    }

    /// <summary>
    /// Stores the save time beside the JSON so IsNewServerUserData can compare against it. Save
    /// then writes the side values as well.
    /// </summary>
    public void SaveUser() {
        string userStr = _user.ToJson();
        PlayerPrefs.SetString(KEY_SAVE_TIME, string.Empty + _user.Timestamp);
        PlayerPrefs.SetString(KEY_USER, userStr);
        Save();
    }

    /// <summary>
    /// An absent record is parsed from "{}", and a null result falls back to a fresh User. Copying
    /// into the existing _user keeps the object built in Start, and Purchased is assigned
    /// separately after the copy.
    /// </summary>
    private void LoadUser() {
        string userStr = PlayerPrefs.GetString(KEY_USER, "{}");
        User user = User.Deserialize(userStr);
		if (user == null) {
			user = new User();
		}
        _user.CopyFrom(user);
        _user.Purchased = user.Purchased;
    }

	private void LoadOldUser() {
		// This runs only while the stored client version is below Configs.CLIENT_VERSION and no
		// user record is stored yet. Load raises the stored version right afterwards, so the
		// migration happens once, and a later version never replaces the record with old keys.
		int clientVersion = PlayerPrefs.GetInt(KEY_CLIENT_VERSION, 0);
		if (clientVersion >= Configs.CLIENT_VERSION || PlayerPrefs.HasKey(KEY_USER)) {
			return;
		}

		const string KEY_CLS_TOTAL_POINT = "key_cls_total_point";
		const string KEY_CLS_TOTAL_TIME = "key_cls_total_time";
		const string KEY_CLS_CHAPTER = "key_cls_chapter";
		const string KEY_CLS_STAGE = "key_cls_stage";
		const string KEY_ADV_SCORE = "key_adv_score";
		const string KEY_ADV_TOTAL_TIME = "key_adv_total_time";
		const string KEY_PURCHASED = "key_purchased";

		int clsTotalPoint = PlayerPrefs.GetInt(KEY_CLS_TOTAL_POINT, 0);
		float clsTotalTime = PlayerPrefs.GetFloat(KEY_CLS_TOTAL_TIME, 0);
		int clsChapter = PlayerPrefs.GetInt(KEY_CLS_CHAPTER, 1);
		int clsStage = PlayerPrefs.GetInt(KEY_CLS_STAGE, 1);

		float advTotalTime = PlayerPrefs.GetFloat(KEY_ADV_TOTAL_TIME, 0);
		int purchased = PlayerPrefs.GetInt(KEY_PURCHASED, 0);

		// Each entry encodes chapter*100+stage, so "305,412" gives chapter 3 stage 5 and chapter 4
		// stage 12. Empty pieces are skipped, such as the single one from a missing key. A
		// repeated chapter keeps its last stage, and a non-numeric piece makes int.Parse throw.
		string advScoreStr = PlayerPrefs.GetString(KEY_ADV_SCORE, string.Empty);
		Dictionary<int, int> advScores = new Dictionary<int, int>();
		string[] scoreStrings = advScoreStr.Split(',');
		foreach (string scoreStr in scoreStrings) {
			if (!string.IsNullOrEmpty(scoreStr)) {
				int score = int.Parse(scoreStr);
				int chapter = score / 100;
				int stage = score % 100;
				advScores[chapter] = stage;
			}
		}

		_user.ClsTotalTime = clsTotalTime;
		_user.ClsTotalPoint = clsTotalPoint;
		_user.ClsChapter = clsChapter;
		_user.ClsStage = clsStage;

		_user.AdvTotalTime = advTotalTime;
		// Any positive stored value counts as purchased.
		_user.Purchased = purchased > 0;
		_user.AdvScores = advScores;

		// before update to firebase, migrate to new data
		FBDatabase.Instance.UpdateUser();
		FBDatabase.Instance.UpdateLeaderBoard();
	}

	/// <summary>
	/// Writes only the side values, since the user record is written by SaveUser. The video
	/// timestamp is a long and PlayerPrefs has no long setter, so it is stored as a string.
	/// </summary>
	private void Save() {
		PlayerPrefs.SetInt(KEY_ADV_CHAPTER_SELECTED, _advSelected);

		PlayerPrefs.SetInt(KEY_HELP_COUNT, _helpCount);
		PlayerPrefs.SetString(KEY_VIDEO_TIMESTAMP, _videoTimestamp + string.Empty);
		PlayerPrefs.SetInt(KEY_VIDEO_COUNTDOWN, _videoCountdown);
	}

	/// <summary>
	/// Start calls this after LoadUser, so LoadOldUser can overwrite the freshly loaded _user
	/// fields.
	/// </summary>
	private void Load() {
		_advSelected = PlayerPrefs.GetInt(KEY_ADV_CHAPTER_SELECTED, 1);

		_helpCount = PlayerPrefs.GetInt(KEY_HELP_COUNT, Configs.HELP_COUNT_FIRST_TIME);
		_videoCountdown = PlayerPrefs.GetInt(KEY_VIDEO_COUNTDOWN, Configs.HELP_VIDEO_COUNTDOWN);

		string timestampStr = PlayerPrefs.GetString(KEY_VIDEO_TIMESTAMP, "0");
		int clientVersion = PlayerPrefs.GetInt(KEY_CLIENT_VERSION, 0);
		_videoTimestamp = System.Convert.ToInt64(timestampStr);

		// Load Old Version Data
		LoadOldUser();

		if (clientVersion < Configs.CLIENT_VERSION) {
			PlayerPrefs.SetInt(KEY_CLIENT_VERSION, Configs.CLIENT_VERSION);
		}
    }

	private void Awake() {
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
	}

	private void Start () {
        // A missing id gets a new one: "U" plus Random.Range(100000, 999999). The upper bound is
        // exclusive, which gives six digits from 100000 to 999998.
        string userId = PlayerPrefs.GetString(KEY_USER_ID, string.Empty);

        if (userId == string.Empty) {
            userId = "U" + Random.Range(100000, 999999);
            PlayerPrefs.SetString(KEY_USER_ID, userId);
        }

        // Order matters here. _user must exist before LoadUser copies into it, and Load runs last
        // so the migration sees the loaded record.
        _user = new User(userId);
        LoadUser();
        Load();
	}

	public static bool ItemInfo_CanShow(ItemType itemType) {
		// Types other than Key and Trap have no flag, so they always report true, and
		// ItemInfo_Hide does nothing for them.
		int val = 0;
		if (itemType == ItemType.Key) {
			val = PlayerPrefs.GetInt(KEY_HIDE_ITEM_INFO_KEY, 0);
		}
		else if (itemType == ItemType.Trap) {
			val = PlayerPrefs.GetInt(KEY_HIDE_ITEM_INFO_TRAP, 0);
		}

		return val == 0;
	}

	public static void ItemInfo_Hide(ItemType itemType) {
		if (itemType == ItemType.Key) {
			PlayerPrefs.SetInt(KEY_HIDE_ITEM_INFO_KEY, 1);
		}
		else if (itemType == ItemType.Trap) {
			PlayerPrefs.SetInt(KEY_HIDE_ITEM_INFO_TRAP, 1);
		}
	}

	public static bool RedMummyInfo_CanShow() {
		int val = PlayerPrefs.GetInt(KEY_HIDE_INFO_RED_MUMMY, 0);
		return val == 0;
	}

	public static void RedMummyInfo_Hide() {
		PlayerPrefs.SetInt(KEY_HIDE_INFO_RED_MUMMY, 1);
	}

	public static bool Guide_CanShow() {
		// Defaults to 1, so the guide shows until Guide_Hide stores 0.
		int val = PlayerPrefs.GetInt(KEY_GUIDE_SHOW, 1);
		return val > 0;
	}

	public static void Guide_Hide() {
		PlayerPrefs.SetInt(KEY_GUIDE_SHOW, 0);
	}

	#region User
	public User User {
        get {
            return _user;
        }
    }

	public string UserId {
        get {
            return _user.Id;
        }
    }
	#endregion

	#region classic

	public int Classic_Chapter {
		get { return _user.ClsChapter; }
		set { _user.ClsChapter = value; }
	}
	
	public int Classic_Stage {
		get { return _user.ClsStage; }
		set { _user.ClsStage = value; }
	}

	public float Classic_TotalTime {
		get { return _user.ClsTotalTime; }
	}

	public int Classic_TotalPoint {
		get { return _user.ClsTotalPoint; }
	}

	public void ResetClassic() {
		_user.ClsTotalPoint = 0;
		_user.ClsTotalTime = 0.0f;
		_user.ClsChapter = 1;
		_user.ClsStage = 1;
	}

	/// <summary>
	/// Counts 15 stage steps per chapter at 5 points each over a base of 100. For example, chapter
	/// 2 stage 3 gives 100 + (15 + 2) * 5 = 185.
	/// </summary>
	public int Classic_CalcBasePoint(int chapter, int stage) {
		return 100 + ((chapter - 1) * 15 + (stage - 1)) * 5;
	}

	public int Classic_CalcBonusPoint(int chapter, int stage, float time) {
		// Grows with chapter and stage and with the seconds left under 60, then truncates to tens.
		// For example, chapter 2 stage 3 in 20 s gives (3 + 0.3) * 40 / 10 = 13.2, cut to 13, so
		// 130. Times past 60 make it negative, and it is clamped to 0.
		int point = 10 * (int)((chapter * 1.5f + stage * 0.1f) * (60 - time) / 10);
		if (point < 0) point = 0;
		return point;
	}

	public void Classic_AddTime(float time) {
		_user.ClsTotalTime += time;
	}

	public void Classic_AddPoint(int point) {
		_user.ClsTotalPoint += point;
	}
	#endregion
	
	#region adventure

	public float Adventure_TotalTime {
		get { return _user.AdvTotalTime; }
	}

	public Dictionary<int, int> Adventure_Scores {
		get { return _user.AdvScores; }
	}

	public int Adventure_Selected {
        get {
            return _advSelected;
        }
        set {
            _advSelected = value;
        }
    }

	/// <summary>
	/// Kept in memory only. Unlike Adventure_Selected, Save never writes it.
	/// </summary>
	public int Adventure_Stage {
		get {
			return _advSelectedStage;
		}
		set {
			_advSelectedStage = value;
		}
	}
	
	public void Adventure_AddTime(float time) {
		_user.AdvTotalTime += time;
	}

    /// <summary>
    /// Overwrites the chapter's entry without checking that the new stage is higher.
    /// </summary>
    public void SetAdventure_Score(int chapter, int stage) {
        _user.AdvScores[chapter] = stage;
	}
	#endregion

	#region volume and speed
	public void Save_SFX_Volume(float volume) {
        PlayerPrefs.SetFloat(KEY_SFX_VOLUME, volume);
    }

    public float Read_SFX_Volume() {
        return PlayerPrefs.GetFloat(KEY_SFX_VOLUME, 0.5f);
    }

    public void Save_BGM_Volume(float volume) {
        PlayerPrefs.SetFloat(KEY_BGM_VOLUME, volume);
    }

    public float Read_BGM_Volume() {
        return PlayerPrefs.GetFloat(KEY_BGM_VOLUME, 0.5f);
    }

	public void Save_Speed(Speed speed) {
		PlayerPrefs.SetInt(KEY_SPEED, (int)speed);
	}

	public Speed Read_Speed() {
		return (Speed)PlayerPrefs.GetInt(KEY_SPEED, (int)Speed.Normal);
	}

	public void Set_DPad(bool active) {
		int val = active ? 1 : 0;
		PlayerPrefs.SetInt(KEY_DPAD, val);
	}

	public bool Get_DPad() {
		int val = PlayerPrefs.GetInt(KEY_DPAD, 0);
		return val > 0;
	}
	#endregion

	#region count for showing result dialog
	public int ShowResultCount {
		get {
			return _showResultCount;
		}
		set {
			_showResultCount = value;
		}
	}
	#endregion

	#region helps
	/// <summary>
	/// Each setter below calls Save at once, so these values persist without SaveUser.
	/// </summary>
	public int HelpCount {
        get {
            return _helpCount;
        }
        set {
			_helpCount = value;
            Save();
        }
	}

    public long Video_Timestamp {
    	get {
    		return _videoTimestamp;
    	}
    	set {
    		_videoTimestamp = value;
    		Save();
    	}
    }

    public int Video_Countdown {
    	get {
    		return _videoCountdown;
    	}
    	set {
    		_videoCountdown = value;
    		Save();
    	}
    }
	#endregion

    /// <summary>
    /// True when any chapter has reached a stage above 1. An empty score map gives false.
    /// </summary>
    public bool HasAdventureScore() {
        bool result = false;
        foreach (KeyValuePair<int, int> kv in _user.AdvScores) {
            result |= kv.Value > 1;
        }
        return result;
    }

	/// <summary>
	/// Changes only the in-memory User, which persists on the next SaveUser.
	/// </summary>
	public bool Purchased {
		get {
			return _user.Purchased;
		}
		set {
			_user.Purchased = value;
		}
	}

	/// <summary>
	/// This replaces the whole user and writes it to PlayerPrefs together with its id and save time.
	/// </summary>
	public void CreateUser(string userId) {
		// The previous User object is dropped, so a reference taken earlier from Data.User no
		// longer tracks the current user.
		_user = new User(userId);
		PlayerPrefs.SetString(KEY_USER_ID, userId);
		SaveUser();
	}
}
