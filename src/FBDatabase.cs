/*
 * Reads and writes player records, social-account links and a shared leaderboard in the Firebase
 * Realtime Database through one persistent singleton component. Start must run before the methods
 * that use the cached root reference. Reads are asynchronous and report through callbacks from
 * their task continuations, while writes are started and not awaited. The leaderboard is updated
 * in a transaction that first tries to raise the player's existing score and otherwise inserts it,
 * dropping the lowest entry once three are stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Database;
using System;

public class FBDatabase : MonoBehaviour {
    private static FBDatabase _instance = null;
    DatabaseReference mDatabaseRef;

    public static FBDatabase Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later duplicate, so
    /// Instance always refers to the first instance.
    /// </summary>
    void Awake() {
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start() {
        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://YOUR_FIREBASE_PROJECT_ID.firebaseio.com/");
        // Every method that uses mDatabaseRef depends on this assignment, so calling them before
        // Start runs fails.
        mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
    }
    /// <summary>
    /// The callback gets (true, value) when the link exists, (true, empty) when it does not, and
    /// (false, empty) when the read fails.
    /// </summary>
    public void GetUserId_ByAccount(string account, Action<bool, string> callback) {
        mDatabaseRef.Child("links/" + account).GetValueAsync().ContinueWith(
          task => {
              if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled) {
                  if (task.Result != null && task.Result.Value != null) {
                      callback(true, task.Result.Value.ToString());
                  }
                  else {
                      callback(true, string.Empty);
                  }
              }
              else {
                  callback(false, string.Empty);
              }
          });
    }

    public void LinkUserId(string socialId, string userId) {
        mDatabaseRef.Child("links").Child(socialId).SetValueAsync(userId);
    }

    public User CreateUser(string userId) {
        User user = new User(userId);
        string json = user.ToJson();
        // The write is not awaited, so the returned user may exist only locally for a moment.
        mDatabaseRef.Child("users").Child(userId).SetRawJsonValueAsync(json);
        return user;
    }

    public void GetUser(string userId, Action<bool, User> callback) {
        FirebaseDatabase
            .DefaultInstance
            .GetReference("users/" + userId)
            .GetValueAsync().ContinueWith(task => {
                if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled) {
                    DataSnapshot snapshot = task.Result;
                    User user = null;
                    if(snapshot != null && snapshot.Exists) {
                        string jsonValue = snapshot.GetRawJsonValue();
                        user = User.Deserialize(jsonValue);
                    }
                    if(callback != null) {
                        callback(true, user);
                    }
                }  else if(callback != null) {
                    callback(false, null);
                }
            });
    }

    /// <summary>
    /// Local fields are changed and saved before the JSON is built, so the uploaded record matches
    /// the saved one.
    /// </summary>
    public void UpdateUser() {
        User user = Data.Instance.User;
        user.Name = PlayGameServices.Instance.DisplayName;
        user.Timestamp = GameUtils.TimeStamp();
        Data.Instance.SaveUser();
        string json = user.ToJson();
        mDatabaseRef.Child("users").Child(user.Id).SetRawJsonValueAsync(json);
    }

    public void UpdateLeaderBoard() {
        User user = Data.Instance.User;
        Leader leader = new Leader(user.Id, user.Name, user.ClsTotalPoint);
        DatabaseReference leaderRef = mDatabaseRef.Child("leaders");

        // The database may run this delegate more than once with fresh data, so it recomputes from
        // mutableData each time.
        leaderRef.RunTransaction(mutableData => {
            TransactionResult result = null;
            // A missing node, or one not read as a list, starts as an empty list.
            var lst = mutableData.Value as List<object>;
            if(lst == null) {
                lst = new List<object>();
            }

            if((result = TryUpdateLeaderScore(leader, mutableData, lst)) != null) {
                return result;
            }

            return TryAddLeaderScore(leader, ref mutableData, ref lst);
        });
    }

    /// <summary>
    /// Returns null when the player has no entry, so the caller falls through to the add path; an
    /// existing entry is replaced only by a strictly higher score.
    /// </summary>
    TransactionResult TryUpdateLeaderScore(Leader leader, MutableData mutableData, List<object> lst) {
        for(int i = 0; i < lst.Count; i++) {
            Leader fleader = new Leader((Dictionary<string, object>)lst[i]);

            if(leader.UserId == fleader.UserId) {
                if (leader.Score > fleader.Score) {
                    lst[i] = leader.ToDict();
                    mutableData.Value = lst;
                    return TransactionResult.Success(mutableData);
                }
                else {
                    return TransactionResult.Abort();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Once the list holds three or more entries, the lowest entry is replaced when the new score
    /// is equal or higher; e.g. scores [50,20,40] with 30 give [50,40,30], while 10 aborts.
    /// </summary>
    TransactionResult TryAddLeaderScore(Leader leader, ref MutableData mutableData, ref List<object> lst) {
        if (lst.Count >= 3) {
            int minVal = int.MaxValue;
            int minInx = -1;
            for(int i = 0; i < lst.Count; i++) {
                int score = Leader.GetScore((Dictionary<string, object>)lst[i]);
                if(score < minVal) {
                    minVal = score;
                    minInx = i;
                }
            }

            // A tie with the minimum does not abort, so the newer score wins.
            if (leader.Score < minVal) {
                return TransactionResult.Abort();
            }
            else {
                lst.RemoveAt(minInx);
            }
        }

        lst.Add(leader.ToDict());
        mutableData.Value = lst;
        return TransactionResult.Success(mutableData);
    }

    public void GetLeaderBoard(Action<List<Leader>> callback) {
        FirebaseDatabase.DefaultInstance.GetReference("leaders").GetValueAsync().ContinueWith(task => {
            List<Leader> list = new List<Leader>();
            // On failure or cancellation the callback still gets a list, but an empty one.
            DataSnapshot dataSnapshot = (task.IsFaulted || task.IsCanceled) ? null : task.Result;
            if (task.IsCompleted && dataSnapshot != null) {
                foreach(DataSnapshot snapshot in dataSnapshot.Children) {
                    Leader leader = new Leader((Dictionary<string, object>)snapshot.Value);
                    list.Add(leader);
                }
                // Sorts descending and numbers ranks from 1; scores 30, 80 and 50 get orders 3, 1
                // and 2.
                list.Sort((Leader a, Leader b) => { return b.Score.CompareTo(a.Score); });
                for(int i = 0; i < list.Count; i++) {
                    Leader leader = list[i];
                    leader.Order = i + 1;
                }
            }

            if(callback != null) {
                callback(list);
            }
        });
    }
}
