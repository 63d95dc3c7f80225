/*
 * Shows one magnet object per tab across six tabs. On a tab change, the camera moves to that tab's
 * location and target over half a second; 0.1 s later the previous tab's object is hidden, the new
 * one is shown, and the tab's pan limits are applied. `previousTab` and `currentTab` are stored so
 * that the delayed `SwitchObjets` knows which objects to swap.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO061301_MagnetsDifferentShapes : MonoBehaviour
{
    /// <summary>
    /// One entry per tab, in the same order as `str_tabs`.
    /// </summary>
    [SerializeField] private Tab [] tabs;

    private short currentTab;
    private short previousTab;
    private string [] str_tabs = new string [] { "barMagnet", "uShapedMagnet", "horseshoeMagnet", "cylindricalMagnet", "circularMagnet", "ringMagnet"};

    #region Start
    private void Start()
    {
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void CreateUI ()
    {
        for (int i = str_tabs.Length, t = 0; t < i; t++)
            UIManager.AddTab (str_tabs [t]);
    }

    private void SetInitialParameters ()
    {
        // Only the first tab's object starts visible, since `currentTab` defaults to 0.
        for (int t = tabs.Length, n = 0; n < t; n++)
            tabs[n].go.SetActive (n == currentTab);
    }

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }
    #endregion

    #region OnDestroy
    private void OnDestroy ()
    {
        UnsubscribeEvents ();
    }

    private void UnsubscribeEvents ()
    {
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion

    #region OnTabChange
    private void OnTabChange (int _prevTab, int _currentTab)
    {
        // UI tab numbers are one greater than the array index.
        previousTab = (short)(_prevTab - 1);
        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraWindow (tabs [currentTab].tr_cameraLocation, tabs [currentTab].tr_cameraTarget, 0.5f, true);
        // The object swap happens 0.1 s after the camera move begins.
        Invoke (nameof (SwitchObjets), 0.1f);
    }

    private void SwitchObjets ()
    {
        tabs [previousTab].go.SetActive (false);
        tabs [currentTab].go.SetActive (true);

        // Passes each `Vector2`'s x and y as a pair of pan bounds.
        CameraManager.SetCameraPan (tabs [currentTab].vec2_xPan.x, tabs [currentTab].vec2_xPan.y, tabs [currentTab].vec2_yPan.x, tabs [currentTab].vec2_yPan.y);
    }
    #endregion

    [System.Serializable]
    private struct Tab
    {
        public GameObject go;
        public Transform tr_cameraTarget;
        public Transform tr_cameraLocation;
        public Vector2 vec2_xPan;
        public Vector2 vec2_yPan;
    }
}
