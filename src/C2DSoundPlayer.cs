/*
 * Plays one music or ambient track at a time on a single 2D AudioSource, with fade-in, fade-out
 * and a timed restart. Play resets m_nextSnd and starts an asynchronous load. OnUpdate, which the
 * owner calls each frame, polls that load through UpdateResLoad. A loaded track starts at once if
 * nothing is playing. Otherwise the current track fades out first, and the waiting track is
 * swapped in after the fade ends. The two Sound2D objects trade places on each swap, so the old
 * current object becomes the next free slot.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class C2DSoundPlayer : MonoBehaviour
{

	public const float FADE_TIME = 10f;
	public const float	FADEOUT_TIME = 2f;
	public const float	PLAY_DELTATIME = 20f;
	public const float	MAX_VOLUME = 1f;

	/// <summary>
	/// Holds one track's state: its path, the loaded clip, its stage in the fade, play and repeat
	/// cycle, and timers counted from when playback began.
	/// </summary>
	private class Sound2D : IAsyncObject
	{
		public string	m_name;
		public State	m_currentState;
		public AudioClip m_acToPlay;
		public float	m_timePassFromPlay;
		public float	m_length;

		public float	m_fadeTime;
		public float	m_fadingTime;

        public LoadState m_loadState = LoadState.e_invalid;
		public enum State
		{
			e_none,
			e_fadein,
			e_playing,
			e_fadeout,
			e_repeat
		};

		/// <summary>
		/// Queues a low-priority asynchronous load; the queue later calls updateForItem or
		/// updateForBadResource, and either one moves m_loadState out of e_loading.
		/// </summary>
		public void LoadRes(string path)
		{
			AsyncLoadInfo loadInfo = ResourcesManager.Instance.AsyncLoadResource<AudioClip>(path, ".mp3", LoadPriority.eLow);
			WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);
			m_name = path;
			m_loadState = LoadState.e_loading;
		}

		protected override void updateForItem(AsyncLoadInfo loadInfo)
		{
			m_acToPlay = loadInfo.asset as AudioClip;
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			m_isReady = true;
			m_loadState = LoadState.e_loaded;
		}

		protected override void updateForBadResource(AsyncLoadInfo loadInfo)
		{
			Debug.LogError(string.Format("load audioclip {0} failed !", loadInfo.m_path));
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			m_loadState = LoadState.e_invalid;
		}

		public void Reset()
		{
			CancelAllWaitResources();
			m_acToPlay = null;
			m_name = string.Empty;
			m_currentState = State.e_none;

			m_fadeTime = 0f;
			m_fadingTime = 0f;
			m_timePassFromPlay = 0f;
		}

		/// <summary>
		/// Returns false only while the load is pending; a finished load, good or failed, returns
		/// true.
		/// </summary>
		public bool UpdateResLoad()
		{
			if(m_loadState == LoadState.e_loading)
				return false;
			return true;
		}
	};

	private Sound2D m_currentSnd = new Sound2D();
	private Sound2D m_nextSnd = new Sound2D();
	
	AudioSource m_audioSrc = null;
	
	//	/*fadetime*/
	public float	m_fadeTime = FADE_TIME;
	public float	m_fadeoutTime = FADEOUT_TIME;
	public float	m_playDelta = PLAY_DELTATIME;	// the delta for tow play
	public float	m_maxVolume = MAX_VOLUME;
	/// <summary>
	/// True while m_nextSnd has a load pending or a loaded track waiting to replace the current
	/// one.
	/// </summary>
	bool			m_isSwapping = false;
	bool 			m_isStopping = false;
	bool 			m_isPlaying = false;		// weather there is any sound playing
	public bool		m_ambMode = false;

	// Use this for initialization
	public void Awake ()
	{
		DontDestroyOnLoad (this.gameObject);
		m_audioSrc = GetComponent<AudioSource>();
		// A spatialBlend of 0 makes the source fully 2D, so the listener's position does not
		// change its volume.
		m_audioSrc.spatialBlend = 0;
	}

	// public methods
	public void Play(string path)
	{
		// While muted, only the latest requested path is remembered, and unmuting plays it.
		if (_isMute)
		{
			_revertMuteSound = path;
			return ;
		}

		// A request for the track already playing or loading is ignored. During a swap, a
		// different request is dropped, not queued. When the source is silent, any request
		// restarts loading.
		if (m_audioSrc.isPlaying)
		{
			if (m_currentSnd.m_name == path || m_nextSnd.m_name == path)
			{
				return ;
			}
			else if (m_isSwapping)
			{
				return ;
			}
		}
		
		// Clearing m_isStopping turns a pending fade-out stop into a swap to the new track.
		m_nextSnd.Reset();
		m_nextSnd.LoadRes(path);
		m_isSwapping = true;
		m_isStopping = false;
	}
	
	public void Stop(bool bFadeout)
	{
		// clear swaping state
		m_nextSnd.Reset();
		
		// A fade-out keeps the sound going; OnUpdate stops it when the fade ends because
		// m_isStopping is set.
		if (bFadeout)
		{
			m_currentSnd.m_currentState = Sound2D.State.e_fadeout;
			m_currentSnd.m_fadeTime = m_fadeoutTime;
			m_isStopping = true;
		}
		else
		{
			m_audioSrc.Stop();
			m_currentSnd.Reset();
			m_isPlaying = false;
		}
	}
	
	void UpdateResLoad()
	{
		// updating swaping will change the currentSnd and nextSnd
		if (!m_nextSnd.UpdateResLoad())
			return ;
		// A finished load that did not reach e_loaded counts as a failure: the request is dropped
		// and the current track carries on.
		if (m_nextSnd.m_loadState != LoadState.e_loaded)
		{
			// load res failed
			m_nextSnd.Reset();
			m_isSwapping = false;
			return;
		}
		
		//	new res load done, play the new sound
		if (!m_isPlaying)
		{
			m_currentSnd.Reset();
			Sound2D tmpSnd = m_currentSnd;
			m_currentSnd = m_nextSnd;
			m_nextSnd = tmpSnd;
			if (m_ambMode)
			m_audioSrc.loop = true;
			m_currentSnd.m_currentState = Sound2D.State.e_fadein;
			m_currentSnd.m_fadeTime = m_fadeTime;
			m_currentSnd.m_length = m_currentSnd.m_acToPlay.length;
			m_audioSrc.clip = m_currentSnd.m_acToPlay;
			// Volume starts at 0, and OnUpdate raises it over m_fadeTime.
			m_audioSrc.volume = 0;
			m_audioSrc.Play();
			
			m_isPlaying = true;
		}
		else
		{
			// play fade out for current and replace play sound
			m_currentSnd.m_currentState = Sound2D.State.e_fadeout;
			m_currentSnd.m_fadeTime = m_fadeoutTime;
		}
		
		m_isSwapping = false;
	}

	private bool _isMute = false;
	private string _revertMuteSound = null;
	/// <summary>
	/// Muting while a track plays remembers it and stops it at once. Unmuting replays it from the
	/// start with a new fade-in.
	/// </summary>
	public bool isMute
	{
		set
		{
			if (_isMute == value)
			{
				return ;
			}
			_isMute = value;
			if (value)
			{
				if (m_isPlaying)
				{
					_revertMuteSound = m_currentSnd.m_name;
					Stop(false);
				}
			}
			else if (_revertMuteSound != null)
			{
				Play(_revertMuteSound);
				_revertMuteSound = null;
			}
		}
	}

	// Update is called once per frame
	public void OnUpdate (float deltaTime)
	{
		// if there is any resource loading process, just update it	
		if (m_isSwapping)
			UpdateResLoad();
			
		if (m_isPlaying)
		{
			m_currentSnd.m_timePassFromPlay += deltaTime;
			
			if (m_currentSnd.m_currentState == Sound2D.State.e_fadein)
			{
				m_currentSnd.m_fadingTime += deltaTime;
				// Example: with m_fadeTime 10 and m_maxVolume 1, the volume is 0.25 after 2.5 s;
				// Min holds it at full volume once the fade time has passed.
				float fadingRatio = Mathf.Min(1f, m_currentSnd.m_fadingTime / m_currentSnd.m_fadeTime);
				float finalVolume = fadingRatio * m_maxVolume;
				m_audioSrc.volume = finalVolume;
				
				if (m_currentSnd.m_fadingTime >= m_currentSnd.m_fadeTime)
				{
					m_currentSnd.m_currentState = Sound2D.State.e_playing;
					m_currentSnd.m_fadingTime = 0f;
				}
			}
			else if (m_currentSnd.m_currentState == Sound2D.State.e_playing)
			{
				if (!m_ambMode)
				{
					float timeTillEnd = m_currentSnd.m_length - m_currentSnd.m_timePassFromPlay;
					// The fade-out starts early enough to end with the clip. Example: a 60 s clip
					// with a 10 s fade starts fading at 50 s.
					if (timeTillEnd <= m_currentSnd.m_fadeTime)
					{
					    m_currentSnd.m_currentState = Sound2D.State.e_fadeout;
					    m_currentSnd.m_fadingTime = 0f;
					}
				}
				else
				{
					// Ambient tracks loop on the source, so the elapsed time wraps at the clip
					// length instead of leading to a fade-out.
					m_currentSnd.m_timePassFromPlay %= m_currentSnd.m_length;
				}
			}
			else if (m_currentSnd.m_currentState == Sound2D.State.e_fadeout)
			{
				m_currentSnd.m_fadingTime += deltaTime;
				float fadingRatio = Mathf.Max(0f, 1.0f - m_currentSnd.m_fadingTime / m_currentSnd.m_fadeTime);
				float finalVolume = fadingRatio * m_maxVolume;
				m_audioSrc.volume = finalVolume;
				if (m_currentSnd.m_fadingTime >= m_currentSnd.m_fadeTime)
				{
					m_audioSrc.Stop();
					if (m_isStopping)
					{
						m_currentSnd.m_currentState = Sound2D.State.e_none;
						m_isStopping = false;
						m_isPlaying = false;
					}
					else
					{
						// A non-empty next name means a track is waiting. Clearing m_isPlaying and
						// setting m_isSwapping lets the next UpdateResLoad swap it in. With no
						// waiting track, the current one moves to e_repeat.
						if (m_nextSnd.m_name != string.Empty)
						{
							m_isPlaying = false;
							m_isSwapping = true;
						}
						else
						{
							m_currentSnd.m_currentState = Sound2D.State.e_repeat;
						}
					}
				}
			}
			else if (m_currentSnd.m_currentState == Sound2D.State.e_repeat)
			{
				// Example: a 60 s clip with m_playDelta 20 restarts 80 s after it began, fading in
				// again from silence.
				if (m_currentSnd.m_timePassFromPlay >= (m_currentSnd.m_length + m_playDelta))
				{
					m_currentSnd.m_fadingTime = m_currentSnd.m_timePassFromPlay = 0f;
					m_currentSnd.m_currentState = Sound2D.State.e_fadein;
					m_audioSrc.volume = 0;
					m_audioSrc.Play();
				}
			}
		}
	}
}
