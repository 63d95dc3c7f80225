/*
 * Adds one tab and shows tip 1 a second after start; it also subscribes to parameter changes with
 * a handler that does nothing, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using PelmeLix;


public class GARNOVO071101_HumanCirculatorySystem : MonoBehaviour
{
	void Start()
	{
		this.CreateUI();
		this.SetInitialParameters();
		this.SubscribeEvents();
	}
	void CreateUI()
	{
		UIManager.AddTab("humanCirculatorySystem");
	}
	void SetInitialParameters()
	{
		this.Invoke("ShowTip", 1);
	}
	void ShowTip()
	{
		UIManager.ShowTip(1);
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
		;
	}
}
