/*
 * A static audio helper that runs alongside the MasterScript object. Awake loads the general clips
 * from Resources and adds three non-looping AudioSources to the master object. Start forwards
 * language, tab and parameter events to VoiceOvers, but only when voice-over is enabled. OnDestroy
 * removes those handlers and stops every source. Playback and clip lookup by key are handled by
 * VoiceOvers; the rest of this class keeps a pool of AudioSources that grows when every source is
 * busy.
 */
using UnityEngine;

namespace PelmeLix
{
	public class AudioManager
	{
		private static string generalSoundsPath = "Sounds/General Sounds";

		private static GameObject go_masterScript;
		private static AudioSource[] audioSources;
		private static AudioClip[] generalAudioClips;

		/// <summary>
		/// Declared here with a one-argument handler taking an AudioResponse; it is never raised in
		/// this class.
		/// </summary>
		public static event EventManager.eventHandlerWithOneArg<AudioResponse> OnAudioFinish;

		public static void Awake ()
		{
			GetGeneralAudioClips ();
			AddAudioSourcesAtStart ();

			// VoiceOvers.Initialize runs here in Awake, before Start subscribes to events and
			// plays the introduction.
			if (MasterScript.instance.isVoiceOverNeeded) {
				VoiceOvers.Initialize ();
			}
		}

		//get all general audio clips
		private static void GetGeneralAudioClips ()
		{
			generalAudioClips = Resources.LoadAll<AudioClip> (generalSoundsPath);
		}

		private static void AddAudioSourcesAtStart ()
		{
			go_masterScript = MasterScript.instance.gameObject;
			for (int i = 0; i < 3; i++) {
				go_masterScript.AddComponent<AudioSource> ();
			}

			// GetComponents returns every AudioSource on the object, including any that were
			// already there, so only the first three are set to not play on awake and not loop.
			audioSources = go_masterScript.GetComponents<AudioSource> ();
			for (int i = 0; i < 3; i++) {
				audioSources [i].playOnAwake = false;
				audioSources [i].loop = false;
			}
		}

		public static void Start ()
		{
			if (MasterScript.instance.isVoiceOverNeeded) {
				LanguageManager.OnLoadLanguage += OnLoadLanguage;
				UIManager.OnTabChange += OnTabChange;
				UIManager.OnParametersChangeDetailed += OnParameterChange;

				VoiceOvers.PlayIntroduction ();
			}
		}

		private static void OnLoadLanguage ()
		{
			VoiceOvers.OnLanguageChange ();
		}

		private static void OnTabChange (int _prevTab, int _currentTab)
		{
			VoiceOvers.OnTabChange (_prevTab, _currentTab);
		}

		private static void OnParameterChange (Parameter _parameterDetail)
		{
			VoiceOvers.OnParameterChange (_parameterDetail);
		}

		/// <summary>
		/// Removes the handlers even when Start never added them; in C#, removing a handler that
		/// was never added does nothing.
		/// </summary>
		public static void OnDestroy ()
		{
			LanguageManager.OnLoadLanguage -= OnLoadLanguage;
			UIManager.OnTabChange -= OnTabChange;
			UIManager.OnParametersChangeDetailed -= OnParameterChange;
			StopAllAudios ();
		}

		private static void StopAllAudios ()
		{
			if (audioSources == null) {
				return;
			}

			for (int i = 0, _length = audioSources.Length; i < _length; i++) {
				if (audioSources [i] != null) {
					audioSources [i].Stop ();
				}
			}
		}

		/// <summary>
		/// Returns the first source that is not playing. If all sources are busy, it adds a new
		/// one, refreshes the array and returns the last entry as the new source.
		/// </summary>
		private static AudioSource GetFreeAudioSource ()
		{
			for (int i = 0, _length = audioSources.Length; i < _length; i++) {
				if (!audioSources [i].isPlaying) {
					return audioSources [i];
				}
			}

			go_masterScript.AddComponent<AudioSource> ();
			audioSources = go_masterScript.GetComponents<AudioSource> ();
			audioSources [audioSources.Length - 1].playOnAwake = false;
			audioSources [audioSources.Length - 1].loop = false;
			return audioSources [audioSources.Length - 1];
		}

		/// <summary>
		/// Returns the index of the first clip whose name matches exactly, or -1 for a null array
		/// or when no clip matches.
		/// </summary>
		private static int GetClipIndexFromName (AudioClip[] _clips, string _clipName)
		{
			if (_clips == null) {
				return -1;
			}

			int _numberOfClips = _clips.Length;
			for (int i = 0; i < _clips.Length; i++) {
				if (_clips [i].name == _clipName) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Matches on the clip currently assigned to each source, whether or not it is playing;
		/// sources with no clip are skipped.
		/// </summary>
		private static AudioSource GetAudioSourceFromClipName (string _audioClipName)
		{
			for (int i = 0, _length = audioSources.Length; i < _length; i++) {
				if (audioSources [i].clip != null && audioSources [i].clip.name == _audioClipName) {
					return audioSources [i];
				}
			}

			return null;
		}

		public static AudioClip GetAudioClip (string _key)
		{
			return VoiceOvers.GetClip (_key);
		}

		public static void PlayVoiceOver (string _audioClipName, int _priority)
		{
			VoiceOvers.PlayCustom (_audioClipName, _priority);
		}
	}
}
