/*
 * Plays music and one-shot effects through two AudioSources. Instance creates the manager from the
 * Resources prefab "SoundMgr" the first time the static field is empty. Music fades in and out
 * with iTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSoundMgr : MonoBehaviour
{

    public static GameSoundMgr instance;

    public AudioClip music;
	public AudioSource bgMusic;

	[Range(0,1)]
	public float volume = 1;

	public AudioSource audioSrc;
	public AudioClip btnClip;
	public AudioClip dieClip;
	public AudioClip endClip;
	public AudioClip jumpClip;

    public static GameSoundMgr Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = Instantiate(Resources.Load("SoundMgr")) as GameObject;
                instance = go.GetComponent<GameSoundMgr>();
            }
            return instance;
        }
    }

    public void PlayBGSound()
    {
        if (!bgMusic.isPlaying)
        {
            bgMusic.clip = music;
			// Starts silent and fades up to volume over 0.5 s after a 0.2 s delay; nothing happens
			// while music is already playing.
			bgMusic.volume = 0;
            bgMusic.Play();

			iTween.AudioTo (bgMusic.gameObject, iTween.Hash("volume",volume,"time",0.5f,"delay",0.2f));
        }
    }

    public void StopBGSound()
    {
		iTween.AudioTo (bgMusic.gameObject, iTween.Hash("volume",0,"time",0.5f));
		StartCoroutine (stopBGSound());
    }

    IEnumerator stopBGSound()
    {
		// Stops at 0.45 s, just before the 0.5 s fade ends, and clears the clip so PlayBGSound
		// reassigns it.
		yield return new WaitForSeconds (0.45f);
		bgMusic.Stop();
		bgMusic.clip = null;
    }
	void PlaySound(AudioClip clip)
	{
		// PlayOneShot lets effects overlap on one source at the shared volume.
		audioSrc.PlayOneShot (clip, volume);
	}

	public void PlayBtnSound()
	{
		PlaySound (btnClip);
	}

	public void PlayDieSound()
	{
		PlaySound (dieClip);
	}

	public void PlayFinishSound()
	{
		PlaySound (endClip);

	}
	
	public void PlayJumpSound()
	{
		PlaySound (jumpClip);
	}



}
