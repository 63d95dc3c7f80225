/*
 * Registers a single tab and asks UIManager for tip 1 one second after Start.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO060701_PartsOfPlant : MonoBehaviour
{
    private string str_partsOfAPlant = "partsOfAPlant";
  
    private void Start()
    {
        CreateUI();

        Invoke("ShowTip", 1);
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_partsOfAPlant);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }
}
