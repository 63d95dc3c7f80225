using UnityEngine;

/// <summary>
/// The steps that a simulation reports as it goes (named by its code and step number), each with the object it
/// acted on; whoever records them listens to OnEvent.
/// </summary>
public static class EEREvent
{
    public static event System.Action<string, Transform> OnEvent;

    static void Raise(string _name, Transform _tr)
    {
        Debug.Log("EEREvent " + _name + " (" + (_tr != null ? _tr.name : "none") + ")");
        OnEvent?.Invoke(_name, _tr);
    }

    /// <summary>Magnetic effects, 101308 (Fleming's left-hand rule), step 4: the plug key is pressed.</summary>
    public static void GARNOVO_MES_101308_4(Transform _tr_key) => Raise("GARNOVO_MES_101308_4", _tr_key);
}
