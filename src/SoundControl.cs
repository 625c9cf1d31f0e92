/*
 * Plays menu music, song previews, run songs and one-shot effects through one lazily created
 * persistent object. That object carries two AudioSources: one for the background track and one
 * for effects. Instance builds the object on first access, so every call goes through it. Silence
 * is read from Player.main on each call rather than cached, so PlaySoundBG sets mute when a track
 * starts. isSong records whether ChangeSoundVolume may later retune the current track.
 */
using UnityEngine;

/// <summary>
/// 声音: 背景音乐 (菜单 BGM, 歌曲试听, 跑酷中的歌曲) 和音效. 声音文件在 Resources "Sound/&lt;名字&gt;".
/// Player.main.SoundOpen == 1 时静音: 菜单 BGM 不放, 歌曲照常走时间但不出声.
/// </summary>
public class SoundControl : MonoBehaviour
{
    private static SoundControl instance;
    private AudioSource bgSource;
    private AudioSource soundSource;
    private bool isSong;

    public static SoundControl Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SoundControl");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundControl>();
                instance.bgSource = go.AddComponent<AudioSource>();
                instance.soundSource = go.AddComponent<AudioSource>();
            }
            return instance;
        }
    }

    bool Quiet
    {
        // With no Player.main, sound counts as on.
        get { return Player.main != null && Player.main.SoundOpen == 1; }
    }

    AudioClip Load(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip == null)
            Debug.LogWarning("没有声音 Sound/" + name);
        return clip;
    }

    /// <summary>音效</summary>
    public void PlaySound(string name, float volume = 1)
    {
        if (Quiet)
            return;
        AudioClip clip = Load(name);
        if (clip != null)
            soundSource.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// 背景音乐. song 为 true 时是跑酷的歌曲: 音量为 songVolume (0.4 * songOffset), 静音时也播放
    /// (游戏按它的时间走), 只是不出声.
    /// </summary>
    public void PlaySoundBG(string path, float volume, bool loop = true, float songVolume = 0, bool song = false)
    {
        // When quiet, a run song still starts (muted) so its time keeps advancing. Other
        // background music is skipped, and whatever track was already playing carries on.
        if (Quiet && !song)
            return;
        AudioClip clip = Load(path);
        if (clip == null)
            return;
        // isSong is set only after the clip has loaded, so a missing clip leaves the earlier track
        // and its state in place.
        isSong = song;
        bgSource.clip = clip;
        bgSource.loop = loop;
        bgSource.volume = song ? songVolume : volume;
        bgSource.mute = Quiet;
        // The time is reset so that a reused source starts the new clip from its beginning.
        bgSource.time = 0;
        bgSource.Play();
    }

    /// <summary>歌曲试听: 从歌曲 start (0..1) 处开始放</summary>
    public void PlaySoundSymple(string path, float volume = 1, bool loop = false, float start = 0)
    {
        PlaySoundBG(path, volume, loop);
        // Example: start 0.5 on a 180 s clip seeks to 90 s.
        if (GetMainClip() != null)
            bgSource.time = bgSource.clip.length * start;
    }

    public void StopBG()
    {
        bgSource.Stop();
        bgSource.clip = null;
    }

    public void StopSound()
    {
        soundSource.Stop();
    }

    public void PauseBG()
    {
        bgSource.Pause();
    }

    public void GoOnBG()
    {
        bgSource.UnPause();
    }

    /// <summary>背景音乐的 AudioSource, 没有背景音乐时为 null</summary>
    public AudioSource GetMainClip()
    {
        return bgSource.clip == null ? null : bgSource;
    }

    /// <summary>歌曲音量跟随 Player.main.songOffset</summary>
    public void ChangeSoundVolume()
    {
        // Example: a songOffset of 0.5 gives a volume of 0.2. Music that is not a song keeps its
        // volume.
        if (isSong)
            bgSource.volume = 0.4f * Player.main.songOffset;
    }
}
