/*
 * Lets the user browse models grouped in inspector-configured tabs, where each tab has its own
 * toggle group with one model per toggle. Start registers every tab and group with the UI manager
 * and keeps the parameter data. It then activates the first model of the first tab with the camera
 * on it, hides the rest and subscribes to tab and parameter events. Both handlers hide the current
 * model using the remembered tab and toggle indices, update those indices, then show the new
 * model. So currentTab and currentToggleId must always describe what is visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100905_Fossils : MonoBehaviour {

    #region components

    private Transform tr_cameraLocation;
    private Transform tr_cameraTarget;
    private Transform tr_cameraLocation2;
    private Transform tr_cameraLocation3;
    private Transform tr_cameraLocation4;
    private Transform tr_cameraLocation5;
    private Transform tr_treeTrunk;
    private Transform tr_treeStumpCrail;
    private Transform tr_ammonite;
    private Transform tr_fishFossil;
    private Transform tr_trilobiteFossil;
    private Transform tr_cetaceanCaudalVertebrae;
    private Transform tr_coelophysis;
    private Transform tr_cheirurusIngrica;
    private Transform tr_miniatureVelociraptor;
    private Transform tr_sharkTooth;
    private Transform tr_stegosaurus;
    #endregion
    
    [SerializeField]
    private Tab[] tabs; 

    private PelmeLix.ParameterData parameterData;
    
    private int numberOfTabs;
    private int currentTab;
    private int currentToggleId;

    void Start () {
        numberOfTabs = tabs.Length;
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();  
    }

    private void CreateUI() {
        for( int i = 0; i < numberOfTabs; i++ ) {
            PelmeLix.UIManager.AddTab( tabs[i].name );
            PelmeLix.UIManager.AddToggleGroup( tabs[i].name, tabs[i].toggleGroupName, tabs[i].toggleNames );
        }

        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        // Only the first tab's model is shown, and calling LoadSelectedModel with false still
        // deactivates every model of the other tabs.
        tabs[0].LoadSelectedModel( 0, true );
        for( int i = 1; i < numberOfTabs; i++ ) {
            tabs[i].LoadSelectedModel( 0, false );
        }
    }

    ///<summary>
    ///Called when this Script is destroyed.
    ///</summary>
    void OnDestroy() {
        UnsubscribeEvents();
    }
    
    private void SubscribeEvents() {
        PelmeLix.UIManager.OnTabChange += OnTabChange;
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents() {
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange( int _previousTab, int _currentTab ) {
        // UI tabs are numbered from 1, and the tab one past the last configured tab is treated as
        // a reset tab and ignored. With 3 tabs, UI tab 4 returns here.
        if( _currentTab == ( numberOfTabs + 1 ) ) {
             // Reset Tab! So do Nothing.
             return;
        }

        HideModel();

        currentTab = _currentTab - 1; // Since tab counting start with 1, we remove 1 from this value.
        // Restores the toggle last selected in the new tab. For example, UI tab 2 maps to tabs[1]
        // and reads that tab's group selection.
        currentToggleId = parameterData.toggleGroup[ tabs[ currentTab ].toggleGroupName ].selected;

        ShowModel();
    }

    private void ShowModel()
    {
        tabs[ currentTab ].LoadSelectedModel( currentToggleId, true );
    }

    private void HideModel() {
        tabs[ currentTab ].LoadSelectedModel( currentToggleId, false );
    }

    private void OnParameterChange( string _parameter ) {
        HideModel();

        // The new selection is read from the group named by the event argument and applied to
        // whichever tab is current.
        currentToggleId = parameterData.toggleGroup[ _parameter ].selected;

        ShowModel();
    }

    [System.Serializable]
    private struct Tab {
        public string name;
        public string toggleGroupName;
        public List<string> toggleNames;
        public Model[] models;

        /// <summary>
        /// Deactivates every model in the tab, then sets only the chosen one to _isActive, so
        /// passing false leaves the whole tab hidden. When showing, the camera moves to the model's
        /// cameraLocation and targets the model's own transform. An index outside models throws.
        /// </summary>
        public void LoadSelectedModel( int _index, bool _isActive ) {
            for( int i = 0, max = models.Length; i < max; i++ ) {
                models[i].model.SetActive( false );
            }

            if( _isActive ) {
                CameraManager.ChangeCameraTarget( models[_index].cameraLocation, models[_index].model.transform, 0.001f, false, true );
            }
            models[ _index ].model.SetActive( _isActive );
        }
    }
    
    [System.Serializable]
    private struct Model {
        public GameObject model;
        public Transform cameraLocation;
        public Transform cameraTarget;
    }
}
