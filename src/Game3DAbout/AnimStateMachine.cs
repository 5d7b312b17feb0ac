/*
 * Drives a legacy Animation component through three slots: a full-body slot for state loops and
 * one-shot actions, plus upper- and lower-body slots chosen from an "_u" or "_l" name suffix.
 * ToState picks a state clip from the current state, stance, fighting and running flags.
 * PlayAnimation pushes one-shot clips on layer 2, above the state clips on layer 0. Replaced clips
 * fade out and stay tracked until OnUpdate sees their weight reach zero, then they are disabled
 * and reset. OnUpdate also counts down non-looping slots, and when a body one-shot ends it returns
 * to the current state clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game3DAbout
{
	public class AnimStateMachine
	{
		/// <summary>
		/// Values double as indices into m_currentAnim: 0 body, 1 upper, 2 lower.
		/// </summary>
		private enum AnimType
		{
			e_body,
			e_up,
			e_low
		}

		/// <summary>
		/// Pooled record of one clip occupying a slot. surviveTime counts down in OnUpdate, and
		/// isState marks clips started by the state logic rather than by PlayAnimation.
		/// </summary>
		private class AnimStateProxy : INoKeyPoolObj
		{
			public float m_rate;

			public AnimationState animState;

			public AnimType animType;

			public float surviveTime;

			public float fadeTime;

			public bool isLooping;

			public bool isState;

			public string name;

			public void reset()
			{
				animState = null;
				name = null;
				surviveTime = 0f;
				fadeTime = 0f;
				isState = false;
				isLooping = false;
			}

			public void destory()
			{
				animState = null;
			}
		}

		private Animation m_animPlayer;

		private CharStates m_currentState;

		private CharStandState m_standState;

		private bool m_isFighting;

		private int m_WeaponAnimGroup = 1;

		private bool m_isRunning = true;

		public float walkAnimRate = 1f;

		public float runAnimRate = 1f;

		public float prowl_RateParam = 1f;

		public string prefix = string.Empty;

		public float BASE_SPEED_RUN = 4f;

		public float BASE_SPEED_WALK = 2f;

		/// <summary>
		/// One entry per AnimType; null means the slot is empty.
		/// </summary>
		private AnimStateProxy[] m_currentAnim = new AnimStateProxy[3];

		/// <summary>
		/// Static, so proxies recycled by any machine can be reused by another.
		/// </summary>
		private static StackObjPool s_animPool = new StackObjPool(100);

		/// <summary>
		/// Names being blended toward weight 0 that still need disabling once the fade completes.
		/// </summary>
		private List<string> m_fadeoutAnims = new List<string>();

		/// <summary>
		/// The prefix is the GameObject name cut at the first '(' and then at the first '_', so
		/// "hero_01(Clone)" becomes "hero_01" and then "hero".
		/// </summary>
		public void Init(Animation anim)
		{
			m_animPlayer = anim;
			prefix = anim.gameObject.name;
			int cut = prefix.IndexOf('(');
			if (cut >= 0)
			{
				prefix = prefix.Substring(0, cut);
			}
			cut = prefix.IndexOf('_');
			if (cut >= 0)
			{
				prefix = prefix.Substring(0, cut);
			}
		}

		public void Init(string prefixName, Animation anim)
		{
			m_animPlayer = anim;
			prefix = prefixName;
			m_animPlayer.clip = null;
		}

		public int WeaponAnimGroup
		{
			get
			{
				return m_WeaponAnimGroup;
			}
			set
			{
				m_WeaponAnimGroup = value;
			}
		}

		public bool isFighting
		{
			get
			{
				return m_isFighting;
			}
			set
			{
				m_isFighting = value;
			}
		}

		public CharStandState StandState
		{
			get
			{
				return m_standState;
			}
			set
			{
				m_standState = value;
			}
		}

		public bool isRunning
		{
			get
			{
				return m_isRunning;
			}
			set
			{
				bool wasRunning = m_isRunning;
				m_isRunning = value;
				// Only a change while moving matters, because the run and walk clips differ; other
				// states ignore the flag.
				if (m_currentState == CharStates.e_moving && wasRunning != m_isRunning)
				{
					ToState(m_currentState);
				}
			}
		}

		public void ToState(CharStates eState)
		{
			m_currentState = eState;
			PlayStateAnim(eState);
		}

		public void SetState(CharStates eState)
		{
			m_currentState = eState;
		}

		/// <summary>
		/// Zero speeds become 0.001 so SetSpeed never divides by zero.
		/// </summary>
		public void SetBaseSpeed(float walk_speed, float run_speed)
		{
			if (walk_speed == 0f)
			{
				walk_speed = 0.001f;
			}
			if (run_speed == 0f)
			{
				run_speed = 0.001f;
			}
			BASE_SPEED_WALK = walk_speed;
			BASE_SPEED_RUN = run_speed;
		}

		/// <summary>
		/// Playback rate is actual speed over base speed, scaled by prowl_RateParam while prowling.
		/// Walking at 3 with a base of 2 gives 1.5, and with a prowl parameter of 0.5 it gives 3.
		/// At or below 0.001 both rates fall back to 1. Only a body clip in the moving state is
		/// updated at once; otherwise the new rate applies at the next state change.
		/// </summary>
		public void SetSpeed(float speed, bool isRun)
		{
			float prowlRate = (m_standState != CharStandState.e_prowl) ? 1f : prowl_RateParam;
			if (speed > 0.001f)
			{
				if (isRun)
				{
					runAnimRate = speed / (BASE_SPEED_RUN * prowlRate);
					if (m_currentAnim[0] != null && m_currentState == CharStates.e_moving)
					{
						updateAnimStateSpeed(m_currentAnim[0].animState, runAnimRate);
					}
				}
				else
				{
					walkAnimRate = speed / (BASE_SPEED_WALK * prowlRate);
					if (m_currentAnim[0] != null && m_currentState == CharStates.e_moving)
					{
						updateAnimStateSpeed(m_currentAnim[0].animState, walkAnimRate);
					}
				}
			}
			else
			{
				runAnimRate = 1f;
				walkAnimRate = 1f;
			}
		}

		public void updateAnimStateSpeed(AnimationState animState, float new_speed)
		{
			animState.speed = new_speed;
		}

		/// <summary>
		/// Falls back to a new proxy when the pool hands back nothing.
		/// </summary>
		private static AnimStateProxy alloc()
		{
			AnimStateProxy animStateProxy = s_animPool.alloc() as AnimStateProxy;
			if (animStateProxy == null)
			{
				animStateProxy = new AnimStateProxy();
			}
			return animStateProxy;
		}

		/// <summary>
		/// Checks the last two characters, so "attack_u" maps to the upper slot and "attack_L" to
		/// the lower. The name needs at least two characters.
		/// </summary>
		private AnimType getAnimType(string anim)
		{
			AnimType result = AnimType.e_body;
			char c = anim[anim.Length - 2];
			if (c == '_')
			{
				c = anim[anim.Length - 1];
				if (c == 'u' || c == 'U')
				{
					result = AnimType.e_up;
				}
				else if (c == 'l' || c == 'L')
				{
					result = AnimType.e_low;
				}
			}
			return result;
		}

		/// <summary>
		/// Any earlier run of the same clip is stopped and dropped from the fade list, so it
		/// restarts from the beginning. surviveTime ends 0.1 seconds before the clip does, scaled
		/// by rate: a 2 second clip at rate 2 lives 0.95 seconds.
		/// </summary>
		public void PlayAnimation(string anim, float fadeTime, float rate = 1f)
		{
			AnimType animType = getAnimType(anim);
			AnimStateProxy animStateProxy = null;
			if (m_animPlayer.IsPlaying(anim))
			{
				m_animPlayer.Stop(anim);
				m_fadeoutAnims.Remove(anim);
			}
			AnimationState animationState = m_animPlayer[anim];
			if (animationState == null)
			{
				string message = string.Format("name:{0},anim:{1}", m_animPlayer.gameObject.name, anim);
				Debug.LogError(message);
				return;
			}
			if (animStateProxy == null)
			{
				animStateProxy = alloc();
			}
			AnimationClip clip = m_animPlayer.GetClip(anim);
			animStateProxy.animType = animType;
			animStateProxy.name = anim;
			animStateProxy.animState = m_animPlayer[anim];
			animStateProxy.animState.speed = rate;
			animStateProxy.fadeTime = fadeTime;
			animStateProxy.animState.layer = 2;
			animStateProxy.surviveTime = (clip.length - 0.1f) / rate;
			animStateProxy.isLooping = (clip.wrapMode == WrapMode.Loop);
			animStateProxy.animState.blendMode = AnimDB.GetBlendMode(anim);
			pushAnim(animStateProxy);
		}

		/// <summary>
		/// The slot's previous clip fades out over the new clip's fade time while the new clip
		/// blends in to full weight, which gives a crossfade.
		/// </summary>
		private void pushAnim(AnimStateProxy asp)
		{
			int animType = (int)asp.animType;
			AnimStateProxy animStateProxy = m_currentAnim[animType];
			if (animStateProxy != null)
			{
				LimitLive(animStateProxy, asp.fadeTime);
			}
			m_currentAnim[animType] = asp;
			asp.animState.enabled = true;
			m_animPlayer.Blend(asp.name, 1f, asp.fadeTime);
		}

		/// <summary>
		/// Returns early when the same clip already occupies the body slot, so a looping state is
		/// not restarted. A clip playing under another slot is stopped and restarted as a state
		/// clip.
		/// </summary>
		public void PlayStateAnim(string anim, float animRate = 1f)
		{
			if (m_animPlayer.IsPlaying(anim))
			{
				AnimStateProxy animStateProxy = m_currentAnim[0];
				if (animStateProxy != null && animStateProxy.name == anim)
				{
					return;
				}
				m_animPlayer.Stop(anim);
				m_fadeoutAnims.Remove(anim);
			}
			AnimationClip clip = m_animPlayer.GetClip(anim);
			if (clip == null)
			{
				Debug.LogError(string.Format("anim {0} not find !", anim));
				return;
			}
			AnimStateProxy stateProxy = alloc();
			stateProxy.animType = AnimType.e_body;
			stateProxy.name = anim;
			stateProxy.animState = m_animPlayer[anim];
			stateProxy.animState.speed = animRate;
			// State clips always crossfade over 0.2 seconds on layer 0, beneath the layer 2
			// actions.
			stateProxy.fadeTime = 0.2f;
			stateProxy.animState.layer = 0;
			stateProxy.surviveTime = clip.length / animRate;
			stateProxy.isLooping = (clip.wrapMode == WrapMode.Loop);
			stateProxy.isState = true;
			stateProxy.animState.blendMode = AnimDB.GetBlendMode(anim);
			pushAnim(stateProxy);
		}

		/// <summary>
		/// Idle stances other than standing, and walking in each stance, rely on StateAnimNames
		/// values lining up with CharStandState, so a cast or an offset from walkB picks the clip.
		/// Running while prowling uses the walk rate. States other than idle, moving and death play
		/// nothing.
		/// </summary>
		private void PlayStateAnim(CharStates eState)
		{
			float rate = 1f;
			StateAnimNames animName;
			if (eState == CharStates.e_idle)
			{
				if (m_standState == CharStandState.e_standing)
				{
					animName = ((!m_isFighting) ? StateAnimNames.stand : StateAnimNames.fightStand);
				}
				else
				{
					animName = (StateAnimNames)m_standState;
				}
			}
			else if (eState == CharStates.e_moving)
			{
				if (m_isRunning)
				{
					rate = runAnimRate;
					animName = StateAnimNames.run;
					if (m_standState == CharStandState.e_supine)
					{
						animName = StateAnimNames.supineMoveFast;
					}
					else if (m_standState == CharStandState.e_prone)
					{
						animName = StateAnimNames.proneMoveFast;
					}
					else if (m_standState == CharStandState.e_prowl)
					{
						rate = walkAnimRate;
						animName = StateAnimNames.prowlWalk;
					}
				}
				else
				{
					animName = StateAnimNames.walkB + (int)m_standState;
					rate = walkAnimRate;
				}
			}
			else
			{
				if (eState != CharStates.e_death)
				{
					return;
				}
				animName = StateAnimNames.die;
				if (m_standState == CharStandState.e_prone)
				{
					animName = StateAnimNames.proneDie;
				}
				else if (m_standState == CharStandState.e_supine)
				{
					animName = StateAnimNames.supineDie;
				}
			}
			// If this model has no such clip for the weapon group, the name for group 1 is used
			// instead.
			string realName = BuildRealAnimName(AnimDB.GetAnimName(animName, m_WeaponAnimGroup));
			AnimationClip clip = m_animPlayer.GetClip(realName);
			if (clip == null)
			{
				realName = BuildRealAnimName(AnimDB.GetAnimName(animName, 1));
			}
			PlayStateAnim(realName, rate);
		}

		public string BuildRealAnimName(string animName)
		{
			return CharacterAnimStringCache.BuildRealAnimName(prefix, animName);
		}

		/// <summary>
		/// Upper and lower slots are searched first; a match is faded and its proxy recycled. In
		/// the body slot a state clip is left alone, while a one-shot is replaced by the current
		/// state clip, whose pushAnim fades it out. A name found in no slot is faded directly.
		/// </summary>
		public void StopAnim(string anim, float fadeout = 0f)
		{
			if (!m_animPlayer.IsPlaying(anim))
			{
				return;
			}
			for (int i = 1; i < 3; i++)
			{
				if (m_currentAnim[i] == null)
				{
					continue;
				}
				if (m_currentAnim[i].name == anim)
				{
					LimitLive(m_currentAnim[i], fadeout);
					s_animPool.recycle(m_currentAnim[i]);
					m_currentAnim[i] = null;
					return;
				}
			}
			AnimStateProxy animStateProxy = m_currentAnim[0];
			if (animStateProxy == null)
			{
				Debug.LogError("StopAnim,body null," + anim);
				return;
			}
			if (animStateProxy.name == anim)
			{
				if (animStateProxy.isState)
				{
					return;
				}
				PlayStateAnim(m_currentState);
			}
			else
			{
				LimitLive(anim, fadeout);
			}
		}

		public void OnUpdate(float deltaTime)
		{
			// Walks backwards so RemoveAt does not skip entries.
			for (int i = m_fadeoutAnims.Count - 1; i >= 0; i--)
			{
				AnimationState animationState = m_animPlayer[m_fadeoutAnims[i]];
				if (animationState != null && animationState.weight <= 0f)
				{
					animationState.enabled = false;
					m_fadeoutAnims.RemoveAt(i);
					resetAnimState(animationState);
				}
			}
			AnimStateProxy animStateProxy = m_currentAnim[0];
			// Looping clips never expire. Non-looping state clips such as a death keep playing
			// after their timer runs out; only one-shots hand back to the state.
			if (animStateProxy != null && !animStateProxy.isLooping)
			{
				animStateProxy.surviveTime -= deltaTime;
				if (animStateProxy.surviveTime <= 0f && !animStateProxy.isState)
				{
					LimitLive(animStateProxy, 0.1f);
					// Recycled only after PlayStateAnim, because pushAnim still reads this proxy
					// from slot 0. When no state animation took its place, the slot is emptied.
					PlayStateAnim(m_currentState);
					if (m_currentAnim[0] == animStateProxy)
					{
						m_currentAnim[0] = null;
					}
					s_animPool.recycle(animStateProxy);
				}
			}
			// Upper and lower clips simply end after their time, leaving the slot empty.
			for (int i = 1; i < m_currentAnim.Length; i++)
			{
				if (m_currentAnim[i] != null && !m_currentAnim[i].isLooping)
				{
					m_currentAnim[i].surviveTime -= deltaTime;
					if (m_currentAnim[i].surviveTime <= 0f)
					{
						LimitLive(m_currentAnim[i], 0.1f);
						s_animPool.recycle(m_currentAnim[i]);
						m_currentAnim[i] = null;
					}
				}
			}
		}

		/// <summary>
		/// With a positive fade, a visible clip blends to zero and is queued for OnUpdate to
		/// disable, while one already at zero weight stops at once. A zero or negative fade stops
		/// immediately and zeroes the weight.
		/// </summary>
		private void LimitLive(AnimStateProxy asp, float fadeTime)
		{
			if (fadeTime > 0f)
			{
				if (asp.animState.weight > 0f)
				{
					m_animPlayer.Blend(asp.name, 0f, fadeTime);
					if (!m_fadeoutAnims.Contains(asp.name))
					{
						m_fadeoutAnims.Add(asp.name);
					}
				}
				else
				{
					m_animPlayer.Stop(asp.name);
				}
			}
			else
			{
				m_animPlayer.Stop(asp.name);
				asp.animState.weight = 0f;
			}
		}

		/// <summary>
		/// Same rule as the proxy overload, for a clip known only by name.
		/// </summary>
		private void LimitLive(string anim, float fadeTime)
		{
			if (fadeTime > 0f)
			{
				AnimationState animationState = m_animPlayer[anim];
				if (animationState.weight > 0f)
				{
					m_animPlayer.Blend(anim, 0f, fadeTime);
					if (!m_fadeoutAnims.Contains(anim))
					{
						m_fadeoutAnims.Add(anim);
					}
				}
				else
				{
					m_animPlayer.Stop(anim);
				}
			}
			else
			{
				m_animPlayer.Stop(anim);
				AnimationState animationState = m_animPlayer[anim];
				animationState.weight = 0f;
			}
		}

		/// <summary>
		/// Returns a state to its defaults so a later play starts at time 0 with normal speed and
		/// blending.
		/// </summary>
		public void resetAnimState(AnimationState animState)
		{
			animState.speed = 1f;
			animState.weight = 0f;
			animState.layer = 0;
			animState.time = 0f;
			animState.enabled = false;
			animState.blendMode = AnimationBlendMode.Blend;
		}

		/// <summary>
		/// Only drops the slot references and the fade list; the Animation component is not
		/// touched.
		/// </summary>
		public void reset()
		{
			m_currentAnim[0] = null;
			m_currentAnim[1] = null;
			m_currentAnim[2] = null;
			m_fadeoutAnims.Clear();
		}

		/// <summary>
		/// Lists the occupied slots, then every state in the component with its weight, layer and
		/// enabled flag.
		/// </summary>
		public string DebugOutPut()
		{
			string text = "----------------------\n";
			text += string.Format("state : {0} stand {1} runing {2} \n", m_currentState, m_standState, m_isRunning);
			for (int i = 0; i < 3; i++)
			{
				if (m_currentAnim[i] != null)
				{
					text = string.Concat(text, "\tcurrent idx", i, " , name ", m_currentAnim[i].name, "  weight ", m_currentAnim[i].animState.weight, " enable ", m_currentAnim[i].animState.enabled, "\n");
				}
			}
			foreach (AnimationState item in m_animPlayer)
			{
				text = text + "\t\tname " + item.name + " weight " + item.weight + " layer " + item.layer + " enable " + item.enabled + "\n";
			}
			return text;
		}
	}
}
