/*
 * Holds chapters, each with an id, a treasure sprite and an ordered list of map text assets.
 * Lookups scan the list by id, take the first match and return null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChaptersAsset : ScriptableObject
{
	[Serializable]
	public class ChapterAsset
	{
		[SerializeField]
		int _id;
		[SerializeField]
		Sprite _treasure;
		[SerializeField]
		List<TextAsset> _maps = new List<TextAsset>();

		public int Id { get { return _id; } }
		public Sprite Treasure { get { return _treasure; } }

		/// <summary>
		/// Map ids start at 1: id 1 returns _maps[0], and 0 or anything above the count returns
		/// null.
		/// </summary>
		public TextAsset GetMap(int id)
		{
			if (id > 0 && id <= _maps.Count)
			{
				return _maps[id - 1];
			}
			return null;
		}
	}

	[SerializeField]
	List<ChapterAsset> _chapters = new List<ChapterAsset>();

	public Sprite GetTreasure(int chapterId)
	{
		for (int i = 0; i < _chapters.Count; i++)
		{
			ChapterAsset chapter = _chapters[i];
			if (chapter.Id == chapterId)
			{
				return chapter.Treasure;
			}
		}

		return null;
	}

	public ChapterAsset GetChapter(int chapterId)
	{
		for (int i = 0; i < _chapters.Count; i++)
		{
			ChapterAsset chapter = _chapters[i];
			if (chapter.Id == chapterId)
			{
				return chapter;
			}
		}

		return null;
	}
}
