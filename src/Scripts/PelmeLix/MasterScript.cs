using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using PelmeLix;

// The component each simulation scene starts with: it hands the UI canvas and the simulation type to
// UIManager before any simulation's Start, and drives the platform's static parts.
public class MasterScript : MonoBehaviour
{
    public static MasterScript instance;
    public static int tabToSwitchFirst = 1;

    public SimulationType simulationType;
    public Transform tr_uiCanvas;
    public GameObject go_timer;
    public AudioMixerGroup amg_blow;
    public string nextSceneName;
    public bool isVoiceOverNeeded;

    private void Awake()
    {
        instance = this;
        UIManager.SetReferences(tr_uiCanvas, simulationType);
        AudioManager.Awake();
        Utilities.SetUtilities();
    }

    private void Start()
    {
        UIManager.CustomStart();
        AudioManager.Start();
        if (tabToSwitchFirst > 1)
            StartCoroutine(SwitchToFirstTab(tabToSwitchFirst));
        tabToSwitchFirst = 1;
    }

    // The tab asked for by the launcher, once the UI mode has switched to its own first tab.
    private IEnumerator SwitchToFirstTab(int _tab)
    {
        yield return new WaitForSeconds(0.5f);
        UIManager.SwitchTab(_tab);
    }

    private void Update()
    {
        InputManager.ManualUpdate();
    }

    private void OnDestroy()
    {
        AudioManager.OnDestroy();
        InputManager.ClearEvents();
        UIManager.ClearEvents();
    }
}
