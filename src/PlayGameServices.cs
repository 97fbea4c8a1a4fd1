using System;
using UnityEngine;

/// <summary>
/// Sign-in to the platform's game services, kept across scenes. The signed-in account id links
/// the player to an online user record.
/// </summary>
public class PlayGameServices : MonoBehaviour
{
	static PlayGameServices _instance = null;

	public static PlayGameServices Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		// The first instance survives scene loads; later copies destroy themselves.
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

	/// <summary>
	/// Empty until a sign-in succeeds.
	/// </summary>
	public string DisplayName
	{
		get { return Social.localUser.userName; }
	}

	/// <summary>
	/// Calls back with the account id, or an empty string when sign-in fails.
	/// </summary>
	public void SignIn(Action<string> account)
	{
		Social.localUser.Authenticate(success =>
		{
			account(success ? Social.localUser.id : string.Empty);
		});
	}
}
