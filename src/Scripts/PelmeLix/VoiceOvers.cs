/*
 * Builds one VoiceOver per tab from the current experiment's clips in the selected language, then
 * routes simulation events to the VoiceOver of the current tab. Initialize finds the experiment
 * object and parses clip names into tabs, introductions, conclusions, ordered button clips and
 * prioritised parameter clips. It then adds the one AudioSource that every clip plays through.
 * OnParameterChange, OnTabChange and OnLanguageChange are the entry points. A language change
 * rebuilds every VoiceOver and carries over only the current tab's progress. VoiceOverFinish is
 * scheduled after each clip and offers the conclusion.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PelmeLix
{
	public class VoiceOvers 
	{
		static GameObject go_simulation;
		static AudioClip[] voiceOverClips;
		static AudioSource as_voiceOver;
		static uint currentTab = 1;	// setting to 1st Tab for initial, bcos need to play introduction audio to avoid delay at the beginning

		/// <summary>
		/// Keyed by the number after "tab" in clip names, which is never 0; the whole dictionary is
		/// replaced on each SetVoiceOvers call.
		/// </summary>
		static Dictionary<uint, VoiceOver> voiceOvers;
		public static void OnParameterChange (Parameter _parameterDetail)
		{
			// World-space buttons go through the ordered button slots; every other parameter type
			// is looked up by the same key among parameter clip names, with case mattering.
			if (_parameterDetail.type == ParameterType.WorldSpaceButton)
			{
				PlayButton (_parameterDetail.key);
			}
			else
			{
				PlayParameter (_parameterDetail.key);
			}
		}

		// when manually switching to other tabs
		public static void OnTabChange (int _prevTab, int _currentTab)
		{
			// Stop runs before the reset and introduction, so a clip from the old tab does not
			// play on under the new introduction.
			currentTab = (uint)_currentTab;
			
			Stop();
			// for auto/manual switching to other tab reset previous tab's status
			if (voiceOvers.ContainsKey(currentTab))
			{
				// The VoiceOver reset here is the one for the tab being entered, so its
				// introduction, buttons and parameters start over each time it is shown.
				voiceOvers [currentTab].Reset ();
			}
			PlayIntroduction ();
		}

		// this will take care of switching audios acc. to lang change
		public static void OnLanguageChange ()
		{
			// Any exception in the rebuild or restart, such as no entry for the current tab, ends
			// in Stop.
			try
			{
				List<string> ls_playedButtons, ls_playedParameters;
				int numberOfPlayedButtons, totalPlayed;

				// get old details first
				voiceOvers [currentTab].GetParameters (out ls_playedButtons, out ls_playedParameters, out numberOfPlayedButtons, out totalPlayed);
				// Fresh VoiceOver objects are built for the new clips, so tabs other than the
				// current one lose their progress.
				GetVoiceOverClips ();
				SetVoiceOvers ();

				// set new voiceovers
				voiceOvers [currentTab].SetParameters (ls_playedButtons, ls_playedParameters, numberOfPlayedButtons, totalPlayed);

				// restart the currently playing audio in the new language
				if (as_voiceOver.isPlaying)
				{
					// Only the name is passed on, and PlayOnLanguageChange compares it with the
					// rebuilt clips' names, so a part is found only when clips carry the same
					// names in each language.
					string s_currentPlayingClip = as_voiceOver.clip.name;
					Stop ();
					voiceOvers [currentTab].PlayOnLanguageChange (s_currentPlayingClip);
				}
			}
			catch
			{
				Stop();
			}
		}

		/// <summary>
		/// Order matters: GetVoiceOverClips sets go_simulation and voiceOverClips, which
		/// SetVoiceOvers parses and AddAudioSourceForVoiceOver uses.
		/// </summary>
		public static void Initialize()
		{
			GetVoiceOverClips();
			SetVoiceOvers();
			AddAudioSourceForVoiceOver();
		}

		static void GetVoiceOverClips()
		{
			// If the object is missing or has no SimulationDetails, voiceOverClips becomes null; a
			// missing audioList or a language not in the switch leaves the previous array in
			// place.
			string s_simulationName = DataManager.currentExperiment;
			go_simulation = GameObject.Find(s_simulationName);
			if (go_simulation == null)
			{
				Debug.LogError("AudioManager could not find " + s_simulationName + " so audios may not work");
				voiceOverClips = null;
				return;
			}

			SimulationDetails currentSimulationDetails = go_simulation.GetComponent<SimulationDetails>();
			if (currentSimulationDetails == null)
			{
				voiceOverClips = null;
				return;
			}

			if (currentSimulationDetails.audioList == null)
			{
				Debug.LogError("No AudioList asset attached to SimulationDetails. Create a AudioList asset with name " + DataManager.currentExperiment + " in " + DataManager.currentExperiment + "/Audios folder");
				return;
			}

			switch(DataManager.language)
			{
				case Language.English:
				{
					voiceOverClips = currentSimulationDetails.audioList.englishAudioClips.ToArray();
				}
				break;

				case Language.Hindi:
				{
					voiceOverClips = currentSimulationDetails.audioList.hindiAudioClips.ToArray();
				}
				break;

				case Language.Kannada:
				{
					voiceOverClips = currentSimulationDetails.audioList.kannadaAudioClips.ToArray();
				}
				break;

				case Language.Malyalam:
				{
					voiceOverClips = currentSimulationDetails.audioList.malyalamAudioClips.ToArray();
				}
				break;

				case Language.Tamil:
				{
					voiceOverClips = currentSimulationDetails.audioList.tamilAudioClips.ToArray();
				}
				break;
			}
		}

		static void SetVoiceOvers()
		{
			int audioCount = voiceOverClips.Length;
			voiceOvers = new Dictionary<uint, VoiceOver>();

			int nameStartingPosition;
			int nameLength;
			for (int i = 0;i < audioCount;i++)
			{
				AudioClip clip = voiceOverClips [i];

				// Names are matched in lower case: tabN_ followed by introduction, conclusion,
				// audioM with an optional delay, or a parameter name and priority. E.g.
				// tab2_audio3_delay1_5 gives tab 2, button 3, delay 1.5 s; tab1_fan_2 gives tab 1,
				// parameter fan, priority 2.
				string clipname = clip.name.ToLower ();
				if (!clipname.Contains ("tab"))
					continue;

				// The tab number runs from after "tab" to the next underscore; with no underscore
				// the length goes negative and the clip is skipped.
				nameStartingPosition = clipname.IndexOf ("tab") + 3;
				nameLength = clipname.IndexOf ("_", nameStartingPosition) - nameStartingPosition;
				if (nameStartingPosition < 0 || nameLength < 1)
				{
					Debug.Log (clip.name + " not included beacuse of invalid name");
					continue;
				}

				uint key;
				if (!uint.TryParse(clipname.Substring(nameStartingPosition, nameLength), out key))
				{
					Debug.Log (clip.name + " not included beacuse of invalid name");
					continue;
				}

				if (key == 0)
				{
					Debug.Log (clip.name + " not included beacuse of invalid name");
					continue;
				}

				VoiceOver currVoiceOver;
				if (voiceOvers.ContainsKey (key))
				{
					voiceOvers.TryGetValue (key, out currVoiceOver);
				}
				else
				{
					currVoiceOver = new VoiceOver ();
					voiceOvers.Add (key, currVoiceOver);
				}

				// Checked in this order, so a name containing "introduction", "conclusion" or
				// "audio" never becomes a parameter clip; a later introduction or conclusion for
				// the same tab replaces the earlier one.
				if (clipname.Contains("introduction"))
				{
					currVoiceOver.AddIntroductionClip (clip);
				}
				else if (clipname.Contains("conclusion"))
				{
					currVoiceOver.AddConclusionClip (clip);
				}
				else if (clipname.Contains("audio"))
				{
					// The button number ends at the next underscore or at the end of the name; in
					// tab2_audio3_delay1_5 it starts at index 10 and is the single character 3.
					nameStartingPosition = clipname.IndexOf ("audio") + 5;
					if (clipname.IndexOf ("_", nameStartingPosition) != -1)
						nameLength = clipname.IndexOf ("_", nameStartingPosition) - nameStartingPosition;
					else
						nameLength = clipname.Length - nameStartingPosition;
					
					if (nameStartingPosition < 0 || nameLength < 1)
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					uint buttonAudioOrder;
					if (!uint.TryParse(clipname.Substring(nameStartingPosition, nameLength), out buttonAudioOrder))
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					if (buttonAudioOrder == 0)
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					// Slots are filled by number, not by the order clips arrive: the next number
					// appends, a lower one overwrites, and a gap is padded with null clips of
					// delay 0. E.g. with one slot and number 4, two nulls are added and the clip
					// lands at index 3.
					if (buttonAudioOrder - 1 == currVoiceOver.GetButtonClipsLength())
					{
						currVoiceOver.AddButtonClip (clip, GetDelayFromClipName(clipname));
					}
					else if (buttonAudioOrder <= currVoiceOver.GetButtonClipsLength())
					{
						currVoiceOver.SetButtonClip ((int)buttonAudioOrder - 1, clip, GetDelayFromClipName(clipname));
					}
					else
					{
						for (int j = 0;j < buttonAudioOrder - currVoiceOver.GetButtonClipsLength() - 1;j++)
						{
							currVoiceOver.AddButtonClip (null, 0f);
						}
						currVoiceOver.AddButtonClip (clip, GetDelayFromClipName(clipname));
					}
				}
				else
				{
					// string next to "tabx_" is the parameter name
					// obviously every tab should start with "tabx_x"
					nameStartingPosition = clipname.IndexOf ("tab");
					// The parameter name runs from the first underscore after "tab" to the next
					// underscore, and is cut from the original-case name, so parameter keys must
					// match that case.
					nameStartingPosition = clipname.IndexOf ("_", nameStartingPosition) + 1;
					nameLength = clipname.IndexOf ("_", nameStartingPosition) - nameStartingPosition;
					if (nameStartingPosition < 0 || nameLength < 1)
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					string parameterName = voiceOverClips[i].name.Substring(nameStartingPosition, nameLength);

					// parameter name may be repeating in case of object, eg. fan_0, fan_blade
					nameStartingPosition = clipname.IndexOf (parameterName.ToLower()) + parameterName.Length + 1;
					nameLength = clipname.Length - nameStartingPosition;
					if (nameStartingPosition < 0 || nameLength < 1)
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					uint parameterPriority;
					if (!uint.TryParse(clipname.Substring(nameStartingPosition, nameLength), out parameterPriority))
					{
						Debug.Log (clip.name + " not included beacuse of invalid name");
						continue;
					}

					// A second clip for the same parameter in one tab is skipped, since both
					// dictionaries reject a repeated key.
					if (currVoiceOver.HasParameterClip (parameterName))
					{
						Debug.Log (clip.name + " not included beacuse of parameter " + parameterName + " already included");
						continue;
					}

					currVoiceOver.AddParameterClip (clip, parameterName, parameterPriority);
				}

				voiceOvers [key] = currVoiceOver;
			}
		}

		static void AddAudioSourceForVoiceOver()
		{
			// GetComponent returns the first AudioSource on the object. Every voice-over shares
			// that source, so each Play replaces whatever clip was sounding.
			go_simulation.AddComponent<AudioSource>();
			as_voiceOver = go_simulation.GetComponent<AudioSource>();
			as_voiceOver.playOnAwake = false;
			as_voiceOver.loop = false;
		}

		// eg. for a clipname fan_switch_toggle_delay3_3333 will return 3.3333
		static float GetDelayFromClipName(string _clipName)
		{
			if (_clipName.Contains("delay"))
			{
				float result;

				string delayText;
				// With an underscore after the digits, the part after it becomes the fraction,
				// e.g. delay1_5 gives "1.5". The text runs to the end of the name, so the delay
				// must be the last part.
				int delayTextStartsfrom = _clipName.IndexOf("delay") + 5;	// 5 is length of 'delay'
				int delayTextLength;

				// period only if float(ie. decimal)
				int periodPosition = _clipName.IndexOf('_', delayTextStartsfrom);
				if (periodPosition != -1)
				{
					// from 5th to right before '_', eg. from index 5 to 10, length 10 - 5 = 5
					delayTextLength = periodPosition - delayTextStartsfrom;
					delayText = _clipName.Substring(delayTextStartsfrom, delayTextLength);

					delayTextStartsfrom = periodPosition + 1;
					delayTextLength = _clipName.Length - delayTextStartsfrom;
					delayText += '.' + _clipName.Substring(delayTextStartsfrom, delayTextLength);
				}
				else
				{
					// from 5th to end
					delayTextLength = _clipName.Length - delayTextStartsfrom;
					delayText = _clipName.Substring(delayTextStartsfrom, delayTextLength);
				}

				// result will be 0 if TryParse fails
				float.TryParse (delayText, out result);
				return result;
			}
			return 0f;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name among the current language's clips; returns
		/// null when no clips are loaded or nothing matches.
		/// </summary>
		public static AudioClip GetClip(string _key)
		{
			if (voiceOverClips == null)
			{
				return null;
			}

			int length = voiceOverClips.Length;
			for (int i = 0; i < length; i++)
			{
				if (voiceOverClips[i].name == _key)
				{
					return voiceOverClips[i];
				}
			}

			return null;
		}

		public static void PlayIntroduction ()
		{
			if (voiceOvers.ContainsKey (currentTab))
			{
				voiceOvers[currentTab].PlayIntroduction ();
			}
		}

		public static void PlayConclusion()
		{
			if (voiceOvers.ContainsKey (currentTab))
			{
				voiceOvers[currentTab].PlayConclusion ();
			}
		}

		static void PlayButton (string _buttonKey)
		{
			if (voiceOvers.ContainsKey (currentTab))
			{
				voiceOvers[currentTab].PlayButton (_buttonKey);
			}
		}

		static void PlayParameter (string _parameter)
		{
			if (voiceOvers.ContainsKey (currentTab))
			{
				voiceOvers[currentTab].PlayParameter (_parameter);
			}
		}

		public static void Stop()
		{
			as_voiceOver.Stop();
		}

		public static void Play(AudioClip _clip)
		{
			as_voiceOver.clip = _clip;
			as_voiceOver.Play ();
		}

		/// <summary>
		/// Plays a named clip outside the button and parameter order when the current tab's
		/// priority gate passes. It adds nothing to totalPlayed or the played lists. Its finish
		/// call goes into the shared VoiceOver.ie_audioFinish, so the next button or parameter clip
		/// passes it to Utilities.CancelExecution.
		/// </summary>
		public static void PlayCustom (string _audioClipName, int _priority)
		{
			if (!voiceOvers.ContainsKey (currentTab))
				return;
			
			if (voiceOvers[currentTab].IsValidToPlayParameter (_priority))
			{
				Stop ();
				AudioClip clip = GetClipFromClipName (_audioClipName);

				Play (clip);
				VoiceOver.ie_audioFinish = Utilities.ExecuteFunctionAfterDelay (VoiceOverFinish, clip.length);
			}
		}

		 /// <summary>
		 /// Same search as GetClip; the catch turns a null clip array into a null result.
		 /// </summary>
		 static AudioClip GetClipFromClipName(string _clipName)
		{
			try
			{
				int length = voiceOverClips.Length;
				for (int i = 0; i < length; i++)
				{
					if (voiceOverClips[i].name == _clipName)
					{
						return voiceOverClips[i];
					}
				}

				return null;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Scheduled after each narrated clip; PlayConclusion plays nothing until the current tab
		/// has used all its button slots and parameters.
		/// </summary>
		public static void VoiceOverFinish()
		{
			if (voiceOvers.ContainsKey (currentTab))
			{
				voiceOvers[currentTab].PlayConclusion ();
			}
		}
	}
}
