/*
 * Settings control that copies a slider or toggle value into SoundControl's shared volume state
 * whenever SetValue is called. Type selects the action. The music and sound types copy the slider
 * into the matching volume, but only while sound is on. The voiceOnOff type mutes both volumes, or
 * restores them by reading the saved values back from PlayerPrefs through GetMusicVolume and
 * GetSoundVolume.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏设置-音效
/// </summary>
public class OptionItem : MonoBehaviour
{
    public Slider Sd;
    public Toggle TG;
    /// <summary>
    /// Defaults to music. Vibrate has no case in SetValue, so an item of that type does nothing.
    /// </summary>
    public OptionType Type = OptionType.music;
    public enum OptionType
    {
        sound,
        music,
        Vibrate,
        voiceOnOff,
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    static float CValue(float _value)
    {
        return Mathf.Clamp(_value, 0, 1);
    }

    /// <summary>
    /// Both getters return 0 when their key is missing or empty, and clamp a stored value into
    /// 0..1, so a saved 1.5 reads as 1. float.Parse throws on a value that is not a number.
    /// </summary>
    public float GetMusicVolume()
    {
        string str = PlayerPrefs.GetString("MusicVolumnKey");  
        if (!string.IsNullOrEmpty(str))
        {
            Debug.Log("musicVolum=" + str);
            return CValue(float.Parse(str));
        }

        return 0;
    }

    public float GetSoundVolume()
    {
        string str = PlayerPrefs.GetString("EffectVolumnKey");
        if (!string.IsNullOrEmpty(str))
        {
            Debug.Log("musicVolum=" + str);
            return CValue(float.Parse(str));
        }

        return 0;
    }
  
    public void SetValue()
    {
       switch(Type)
        {
            case OptionType.music:
                // While SoundControl reports sound off, slider moves are ignored, so dragging a
                // slider cannot bring back sound that was muted.
                if (null != Sd && SoundControl.GetVoiceState())
                {
                    SoundControl.SetBackMusicVolume(Sd.value);
                }
                break;

            case OptionType.sound:
                if (null != Sd && SoundControl.GetVoiceState())
                {
                    SoundControl.SetSoundVolume(Sd.value);
                }
                break;

            case OptionType.voiceOnOff:
                if (null != TG)
                {
                    // Turning on sets voiceState to 1 and restores the volumes saved under the
                    // fixed keys above, or 0 if none were saved. Turning off zeroes both volumes
                    // and sets voiceState to 0, so the slider cases stop applying.
                    if (TG.isOn)
                    {
                        SoundControl.voiceState = 1;
                        SoundControl.SetBackMusicVolume(GetMusicVolume());
                        SoundControl.SetSoundVolume(GetSoundVolume());
                    }
                    else
                    {
                        SoundControl.SetBackMusicVolume(0);
                        SoundControl.SetSoundVolume(0);
                        SoundControl.voiceState = 0;
                    }
                }
                break;
        }
    }
}
