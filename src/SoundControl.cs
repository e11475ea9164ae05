/*
 * Shared audio state for the game: a static clip list, one background-music AudioSource, and sound
 * and music volumes in 0..1 that the other classes read. Start registers the clips set in the
 * inspector and restores the mute state and volumes from PlayerPrefs under the configured key
 * names. The volume setters only store clamped values; SoundVolumeSync copies them onto its
 * AudioSource whenever they change. The play methods find clips by name and need Start to have set
 * the static AudioSource first.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundControl : MonoBehaviour
{
    [TextArea(10, 20)]
    public string Clips = string.Empty;
    public AudioClip[] aaaaa;
    public string soundSaveName = string.Empty; 
    public string musicSaveName = string.Empty; 
    public string VoiceStateName = string.Empty;

    /// <summary>
    /// Static, so clips added by any instance or by AddClip are shared. AddClip skips duplicates.
    /// </summary>
    static List<AudioClip> AC = new List<AudioClip>();

    static AudioSource AS;

    public static float soundVolume = 1f;

    public static float musicVolume = 1f;

    /// <summary>
    /// Only exactly 1 counts as sound on; OptionItem sets it to 0 or 1.
    /// </summary>
    public static float voiceState = 1f;

    int timeshow = 0;

    public static bool GetVoiceState()
    {
        return voiceState == 1;
    }

    public static void PlayMainMusic()
    {
        PlayBackMusicName("main");
    }

    /// <summary>
    /// Selects the main clip before stopping, so AS holds main afterwards even if another track was
    /// playing.
    /// </summary>
    public static void StopMainMusic()
    {
        for (int i = 0; i < AC.Count; i++)
        {
            if (null != AC[i] && AC[i].name == "main")
            {
                AS.clip = AC[i];
                break;
            }
        }

        AS.Stop();
    }

    void Start()
    {
        AS = transform.GetComponent<AudioSource>();

        for (int i = 0; i < aaaaa.Length; i++)
        {
            AddClip(aaaaa[i]);
        }

        // The stored state is clamped, so a saved 5 becomes 1. A saved 0 zeroes both volumes and
        // returns before the saved volumes are read. int.Parse throws on a non-integer.
        string vs = PlayerPrefs.GetString(VoiceStateName);
        if(!string.IsNullOrEmpty(vs))
        {
            Debug.Log("VoiceState=" + vs);
            voiceState = CValue(int.Parse(vs));
            if (voiceState <= 0)//如果静音
            {
                soundVolume = 0;
                musicVolume = 0;
                SetBackMusicVolume(musicVolume);
                return;//直接返回，避免读取音量信息
            }
        }

        string str = PlayerPrefs.GetString(soundSaveName);
        if (!string.IsNullOrEmpty(str))
        {
            Debug.Log("soudVolum=" + str);
            soundVolume = CValue(float.Parse(str));
        }

        string musicStr = PlayerPrefs.GetString(musicSaveName);
        if (!string.IsNullOrEmpty(musicStr))
        {
            Debug.Log("musicVolum=" + musicStr);

            musicVolume = CValue(float.Parse(musicStr));

            SetBackMusicVolume(musicVolume);
        }
    }

    void FixedUpdate()
    {
        if (AC.Count > 0 && MethodLibrary.GetPlaform() == RuntimePlatform.WindowsEditor)
        {
            timeshow--;
            if (timeshow <= 0)
            {
                timeshow = 100;
            }
        }
    }

    /// <summary>
    /// 添加声音
    /// </summary>
    /// <param name="_ac">Ac.</param>
    public static void AddClip(AudioClip _ac)
    {
        if (!AC.Contains(_ac))
        {
            AC.Add(_ac);
        }
    }

    /// <summary>
    /// 音效
    /// </summary>
    /// <param name="_name">Name.</param>
    public static void PlaySound(string _name)
    {
        // Volumes below 0.01 count as muted, and nothing plays. Otherwise the first clip with the
        // name plays once at the world origin at soundVolume; an unknown name plays nothing.
        if (soundVolume < 0.01f)
        {
            return;
        }

        for (int i = 0; i < AC.Count; i++)
        {
            if (null != AC[i] && AC[i].name == _name)
            {
                AudioSource.PlayClipAtPoint(AC[i], Vector3.zero, soundVolume);
                break;
            }
        }
    }

    /// <summary>
    /// 设置声音大小
    /// </summary>
    /// <param name="_volume">Volume.</param>
    public static void SetSoundVolume(float  _volume)
    {
        soundVolume = CValue(_volume);
    }

    /// <summary>
    /// 设置背景音乐
    /// </summary>
    /// <param name="_name">Name.</param>
    public static void PlayBackMusicName(string _name)
    {
        // If no clip has the name, AS keeps its current clip and Play starts that clip.
        for (int i = 0; i < AC.Count; i++)
        {
            if (null != AC[i] && AC[i].name == _name)
            {
                AS.clip = AC[i];
                break;
            }
        }

        AS.Play();
    }

    /// <summary>
    /// 设置背景音乐音量
    /// </summary>
    /// <param name="_num">Number.</param>
    public static void SetBackMusicVolume(float _num)
    {
        musicVolume = CValue(_num);
    }

    /// <summary>
    /// 值处理
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="_value">Value.</param>
    static float CValue(float _value)
    {
        return Mathf.Clamp(_value, 0, 1);
    }

}


/// <summary>
/// Keeps this object's AudioSource volume equal to SoundControl's sound volume, or to its music
/// volume when isSound is false. It writes the volume only when the value changes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundVolumeSync : MonoBehaviour
{

    AudioSource AS;
    public bool isSound = true;
    /// <summary>
    /// Starts at -1, a value the clamped volumes never take, so the first LateUpdate always copies
    /// the volume.
    /// </summary>
    float volume = -1;

    void Start()
    {
        AS = transform.GetComponent<AudioSource>();

    }

    void LateUpdate()
    {
        if (isSound)
        {
            if (volume != SoundControl.soundVolume)
            {
                volume = SoundControl.soundVolume;
                AS.volume = volume;
            }
        }
        else
        {
            if (volume != SoundControl.musicVolume)
            {
                volume = SoundControl.musicVolume;
                AS.volume = volume;
            }
        }
    }
}
