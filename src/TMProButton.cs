/*
 * Keeps a Button, its label color and an optional fill mask in step. Setting interactable updates
 * the stored flag, the Button and the text color together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TMProButton : MonoBehaviour
{
	#region Inspector

	[SerializeField] Button			_btn;
	[SerializeField] TextMeshProUGUI _text;

	[SerializeField] TMProUGUIColor _color;
	[SerializeField] Image			_mask;

	[SerializeField] bool			_interactable = true;

	bool							_oldInteracable = true;

	// ------- Editor -------
	void OnValidate()
	{
		// Comparing with the previous inspector value passes only a real toggle on to the Button
		// and the color component.
		if (_interactable != _oldInteracable)
		{
			interactable = _interactable;
			_oldInteracable = _interactable;
		}
	}
	#endregion

	public string text
	{
		set
		{
			_text.text = value;
		}
	}

	public float fillAmount
	{
		set
		{
			// Without a mask, fill changes do nothing.
			if(_mask != null)
				_mask.fillAmount = value;
		}
	}

	public bool interactable
	{
		set
		{
			_interactable = value;
			_oldInteracable = _interactable;
			_btn.interactable = _interactable;
			_color.interactable = _interactable;
		}
	}
}
