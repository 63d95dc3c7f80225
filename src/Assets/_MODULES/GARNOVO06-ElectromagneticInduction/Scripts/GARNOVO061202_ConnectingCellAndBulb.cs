/*
 * Runs a six-tab circuit scene in which each tab shows one scene object and says whether the bulb
 * should light. On tab change, pending invokes, the pulse coroutine and the sphere tween are
 * stopped, and the object for the new index is shown. The lens flare and the wire material's
 * `_IsCurrentFlowing` flag are set from that tab's entry. On every tab except the first and last,
 * a highlighting sphere is pulsed after half a second. `currentTab` indexes `tabs` and must be
 * updated before `SetCircuit` runs, because `SetCircuit` reads it.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;
using System.Collections;

public class GARNOVO061202_ConnectingCellAndBulb : MonoBehaviour
{
    /// <summary>
    /// One entry per tab, in the same order as `str_tabs`; the index into this array is the UI tab
    /// number minus one.
    /// </summary>
    [SerializeField] private Tab [] tabs;

    [Space]
    [SerializeField] private GameObject go_lensFlare;
    [SerializeField] private Material mat_wire;
    [SerializeField] private Material mat_highlightingSphere;

    private int shaderId_isCurrentFlowing;
    private short currentTab;

    private string [] str_tabs = new string [] { "type1", "type2", "type3", "type4", "type5", "type6" };
    private int numberOfTabs;
    
    /// <summary>
    /// A single fade tween, created once in `SetInitialParameters` and then restarted, paused and
    /// rewound instead of being recreated.
    /// </summary>
    private Tween tw_fadeHighlightingSphere;

    #region Start
    private void Start ()
    {
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void CreateUI ()
    {
        numberOfTabs = str_tabs.Length;

        for (int t = 0; t < numberOfTabs; t++)
            UIManager.AddTab (str_tabs [t]);
    }

    private void SetInitialParameters ()
    {
        // Cached so that the per-tab updates and `OnDestroy` can set the shader flag by id.
        shaderId_isCurrentFlowing = Shader.PropertyToID ("_IsCurrentFlowing");

        // Activate the appropriate tab - GameObjects
        for (int t = 0; t < numberOfTabs; t++)
            tabs [t].go.SetActive (t == currentTab);

        // `currentTab` is still 0 here, so the first tab's bulb state is applied.
        SetCircuit (tabs [currentTab].shouldTheBulbSwitchOn);

        // Queue 3500 draws the sphere after Unity's default transparent queue (3000).
        mat_highlightingSphere.renderQueue = 3500;
        Utilities.SetMaterialAlpha (mat_highlightingSphere, 0.0f);
        // Starts the sphere at alpha 0 and fades it to full over one second; the tween object is
        // kept for later reuse.
        tw_fadeHighlightingSphere = mat_highlightingSphere.DOFade (1f, 1f);

        // Shows the tip one second after startup.
        Invoke (nameof (ShowTip), 1);
    }

    private void SubscribeEvents ()
    {
        UIManager.OnTabChange += OnTabChange;
    }
    #endregion

    #region OnDestroy
    private void OnDestroy ()
    {
        UnsubscribeEvents ();

        // Resets the wire flag and the sphere alpha so that these materials don't keep this
        // scene's last state.
        mat_wire.SetFloat (shaderId_isCurrentFlowing, 0f);
        SetHighlightingSphereMaterialAplhaToZero ();
    }

    private void UnsubscribeEvents ()
    {
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion

    #region OnTabChange
    private void OnTabChange (int _prevTab, int _currentTab)
    {
        StopCoroutines ();

        SetHighlightingSphereMaterialAplhaToZero ();

        // The old tab's object is hidden before the index changes; the order matters, because
        // `currentTab` is overwritten on the next line.
        tabs [currentTab].go.SetActive (false);
        // UI tab numbers are one greater than the array index, so tab 1 maps to `tabs[0]`.
        currentTab = (short)(_currentTab - 1);
        tabs [currentTab].go.SetActive (true);

        SetCircuit (tabs [currentTab].shouldTheBulbSwitchOn);

        // With six tabs, only indices 1 to 4 pulse the sphere.
        if (currentTab != 0 && currentTab != numberOfTabs - 1)
            Invoke (nameof (HighlightSphereInCaseOfDisconnection), 0.5f);

        Invoke (nameof (ShowTip), 1);
    }

    private void StopCoroutines ()
    {
        // Cancels any pending `ShowTip` or highlight invoke from the previous tab, so that none of
        // them fire on the new tab.
        CancelInvoke ();
        StopAllCoroutines ();

        // Fade Highlighting Sphere
        tw_fadeHighlightingSphere.Restart (true);
        tw_fadeHighlightingSphere.Pause ();
    }

    private void SetHighlightingSphereMaterialAplhaToZero ()
    {
        Color col = mat_highlightingSphere.color;
        col.a = 0f;
        mat_highlightingSphere.color = col;
    }

    private void HighlightSphereInCaseOfDisconnection ()
    {
        StartCoroutine (nameof (HightlightSphere));
    }

    private IEnumerator HightlightSphere ()
    {
        // Loops until `StopAllCoroutines` runs on the next tab change: it fades the sphere up,
        // waits, rewinds it smoothly back down, waits, and repeats.
        while (true)
        {
            tw_fadeHighlightingSphere.Restart (true);
            yield return tw_fadeHighlightingSphere.WaitForCompletion ();

            tw_fadeHighlightingSphere.SmoothRewind ();
            yield return tw_fadeHighlightingSphere.WaitForRewind ();
        }
    }
    #endregion

    #region Circuit
    private void SetCircuit (bool _isOn)
    {
        go_lensFlare.SetActive (tabs [currentTab].shouldTheBulbSwitchOn);
        mat_wire.SetFloat (shaderId_isCurrentFlowing, tabs [currentTab].shouldTheBulbSwitchOn ? 1f : 0f);
    }
    #endregion

    #region Tip
    private void ShowTip ()
    {
        UIManager.ShowTip (1);
    }
    #endregion

    [System.Serializable]
    private struct Tab
    {
        public GameObject go;
        public bool shouldTheBulbSwitchOn;
    }
}
