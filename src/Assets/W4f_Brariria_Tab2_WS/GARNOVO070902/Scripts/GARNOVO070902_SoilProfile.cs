/*
 * Adds one soilProfile tab on start and, one second later, shows tip 1 via Invoke.
 */
using UnityEngine;
using PelmeLix;


public class GARNOVO070902_SoilProfile : MonoBehaviour
{
	// Constant.
	private string
	str_soilProfile = "soilProfile";


	void Start()
	{
		this.CreateUI();
		this.Invoke("ShowTip", 1);
	}
	void CreateUI()
	{
		UIManager.AddTab(this.str_soilProfile);
	}
	void ShowTip()
	{
		UIManager.ShowTip(1);
	}
}
