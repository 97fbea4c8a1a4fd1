/*
 * Owns the popups. Each static Show* call goes through the last-awoken instance, which
 * instantiates a dialog prefab as a child of this transform, fills it and hands it a callback.
 * Update polls the child count each frame rather than receiving events. While any dialog is open
 * for a player who has not purchased, it shows an ad banner and hides it once none remain. It also
 * fires the shown and all-hidden listeners on those transitions. A dialog closes by leaving this
 * transform, as DialogGuide does by destroying itself.
 */
using System;
using UnityEngine.Events;

using UnityEngine;
using GoogleMobileAds.Api;

public class Dialogs : MonoBehaviour {
    [SerializeField]
    private GameObject _dialogMessageRef;
    [SerializeField]
    private GameObject _dialogOptionsRef;
    [SerializeField]
    private GameObject _dialogConfirmRef;
	[SerializeField]
	private GameObject _dialogFindTreasureRef;
	[SerializeField]
    private GameObject _dialogConfirmCheckRef;
	[SerializeField]
	private GameObject _dialogGuideRef;
	[SerializeField]
	private GameObject _dialogDonateRef;
	[SerializeField]
	private GameObject _dialogTreasureRef;
	[SerializeField]
	private GameObject _dialogResultClassicRef;
	[SerializeField]
	private GameObject _dialogResultAdventureRef;

    /// <summary>
    /// Set by the last instance to wake and cleared in OnDestroy. The static Show* methods throw a
    /// NullReferenceException while it is null.
    /// </summary>
    private static Dialogs _instance = null;
    public static Dialogs Default {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Counts children, so any object parented here counts as a dialog, whether or not it has a
    /// Dialog component.
    /// </summary>
    public bool HasAnyDialog {
        get {
            return transform.childCount > 0;
        }
    }

    private UnityEvent _onAnyShowed = new UnityEvent();
    private UnityEvent _onAllHided = new UnityEvent();

    /// <summary>
    /// There is no duplicate check: a second instance takes over Default, and destroying either one
    /// clears it.
    /// </summary>
    private void Awake() {
        _instance = this;
    }

    /// <summary>
    /// showAd tracks whether this class has asked for the banner. _lastChildCount is the previous
    /// frame's child count, used for the transition checks.
    /// </summary>
    private bool showAd;
    private int _lastChildCount = 0;
    private void Update() {
        
        // Runs once per run of open dialogs. The banner position comes from the topmost (last)
        // child's Dialog, defaulting to Bottom, and it is not updated when more dialogs stack on
        // top. A missing Data instance counts as not purchased.
        if (!showAd && transform.childCount > 0 && (Data.Instance == null || !Data.Instance.Purchased)) {
            Transform child = transform.GetChild(transform.childCount - 1);
            Dialog dialog = child.GetComponent<Dialog>();

            AdPosition adPos = AdPosition.Bottom;
            if (dialog != null) {
                adPos = dialog.AdPosition;
            }

            if (Admob.Instance != null) {
                Admob.Instance.ShowBanner(adPos);
            }
            showAd = true;
        }
        else if (showAd && transform.childCount == 0) {
            if (Admob.Instance != null) {
                Admob.Instance.HideBanner();
            }

            showAd = false;
            Debug.Log("Hide Banner");
        }

        // Compares with the previous frame, so a dialog added and removed between two Updates
        // fires nothing. A destroyed dialog stays counted until Unity finishes destroying it after
        // the current update, so the drop shows up a frame later.
        if (_lastChildCount == 0 && transform.childCount > 0) {
            OnAnyShowed();
        }
        else if (_lastChildCount > 0 && transform.childCount == 0) {
            OnAllHided();
        }
        else if (_lastChildCount != transform.childCount) {
            OnChanged();
        }

        _lastChildCount = transform.childCount;
    }

	private void OnDestroy() {
		_instance = null;
	}

    private void OnAnyShowed() {
        _onAnyShowed.Invoke();
    }

    private void OnAllHided() {
        _onAllHided.Invoke();
    }

    private void OnChanged() {

    }

    /// <summary>
    /// Sets the any showed listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void SetAnyShowedListener(UnityAction listener) {
        // Adds rather than replaces, so each call stacks another listener, and none are removed
        // here.
        _onAnyShowed.AddListener(listener);
    }

