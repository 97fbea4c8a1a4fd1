/*
 * Maps item type flags to assets. Every lookup tests bitwise overlap between the given mask and an
 * entry's type, so one combined mask can match several entries, in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectAssets : ScriptableObject
{
    [Serializable]
    public class ObjectAsset
    {
        public ItemType _type;
        public UnityEngine.Object _sprite;
    }

	public List<ObjectAsset> _objs = new List<ObjectAsset>();

	/// <summary>
	/// Returns the first entry in list order that shares any bit with the mask, even if later
	/// entries match too.
	/// </summary>
	public ObjectAsset GetItem(int type)
	{
        for (int i = 0; i < _objs.Count; i++)
        {
			ObjectAsset item = _objs[i];
			if ((type & (int)(item._type)) > 0)
			{
				return item;
			}
		}

		return null;
	}

    public List<ObjectAsset> GetItems(int types)
    {
		List<ObjectAsset> items = new List<ObjectAsset>();

        for (int i = 0; i < _objs.Count; i++)
        {
            ObjectAsset item = _objs[i];
            if ((types & (int)(item._type)) > 0)
            {
                items.Add(item);
            }
        }

        return items;
    }

	/// <summary>
	/// A type listed twice in _objs is returned twice.
	/// </summary>
	public List<ItemType> GetItemTypes(int types)
	{
		List<ItemType> itemTypes = new List<ItemType>();

		for (int i = 0; i < _objs.Count; i++)
		{
			ObjectAsset item = _objs[i];
			if ((types & (int)(item._type)) > 0)
			{
				itemTypes.Add(item._type);
			}
		}

		return itemTypes;
	}
}
