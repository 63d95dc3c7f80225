using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The launcher's list of simulations: each simulation's code (GARNOVO091001) and the name of its scene
/// (GARNOVO091001_UniversalLawOfGravitation), read from Resources/SimulationNames.txt, one "CODE SCENE" a line.
/// </summary>
public class SimulationNamesData : ScriptableObject
{
	public SimulationNamesDictionary simulationNamesData;

	private void OnEnable ()
	{
		simulationNamesData = new SimulationNamesDictionary ();
		TextAsset _names = Resources.Load<TextAsset> ("SimulationNames");
		foreach (string _line in _names.text.Split ('\n')) {
			string[] _words = _line.Trim ().Split (' ');
			if (_words.Length == 2) {
				simulationNamesData.Add (_words [0], _words [1]);
			}
		}
	}
}

/// <summary>Scene names by simulation code, in the list's order.</summary>
[System.Serializable]
public class SimulationNamesDictionary
{
	[SerializeField]
	private List<string> keys = new List<string> ();
	[SerializeField]
	private List<string> values = new List<string> ();

	public List<string> Keys { get { return keys; } }

	public string this [string _key] {
		get {
			int _index = keys.IndexOf (_key);
			if (_index < 0) {
				throw new KeyNotFoundException (_key + " is not a simulation code");
			}
			return values [_index];
		}
	}

	public void Add (string _key, string _value)
	{
		keys.Add (_key);
		values.Add (_value);
	}

	/// <summary>The code at <paramref name="_index"/>, or null when there is none (a scene opened by its own name).</summary>
	public string GetKeyAt (int _index)
	{
		return _index >= 0 && _index < keys.Count ? keys [_index] : null;
	}
}
