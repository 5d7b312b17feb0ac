/*
 * Owns the game's audio through one persistent manager object: a background music player, an
 * ambient player, a UI sound player and a list of pooled 3D sound players. Setup must run first,
 * because it creates the 2D and UI players that the mute setter, Update and the music calls use
 * without null checks. Each frame, Update drives every 3D player and both 2D players with unscaled
 * time. Finished 3D players are removed, their ids go back to the allocator and they return to the
 * pool. New 3D sounds are refused while muted, during a scene load, beyond 20 units from the
 * listener, or once 25 are active.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioListener))]
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance = null;
	private C2DSoundPlayer m_bgmPlayer = null;
	private C2DSoundPlayer m_ambPlayer = null;
	private CUISoundPlayer m_UIPlayer = null;

	// the final lisenter
	private AudioListener _listener;

	private List<C3DSoundPlayer> m_3DPlayers = new List<C3DSoundPlayer>();
	private Dictionary<int, C3DSoundPlayer> m_Query3DPlayer = new Dictionary<int, C3DSoundPlayer>();
	/// <summary>
	/// Ids from this allocator key m_Query3DPlayer and are handed back in Update when their player
	/// finishes.
	/// </summary>
	IDAllocer_Int32 m_Snd3DIDAllocer = new IDAllocer_Int32(1);
    const string prefab3DSound = "other/Sound3DPlayer";
	bool sceneLoadingState = false;

	bool m_isMute = false;

	/// <summary>
	/// This is a squared distance, so the cutoff is 20 units from the listener (20 * 20 = 400).
	/// </summary>
	const float MAX_3DSOUND_SQR_DISTANCE = 400f;
	const int MAX_3DSOUND_COUNT = 25;

	int max3DSoundCnt = 20;

	const float LOWEST_FPS = 10;

	// constructor, invoke the AudioManager.Instance to create it.
	AudioManager()
	{
	}
    /// <summary>
    /// A scene object named AudioMgr is looked up first, and a new one is created and kept across
    /// scene loads only when none exists. In both cases the cached instance is read from
    /// GameEngine.Instance.AudioMgr, not from the object that was found.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = GameObject.Find("AudioMgr");
                if (obj == null)
                {
                    obj = new GameObject("AudioMgr");
                    DontDestroyOnLoad(obj);
                    GameEngine.Instance.AudioMgr = obj.AddComponent<AudioManager>();
                }
                _instance = GameEngine.Instance.AudioMgr;
            }
            return _instance;
        }
    }

	public bool isMute
	{
		get
		{
			return m_isMute;
		}
		set
		{
			bool oldState = m_isMute;
			m_isMute = value;
			// Only the music and ambient players are told of a change; 3D and UI sounds check
			// isMute instead when they are started.
			if (oldState != m_isMute)
			{
				m_bgmPlayer.isMute = m_isMute;
				m_ambPlayer.isMute = m_isMute;
			}
		}
	}

	/*
	 * Init Manager
	 */
	public void Setup()
	{
		// setup players
		GameObject bgmPlayerObj = new GameObject("BGMPlayer");
		m_bgmPlayer = bgmPlayerObj.AddComponent<C2DSoundPlayer>();
		DontDestroyOnLoad(bgmPlayerObj);
		
		GameObject ambientPlayerObj = new GameObject("AmbPlayer");
		m_ambPlayer = ambientPlayerObj.AddComponent<C2DSoundPlayer>();
		DontDestroyOnLoad(ambientPlayerObj);
		// Ambient sound gets a half-second fade and no gap between repeats, in place of the
		// C2DSoundPlayer defaults of 10 s and 20 s.
		m_ambPlayer.m_fadeTime = 0.5f;
		m_ambPlayer.m_playDelta = 0.0f;
		GameObject uiPlayerObj = new GameObject("UIPlayer");
		m_UIPlayer = uiPlayerObj.AddComponent<CUISoundPlayer>();
		m_UIPlayer.Setup();
		DontDestroyOnLoad(uiPlayerObj);
		// find AudioListener
		_listener = GetComponent<AudioListener>();


		// These events toggle sceneLoadingState, which blocks new 3D sounds from e_LoadScene until
		// e_LoadSceneFinished.
		GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, OnLoadScene);
		GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, OnLoadSceneFinished);
	}

	void OnLoadScene()
	{
		sceneLoadingState = true;
	}

	void OnLoadSceneFinished()
	{
		sceneLoadingState = false;
	}
	// hand over the listener to an instance
	public void SetListener(GameObject go)
	{
		// Only one listener is kept enabled, so the current one is disabled before switching. Null
		// switches back to the listener on this object; any other target gets an AudioListener
		// added if it has none.
		if (go == null)
		{
			_listener.enabled = false;
			_listener = GetComponent<AudioListener>();
			_listener.enabled = true;	
		}
		else
		{
			_listener.enabled = false;
			_listener = go.GetComponent<AudioListener>();
			if (_listener == null)
			{
				_listener = go.AddComponent<AudioListener>();
			}
			_listener.enabled = true;
		}
	}	
	
	/*
	 * the per frame updating
	 */

	void Update()
	{
		// update 3D sounds
		float deltaTime = Time.unscaledDeltaTime;
		// The loop runs backwards so that RemoveAt does not skip the entry after a removed one.
		// OnUpdate returning true means the player is finished.
		for (int i = m_3DPlayers.Count - 1; i >= 0; --i)
		{
			C3DSoundPlayer player = m_3DPlayers[i];
			if (player.OnUpdate(deltaTime))
			{
				m_3DPlayers.RemoveAt(i);
				m_Query3DPlayer.Remove(player.id);
				m_Snd3DIDAllocer.Collect(player.id);

				player.release();
			}
		}
		// The 2D players get the same unscaled time, so their fades keep their speed when
		// Time.timeScale changes.
		m_bgmPlayer.OnUpdate(deltaTime);
		m_ambPlayer.OnUpdate(deltaTime);
	}

	/*
	 * member interfaces
	 */
	public int Play3DSound(string name, Vector3 pos, float maxDistance = 10.0f, Transform followTarget = null)
	{
		// if the listener is not in target region, or don't exist any listener, return nothing
		if (isMute || sceneLoadingState || _listener == null || m_3DPlayers.Count >= MAX_3DSOUND_COUNT)
		{
			// Zero is the result for no sound; is3DSoundPlaying and Stop3DSound do nothing for an
			// id that is not in the lookup.
			return 0;
		}


		// Example: a sound 15 units away gives 225 and plays, while one 21 units away gives 441
		// and is dropped.
		if (Vector3.SqrMagnitude(pos - _listener.transform.position) > MAX_3DSOUND_SQR_DISTANCE)
		{
			return 0;
		}
        // The pool is asked by name first; when that yields nothing, the prefab is loaded and the
        // pool instantiates from it.
        GameObject go = GameObjectPool.Instance.Instantiate(prefab3DSound);
        if (go == null)
        {
            GameObject prefab = ResourcesManager.Instance.LoadGameObject(prefab3DSound);
            go = GameObjectPool.Instance.Instantiate(prefab);
        }
	 
		C3DSoundPlayer snd = go.GetComponent<C3DSoundPlayer>();
		int id = m_Snd3DIDAllocer.AllocID();
		// Init only starts an asynchronous clip load; the sound begins once
		// C3DSoundPlayer.OnUpdate sees the clip loaded.
		snd.Init(id, name, pos, maxDistance);
		snd.SetFollow(followTarget);
		
		m_Query3DPlayer.Add(id, snd);
		m_3DPlayers.Add(snd);
		return id;
	}

	public bool is3DSoundPlaying(int id)
	{
		C3DSoundPlayer snd = null;
		if (m_Query3DPlayer.TryGetValue(id, out snd))
		{
			return snd.isPlaying;
		}
		return false;
	}

	public void Stop3DSound(int id)
	{
		C3DSoundPlayer snd = null;
		if (m_Query3DPlayer.TryGetValue(id, out snd))
		{
			snd.Stop();
		}
	}


	public void PlayBGM(string name)
	{
		m_bgmPlayer.Play(name);
	}

	public void StopBGM(bool isFadeout)
	{
		m_bgmPlayer.Stop(isFadeout);
	}

	public void PlayAmb(string name)
	{
		m_ambPlayer.Play(name);
	}

	public void StopAmb()
	{
		// Ambient sound stops at once, with no fade-out.
		m_ambPlayer.Stop(false);
	}

	public void PlayUISound(string path)
	{
		if (isMute)
		{
			return ;
		}
		m_UIPlayer.Play(path);
	}

	/*
	 * Release the manager, stop all sounds and release res
	 */
	public void Release()
	{
		// Every active 3D player is released to the pool and id allocation is reset; the 2D and UI
		// players are left running.
		foreach (C3DSoundPlayer player in m_3DPlayers)
		{
			player.release();
		}

		m_Query3DPlayer.Clear();
		m_3DPlayers.Clear();

		m_Snd3DIDAllocer.Clear();
	}
}
