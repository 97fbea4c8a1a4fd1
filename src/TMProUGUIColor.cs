/*
 * Colors its TextMeshProUGUI with _normal or _disable depending on an interactable flag, and
 * reapplies the color on enable and on inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMProUGUIColor : MonoBehaviour
{
	#region Inspector

	TextMeshProUGUI _tmUGUI;

	/// <summary>
	/// Not serialized, so it starts as true on each load until a caller sets it.
	/// </summary>
	bool _interactable = true;

	[SerializeField] Color _normal = Color.white;
	[SerializeField] Color _disable = Color.white;
	#endregion

	// ------- Editor -------
	void OnValidate()
	{
		if (_tmUGUI == null)
		{
			_tmUGUI = GetComponent<TextMeshProUGUI>();
		}
		ChangeColor();
	}

	// ------- MonoBehaviour -------
	void Awake()
	{
		_tmUGUI = GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Fetches the component if it is not stored yet, then reapplies the color in case the flag
	/// changed while the object was disabled.
	/// </summary>
	void OnEnable()
	{
		if (_tmUGUI == null)
		{
			_tmUGUI = GetComponent<TextMeshProUGUI>();
		}
		ChangeColor();
	}

	// public
	public bool interactable
	{
		set
		{
			_interactable = value;
			ChangeColor();
		}
	}

	// private

	void ChangeColor()
	{
		if (_interactable)
		{
			_tmUGUI.color = _normal;
		}
		else
		{
			_tmUGUI.color = _disable;
		}
	}
}
