/*
 * Shows one model at a time from inspector-configured tabs whose toggle names come from the model
 * object names. CreateUI fills each tab's toggle keys, registers tabs and groups with the UI
 * manager and keeps the parameter data. Start then hides everything except the first tab's first
 * model and subscribes to tab and parameter changes. The handlers call LoadSelectedModel on the
 * current tab with one shared camera location, so every view uses the same camera position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100906_TracingEvolutionaryRelationships : MonoBehaviour {
    Transform tr_cameraLocation;

    private PelmeLix.ParameterData parameter;

    [SerializeField]
    tabElements[] tabs;
    private int currentTab;

    void Start() {
        GetReference();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
        Invoke("ShowTip", 2);
    }

    private void GetReference()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void CreateUI() {
        //Populating toggleName
        int numOfTabs = tabs.Length;

        // Toggle keys are built before AddToggleGroup so it receives a full list, and toggle index
        // j maps to Models[j]. For example, a model named "Skull" becomes the key "skull".
        for (int i = 0; i < numOfTabs; i++)
        {            
            for (int j = 0; j < tabs[i].Models.Length; j++)
            {
                string modelName = tabs[i].Models[j].name;
                tabs[i].togglesKey.Add(FirstCharacterToLower(modelName));
            }
        }

        for (int i = 0; i < numOfTabs; i++)
        {
            PelmeLix.UIManager.AddTab( tabs[ i ].tabName );

            // A tab with no group name gets a generated one, such as "emptySpace2" for the third
            // tab, so it still has its own key for lookups in parameter.toggleGroup.
            if (tabs[ i ].toggleGroupNames == "") {
                tabs[ i ].toggleGroupNames = "emptySpace" + i;
            }

            PelmeLix.UIManager.AddToggleGroup( tabs[ i ].tabName, tabs[ i ].toggleGroupNames, tabs[ i ].togglesKey );
        }

        parameter = PelmeLix.UIManager.GetParameterData();
    }

    private string FirstCharacterToLower(string str)
    {
        // Null, empty or already-lowercase strings come back unchanged, and only the first
        // character is lowered.
        if (string.IsNullOrEmpty(str) || char.IsLower(str, 0))
            return str;

        return char.ToLowerInvariant(str[0]) + str.Substring(1);
    }

    private void SetInitialParameters() {
        int numOfTabs = tabs.Length;
        // No camera location is passed here, so the camera is not moved at start.
        tabs[0].LoadSelectedModel( 0, true );
        for( int i = 1; i < numOfTabs; i++ ) {
            tabs[i].LoadSelectedModel( 0, false );
        }
    }

    void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }

    ///<summary>
    ///Called when this Script is destroyed.
    ///</summary>
    void OnDestroy() {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange( string _parameter ) {
        // Applies the new selection to the current tab and moves the camera to the shared
        // location.
        tabs[ currentTab ].LoadSelectedModel( parameter.toggleGroup[ _parameter ].selected, true, tr_cameraLocation );
    }

    void OnTabChange( int _previousTab, int _currentTab ) {
        // Only UI tabs below 5 are handled, and higher tab numbers are ignored. UI tabs start at
        // 1, so tab 3 maps to tabs[2].
        if (_currentTab < 5) {
            // The old tab's selected model is hidden before currentTab changes, because this call
            // needs the previous index.
            tabs[ currentTab ].LoadSelectedModel( parameter.toggleGroup[ tabs[ currentTab ].toggleGroupNames ].selected, false, tr_cameraLocation );
            currentTab = _currentTab - 1;
            tabs[ currentTab ].LoadSelectedModel( parameter.toggleGroup[ tabs[ currentTab ].toggleGroupNames ].selected, true, tr_cameraLocation );
            Invoke("ShowTip", 0.2f);
        }
    }

    void ShowTip() {
        PelmeLix.UIManager.ShowTip(1);
    }

    [System.Serializable]
    private struct tabElements {
        public string tabName;
        public GameObject[] Models;
        [HideInInspector] public List<string> togglesKey;
        public string toggleGroupNames;  
        
        /// <summary>
        /// Every model is deactivated before the chosen one gets _isActive. The camera moves
        /// whenever a location is passed, even when hiding.
        /// </summary>
        public void LoadSelectedModel( int _index, bool _isActive, Transform _cameraLocation = null ) {
            for( int i = 0, max = Models.Length; i < max; i++ ) {
                Models[ i ].SetActive( false );                
            }
            if (_cameraLocation != null) {
                CameraManager.ChangeCameraLocation( _cameraLocation, 0.001f, true, true );
            }
            Models[ _index ].SetActive( _isActive );
        }
    }    
}
