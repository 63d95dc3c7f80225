/*
 * Keeps one tab's narration: an optional introduction, ordered button clips with per-slot delays,
 * named parameter clips that each have a priority, and an optional conclusion. Button presses take
 * button clips in the order they arrive. A parameter clip plays once the count of played clips
 * passes its priority gate. Each played clip schedules VoiceOvers.VoiceOverFinish so the
 * conclusion can follow the last one. Progress lives in the played lists and two counters, which
 * GetParameters and SetParameters move to a rebuilt instance and Reset clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PelmeLix
{
	public class VoiceOver
	{
		AudioClip introductionClip;
		/// <summary>
		/// Slot index is button order minus one; a slot may be null where VoiceOvers padded a gap,
		/// and buttonClipsDelay keeps the matching delay in seconds at the same index.
		/// </summary>
		List<AudioClip> buttonClips;
		List<float> buttonClipsDelay;
		Dictionary<string, AudioClip> parameterClips;
		/// <summary>
		/// A parameter with priority p plays only once totalPlayed is at least p - 1, e.g. priority
		/// 3 waits until two button or parameter clips have played.
		/// </summary>
		Dictionary<string, uint> parameterClipsPriority;
		AudioClip conclusionClip;

		List<string> ls_playedParameters;
		List<string> ls_playedButtons;

		int numberOfPlayedButtons;
		int totalPlayed;

		public VoiceOver()
		{
			buttonClips = new List<AudioClip>();
			buttonClipsDelay = new List<float>();
			parameterClips = new Dictionary<string, AudioClip>();
			parameterClipsPriority = new Dictionary<string, uint>();

			ls_playedParameters = new List<string>();
			ls_playedButtons = new List<string>();

			numberOfPlayedButtons = 0;
			totalPlayed = 0;
			ie_buttonDelayedPlay = null;
			ie_audioFinish = null;
		}

		public void AddIntroductionClip(AudioClip _clip)
		{
			introductionClip = _clip;
		}

		public void AddButtonClip(AudioClip _clip, float _delay)
		{
			buttonClips.Add(_clip);
			buttonClipsDelay.Add(_delay);
		}

		public void SetButtonClip(int _index, AudioClip _clip, float _delay)
		{
			buttonClips[_index] = _clip;
			buttonClipsDelay[_index] = _delay;
		}

		public int GetButtonClipsLength()
		{
			return buttonClips.Count;
		}

		public void AddParameterClip(AudioClip _clip, string _parameter, uint _priority)
		{
			parameterClips.Add(_parameter, _clip);
			parameterClipsPriority.Add(_parameter, _priority);
		}

		public bool HasParameterClip (string _parameter)
		{
			return parameterClips.ContainsKey (_parameter);
		}

		public void AddConclusionClip(AudioClip _clip)
		{
			conclusionClip = _clip;
		}

		public void PlayIntroduction()
		{
			if (introductionClip != null)
			{
				VoiceOvers.Play(introductionClip);
				ie_audioFinish = Utilities.ExecuteFunctionAfterDelay (VoiceOvers.VoiceOverFinish, introductionClip.length);
			}
		}
		public void PlayConclusion()
		{
			// Both counts must match, so the conclusion waits until every button slot, null ones
			// included, and every parameter has been taken.
			if (conclusionClip != null && ls_playedButtons.Count == buttonClips.Count && ls_playedParameters.Count == parameterClips.Count)
			{
				VoiceOvers.Play(conclusionClip);
			}
		}

		public void PlayButton(string _buttonKey)
		{
			if (ls_playedButtons.Contains(_buttonKey))
				return;

			// The nth distinct key pressed takes the nth slot whatever the key is; once every slot
			// is used, further keys are ignored.
			if (numberOfPlayedButtons < 0 || numberOfPlayedButtons > buttonClips.Count - 1)
				return;

			// A null slot still counts here, so it advances the order and the conclusion check
			// without any audio.
			totalPlayed++;
			numberOfPlayedButtons++;
			ls_playedButtons.Add(_buttonKey);

			// new	feature to play button with delay, eg. switching off fan should wait for blowing sound completion
			if (buttonClips[numberOfPlayedButtons - 1] != null)
				ie_buttonDelayedPlay = Utilities.ExecuteFunctionAfterDelay (new Action(PlayButtonClip), buttonClipsDelay[numberOfPlayedButtons - 1]);
		}

		void PlayButtonClip()
		{
			// The slot is read from numberOfPlayedButtons when this runs, not when the delay was
			// scheduled.
			Utilities.CancelExecution (ie_buttonDelayedPlay);
			Utilities.CancelExecution (ie_audioFinish);

			VoiceOvers.Stop();
			VoiceOvers.Play(buttonClips[numberOfPlayedButtons - 1]);
			ie_audioFinish = Utilities.ExecuteFunctionAfterDelay (VoiceOvers.VoiceOverFinish, buttonClips[numberOfPlayedButtons - 1].length);
		}

		public void PlayParameter(string _parameter)
		{
			if (!parameterClips.ContainsKey(_parameter))
				return;

			if (ls_playedParameters.Contains(_parameter))
				return;

			// A parameter rejected here is not marked as played, so a later change to it can still
			// play once enough clips have played.
			if (totalPlayed >= parameterClipsPriority[_parameter] - 1)
			{
				totalPlayed++;
				ls_playedParameters.Add(_parameter);

				Utilities.CancelExecution (ie_buttonDelayedPlay);
				Utilities.CancelExecution (ie_audioFinish);

				VoiceOvers.Stop();
				VoiceOvers.Play(parameterClips[_parameter]);
				ie_audioFinish = Utilities.ExecuteFunctionAfterDelay (VoiceOvers.VoiceOverFinish, parameterClips[_parameter].length);
			}
		}

		public bool IsValidToPlayParameter (int _priority)
		{
			bool isValid = false;

			if (totalPlayed >= _priority - 1)
			{
				isValid = true;
			}

			return isValid;
		}

		/// <summary>
		/// The lists are handed out by reference, not copied, so a later SetParameters on a new
		/// instance shares them.
		/// </summary>
		public void GetParameters (out List<string> _playedButtons, out List<string> _playedParameters, out int _numberOfPlayedButtons, out int _totalPlayed)
		{
			_playedButtons = ls_playedButtons;
			_playedParameters = ls_playedParameters;
			_numberOfPlayedButtons = numberOfPlayedButtons;
			_totalPlayed = totalPlayed;
		}

		public void SetParameters (List<string>_playedButtons, List<string> _playedParameters, int _numberOfPlayedButtons, int _totalPlayed)
		{
			ls_playedButtons = _playedButtons;
			ls_playedParameters = _playedParameters;
			numberOfPlayedButtons = _numberOfPlayedButtons;
			totalPlayed = _totalPlayed;
		}

		public void PlayOnLanguageChange (string _currentPlayingClip)
		{
			// could be introduction, conclusion, button or parameter audio clip
			if (_currentPlayingClip == introductionClip.name)
			{
				PlayIntroduction ();
			}
			else if (_currentPlayingClip == conclusionClip.name)
			{
				PlayConclusion ();
			}
			else 
			{
				// atleast one button or parameter has played
				totalPlayed--;

				// the played lists hold button keys and parameter names: the one whose clip is playing
				string _key = _currentPlayingClip;
				// Maps the playing clip's name back to its key: the latest button slot if its clip
				// matches, overridden by any played parameter whose clip matches; the name itself
				// is kept when neither matches.
				if (numberOfPlayedButtons > 0 && buttonClips[numberOfPlayedButtons - 1] != null && buttonClips[numberOfPlayedButtons - 1].name == _currentPlayingClip)
					_key = ls_playedButtons[numberOfPlayedButtons - 1];
				foreach (string _parameter in ls_playedParameters)
					if (parameterClips.ContainsKey(_parameter) && parameterClips[_parameter].name == _currentPlayingClip)
						_key = _parameter;

				// totalPlayed was stepped back above because PlayButton or PlayParameter counts
				// the clip again. Removing the key, and for buttons stepping the count back, lets
				// PlayButton reuse the same slot and delay.
				if (ls_playedButtons.Contains(_key))
				{
					ls_playedButtons.Remove (_key);
					numberOfPlayedButtons--;
					PlayButton (_key);
				}
				else if (ls_playedParameters.Contains(_key))
				{
					ls_playedParameters.Remove (_key);
					PlayParameter (_key);
				}
			}
		}

		public void Reset()
		{
			ls_playedParameters.Clear ();
			ls_playedButtons.Clear ();

			numberOfPlayedButtons = 0;
			totalPlayed = 0;
			ie_buttonDelayedPlay = null;
			ie_audioFinish = null;
		}

		/// <summary>
		/// Static, so every VoiceOver instance and VoiceOvers.PlayCustom share one pending delayed
		/// button play and one pending finish call.
		/// </summary>
		public static IEnumerator ie_buttonDelayedPlay;
		public static IEnumerator ie_audioFinish;
	}
}
