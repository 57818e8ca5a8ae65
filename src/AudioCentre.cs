/*
 * Holds the music and sound-effect mute flags in one component: Awake reads both from PlayerPrefs
 * and registers itself as the instance, and the setters change the flags in memory only, leaving
 * the stored preferences untouched.
 */
using UnityEngine;

/// <summary>
/// 音效中心：保存背景音乐与音效的静音开关。"Prefab/AudioCenter"不带本组件时，
/// 首次访问INSTANCE会建一个跨场景保留的对象。
/// </summary>
public class AudioCentre : MonoBehaviour
{
    private static AudioCentre _instance;
    private bool bgMusicMute;
    private bool fxMusicMute;

    public static AudioCentre INSTANCE
    {
        get
        {
            // AddComponent runs Awake at once, which already sets _instance; the assignment below
            // stores the same component.
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioCentre");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioCentre>();
            }
            return _instance;
        }
    }

    public bool BGMusicMute
    {
        get { return bgMusicMute; }
    }

    public bool FXMusicMute
    {
        get { return fxMusicMute; }
    }

    void Awake()
    {
        _instance = this;
        // PlayerInfo stores 1 for muted.
        bgMusicMute = PlayerPrefs.GetInt("system.sound.music") == 1;
        // An absent key reads as 0, so each flag starts unmuted until a 1 is stored.
        fxMusicMute = PlayerPrefs.GetInt("system.sound.effect") == 1;
    }

    public void SetBGMusicMute(bool mute)
    {
        bgMusicMute = mute;
    }

    public void SetFXMusicMute(bool mute)
    {
        fxMusicMute = mute;
    }
}
