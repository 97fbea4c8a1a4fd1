using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Base of every dialog: the banner position it asks for, the countdown that keeps its buttons
/// locked after it opens, showing and closing. With a DialogAnim and an Animator on the same object,
/// closing plays the "Close" trigger and destroys the dialog when the animation reports its end.
/// </summary>
public class Dialog : MonoBehaviour
{
    [SerializeField] private AdPosition _adPosition = AdPosition.Bottom;
    [SerializeField] private float _counting;

    private float _countingMax;
    private bool _locked;
    private bool _closing;

    public AdPosition AdPosition
    {
        get { return _adPosition; }
    }

    /// <summary>
    /// Seconds the buttons stay locked, counted from the dialog's Start.
    /// </summary>
    public float Counting
    {
        get { return _counting; }
        set { _counting = value; }
    }

    protected void Start()
    {
        OnStart();
        if (_counting > 0)
        {
            _countingMax = _counting;
            _locked = true;
            OnLockButtons();
            OnLockCountdown(_counting, _countingMax);
        }
    }

    protected void Update()
    {
        if (!_locked)
        {
            return;
        }

        _counting -= Time.deltaTime;
        if (_counting < 0)
        {
            _counting = 0;
        }
        OnLockCountdown(_counting, _countingMax);
        if (_counting == 0)
        {
            _locked = false;
            OnUnlockButtons();
        }
    }

    protected virtual void OnStart()
    {
    }

    public virtual void OnLockButtons()
    {
    }

    public virtual void OnLockCountdown(float countdown, float maxValue)
    {
    }

    public virtual void OnUnlockButtons()
    {
    }

    public void ShowDialog()
    {
        gameObject.SetActive(true);
    }

    public void CloseDialog()
    {
        if (_closing)
        {
            return;
        }
        _closing = true;

        var anim = GetComponent<DialogAnim>();
        var animator = GetComponent<Animator>();
        if (anim != null && animator != null)
        {
            // The buttons stay locked while the close animation plays, so no callback runs twice.
            _locked = false;
            OnLockButtons();
            anim.onAnimClose.AddListener(() => Destroy(gameObject));
            animator.SetTrigger("Close");
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A button label with the whole seconds left, e.g. "OK (3)".
    /// </summary>
    protected static string CountdownLabel(string label, float countdown)
    {
        return label + " (" + (int) System.Math.Ceiling(countdown) + ")";
    }
}
