using System;
using UnityEngine;
using PelmeLix;
using TMPro;

public class GARNOVO100704_SensitivePlant : MonoBehaviour
{
    Transform tr_cameraLocation;
    Transform tr_cameraTarget;
    Transform tr_plant;
    float value;

    ParameterData parameters;
    string str_resetButton = "Reset";
    string str_message = "TouchLeaves";
    string[] tabs = new string[] { "tab1Name" };

    // Start is called before the first frame update
    void Start()
    {
        // Order matters: CreateUI needs tr_plant from GetReferences, and SetInitialParameters
        // reads parameters, which CreateUI fills.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Initializes all objects
    /// </summary>
    void GetReferences()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
        tr_plant = transform.Find("Setup/sensitive plant");
    }

    /// <summary>
    /// Creates all UI
    /// </summary>
    void CreateUI()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIManager.AddTab(tabs[i]);
        }

        UIManager.AddMessageBox(tabs[0], "message", str_message, new Vector3(-200f, 90f, 0f));
        UIManager.AddWorldSpaceButton(tabs[0], str_resetButton, tr_plant, new Vector3(2, 1, 0), null, null);
        // Fetched after the message box and button are added, because the indexers below look them
        // up under the same keys.
        parameters = UIManager.GetParameterData();


        parameters.messageBox["message"].Show();
    }

    /// <summary>
    /// Sets all initial parameters
    /// </summary>
    void SetInitialParameters()
    {
        // The reset button starts disabled.
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    /// <summary>
    /// Subscribes to all the events
    /// </summary>
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnObjectSelect += OnObjectSelect;
    }

    /// <summary>
    /// Called when any object is touched
    /// </summary>
    void OnObjectSelect(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
        {
            return;
        }
        // The collider is turned off first so the same part cannot be selected again.
        _pointerData.pressingObject.GetComponent<BoxCollider>().enabled = false;

        // A parent whose name contains "Leaf" marks a leaf collider. Any other selected object is
        // expected to carry GARNOVO100704_DeformStem.
        if (_pointerData.pressingObject.transform.parent.name.Contains("Leaf"))
        {
            _pointerData.pressingObject.GetComponent<GARNOVO100704_DeformLeaves>().InitiateDeformLeaves();
        }
        else
        {
            _pointerData.pressingObject.GetComponent<GARNOVO100704_DeformStem>().InitiateDeformStem();
        }
    }

    /// <summary>
    /// Unsubscribes all events
    /// </summary>
    void UnsubscribeEvents()
    {
        // These are static events reached through the type, so they must be removed here.
        // Otherwise they keep calling this destroyed object.
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnObjectSelect -= OnObjectSelect;
    }

    /// <summary>
    /// Called when a parameter is changed
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_resetButton)
        {
            ResetSimulation();
        }
    }

    /// <summary>
    /// Resets the simulation
    /// </summary>
    void ResetSimulation()
    {
        parameters.worldSpaceButton[str_resetButton].Disable();
    }
}