    /// <summary>
    /// Sets the all hided listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    public void SetAllHidedListener(UnityAction listener) {
        // Accumulates listeners for the all-hidden event in the same way.
        _onAllHided.AddListener(listener);
    }

    /// <summary>
    /// These static shortcuts each forward to Default, so they need a live instance.
    /// </summary>
    public static void ShowMessage(string title, string content, int countdown, Action resultCallback) {
        Default.Message(title, content, countdown, resultCallback);
    }

    public static void ShowConfirm(string title, string content, int countdown, Action<bool> resultCallback) {
        Default.Confirm(title, content, countdown, resultCallback);
    }

    public static void ShowOptions() {
        Default.Options();
    }

	public static void ShowFindTreasure(Sprite sprite, GameMode mode, bool finish, Action callback) {
		Default.FindTreasure(sprite, mode, finish, callback);
	}

    public static void ShowCheckConfirm(string title, string content, string checkLabel, int countdown, Action<bool> resultCallback) {
        Default.CheckConfirm(title, content, checkLabel, countdown, resultCallback);
    }

	public static void ShowGuide(Action callback) {
		Default.Guide(callback);
	}

	public static void ShowDonate(Action callback = null) {
		Default.Donate(callback);
	}

	public static void ShowTreasure(Sprite treasure) {
		Default.Treasure(treasure);
	}

	public static void ShowResultClassic(int basePoint, int bonusPoint, bool foundTreasure, string curRankName, int nextRank) {
		Default.ResultClassic(basePoint, bonusPoint, foundTreasure, curRankName, nextRank);
	}

	public static void ShowResultAdventure(float time, bool foundTreasure) {
		Default.ResultAdventure(time, foundTreasure);
	}

	public void Message(string title, string content, int countdown, Action resultCallback) {
        // Instantiating with worldPositionStays false keeps the prefab's local layout under this
        // container. The child it adds is what Update counts.
        GameObject holder = Instantiate(_dialogMessageRef, transform, false);
        DialogMessage msg = holder.GetComponent<DialogMessage>();
        msg.Title = title;
        msg.Text = content;
        msg.Counting = countdown;
        msg.SetCallback(resultCallback);
        msg.ShowDialog();
    }

    public void Confirm(string title, string content, int countdown, Action<bool> resultCallback) {
        GameObject holder = Instantiate(_dialogConfirmRef, transform, false);
        DialogConfirm confirm = holder.GetComponent<DialogConfirm>();
        confirm.Title = title;
        confirm.Text = content;
        confirm.Counting = countdown;
        confirm.SetCallback(resultCallback);
        confirm.ShowDialog();
    }

    public void Options() {
        GameObject holder = Instantiate(_dialogOptionsRef, transform, false);
        DialogOptions options = holder.GetComponent<DialogOptions>();
        options.ShowDialog();
    }

	public void FindTreasure(Sprite sprite, GameMode mode, bool finish, Action callback) {
		GameObject holder = Instantiate(_dialogFindTreasureRef, transform, false);
		DialogFindTreasure findTreasure = holder.GetComponent<DialogFindTreasure>();
        findTreasure.SetCallback(callback);
		findTreasure.SetTreasure(sprite);
		findTreasure.SetMode(mode, finish);
	}

    public void CheckConfirm(string title, string content, string checkLabel, int countdown, Action<bool> resultCallback) {
        GameObject holder = Instantiate(_dialogConfirmCheckRef, transform, false);
        DialogCheckConfirm check = holder.GetComponent<DialogCheckConfirm>();
        check.Title = title;
        check.Text = content;
        check.CheckLabel = checkLabel;
        check.Counting = countdown;
        check.SetCallback(resultCallback);
        check.ShowDialog();
    }

	public void Guide(Action callback) {
		// Guide, Donate, Treasure and the result dialogs receive their data through each
		// component's own Show rather than through property setters.
		GameObject holder = Instantiate(_dialogGuideRef, transform, false);
		DialogGuide guide = holder.GetComponent<DialogGuide>();
		guide.Show(callback);
	}

	public void Donate(Action callback) {
		GameObject holder = Instantiate(_dialogDonateRef, transform, false);
		DialogDonate donate = holder.GetComponent<DialogDonate>();
		donate.Show(callback);
	}

	public void Treasure(Sprite treasure) {
		GameObject holder = Instantiate(_dialogTreasureRef, transform, false);
		DialogTreasure treasureDialog = holder.GetComponent<DialogTreasure>();
		treasureDialog.Show(treasure);
	}

	public void ResultClassic(int basePoint, int bonusPoint, bool foundTreasure, string curRankName, int nextRank) {
		GameObject holder = Instantiate(_dialogResultClassicRef, transform, false);
		DialogResultClassic resultDialog = holder.GetComponent<DialogResultClassic>();
		resultDialog.Show(basePoint, bonusPoint, foundTreasure, curRankName, nextRank);
	}

	public void ResultAdventure(float time, bool foundTreasure) {
		GameObject holder = Instantiate(_dialogResultAdventureRef, transform, false);
		DialogResultAdventure resultDialog = holder.GetComponent<DialogResultAdventure>();
		resultDialog.Show(time, foundTreasure);
	}
}
