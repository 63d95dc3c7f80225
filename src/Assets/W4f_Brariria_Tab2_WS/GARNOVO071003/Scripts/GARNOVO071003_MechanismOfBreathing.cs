/*
 * Alternates between a pull step and a push step: each button fires an Animator trigger, points
 * the arrow and shows its air message, then after 0.8 seconds the matching Show method hides them
 * and enables the other button. Both buttons and both message boxes share one screen position, so
 * only one of each pair is meant to be visible at a time.
 */
using UnityEngine;
using PelmeLix;


public class GARNOVO071003_MechanismOfBreathing : MonoBehaviour
{
	private ParameterData parameter;

	// Public.
	public Transform tr_arrow;
	/// <summary>
	/// Its controller needs trigger parameters named Pull and Push.
	/// </summary>
	public Animator anim_controler;

	// Constant.
	private string
	str_pull = "pull",
	str_push = "push",
	str_airIn = "airIn",
	str_airOut = "airOut";


	void Start()
	{
		this.CreateUI();
		this.SetInitialParameters();
		this.SubscribeEvents();
	}
	void CreateUI()
	{
		UIManager.AddTab("simulation");
		UIManager.AddWorldSpaceButton("simulation", str_pull, new Vector3(150, -130, 0));
		UIManager.AddWorldSpaceButton("simulation", str_push, new Vector3(150, -130, 0));
		UIManager.AddMessageBox("simulation", str_airIn, str_airIn, new Vector3(40, 172, 0));
		UIManager.AddMessageBox("simulation", str_airOut, str_airOut, new Vector3(40, 172, 0));

		parameter = UIManager.GetParameterData();
	}
	void SetInitialParameters()
	{
		// Pull is the only button usable at start.
		parameter.worldSpaceButton[str_push].Disable();
		parameter.messageBox[str_airOut].Hide();
		parameter.messageBox[str_airIn].Hide();
	}
	void SubscribeEvents()
	{
		UIManager.OnParametersChange += this.OnParameterChange;
	}
	void OnDestroy()
	{
		this.UnsubscribeEvents();
	}
	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= this.OnParameterChange;
	}
	void OnParameterChange(string _parameter)
	{
		if(_parameter == str_pull)
		{
			this.parameter.worldSpaceButton[str_pull].Disable();
			this.anim_controler.SetTrigger("Pull");
			// Z of 90 for air going in, -90 for air going out.
			this.tr_arrow.eulerAngles = new Vector3(0, 0, 90);
			this.tr_arrow.gameObject.SetActive(true);
			this.parameter.messageBox[str_airIn].Show();
			UIManager.ShowTip(1);
			// Invoke finds ShowPush by name, so renaming that method breaks the hand-off without a
			// compile error.
			this.Invoke("ShowPush", 0.8f);
		}
		else if(_parameter == str_push)
		{
			this.parameter.worldSpaceButton[str_push].Disable();
			this.Invoke("ShowPull", 0.8f);
			this.tr_arrow.eulerAngles = new Vector3(0, 0, -90);
			this.tr_arrow.gameObject.SetActive(true);
			this.parameter.messageBox[str_airOut].Show();
			this.anim_controler.SetTrigger("Push");
			UIManager.ShowTip(2);
		}
	}
	void ShowPush()
	{
		this.parameter.worldSpaceButton[str_push].Enable();
		this.tr_arrow.gameObject.SetActive(false);
		this.parameter.messageBox[str_airIn].Hide();
		UIManager.ShowTip(1);
	}
	void ShowPull()
	{
		this.parameter.worldSpaceButton[str_pull].Enable();
		this.tr_arrow.gameObject.SetActive(false);
		this.parameter.messageBox[str_airOut].Hide();
		UIManager.ShowTip(2);
	}
}
