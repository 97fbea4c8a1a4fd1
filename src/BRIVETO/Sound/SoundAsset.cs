using System.Collections.Generic;
using UnityEngine;

namespace BRIVETO.Sound
{
    /// <summary>
    /// A list of audio assets that SoundManager flattens into one lookup.
    /// </summary>
    public class SoundAsset : ScriptableObject
    {
        public List<AudioAsset> _audios = new List<AudioAsset>();
    }
}
