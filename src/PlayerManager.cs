/*
 * Singleton that ties a login account to the local user id and keeps the local user record in step
 * with the Firebase copy. Start caches FBDatabase and Data, so both checks must run after it. Each
 * check reports through its callback once the database call returns.
 */
using Firebase.Database;
using System;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
	#region Private

	static PlayerManager _instance = null;

	FBDatabase					_fbDatabase;
	Data						_data;

	string						_account = string.Empty;

	#endregion

	public static PlayerManager	Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		_fbDatabase = FBDatabase.Instance;
		_data = Data.Instance;
	}

	public void SetAccount(string account)
	{
		_account = account;
	}

	public void CheckLinkAccount(Action<bool> callback)
	{
		// With no account set there is nothing to link, and the callback gets false at once.
		if (_account == string.Empty)
		{
			callback(false);
			return;
		}

		// Read before the async call, so the link uses the id as it was when the check began.
		string userId = _data.UserId;

		// 1. check linkAccount exist
		FBDatabase.Instance.GetUserId_ByAccount(_account, (success, uId) =>
		{
			if (success)
			{
				// An empty id means the account is not linked yet. A different id makes the local
				// data switch to that user.
				if (uId == string.Empty)
				{
					// 這組 account 沒紀錄過, 把目前的 local userId 記上去
					FBDatabase.Instance.LinkUserId(_account, userId);
				}
				else
				{
					// 根據網路上的紀錄, 再建一個 user
					if (userId != uId)
					{
						_data.CreateUser(uId);
					}
				}
			}

			// Reached on success and on failure alike, so true only means the lookup returned.
			callback(true);
		});
	}

	// 讀進 local data
	// 確認是否是新的 userData, 如果不是, 則用網路上的 userData 覆蓋 Local data
	public void CheckNewUser(Action callback)
	{
		string uid = _data.UserId;
		FBDatabase.Instance.GetUser(uid, (success, user) =>
		{
			if (success)
			{
				if (user == null)
				{
					// 沒這個 user, 用local 覆蓋
					_fbDatabase.UpdateUser();
				}
				else
				{
					// 有這個 user, 比較 timestamp
					bool newServer = _data.IsNewServerUserData(user.Timestamp);
					// The newer side wins: a newer server record is copied into the local user,
					// otherwise the local record is pushed up. The callback runs even if the fetch
					// failed.
					if (newServer)
					{
						_data.User.CopyFrom(user);
					}
					else
					{
						_fbDatabase.UpdateUser();
					}
				}
			}
			callback();
		});
	}
}
