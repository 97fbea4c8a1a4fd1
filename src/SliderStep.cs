/*
 * Snaps a Slider to a fixed number of equal steps and raises its own event only when the snapped
 * value changes. Example: a range of 0 to 1 with _segment 2 gives steps of 0.5, and 0.3 becomes
 * Round(0.6) * 0.5 = 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

[RequireComponent(typeof(Slider))]
public class SliderStep : MonoBehaviour
{
    [System.Serializable]
    private class SliderValueChanged : UnityEvent<float> { }

    private Slider _slider;
    /// <summary>
    /// Starts at 0, so a first snap to 0 raises no event.
    /// </summary>
    private float _oldValue;
    private float _segmentLength = 0.3f;
    [SerializeField] int _segment = 2;
    [SerializeField] SliderValueChanged _onValueChanged = new SliderValueChanged();

    void OnValidate()
    {
        if (_slider == null)
        {
            _slider = GetComponent<Slider>();
            // In the editor, the listener is attached once each time _slider is assigned.
            _slider.onValueChanged.AddListener(OnValueChanged);
        }
        _segmentLength = (_slider.maxValue - _slider.minValue) / _segment;     // every segement length
    }

    private void Awake()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnValueChanged);
    }

    private void Start()
    {
        _segmentLength = (_slider.maxValue - _slider.minValue) / _segment;     // every segement length
    }

    // bind from UI, 接聽 _onValueChanged 事件, 無事件被接聽則不會呼叫
    public void AddListener(UnityAction<float> listener)
    {
        _onValueChanged.AddListener(listener);
    }

    // private

    void OnValueChanged(float value)
    {
        var v1 = _slider.value;
        // Rounds from 0, not from minValue, so the steps line up with the range only when minValue
        // is a multiple of the step.
        var v2 = Mathf.Round(v1 / _segmentLength) * _segmentLength;
        // Writing back a changed value re-enters this method. The inner call raises the event and
        // stores _oldValue, so the outer call does not raise it a second time.
        _slider.value = v2;
        if (_oldValue != v2)
        {
            _onValueChanged.Invoke(v2);
        }
        _oldValue = v2;
    }
}
