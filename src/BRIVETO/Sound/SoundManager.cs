/*
 * Plays background music and sound effects from a singleton that persists across scenes. Start
 * reads the saved volumes from Data and merges every SoundAsset's audio list into one searchable
 * list, so key lookups work only after Start. Music uses the first clip of an asset on one
 * AudioSource and fades through coroutines that all change that source's volume. Each effect picks
 * a random clip and gets its own AudioSource on the _sources_SFX object. That source is tracked in
 * a list per clip name until a coroutine destroys it after the clip's length. Volumes are 0..1
 * settings, scaled by the constants and forced to 0 while muted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIVETO.Sound
{
    /// <summary>
    /// One clip choice within an asset. _overlap is how many seconds every live copy of this clip
    /// must have played before another copy may start. At 0, a new copy is refused while any copy
    /// is still alive.
    /// </summary>
    [System.Serializable]
    public class AudioClipData
    {
        public AudioClip _clip;
        public float _overlap = 0.0f;
    }

    /// <summary>
    /// A named group of clips, looked up by _key. Music takes FirstClipData and effects take
    /// RandomClipData, and both return null for an empty list.
    /// </summary>
    public class AudioAsset : ScriptableObject
    {
        public string _key;
        public AudioType _type;

        public List<AudioClipData> _clipDatas = new List<AudioClipData>();

        public AudioClipData FirstClipData
        {
            get
            {
                if (_clipDatas.Count > 0)
                {
                    return _clipDatas[0];
                }
                return null;
            }
        }

        public AudioClipData RandomClipData
        {
            get
            {
                if (_clipDatas.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound, so any index from 0
                    // to Count-1 can be returned, for example 0, 1 or 2 for three clips.
                    int index = Random.Range(0, _clipDatas.Count);
                    return _clipDatas[index];
                }
                return null;
            }
        }
    }

    /// <summary>
    /// One live effect playback. _name is the clip name that keys _sfxSourcesByName, and _overlap
    /// is copied from the clip data when the copy starts.
    /// </summary>
    public class AudioSourceData
    {
        public string _name;
        public AudioSource _source;
        public float _overlap = 0f;
    }

    public class SoundManager : MonoBehaviour
    {
        #region Private

        /// <summary>
        /// Set by the first Awake only.
        /// </summary>
        static SoundManager _instance = null;

        bool _mute = false;

        const float MaxVolume_BGM = 1.0f;
        const float MaxVolume_SFX = 1.0f;

        /// <summary>
        /// Fade length in seconds for music started by key or by asset; a crossfade splits it into
        /// two halves.
        /// </summary>
        [SerializeField] float _bgm_FadeTime;
        /// <summary>
        /// Host object that receives one extra AudioSource component for each playing effect.
        /// </summary>
        [SerializeField] GameObject _sources_SFX;
        [SerializeField] AudioSource _source_BGM;
        [SerializeField] float _bgm_Volume = 1.0f;
        [SerializeField] float _sfx_Volume = 0.5f;
        /// <summary>
        /// Added once for each live copy of the same clip, so overlapping copies play louder.
        /// </summary>
        [SerializeField] float _sfx_Volume_Inc = 0.05f;

        [SerializeField]
        List<SoundAsset> _soundAssets = new List<SoundAsset>();
        List<AudioAsset> _audioAssets = new List<AudioAsset>();
        /// <summary>
        /// Live effect sources grouped by clip name. Entries are added on play and removed once
        /// their clip length has passed.
        /// </summary>
        Dictionary<string, List<AudioSourceData>> _sfxSourcesByName = new Dictionary<string, List<AudioSourceData>>();

        #endregion

        /// <summary>
        /// The first instance survives scene loads; any later instance destroys its whole
        /// GameObject.
        /// </summary>
        void Awake()
        {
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

        void Start()
        {
            // The saved volumes replace the inspector defaults before the music source's volume is
            // applied.
            _bgm_Volume = Data.Instance.Read_BGM_Volume();
            _sfx_Volume = Data.Instance.Read_SFX_Volume();

            _source_BGM.volume = BGM_Volume;
            // Merges the SoundAsset lists in order, so when a key appears twice GetAudio returns
            // the earlier entry.
            _audioAssets.Clear();
            for (int i = 0, imax = _soundAssets.Count; i < imax; ++i)
            {
                SoundAsset sa = _soundAssets[i];
                List<AudioAsset> lst = sa._audios;

                _audioAssets.AddRange(lst);
            }
        }

        /// <summary>
        /// Clamps to 0..1 and saves the value; for example, 1.3 becomes 1. Effects already playing
        /// keep their volume, and only later plays use the new value.
        /// </summary>
        public void Set_SFX_Volume_Raw(float volume)
        {
            _sfx_Volume = volume;
            if (_sfx_Volume < 0f)
            {
                _sfx_Volume = 0f;
            }
            if (_sfx_Volume > 1f)
            {
                _sfx_Volume = 1f;
            }
            Data.Instance.Save_SFX_Volume(_sfx_Volume);
        }

        public float Get_SFX_Volume_Raw()
        {
            return _sfx_Volume;
        }

        /// <summary>
        /// Clamps to 0..1, applies the mute-aware volume to the music source at once, then saves
        /// the raw value.
        /// </summary>
        public void Set_BGM_Volume_Raw(float volume)
        {
            _bgm_Volume = volume;
            if (_bgm_Volume < 0f)
            {
                _bgm_Volume = 0f;
            }
            if (_bgm_Volume > 1f)
            {
                _bgm_Volume = 1f;
            }
            _source_BGM.volume = BGM_Volume;

            Data.Instance.Save_BGM_Volume(_bgm_Volume);
        }

        public float Get_BGM_Volume_Raw()
        {
            return _bgm_Volume;
        }

        public float Get_BGM_FadeTime()
        {
            return _bgm_FadeTime;
        }

        /// <summary>
        /// Only stores the flag. The music source changes at the next call that reads BGM_Volume (a
        /// volume change, a direct play or a fade-in), and effects read the flag when they start.
        /// </summary>
        public void SetMute(bool mute)
        {
            _mute = mute;
        }

        public static SoundManager Instance { get { return _instance; } }

        // -------------------------------
        //			publics
        // -------------------------------

        float BGM_Volume { get { return _mute ? 0f : MaxVolume_BGM * _bgm_Volume; } }

        float SFX_Volume { get { return _mute ? 0f : MaxVolume_SFX * _sfx_Volume; } }

        /// <summary>
        /// Upper limit for a single effect's volume; it is 0 while muted, so every new effect is
        /// silenced.
        /// </summary>
        float SFX_VolumeMax { get { return _mute ? 0f : MaxVolume_SFX; } }

        float SFX_Volume_Inc { get { return _sfx_Volume_Inc; } }

        /// <summary>
        /// Looks up the asset by key and fades in its first clip using the configured fade time. An
        /// unknown key or an empty asset does nothing.
        /// </summary>
        public static void BGM_Play(string key)
        {
            SoundManager sm = SoundManager.Instance;
            AudioAsset	 aa = sm.GetAudio(key);
            if (aa != null)
            {
                AudioClipData clipData = aa.FirstClipData;
                if (clipData != null)
                {
                    sm.BGM_Play(clipData._clip, true, sm.Get_BGM_FadeTime());
                }
            }
        }

        public static void BGM_Play(AudioAsset audioAsset)
        {
            SoundManager sm = SoundManager.Instance;
            if (audioAsset != null)
            {
                AudioClipData clipData = audioAsset.FirstClipData;
                if (clipData != null)
                {
                    sm.BGM_Play(clipData._clip, true, sm.Get_BGM_FadeTime());
                }
            }
        }

        // BGM

        public static void BGM_Stop()
        {
            SoundManager sm = SoundManager.Instance;
            // Always fades out over 2 seconds, whatever _bgm_FadeTime is.
            sm.BGM_Stop(true, 2f);
        }

        /// <summary>
        /// Does nothing when no manager exists. A missing key reaches the asset overload as null
        /// and stops there.
        /// </summary>
        public static void SFX_Play(string key)
        {
            SoundManager sm = SoundManager.Instance;
            if (sm != null)
            {
                AudioAsset aa = sm.GetAudio(key);
                SoundManager.SFX_Play(aa);
            }
        }

        public static void SFX_Play(AudioAsset audioAsset)
        {
            if (audioAsset != null)
            {
                SoundManager sm = SoundManager.Instance;
                // Choosing a random clip on each call lets one asset vary between plays.
                AudioClipData clipData = audioAsset.RandomClipData;

                if (sm != null && clipData != null)
                {
                    sm.SFX_Play(clipData);
                }
            }
        }

        /// <summary>
        /// 回傳 音效 資產
        /// </summary>
        public AudioAsset GetAudio(string key)
        {
            // Linear search by exact key; returns null when nothing matches.
            for (int i = 0, imax = _audioAssets.Count; i < imax; ++i)
            {
                AudioAsset aa = _audioAssets[i];
                if (aa._key == key)
                {
                    return aa;
                }
            }
            return null;
        }

        // BGM
        public void BGM_Play(AudioClip bgmClip, bool fade, float fadeDuration)
        {
            if (fade)
            { // 改變BGM
                if (_source_BGM.isPlaying)
                { // 淡出,淡入
                    // Splits the time: with 2 s, the fade-out runs over 0-1 s and the fade-in
                    // waits 1 s, then switches the clip and runs over 1-2 s.
                    BGM_FadeOut(fadeDuration * 0.5f);
                    BGM_FadeIn(bgmClip, fadeDuration * 0.5f, fadeDuration * 0.5f);
                }
                else
                { // 淡入
                    // When nothing is playing, the fade starts at once from the source's current
                    // volume.
                    BGM_FadeIn(bgmClip, 0f, fadeDuration);
                }
            }
            else
            { // 直接改變
                // Skips any fade: the mute-aware volume is set, then the clip is swapped and
                // restarted.
                _source_BGM.volume = BGM_Volume;
                _source_BGM.clip = bgmClip;
                _source_BGM.Play();
            }
        }

        /// <summary>
        /// Does nothing when the source is missing or already silent.
        /// </summary>
        public void BGM_Stop(bool fade, float fadeDuration)
        {
            if (_source_BGM != null)
            {
                if (_source_BGM.isPlaying)
                {
                    if (fade)
                    { // 淡出
                        BGM_FadeOut(fadeDuration);
                    }
                    else
                    { // 立刻
                        _source_BGM.Stop();
                    }
                }
            }
        }

        // SFX
        public void SFX_Play(AudioClipData clipData)
        {
            // An entry without a clip is ignored.
            if (clipData._clip == null)
            {
                return;
            }

            SoundManager sm = SoundManager.Instance;

            AudioClip clip = clipData._clip;
            // Copies are grouped by clip name, so different assets that share a clip name also
            // share one overlap limit and one volume ladder.
            string key = clip.name;
            float overlap = clipData._overlap;

            // Null means the overlap rule refused another copy, and the effect is dropped.
            AudioSourceData newSrcData = sm.SFX_GetPlayableSource(key);
            if (newSrcData != null)
            {
                // Stores the overlap on the new copy so that later calls to SFX_CanPlay measure
                // against it.
                newSrcData._overlap = overlap;
                newSrcData._source.clip = clip;
                newSrcData._source.Play();

                // Remove
                sm.StartCoroutine(sm.SFX_RemoveSource(newSrcData));
            }
        }

        // -------------------------------
        //			privates
        // -------------------------------
        void BGM_FadeOut(float duration)
        {
            // Without a clip there is nothing to fade, and the volume is left as it is.
            if (_source_BGM.clip == null)
            {
                return;
            }
            StartCoroutine(BGM_Fade(0f, 0f, duration));
        }

        void BGM_FadeIn(AudioClip bgmClip, float delay, float duration)
        {
            // The target volume is read now. The fade ends on this value even if mute or the
            // volume setting changes meanwhile.
            StartCoroutine(BGM_Fade(BGM_Volume, delay, duration, bgmClip));
        }

        IEnumerator BGM_Fade(float toVolume, float delay, float duration, AudioClip bgmClip = null)
        {
            yield return new WaitForSeconds(delay);
            if (bgmClip != null)
            {
                _source_BGM.clip = bgmClip;
                _source_BGM.Play();
            }
            float elapsed = 0;
            // With a duration of 0 the loop never runs and the volume is set at once.
            while (elapsed < duration)
            {
                // Each frame lerps from the current volume rather than the start volume, so the
                // curve eases. Example: fading from 1 to 0 over 1 s with 0.5 s frames, frame one
                // keeps 1 (t is 0), frame two gives 0.5 (t is 0.5), then the loop ends.
                float t = elapsed / duration;
                float volume = _source_BGM.volume;
                volume = Mathf.Lerp(volume, toVolume, t);
                _source_BGM.volume = volume;
                elapsed += Time.deltaTime;
                yield return null; // 進到下一個動畫 frame
            }
            // Sets the exact target however the frames fell.
            _source_BGM.volume = toVolume;
        }

        IEnumerator SFX_RemoveSource(AudioSourceData srcData)
        {
            // Waits the clip's full length in scaled time. It then drops the entry and destroys
            // only the AudioSource component, not the host object.
            yield return new WaitForSeconds(srcData._source.clip.length);

            string name = srcData._name;
            List<AudioSourceData> lst = SFX_GetSources(name);
            lst.Remove(srcData);
            Destroy(srcData._source);
        }

        /// <summary>
        /// Same cleanup as SFX_RemoveSource, but after a delay the caller gives instead of the clip
        /// length.
        /// </summary>
        IEnumerator SFX_RemoveSourceFixedLength(AudioSourceData srcData, float length)
        {
            yield return new WaitForSeconds(length);
            string name = srcData._name;
            List<AudioSourceData> lst = SFX_GetSources(name);
            lst.Remove(srcData);
            Destroy(srcData._source);
        }

        // ------------------------ getters ------------------------
        List<AudioSourceData> SFX_GetSources(string name)
        {
            // Creates and registers an empty list on the first lookup, so callers never get null.
            List<AudioSourceData>	result = null;
            _sfxSourcesByName.TryGetValue(name, out result);
            if (result == null)
            {
                result = new List<AudioSourceData>();
                _sfxSourcesByName.Add(name, result);
            }
            return result;
        }

        AudioSourceData SFX_GetPlayableSource(string name)
        {
            // Overlap 時間必須一致, 如果 C 無法加進來, 則 return null
            bool canPlay = SFX_CanPlay(name);
            if (canPlay == false)
                return null;

            // 準備 Sources
            List<AudioSourceData> lstSource = SFX_GetSources(name);

            // 準備 AudioSource
            AudioSource source = _sources_SFX.AddComponent<AudioSource>();
            // Not looping, so each copy plays its clip once.
            source.loop = false;
            source.playOnAwake = false;

            // 準備 SourceData
            AudioSourceData srcData = new AudioSourceData();
            srcData._name = name;
            srcData._source = source;

            lstSource.Add(srcData);

            // 依音量階次調好音量, 預設只有 0, 1 兩階
            int levels = lstSource.Count;
            // The count already includes this source: with 0.5 and a step of 0.05 the first play
            // gets 0.55, a second live copy 0.6, capped at 1, or at 0 while muted.
            float volume = SFX_Volume + (levels * SFX_Volume_Inc);
            // While muted SFX_VolumeMax is 0, so this clamp silences the copy.
            if (volume > SFX_VolumeMax)
            {
                volume = SFX_VolumeMax;
            }
            if (volume < 0f)
            {
                volume = 0f;
            }
            srcData._source.volume = volume;
            return srcData;
        }

        /// <summary>
        /// A new copy is allowed only when the list is empty, or when every live copy has a nonzero
        /// overlap and has played at least that many seconds. Example: with overlap 0.2, a copy at
        /// 0.1 s refuses and a copy at 0.25 s allows.
        /// </summary>
        bool SFX_CanPlay(string name)
        {
            List<AudioSourceData> lst = SFX_GetSources(name);

            // true : 可以接收, false : 不能接收
            for (int i = 0, imax = lst.Count; i < imax; ++i)
            {
                AudioSourceData srcData = lst[i];
                float t = srcData._source.time;
                if (srcData._overlap == 0f)
                {
                    return false;
                }
                if (t < srcData._overlap)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
