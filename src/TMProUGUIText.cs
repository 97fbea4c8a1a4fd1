/*
 * Shows _text on its TextMeshProUGUI, optionally inside a format template. Every setter and every
 * enable refreshes what is displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMProUGUIText : MonoBehaviour
{
	#region Inspector

	TextMeshProUGUI _tmUGUI;
	[SerializeField] string _template;
	[SerializeField] string _text;
	#endregion

	// ------- Editor -------
	void OnValidate()
	{
		if (_tmUGUI == null)
		{
			_tmUGUI = GetComponent<TextMeshProUGUI>();
		}
		FillText();
	}

	// ------- MonoBehaviour -------
	void Awake()
	{
		_tmUGUI = GetComponent<TextMeshProUGUI>();
	}

	void OnEnable()
	{
		if(_tmUGUI == null)
		{
			_tmUGUI = GetComponent<TextMeshProUGUI>();
		}
		FillText();
	}

	public TextMeshProUGUI TextMeshPro { get { return _tmUGUI; } }

	public string Template
	{
		set
		{
			_template = value;
			FillText();
		}
	}

	public string text
	{
		set
		{
			_text = value;
			FillText();
		}
	}

	// -------------------------------
	//			privates
	// -------------------------------
	void FillText()
	{
		// Until the component is found, changes are only stored; they appear on the next OnEnable
		// or setter call.
		if(_tmUGUI == null)
		{
			return;
		}

		// 有 Template 並且有位置符號 ex, "高度: {0}"
		if (!string.IsNullOrEmpty(_template) && _template.IndexOf("{0}") != -1)
		{
			// string.Format fills {0}; for example, the template "Score: {0}" with "42" shows
			// "Score: 42". A template without {0} is ignored and the raw text shows.
			string txt = string.Format(_template, _text);
			_tmUGUI.text = txt;
		}
		else
		{
			_tmUGUI.text = _text;
		}
	}
}
