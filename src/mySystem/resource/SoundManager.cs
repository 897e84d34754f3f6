/*
 * Plays the game's BGM and sound effects. The lists come from the sound pack (bgmlist.txt,
 * selist.txt) as MediaSounds; BGM and SE each play through their own AudioPresenter (an
 * AudioSource on a "SoundManager" game object). Volumes are 0 to 100; toVol turns a settings
 * level (0 to 5, the config screen's six steps) into one. A jingle is a presenter that plays
 * instead of the BGM; MyCanvas mutes the BGM while it runs and ends it with setJingle(null).
 */
using UnityEngine;
using mySystem.ui;

namespace mySystem.resource
{
	public class SoundManager
	{
		public const int SOUND_SE = 0;
		public const int SOUND_BGM = 1;

		private const int VOL_LEVEL_MAX = 5;

		/// <summary>
		/// One playing channel over an AudioSource. Its state is playing while the source plays,
		/// paused once a started sound has stopped by itself or been paused (a finished jingle
		/// reads as paused), and stopped after stop() or before anything was played.
		/// </summary>
		public class AudioPresenter
		{
			public const int AUDIO_PAUSED = 2;
			private const int AUDIO_STOPPED = 0;
			private const int AUDIO_PLAYING = 1;

			private AudioSource source_;
			private bool started_;

			internal AudioPresenter(AudioSource source)
			{
				source_ = source;
			}

			public int getState()
			{
				if (source_.isPlaying)
				{
					return AUDIO_PLAYING;
				}
				return started_ ? AUDIO_PAUSED : AUDIO_STOPPED;
			}

			internal bool isPlaying()
			{
				return source_.isPlaying;
			}

			internal void play(MediaSound sound, bool loop)
			{
				source_.Stop();
				source_.clip = sound.getClip();
				source_.loop = loop;
				source_.Play();
				started_ = true;
			}

			internal void stop()
			{
				source_.Stop();
				started_ = false;
			}

			internal void setVolume(int vol)
			{
				source_.volume = vol / 100f;
			}
		}

		private MediaSound[] se_;
		private MediaSound[] bgm_;
		private int[] vol_ = new int[2];
		private GameObject object_;
		private AudioPresenter[] presenters_;	// [SOUND_SE], [SOUND_BGM]
		private int bgmId_ = -1;
		private bool bgmLoop_;
		private int seId_ = -1;
		private bool seLoop_;
		private AudioPresenter jingle_;

		/// <param name="se">sound effects, by SE id</param>
		/// <param name="bgm">background music, by BGM id</param>
		/// <param name="seVol">starting SE volume (0 to 100)</param>
		/// <param name="bgmVol">starting BGM volume (0 to 100)</param>
		public SoundManager(MediaSound[] se, MediaSound[] bgm, int seVol, int bgmVol)
		{
			se_ = se;
			bgm_ = bgm;
			vol_[SOUND_SE] = seVol;
			vol_[SOUND_BGM] = bgmVol;
		}

		/// <summary>
		/// Creates the sound object with the SE and BGM presenters the first time and returns the
		/// BGM presenter.
		/// </summary>
		public AudioPresenter getAudioPresenter()
		{
			if (presenters_ == null)
			{
				object_ = new GameObject("SoundManager");
				Object.DontDestroyOnLoad(object_);
				presenters_ = new AudioPresenter[2];
				for (int i = 0; i < presenters_.Length; i++)
				{
					presenters_[i] = new AudioPresenter(object_.AddComponent<AudioSource>());
					presenters_[i].setVolume(vol_[i]);
				}
			}
			return presenters_[SOUND_BGM];
		}

		/// <summary>
		/// Starts BGM id. Does nothing and returns false when that BGM is already playing, so
		/// callers may ask for it every frame.
		/// </summary>
		public bool playBgm(int id, bool loop)
		{
			AudioPresenter p = getAudioPresenter();
			if (id == bgmId_ && p.isPlaying())
			{
				return false;
			}
			bgmId_ = id;
			bgmLoop_ = loop;
			p.play(bgm_[id], loop);
			return true;
		}

		public void stopBgm()
		{
			getAudioPresenter().stop();
			bgmId_ = -1;
		}

		public void playSe(int id)
		{
			playSe(id, false);
		}

		public void playSe(int id, bool loop)
		{
			getAudioPresenter();
			seId_ = id;
			seLoop_ = loop;
			presenters_[SOUND_SE].play(se_[id], loop);
		}

		/// <summary>Plays the last BGM (or SE) again if it is not playing, e.g. when a form resumes.</summary>
		public void replay(int type)
		{
			getAudioPresenter();
			if (type == SOUND_BGM)
			{
				if (bgmId_ != -1 && !presenters_[SOUND_BGM].isPlaying())
				{
					presenters_[SOUND_BGM].play(bgm_[bgmId_], bgmLoop_);
				}
			}
			else if (seId_ != -1 && !presenters_[SOUND_SE].isPlaying())
			{
				presenters_[SOUND_SE].play(se_[seId_], seLoop_);
			}
		}

		/// <summary>Sets the volume (0 to 100) of SOUND_SE or SOUND_BGM.</summary>
		public void setVol(int type, int vol)
		{
			vol_[type] = vol;
			if (presenters_ != null)
			{
				presenters_[type].setVolume(vol);
			}
		}

		/// <summary>Settings level (0 to 5) to volume (0 to 100).</summary>
		public static int toVol(int level)
		{
			return level * 100 / VOL_LEVEL_MAX;
		}

		/// <summary>Starts treating sound as the running jingle; null stops the current jingle.</summary>
		public void setJingle(AudioPresenter sound)
		{
			if (sound == null && jingle_ != null)
			{
				jingle_.stop();
			}
			jingle_ = sound;
		}

		/// <summary>Stops everything, drops the sound lists and removes the sound object.</summary>
		public void removeAllElement()
		{
			if (presenters_ != null)
			{
				for (int i = 0; i < presenters_.Length; i++)
				{
					presenters_[i].stop();
				}
				Object.Destroy(object_);
				object_ = null;
				presenters_ = null;
			}
			jingle_ = null;
			se_ = new MediaSound[0];
			bgm_ = new MediaSound[0];
			bgmId_ = -1;
			seId_ = -1;
		}
	}
}
