/*
 * Sets up two tabs, one for the leguminous plant and one for its root nodules. On each tab change
 * it moves the camera to that tab's location and target.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO080202_NitrogenFixation : MonoBehaviour
{

    #region IDENTIFIERS
    [Header("Camera")]

    [SerializeField]
    private Transform[] tr_cameratargets;
    //Holds the camera targets for every Tab


    [SerializeField]
    private Transform[] tr_cameraLocations;
    //Holds the camera Position for every Tab

    private string
                str_leguminousPlant = "leguminousPlant",
                str_rootNodules = "rootNodules";

    #endregion

    #region INITIALIZATION
    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();

    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_leguminousPlant);
        UIManager.AddTab(str_rootNodules);


    }

    private void SetInitialParameters()
    {


    }
    #endregion

    #region TAB OPERATIONS
    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange(int _previousTab, int _currentIndex)
    {
        // Tab index 3 leaves the camera where it is.
        if (_currentIndex == 3)
        {
            return;
        }
        // Tab numbers start at 1, so tab 1 uses element 0 of both camera arrays; the camera move
        // takes 1.0 s.
        _currentIndex--;
        CameraManager.ChangeCameraTarget(tr_cameraLocations[_currentIndex], tr_cameratargets[_currentIndex], 1.0f, false, true);

    }

    #endregion
}
