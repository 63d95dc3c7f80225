/*
 * A ScriptableObject asset that holds one list of AudioClips per supported language, editable in
 * the inspector and created from the Create Asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "AudioList")]
public class AudioList : ScriptableObject
{
	[SerializeField]
	public List<AudioClip> englishAudioClips;
	[SerializeField]
	public List<AudioClip> hindiAudioClips = new List<AudioClip> ();
	[SerializeField]
	public List<AudioClip> kannadaAudioClips = new List<AudioClip> ();
	[SerializeField]
	public List<AudioClip> malyalamAudioClips = new List<AudioClip> ();
	[SerializeField]
	public List<AudioClip> tamilAudioClips = new List<AudioClip> ();
}
