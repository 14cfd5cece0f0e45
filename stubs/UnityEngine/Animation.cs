// Stand-in for the engine's legacy animation system (Animation, AnimationState, AnimationClip,
// AnimationCurve, Keyframe, TrackedReference and the enums): written from the game's calls. Animation
// is a clip registry by name with play bookkeeping; nothing is advanced or sampled (no curve data), so
// a state's time stays as set. A host gives a clip a length with new AnimationClip { name = "Start",
// length = 1.5f } and registers it with AddClip(clip, name) or by setting Animation.clip.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default,
		Loop,
		ClampForever,
	}

	public enum PlayMode
	{
		StopSameLayer,
		StopAll,
	}

	public enum QueueMode
	{
		CompleteOthers,
		PlayNow,
	}

	public enum AnimationBlendMode
	{
		Blend,
		Additive,
	}

	// A reference that tests false and equals null when missing (the game writes if (anim["x"])).
	public class TrackedReference
	{
		protected TrackedReference()
		{
		}

		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !ReferenceEquals(x, y);
		}

		public static implicit operator bool(TrackedReference exists)
		{
			return !ReferenceEquals(exists, null);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	// Clip data: only a length (0 for a clip with no data) and a wrap mode; the name comes from Object.
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		public float length { get; set; }

		public WrapMode wrapMode { get; set; }
	}

	// One clip registered in an Animation under a name, with its playback values.
	public sealed class AnimationState : TrackedReference
	{
		WrapMode? _wrapMode;
		float _time;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		internal AnimationState Copy()
		{
			AnimationState s = new AnimationState(clip, name);
			s._wrapMode = _wrapMode;
			s._time = _time;
			s.speed = speed;
			s.weight = weight;
			s.layer = layer;
			s.blendMode = blendMode;
			s.enabled = enabled;
			return s;
		}

		public AnimationClip clip { get; internal set; }

		public string name { get; set; }

		public bool enabled { get; set; }

		public float weight { get; set; }

		public float speed { get; set; } = 1f;

		public int layer { get; set; }

		public AnimationBlendMode blendMode { get; set; }

		// The clip's wrap mode unless set on the state.
		public WrapMode wrapMode
		{
			get { return _wrapMode ?? (clip != null ? clip.wrapMode : WrapMode.Default); }
			set { _wrapMode = value; }
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		// time / length (0 for a clip without length).
		public float normalizedTime
		{
			get { return length > 0f ? _time / length : 0f; }
			set { _time = value * length; }
		}

		public void AddMixingTransform(Transform mix)
		{
		}

		public void AddMixingTransform(Transform mix, bool recursive)
		{
		}
	}

	// Legacy animation component: states by name, enumerable as AnimationState.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip _clip;

		// The default clip; setting it also registers it under its own name.
		public AnimationClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public bool playAutomatically { get; set; } = true;

		public bool animatePhysics { get; set; }

		public Bounds localBounds { get; set; }

		// The state registered under name, or null.
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// Registers clip under newName (replacing the clip of a state already under that name).
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s != null)
				s.clip = clip;
			else
				states.Add(new AnimationState(clip, newName));
		}

		// Marks the named state playing (stopping the others per mode; its time is kept, a stopped
		// state is at 0); false for an unknown name.
		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			StopOthers(s, mode);
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		// Like Play (no blending to do).
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return;
			StopOthers(s, mode);
			s.enabled = true;
			s.weight = 1f;
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer);
		}

		// Returns a playing copy of the named state (the queued copy; not listed among the states),
		// or null for an unknown name.
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			AnimationState copy = s.Copy();
			copy.enabled = true;
			copy.weight = 1f;
			copy.time = 0f;
			return copy;
		}

		// Stops every state and rewinds it.
		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = false;
			s.time = 0f;
		}

		// Applies the current states to the object: nothing to apply without curve data.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(states).GetEnumerator();
		}

		void StopOthers(AnimationState playing, PlayMode mode)
		{
			foreach (AnimationState s in states)
				if (s != playing && (mode == PlayMode.StopAll || s.layer == playing.layer))
				{
					s.enabled = false;
					s.time = 0f;
				}
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

		public float time { get; set; }

		public float value { get; set; }
	}

	// A curve through keys, evaluated linearly between them and clamped to the first and last key.
	[Serializable]
	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys { get; set; }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float span = b.time - a.time;
					return span > 0f ? a.value + (b.value - a.value) * (time - a.time) / span : b.value;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
