/*
 * Toggles an Animator between two triggers with two world-space buttons at the same spot. Contract
 * starts enabled and relax disabled. Pressing one fires its trigger, disables that button, shows
 * its tip, and enables the other button 1.3 s later, so only one is pressable at a time.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO060803_MusclesWorking : MonoBehaviour
{
    private ParameterData parameter;
    public Animator anim_lift;
    public Transform tr_buttonPos;
    
    private string str_tabSim = "simulation";
    private string str_contract = "contract";
    private string str_relax = "relax";

    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);
        UIManager.AddWorldSpaceButton(str_tabSim, str_contract, tr_buttonPos, new Vector3(-5, 0, 0), null, null);
        UIManager.AddWorldSpaceButton(str_tabSim, str_relax, tr_buttonPos, new Vector3(-5, 0, 0), null, null);

        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_relax].Disable();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        // Any id other than contract is treated as relax; only these two buttons are registered.
        if(_parameter == str_contract)
        {
            anim_lift.SetTrigger("Contract");
            parameter.worldSpaceButton[str_contract].Disable();
            // The opposite button stays disabled for 1.3 s; tip 1 goes with contract and tip 2
            // with relax.
            Invoke("EnableRelax", 1.3f);
            UIManager.ShowTip(1);
        }
        else
        {
            anim_lift.SetTrigger("Relax");
            parameter.worldSpaceButton[str_relax].Disable();
            Invoke("EnableContract", 1.3f);
            UIManager.ShowTip(2);
        }
    }

    private void EnableRelax()
    {
        parameter.worldSpaceButton[str_relax].Enable();
    }

    private void EnableContract()
    {
        parameter.worldSpaceButton[str_contract].Enable();
    }
}
