/*
 * Looks up a treasure sprite by string id, taking the first match in the array and returning null
 * when none matches.
 */
using System;
using UnityEngine;

public class TreasureAssets : ScriptableObject
{
	[Serializable]
	public class TreasureAsset
	{
		public string _id;
		public Sprite _sprite;
	}

    [SerializeField]
    TreasureAsset[] _treasures;

	public Sprite GetTreasure(string id)
	{
		for (int i = 0; i < _treasures.Length; i++)
		{
			TreasureAsset treasure = _treasures[i];
			if (treasure._id == id)
			{
				return treasure._sprite;
			}
		}

		return null;
	}
}
