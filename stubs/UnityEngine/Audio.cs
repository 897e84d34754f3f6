// Stand-in for UnityEngine.AudioSource and AudioClip: no sound is made; the source keeps its clip,
// volume and play state, and playback time runs with game time (a clip that is not looped stops at
// its end).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		/// <summary>Length in seconds.</summary>
		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		private bool playing_;
		private bool paused_;
		private float startTime_;
		private float offset_;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		/// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			if (!paused_)
			{
				offset_ = 0;
			}
			paused_ = false;
			playing_ = true;
			startTime_ = Time.time - offset_;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				offset_ = time;
				playing_ = false;
				paused_ = true;
			}
		}

		public void Stop()
		{
			playing_ = false;
			paused_ = false;
			offset_ = 0;
		}

		public bool isPlaying
		{
			get { return playing_ && clip != null && (loop || Time.time - startTime_ < clip.length); }
		}

		/// <summary>Playback position in seconds.</summary>
		public float time
		{
			get
			{
				if (!playing_ || clip == null)
				{
					return offset_;
				}
				float t = Time.time - startTime_;
				if (loop && clip.length > 0)
				{
					return t % clip.length;
				}
				return Math.Min(t, clip.length);
			}
			set
			{
				offset_ = value;
				startTime_ = Time.time - value;
			}
		}
	}
}
