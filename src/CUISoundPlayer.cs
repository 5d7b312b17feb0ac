/*
 * Plays UI sounds on one non-spatial AudioSource, cutting off any sound already playing so only
 * one is heard.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CUISoundPlayer : MonoBehaviour 
{
	/// <summary>
	/// The source is static, so every instance shares it and the last Setup call decides which one
	/// it is.
	/// </summary>
	static AudioSource	audioSrc	= null;
	// Use this for initialization
	public void Setup()
	{
        DontDestroyOnLoad(this.gameObject);
        audioSrc = GetComponent<AudioSource>();
        audioSrc.spatialBlend = 0.0f;
        audioSrc.volume = 1.0f;
	}

    public void Play(AudioClip clip)
    {
        if (audioSrc.isPlaying)
        {
            audioSrc.Stop();
        }
        audioSrc.clip = clip;
        audioSrc.Play();
 
    }

	/* Stop the audio source */ 
	public void Stop()
	{
		audioSrc.Stop();
	}

	public void Play(string path)
	{
        Play(ResourcesManager.Instance.LoadResource<AudioClip>(path, ".wav"));
	}
}
