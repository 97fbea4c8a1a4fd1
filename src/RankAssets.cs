/*
 * Finds a rank name from a point total. Ranks must be in ascending point order, because each rank
 * is tested as the range from its own points up to the next rank's points.
 */
using System;
using UnityEngine;

public class RankAssets : ScriptableObject
{
    [Serializable]
    public class RankAsset
    {
        public int _point;
        public string _name;
    }

    [SerializeField]
    RankAsset[] _ranks;

    public RankAsset GetRank(int index)
    {
        return _ranks[index];
    }

    /// <summary>
    /// Example with thresholds 0, 100, 300: 150 gives rank 1's name, next 300, and true. 500 or a
    /// negative total gives the last rank's name, 300, and false.
    /// </summary>
    public bool GetRankByPoint(int point, ref string currentRankName, ref int nextRankPoint)
    {
        for (int i = 0; i < _ranks.Length-1; i++)
        {
            RankAsset crank = _ranks[i];
            RankAsset nrank = _ranks[i + 1];
            if (crank._point <= point && point < nrank._point)
            {
                currentRankName = crank._name;
                nextRankPoint = nrank._point;
                return true;
            }
        }

        currentRankName = _ranks[_ranks.Length - 1]._name;
        nextRankPoint = _ranks[_ranks.Length - 1]._point;
        return false;
    }
}
