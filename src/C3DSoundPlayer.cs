/*
 * Plays one positional sound on a pooled object. Init places the object, decides looping from the
 * sound name and starts an asynchronous .wav load. The owner calls OnUpdate each frame: it assigns
 * and plays the clip once loaded and keeps the object on its follow target. OnUpdate returns true
 * when a one-shot sound's length has elapsed or the load failed, and the owner then calls release
 * to clear the player and return it to the pool.
 */
using UnityEngine;

public class C3DSoundPlayer : MonoBehaviour
{
	class WaitAsyncAudioClip : IAsyncObject
	{
		public AudioClip clip;
		public LoadState state = LoadState.e_invalid;

		protected override void updateForItem(AsyncLoadInfo loadInfo)
		{
			clip = loadInfo.asset as AudioClip;
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			state = LoadState.e_loaded;
		}

		protected override void updateForBadResource(AsyncLoadInfo loadInfo)
		{
			Debug.LogError(string.Format("load audioclip {0} failed !", loadInfo.m_path));
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			state = LoadState.e_invalid;
		}

		public void reset()
		{
			CancelAllWaitResources();
			clip = null;
			state = LoadState.e_invalid;
		}
	}

	private int m_id;
	private AudioSource audioSrc = null;

	public int id
	{
		get { return m_id; }
	}

	public bool isLoop
	{
		get { return audioSrc == null ? false : audioSrc.loop; }
	}

	public bool isPlaying
	{
		get { return audioSrc == null ? false : audioSrc.isPlaying; }
	}

	public void Play()
	{
		if (audioSrc != null)
		{
			audioSrc.Play();
		}
	}

	float surviveTime = 0;
	WaitAsyncAudioClip m_wait = new WaitAsyncAudioClip();
	Transform _followTarget = null;
	public bool OnUpdate(float deltaTime)
	{
		// Time counts from Init, including loading time, so a one-shot clip's length is measured
		// from the load request, not from when playback began.
		surviveTime += deltaTime;
		if (m_wait.state == LoadState.e_loaded)
		{
			// The clip is assigned only once; release clears it, so a reused object starts this
			// step again after its next Init.
			if (audioSrc.clip == null)
			{
				audioSrc.clip = m_wait.clip;
				m_wait.clip = null;
				Play();
			}
			if (!isLoop && surviveTime >= audioSrc.clip.length)
			{
				ShutDown();
				return true;
			}
			if (_followTarget != null)
			{
				this.transform.position = _followTarget.position;
			}
		}
		else if (m_wait.state == LoadState.e_invalid)
		{
			ShutDown();
			return true;
		}

		return false;
	}

	public void release()
	{
		m_wait.reset();
		audioSrc.clip = null;
		_followTarget = null;
		GameObjectPool.Instance.Recycle(gameObject);
	}

	private void ShutDown()
	{
		audioSrc.Stop();
	}

	public void Stop()
	{
		audioSrc.loop = false;
		// This makes the length check in OnUpdate pass, so the owner removes the player on its
		// first update after the clip has loaded.
		surviveTime = 9999;
	}


	public void Replay()
	{
		if (audioSrc == null)
		{
			return ;
		}
		audioSrc.Stop();
		audioSrc.Play();
	}

	public bool Init(int id, string sndName, Vector3 position, float maxDistance)
	{
		audioSrc = GetComponent<AudioSource>();
		if (audioSrc == null)
		{
			return false;
		}
		m_id = id;
		
		audioSrc.maxDistance = maxDistance;
		transform.position = position;
		
		// Only a name whose split-off part is "loop" plays repeatedly.
		audioSrc.loop = ECUnityHelper.SplitPostName(sndName) == "loop";
		AsyncLoadInfo loadInfo = ResourcesManager.Instance.AsyncLoadResource<AudioClip>(sndName, ".wav", LoadPriority.eLow);
		m_wait.WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);
		m_wait.state = LoadState.e_loading;
		surviveTime = 0;
		return true;
	}

    public void SetFollow(Transform followTarget)
    {
		_followTarget = followTarget;
    }
}
