/*
 * Drives an Animator-based esterification scene with start heating, mix with water and reset
 * buttons. The tab, buttons, temperature bubble and message box are created first, then the mix
 * and reset buttons are disabled. Heating fires a trigger and a coroutine that raises the bubble
 * to 50 and, after 10 s, enables mixing. Mixing fires a dilute trigger and, 6.5 s later, shows the
 * smell message, swaps the labels and enables reset 2 s after that. Reset fires its trigger, hides
 * the message, restores the water and ester labels and re-enables heating.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100408_FormationOfEster : MonoBehaviour
{
	#region Variables
	public Transform tr_burner;
	public Transform tr_beaker;

	public Transform tr_WaterDummyForlable;
	public Transform tr_EsterDummyForlable;

	public Transform tr_MixtureDummyForlable;
	public Transform tr_Mixturelable;

	private ParameterData parameterData;
	public Animator anim_easterfication;

	public Vector3 vec3_butonOffset = new Vector3(0.2f, 0.8f, 0);
	public Vector3 vec3_bubbleOffset = new Vector3(-0.7f, 0.2f, 0);

	private string str_formationOfEster = "FormationOfEster";
	private string str_startHeating = "startHeating";
	private string str_mixWithWater = "MixWithWater";
	private string str_temperatureBubble = "TemperatureBubble";
    private string str_smell = "FrootySmell";
    private string str_messagebox = "MessageBox";
    private string str_reset = "Reset";
	#endregion

	#region MonoBehaviour
	private void Start()
	{
		CreateUI();
		SetInitialParameters();
        SubscribeEvents();
	}

	private void OnDestroy()
	{
        UnsubscribeEvents();
	}
	#endregion

	#region In app UI
	private void CreateUI()
	{
		UIManager.AddTab(str_formationOfEster);

		// A null follow target is passed, so where these buttons appear is up to UIManager.
		UIManager.AddWorldSpaceButton(str_formationOfEster, str_startHeating, null, vec3_butonOffset);
		UIManager.AddWorldSpaceButton(str_formationOfEster, str_reset, null, vec3_butonOffset);
        UIManager.AddWorldSpaceButton(str_formationOfEster, str_mixWithWater, null, vec3_butonOffset);

		UIManager.AddTemperatureBubble(str_formationOfEster, str_temperatureBubble, 0, 50, 24, tr_burner, vec3_bubbleOffset);
        UIManager.AddMessageBox(str_formationOfEster, str_messagebox, str_smell, tr_beaker, new Vector3(0, .8f, 0));


		// Taken after every AddWorldSpaceButton, AddTemperatureBubble and AddMessageBox call, so
		// all the keys used below are present.
		parameterData = UIManager.GetParameterData();
	}

	#endregion

	#region Set Initials
	/// <summary>
	/// CreateUI must run first, because the disabling here goes through parameterData.
	/// </summary>
	private void SetInitialParameters()
	{
		DisableButton(str_mixWithWater);
        DisableButton(str_reset);
        Invoke("ShowLabels", 0.6f);
	}

    void ShowLabels()
    {
        UIManager.ShowLabel(true);
    }
	#endregion

	#region Subscribe and Unsubscribe Event
	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}
    
	private void UnsubscribeEvents()
	{
        UIManager.OnParametersChange -= OnParameterChange;
	}
	#endregion

	#region On event receivers
	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_startHeating)
		{
			OnStartHeating();
		}
		else if (_parameter == str_mixWithWater)
		{
			OnAddWater();
        }
        else if (_parameter == str_reset)
        {
            Reset();
        }


	}

	void OnAddWater()
	{
		anim_easterfication.SetTrigger("Dilute");
		DisableButton(str_mixWithWater);
        Invoke("ShowSmell", 6.5f);
    }

	void OnStartHeating()
	{
		anim_easterfication.SetTrigger("StartHeating");
		DisableButton(str_startHeating);
        // Started by name, so renaming HeatingCoroutine breaks this without a compile error.
        StartCoroutine("HeatingCoroutine");
	}

	#endregion

	#region button Utitlities
	private void EnableButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();

		
	}
    void EnableResetButton()
    {
        parameterData.worldSpaceButton[str_reset].Enable();
    }

	private void DisableButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}
	#endregion

    IEnumerator HeatingCoroutine()
    {
        yield return new WaitForSeconds(2);
        parameterData.temperatureBubble[str_temperatureBubble].ChangeTemperature(50, 10);
        
        // The 10 s wait decides when mixing becomes available, whatever the temperature has
        // reached by then.
        yield return new WaitForSeconds(10);
        EnableButton(str_mixWithWater);
    }

    void ShowSmell()
    {
        parameterData.messageBox[str_messagebox].Show();
        UIManager.ShowTip(1);
        Invoke("EnableResetButton", 2f);
        tr_EsterDummyForlable.gameObject.SetActive(true);
        tr_WaterDummyForlable.gameObject.SetActive(false);
        // The mixture label is pointed at the mixture dummy, and then that dummy is hidden.
        tr_Mixturelable.GetComponent<Label>().tr_followTarget = tr_MixtureDummyForlable;
        tr_MixtureDummyForlable.gameObject.SetActive(false);
    }

    void Reset()
    {
        // The Animator state is changed only through the "Reset" trigger; the temperature bubble
        // value is not touched here.
        anim_easterfication.SetTrigger("Reset");
        DisableButton(str_reset);
        parameterData.messageBox[str_messagebox].Hide();
        tr_EsterDummyForlable.gameObject.SetActive(false);
        tr_WaterDummyForlable.gameObject.SetActive(true);
        EnableButton(str_startHeating);
    }

}
