using UnityEngine;
using PelmeLix;

/// <summary>
/// Logic of development for GARNOVO071406_Electromagnet.
/// Subject : Physical Science.
/// Grade: 8.
/// </summary>
public class GARNOVO071406_Electromagnet : MonoBehaviour
{
    #region DATA_MEMBERS

    //Parameter data of application.
    private ParameterData parameter = null;

    #region REFERENCES

    //Plug key sprites.
    public  Sprite[] spr_plugKey = null;

    //Plug key component.
    public PlugKey scr_plugKey = null;

    //Mmaterial of current flow wire.
    public Material mat_wireCurrent = null;

    //Electromagnet collider.
    public Collider col_electro = null;

    //Pins transform.
    public Transform tr_pins = null;

    //Rigidbodies associated with pins.
    private Rigidbody[] rb_pins = null;

    //Battery transform.
    public Transform tr_battery = null;

    #endregion

    //Indicates whether circuit is on.
    private bool isOn = false;
    
    //Id of current flow shader to control it.
    private int shaderId_isCurrentFlowing = 0;

    #region PARAMETER_KEYS
    private string str_tabSim = "simulation";
    private string str_plugKey = "plugKey";
    private string str_reset = "reset";
    private string str_voltage = "voltage";
    #endregion
    #endregion

    #region MONOBEHAVIOUR
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    #endregion

    #region UI

    /// <summary>
    /// Builds all UI related to this application.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);
        UIManager.AddWorldSpaceButton(str_tabSim, str_plugKey, scr_plugKey.transform, new Vector3(0f, 1.5f, 0f), spr_plugKey);
        UIManager.AddWorldSpaceButton(str_tabSim, str_reset, col_electro.transform, new Vector3(0f, 1f, 0f));
        UIManager.AddSlider(str_tabSim, str_voltage, "V", 1.5f, 12f, 5f, 1);
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Called when set parameters to default values.
    /// </summary>
    private void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_reset].Disable();
        // Every child of tr_pins must carry a Rigidbody.
        rb_pins = new Rigidbody[tr_pins.childCount];
        for (int i = 0; i < tr_pins.childCount; i++)
        {
            rb_pins[i] = tr_pins.GetChild(i).GetComponent<Rigidbody>();
        }
        // The ID must be set before OnCircuitOFF writes to the material.
        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        OnVoltageChange();
        OnCircuitOFF();
    }

    /// <summary>
    /// Called when voltage changes from interface.
    /// </summary>
    private void OnVoltageChange()
    {
        int batteryCount = Mathf.CeilToInt(Utilities.GetRoundedTo(parameter.slider[str_voltage].value, 1) / 1.5f);
        for (int i = 0; i < tr_battery.childCount; i++)
        {
            tr_battery.GetChild(i).gameObject.SetActive(i < batteryCount);
        }
    }

    /// <summary>
    /// Called when circuit is switched-off.
    /// </summary>
    private void OnCircuitOFF()
    {
        // isOn changes only here and in OnCircuitON. A press while the key is still moving in
        // therefore still sees the circuit as off.
        isOn = false;
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
        for (int i = 0; i < rb_pins.Length; i++)
        {
            // Releasing the pins means making them dynamic with gravity back on, so any that were
            // held fall away.
            rb_pins[i].isKinematic = false;
            rb_pins[i].useGravity = true;
        }
    }
    #endregion

    #region EVENTS

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
    }

    /// <summary>
    /// Unsubscribes from events.
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Called when some parameter changes from interface.
    /// </summary>
    /// <param name="_parameter">Parameter key.</param>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_plugKey)
        {
            OnPlugKeyToggle();
        }
        else if (_parameter == str_voltage)
        {
            OnVoltageChange();
        }
        else if(_parameter == str_reset)
        {
            // Reloading the scene puts the pins back where they started, since their positions are
            // not stored.
            Utilities.ReloadScene();
        }
    }

    /// <summary>
    /// Toggles plugkey.
    /// </summary>
    private void OnPlugKeyToggle()
    {
        parameter.worldSpaceButton[str_plugKey].Disable();
        
        if (!isOn)
        {
            scr_plugKey.PlaceKey(OnCircuitON);
        }
        else
        {
            scr_plugKey.RemoveKey(ShowPlugKeyButton);
            OnCircuitOFF();
            UIManager.ShowTip(2);
            // Reset becomes available only after the first switch-off.
            parameter.worldSpaceButton[str_reset].Enable();
        }

    }

    /// <summary>
    /// Called when circuit is switched-on.
    /// </summary>
    private void OnCircuitON()
    {
        for (int i = 0; i < rb_pins.Length; i++)
        {
            // Gravity is turned off while the pins stay dynamic, so the forces in Update can move
            // them.
            rb_pins[i].useGravity = false;
        }
        isOn = true;
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 1f);
        UIManager.ShowTip(1);
        // PlaceKey's callback is this method, so the plug button is re-enabled here.
        parameter.worldSpaceButton[str_plugKey].Enable();
    }

    /// <summary>
    /// Shows plugkey toggle after placement/removal is completed.
    /// </summary>
    private void ShowPlugKeyButton()
    {
        parameter.worldSpaceButton[str_plugKey].Enable();
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    private void Update()
    {
        if (isOn)
        {
            for (int i = 0; i < rb_pins.Length; i++)
            {
                // Points from the pin to the nearest point on the magnet's collider. A pin inside
                // the collider gives a zero vector.
                Vector3 directionVector = col_electro.ClosestPoint(rb_pins[i].position) - rb_pins[i].position;
                float voltage = parameter.slider[str_voltage].value;
                // Reach grows by 0.1 units per volt. For example, 5 V attracts pins within 0.5
                // units and 12 V within 1.2.
                if (directionVector.magnitude > 0.01f && directionVector.magnitude < 0.1f * voltage)
                {
                    // The pull is the same strength, 10, at any distance inside the reach.
                    rb_pins[i].AddForce(directionVector.normalized * 10f);
                }
                else if (directionVector.magnitude < 0.01f)
                {
                    // A pin within 0.01 units is frozen in place so it sticks. It stays frozen
                    // until the circuit is switched off.
                    rb_pins[i].isKinematic = true;
                }
            }
        }
    }
    #endregion
}
