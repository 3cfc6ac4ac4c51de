/*
 * Plays a named clip once through the AudioSource that RequireComponent adds, unless SoundMuted;
 * MusicMuted is only stored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioManager : UnitySingleton<AudioManager>
	{
		public List<AudioClip> clips = new List<AudioClip>();

		public bool MusicMuted { get; set; }
		public bool SoundMuted { get; set; }

		public void PlaySound(string clipName)
		{
			if (SoundMuted)
			{
				return;
			}

			// Find takes the first clip of that name; an unknown name plays nothing.
			AudioClip clip = clips.Find(c => c.name == clipName);
			if (clip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(clip);
			}
		}
	}
}
