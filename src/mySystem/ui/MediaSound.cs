/*
 * A sound named in the sound pack's lists. The packs carry only the names (resources.md), so use()
 * makes a silent one-second AudioClip named after the file (extension converted as the platform
 * does, .mld -> .ogg); SoundManager plays it through an AudioSource.
 */
using UnityEngine;
using mySystem.common;

namespace mySystem.ui
{
	public class MediaSound
	{
		private const int FREQUENCY = 8000;

		private string name_;
		private AudioClip clip_;

		internal MediaSound(string name)
		{
			name_ = Config.convertExtension(name);
		}

		/// <summary>Makes the clip ready for playing (once).</summary>
		public void use()
		{
			if (clip_ == null)
			{
				clip_ = AudioClip.Create(name_, FREQUENCY, 1, FREQUENCY, false);
			}
		}

		// The clip, null before use().
		internal AudioClip getClip()
		{
			return clip_;
		}
	}
}
