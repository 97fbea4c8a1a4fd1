using UnityEngine;

namespace BRIVETO.Sound
{
    /// <summary>
    /// This class is info of each type used to playing music
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// Value zero, so an unset AudioType field means background music.
        /// </summary>
        BGM,
        SFX,
    }
}
